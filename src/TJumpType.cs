/*
 * Jump strengths stored in JSON under exact names, including Inpulse.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

[JsonConverter(typeof(StringEnumConverter))]
public enum TJumpType
{
    Weak,
    Strong,
    Inpulse
}
