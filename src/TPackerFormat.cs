/*
 * Models a sprite packer's JSON export. TPackerFormat holds an array of TPackedSpriteInfo entries
 * plus a TPackerMetadata header. The point, size and rect structs convert implicitly to Unity's
 * Vector2 and Rect. Each sprite entry can recover a sheet number and ID from its filename, flip
 * its frame rect's y to a bottom-up origin, and derive a pivot from its trimmed source rect.
 */
using System;
using UnityEngine;

public class TPackedSpriteInfo
{
    // Nome do arquivo do sprite.
    public string filename { get; set; }

    public TPackerRect frame { get; set; }

    public bool rotated { get; set; }

    public bool trimmed { get; set; }

    public TPackerRect spriteSourceSize { get; set; }

    public TPackerSize sourceSize { get; set; }

    public TPackerPoint pivot { get; set; }

    public bool ownpal { get; set; }

    /// <summary>
    /// Expects exactly three underscore-separated parts and parses the second and third as
    /// integers, so "a_12_7" yields (12, 7). A non-numeric part makes int.Parse throw.
    /// </summary>
    public TPair<int, int> ExtractSpriteSheetAndID()
    {
        string[] split = filename.Split('_');

        this.Assert(split.Length == 3, "Sprite com formatação inválida: " + filename);

        int spriteSheet = int.Parse(split[1]);
        int ID = int.Parse(split[2]);

        return new TPair<int, int>(spriteSheet, ID);
    }

    public Rect GetTransformedFrame(float textureHeight)
    {
        // Copying the struct into a local lets y change without touching the stored frame. For
        // example, textureHeight 1024, y 100 and h 50 give y 874.
        TPackerRect frame = this.frame;
        frame.y = textureHeight - frame.y - frame.h;
        return frame;
    }

    public Vector2 GetPivot()
    {
        // x comes from the rect's horizontal span with 254. y uses the vertical span mirrored
        // against 480, so yMax becomes the lower bound.
        float x = TMath.UnboundedInverseLerp(spriteSourceSize.x, spriteSourceSize.xMax, 254f);
        float y = TMath.UnboundedInverseLerp(480f - spriteSourceSize.yMax, 480f - spriteSourceSize.y, 135f);
        return new Vector2(x, y);
    }
}

public class TPackerFormat : TAsset
{
    public TPackedSpriteInfo[] frames { get; set; }

    public TPackerMetadata meta { get; set; }
    public override string ToString()
    {
        return string.Format("{0} ({1} images)", meta, frames.Length);
    }
}

public class TPackerMetadata
{
    // Nome do app que gerou a exportação.
    public string app { get; set; }

    // Versão do app que gerou a exportação.
    public string version { get; set; }

    // Nome da textura.
    public string image { get; set; }

    // Formato da textura.
    public string format { get; set; }

    // Tamanho da textura.
    public TPackerSize size { get; set; }

    // Escala da textura.
    public string scale { get; set; }

    public string smartupdate { get; set; }

    public override string ToString()
    {
        return string.Format("{0} ({1}) - {2}", image, format, size);
    }
}

public struct TPackerPoint
{
    public float x { get; set; }
    public float y { get; set; }

    public static implicit operator Vector2(TPackerPoint p)
    {
        return new Vector2(p.x, p.y);
    }

    public override string ToString()
    {
        return ((Vector2)this).ToString();
    }
}

public struct TPackerSize
{
    public float w { get; set; }
    public float h { get; set; }

    public static implicit operator Vector2(TPackerSize p)
    {
        return new Vector2(p.w, p.h);
    }

    public override string ToString()
    {
        return ((Vector2)this).ToString();
    }
}

public struct TPackerRect
{
    public float x { get; set; }
    public float y { get; set; }
    public float w { get; set; }
    public float h { get; set; }
    /// <summary>
    /// The right and bottom edges are position plus extent, so x 10 and w 20 give xMax 30.
    /// </summary>
    public float xMax { get { return x + w; } }
    public float yMax { get { return y + h; } }

    public static implicit operator Rect(TPackerRect r)
    {
        return new Rect(r.x, r.y, r.w, r.h);
    }

    public override string ToString()
    {
        return ((Rect)this).ToString();
    }
}
