using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

///<summary>
/// The position a player is in.
///</summary>

[JsonConverter(typeof(StringEnumConverter))]
public enum TPositionState {
    /// <summary>
    /// Undefined is value 0, the default for an unset position.
    /// </summary>
    Undefined,
    Air,
    Ground,
    Stand,
    Ducking,
    Knocked,
    BlockConfirm,
    Any,
}
