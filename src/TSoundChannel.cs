using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// Values are written as names in JSON, so a rename breaks stored data while a reorder does not.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TSoundChannel {

    /// <summary>
    /// Invalid is value 0, so an unset channel never plays on SFX, BGM or Voice by default.
    /// </summary>
    Invalid,       //This should never happen! Here for debugging reasons only

    /** UI or gameplay sound at effect volume
     *
     * Used For:
    * - UI Sounds
    * - UI Voice - gamemode select
    * - UI SFX - coin insert, buttons, etc
    * - UI Ambience - always on
    * - UI SFX Loop - loop until stopped.
    * - In-game SFX - Guardian or projectile SFX - play until finished, used for non-looping sounds
    * - In-game SFX Loops (one asset SFX)
    * - In-game SFX Loops (multiple asset SFX) - merging goop or drill sound where sound effect changes.
    * - Shaky effects - story and gameplay (placeholder)
    */
    SFX,

    /** Background Music
     *
     * Used For:
    * - BGM - infinite loop
    */
    BGM,

    /** Character or narration voice
     *
     * Used For:
    * - character voice
    * - narration voice
    */
    Voice,
};
