/*
 * Read-only Json.NET converters that turn a scalar JSON token into game values. TBaseConverter
 * reads the token as text and passes it to CreateFromString. TBaseConverter_Array splits that text
 * into trimmed tokens and maps each one through CreateFromToken. The concrete types resolve tokens
 * through TAssets lookups, TMath colors or int.Parse. TConverter_Vector2 is the opposite case: it
 * is write-only and is used by TAsset.ToJson.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

using static UnityEngine.Mathf;

[System.Serializable]
public abstract class TBaseConverter<T> : JsonConverter
{
    public abstract T CreateFromString(string s);

    /// <summary>
    /// CanWrite is false, so Json.NET does not call this while serializing; a direct call throws.
    /// </summary>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotImplementedException("Nós não escrevemos Jsons pelo Game, só lemos");
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // Any non-null primitive is stringified, so a JSON number 5 arrives as "5". A JSON null
        // yields default(T), which is 0 for numbers and null, not an empty array, for the array
        // converters.
        object token = reader.Value;
        if (token != null)
        {
           return CreateFromString(token.ToString());
        }
        else return default(T);
    }
    public override bool CanRead { get { return true; } }

    public override bool CanWrite { get { return false; } }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(T[]);
    }
}

[System.Serializable]
public abstract class TBaseConverter_Array<T> : TBaseConverter<T[]>
{
    public abstract T CreateFromToken(string s);

    /// <summary>
    /// Produces one element per token that SplitAndTrim returns, in order. The null branch is not
    /// reached from ReadJson, which handles null before calling here.
    /// </summary>
    public override T[] CreateFromString(string s)
    {
        if (s == null) return new T[0];

        string[] tokens = s.SplitAndTrim();
        T[] items = new T[tokens.Length];

        for (int i = 0; i < tokens.Length; i++)
        {
            items[i] = CreateFromToken(tokens[i]);
        }
        return items;
    }
}

public class TConverter_BalancingFloat : TBaseConverter<float>
{
    public override float CreateFromString(string s)
    {
        return TAssets.GetValue(s);
    }
}

public class TConverter_BalancingFloatArray : TBaseConverter_Array<float>
{

    /// <summary>
    /// The whole text is first offered to GetMetaValue; only when that returns null is it split and
    /// each token resolved by GetValue.
    /// </summary>
    public override float[] CreateFromString(string s)
    {
        // Se o arquivo contiver modificadores, usa ele

        return TAssets.GetMetaValue(s) ?? base.CreateFromString(s);
    }
    public override float CreateFromToken(string s)
    {
        return TAssets.GetValue(s);
    }
}

public class TConverter_BalancingInt : TBaseConverter<int>
{
    /// <summary>
    /// The cast drops the fraction toward zero: 2.9 becomes 2 and -1.5 becomes -1.
    /// </summary>
    public override int CreateFromString(string s)
    {
        return (int)TAssets.GetValue(s);
    }
}

public class TConverter_Color : TBaseConverter<Color>
{
    public override Color CreateFromString(string s)
    {
        return TMath.ColorFromString(s);
    }
}

public class TConverter_ColorArray : TBaseConverter_Array<Color>
{
    public override Color CreateFromToken(string s)
    {
        return TMath.ColorFromString(s);
    }
}

public class TConverter_EffectParameters : TBaseConverter_Array<TEffectParameters>
{
    public override TEffectParameters CreateFromToken(string s)
    {
        return TAssets.GetPaletteEffect(s);
    }
}

public class TConverter_Int : TBaseConverter<int>
{
    public override int CreateFromString(string s)
    {
        // int.Parse throws FormatException for text such as "1.5" or an empty token.
        return int.Parse(s);
    }
}

public class TConverter_IntArray : TBaseConverter_Array<int>
{
    public override int CreateFromToken(string s)
    {
        return int.Parse(s);
    }
}

public class TConverter_SoundParameters : TBaseConverter_Array<TSoundParameters>
{
    public override TSoundParameters CreateFromToken(string s)
    {
        return TAssets.GetSoundParameters(s);
    }
}

[System.Serializable]
public class TConverter_SparkParameters : TBaseConverter_Array<TSparkParameters>
{
    public override TSparkParameters CreateFromToken(string s)
    {
        return TAssets.GetSparkParameters(s);
    }
}

public class TConverter_StringArray : TBaseConverter_Array<string>
{
    public override string CreateFromToken(string s)
    {
        return s;
    }
}

public class TConverter_Vector2 : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // Copying into PlainV2 limits the output to x and y, so computed Vector2 properties such
        // as normalized are not written. WriteRawValue inserts the compact text unchanged, so each
        // vector stays on one line inside indented output.
        var v = (Vector2)value;
        var plain = new PlainV2() {x = v.x, y = v.y};

        writer.WriteRawValue(JsonConvert.SerializeObject(plain, Formatting.None));
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// With CanRead false, Json.NET reads Vector2 with its default handling and never calls
    /// ReadJson.
    /// </summary>
    public override bool CanRead { get { return false; } }

    public override bool CanWrite { get { return true; } }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(Vector2);
    }

    private struct PlainV2
    {
        public float x, y;
    }
};
