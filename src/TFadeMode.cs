/*
 * Fade speeds stored by name in JSON; None is zero.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonConverter(typeof(StringEnumConverter))]
public enum TFadeMode
{
    None,
    Normal,
    Fast,
    Slow
}
