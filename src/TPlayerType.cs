using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

///<summary>
/// Which side of the match a player belongs to.
///</summary>

[JsonConverter(typeof(StringEnumConverter))]
public enum TPlayerType {
    /// <summary>
    /// Invalid is value 0, the default for an unset side.
    /// </summary>
    Invalid,            //This should never happen! Here for debugging reasons only
    Player,
    Opponent,
}
