using System;


//pins time and distance units
[Serializable]
public static class TUnits {

    // == fixed point units ==
    //positions and movement (linear speed, such as walking and dash speed) are all integer based
    public const int Frames = 1;                // Just simple, frames
    public const int PixelsPerFrame = 60;       // Walk
    /// <summary>
    /// This is the square of PixelsPerFrame, 60 * 60 = 3600. Change both together.
    /// </summary>
    public const int PixelsPerFrameSquared = 3600; //Jump and chain pauses
    public const int Pixels = 1;                // Integer values
};
