using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// What an animation event does when its frame is reached. Written by name in JSON.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TAnimationEventType
{
    /// <summary>
    /// Logs the event's Data.
    /// </summary>
    Print,
    /// <summary>
    /// Plays the sounds named in Data.
    /// </summary>
    Sound,
    /// <summary>
    /// Creates the sparks named in Data.
    /// </summary>
    Sparks,
    /// <summary>
    /// Turns a fighter to face the opponent if it does not already.
    /// </summary>
    Turn,
    /// <summary>
    /// Moves a fighter by the event's offset, x along its facing.
    /// </summary>
    AddPosition
}
