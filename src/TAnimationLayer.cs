using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// The depth layers of an animation frame, from the back to the front. Each value is the index of
/// the element's sprite renderer and its sorting order, so a frame drawn on B1 sits behind the main
/// sprite (M, index 4) and one on F1 in front of it. Written by name in JSON.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TAnimationLayer
{
    B4,
    B3,
    B2,
    B1,
    /// <summary>
    /// The main layer, where a frame goes when no layer is given.
    /// </summary>
    M,
    F1,
    F2,
    F3,
    F4
}
