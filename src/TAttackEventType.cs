/*
 * Attack event kinds, stored in JSON by member name; Ignore takes value zero, so it is what an
 * unset field of this type holds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

[JsonConverter(typeof(StringEnumConverter))]
public enum TAttackEventType
{
    Ignore,
    Print,
    Impulse,
    Impulse_P2,
    ClearImpulse,
    Sparks,
    Sound,
    Damage,
    CharacterPause,
    CharacterPause_P2,
    CharactersPause,
    CameraShake,
    Effect,
    LightsOff,
    LightsOn,
    LightsFadeIn,
    AddPosition,
    AddArmor,
    RemoveArmor,
    CorrectOpponent
}
