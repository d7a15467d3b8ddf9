using Newtonsoft.Json;
using System;
using UnityEngine;

using static UnityEngine.Mathf;

[Serializable]
public class TPaletteParameters : TAsset
{
    public string FileName { get; set; }

    public string Character { get; set; } // Nome do personagem que usa essa paleta
    public Texture2D Palette { get; set; } // Textura em si, se existir (Whiteshift não tem)
    public int PaletteNumber { get; set; }

    public Color PaletteColor { get; set; }

    /// <summary>
    /// Only the texture is set; every other field keeps its default, so PaletteColor is a fully
    /// transparent black.
    /// </summary>
    public static TPaletteParameters GetDefaultPalette()
    {
        // O resto é zero, o menos importante
        return new TPaletteParameters()
        {
            Palette = TSingleton<TDefaults>.Instance.PaletteNotFoundTexture,
        };
    }

    // Usado pela interface pra isso poder ser selecionado sem bugar o preview
    public static TPaletteParameters GetNoneSelectedParameters()
    {
        return new TPaletteParameters()
        {
            FileName = "NoneSelected",
            Character = "NoneSelected",
            Palette = TSingleton<TDefaults>.Instance.PaletteNotFoundTexture,
            PaletteNumber = 0,
            PaletteColor = Color.white
        };
    }

}
