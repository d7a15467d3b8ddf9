/*
 * Maps a TGameLayer to a sorting layer name for TAnimatable.SetLayer. Back, Sparks and Front share
 * "Game", so only the sorting order separates them; any other value throws.
 */
using System;

public static class TGameLayerExtensions
{
    public static string ToLayerName(this TGameLayer layer)
    {
        switch (layer)
        {
            case TGameLayer.BehindEverything:
                return "BehindEverything";
            case TGameLayer.Back:
            case TGameLayer.Sparks:
            case TGameLayer.Front:
                return "Game";
            case TGameLayer.Overlay:
                return "Overlay";
            default:
                throw new ArgumentOutOfRangeException(nameof(layer), layer, null);
        }
    }
}
