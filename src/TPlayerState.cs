using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

///<summary>
/// Every one of the possible states a player can be in, most of them describe some gameplay logic.
///</summary>

[JsonConverter(typeof(StringEnumConverter))]
public enum TPlayerState {

    /// <summary>
    /// NotInitialized is pinned to 0, so a default field reads as NotInitialized. JSON holds member
    /// names, so renaming a state breaks stored data. Reordering leaves the JSON alone but changes
    /// the integer values.
    /// </summary>
    NotInitialized = 0,     // Gameobject exists, but was not initialized (players haven't been spawned)
    Opening,                // Replacement for 'NotInitialized', player idle animation shown with silhouette effect, invincible.
    Idle,                   // Advances animation, no movement, attacks accepted except 915
    Ducking,                // Accepts attacks except 915
    Walking,                // Can attack under any condition beside grab
    PreJump,                // Can attack under any condition beside grab, can dash carrying momentum
    Jumping,                // Can attack under any condition beside grab, can dash carrying momentum
    Flying,                 // Can attack under any condition beside grab, can dash but loses momentum
    /// <summary>
    /// Crawling, like Idle, advances animation without movement. Its attacks are limited to the 237
    /// type, where Idle and Ducking only exclude 915.
    /// </summary>
    Crawling,               // Advances animation, no movement, can only connect 237-type attacks
    Dashing,                // Advances animation, has constant dash speed
    Attacking,              // Attack connected, doing lag frames
    TakingDamage,           // Darkness effect, animation and movement freeze, damage processing
    /// <summary>
    /// KnockedOut keeps its own value even though gameplay treats it like TakingDamage. Any check
    /// for TakingDamage must also list KnockedOut.
    /// </summary>
    KnockedOut,             // When the player is on the ground unable to stand up, gameplay-wise this is the same as TakingDamage
    BlockAlert,             // Block effect, animation and movement freeze, player may block
    BlockConfirm,           // Block effect, animation and movement continue, animation shows block feedback movement
    BlockStun,              // Block effect, animation and movement continue, animation shows block process, player may block again
    BlockFinish,            // Release block effect, animation and movement continue, blocking animation concludes early
    CriticalState,          // Ultra effect, used for regular, critical, desperation moves
    Defeated,               // Fainting effect, animation and movement continue, no damage or blocking
    Dizzy,                  // Dizzy effect, animation and movement freeze, no damage or blocking

};
