using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

/// <summary>
/// Casting to int gives 1, -1, or 0 for Up; None is the same straight-up value.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TJumpDirection
{
    Up,
    None = Up,
    Right = 1,
    Left = -1
}
