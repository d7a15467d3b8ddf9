/*
 * Visual effect kinds, stored in JSON by name; Flash is the zero default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

[JsonConverter(typeof(StringEnumConverter))]
public enum TEffectType
{
    Flash,
    Palette,
    Ramp,
    Trail
}
