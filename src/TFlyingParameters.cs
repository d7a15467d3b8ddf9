/*
 * Flying tuning values for a character, converted to runtime units once by InitializeAsset, which
 * also labels and initializes the two optional impulses.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using static UnityEngine.Mathf;

[System.Serializable]
public class TFlyingParameters : TAsset
{
    public float PowerCost { get; set; }
    public float MaxSpeed { get; set; }
    public float MaxFallingSpeed { get; set; }
    public int DurationBeforeFalling { get; set; }
    public float WalkAcceleration { get; set; }
    public float WalkDamping { get; set; }
    public float SmoothDescentGravity { get; set; }
    public float BetaReleasedGravity { get; set; }
    public float InterruptGravity { get; set; }
    public int DoubleTapWindow { get; set; }      

    public TImpulseParameter InitialImpulse { get; set; }
    public TImpulseParameter RenewImpulse { get; set; }

    public override void InitializeAsset(string assetName)
    {
        base.InitializeAsset(assetName);

        // Scaled in place by 60 for speeds and by 60×60 for acceleration, damping and gravity:
        // MaxSpeed 0.5 becomes 30 and WalkAcceleration 0.01 becomes 36. A second call would scale
        // again. PowerCost and the two frame counts stay as authored.
        this.MaxSpeed *= 60;
        this.MaxFallingSpeed *= 60;
        this.WalkAcceleration *= 60 * 60;
        this.WalkDamping *= 3600;
        this.BetaReleasedGravity *= 60 * 60;
        this.SmoothDescentGravity *= 60 * 60;
        this.InterruptGravity *= 60 * 60;

        if (InitialImpulse != null)
        {
            // Naming first means the impulse's Name ?? assetName fallback keeps this label,
            // replacing any name read from JSON.
            InitialImpulse.Name = "InitialImpulse";
            InitialImpulse.InitializeAsset(assetName);
        }
        if (RenewImpulse != null)
        {
            RenewImpulse.Name = "RenewImpulse";
            RenewImpulse.InitializeAsset(assetName);
        }
    }
}
