/*
 * Event origin choices, stored in JSON by name; values run in declaration order, Player 0 to
 * FrontOfTheScreen 22, so inserting members shifts later numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonConverter(typeof(StringEnumConverter))]
public enum TEventOrigin
{
    Player,
    Opponent,
    Halfway,
    Collider,
    Collider2,
    GrappleAnchor,
    WorldCenter,
    CameraCenter,
    CameraBottomLeft,
    CameraTopLeft,
    Bottom,
    Top,
    Left,
    Right,
    Behind,
    Front,
    Head,
    BottomOfTheScreen,
    TopOfTheScreen,
    LeftOfTheScreen,
    RightOfTheScreen,
    BehindOfTheScreen,
    FrontOfTheScreen
}
