using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

///<summary>
/// What kind of GAME PAUSE do you wanna apply?
///</summary>

[JsonConverter(typeof(StringEnumConverter))]
public enum TPauseType {
    /// <summary>
    /// Invalid is value 0, so a default or unset field reads as Invalid. JSON stores names, so
    /// renaming any member breaks saved data.
    /// </summary>
    Invalid,            //This should never happen! Here for debugging reasons only
    AnimationAndMovement,
    AnimationOnly,      //Freeze animation, keep movement
    MovementOnly,       //Freeze movement, keep animation
    None,               //Keep everything going, but start counting for how long do we pause
    HUD,                //Special value for hud to always advance during pauses
}
