using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// How a frame's sprite is flipped and turned. The order matters: the member four places on
/// (wrapping) is the same transform mirrored horizontally, which is how a fighter facing left is
/// drawn (Original and Horizontal, Horaria and VerticalHoraria, and so on). Written by name in
/// JSON.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TAnimationTransform
{
    Original,
    /// <summary>
    /// Turned clockwise.
    /// </summary>
    Horaria,
    HorizontalVertical,
    /// <summary>
    /// Turned anticlockwise.
    /// </summary>
    AntiHoraria,
    Horizontal,
    VerticalHoraria,
    Vertical,
    HorizontalHoraria
}
