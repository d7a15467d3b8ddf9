/*
 * One movement impulse: velocity kicks and speed caps, friction, damping and gravity, optional
 * sparks and sounds, plus travel and power values. Authored values start from the constructor
 * defaults and are rescaled once by InitializeAsset; ToString divides them back for display.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using static UnityEngine.Mathf;

[System.Serializable]
public class TImpulseParameter : TAsset
{
    public string Name
    {
        get; set;
    }
    public bool Ignore
    {
        get; set;
    }
    public bool ClearAll
    {
        get; set;
    }
    public bool ResetCurrentSpeed
    {
        get; set;
    }  
    public bool ResetCurrentSpeedX
    {
        get; set;
    }    
    public bool ResetCurrentSpeedY
    {
        get; set;
    }      
    public bool ResetFrictionDampingAndGravity
    {
        get; set;
    }
    public float ImpulseX
    {
        get; set;
    }     
    public float ImpulseY
    {
        get; set;
    }
    public float MaxSpeedX
    {
        get; set;
    }      
    public float MaxSpeedY
    {
        get; set;
    }
    public float ImpulseXMultiplier
    {
        get; set;   
    }     
    public float ImpulseYMultiplier
    {
        get; set;
    }
    public float Friction
    {
        get; set;
    }
    public float Damping
    {
        get; set;
    }  
    /// <summary>
    /// Write-only alias: a JSON DampingX key sets Damping, and nothing named DampingX is written
    /// back. If both keys appear, the later one wins.
    /// </summary>
    public float DampingX
    {
        set => Damping = value;
    }
    public float DampingY
    {
        get; set;
    }
    public float Gravity
    {
        get; set;
    }
    public float GravityX
    {
        get; set;
    }

    [JsonConverter(typeof(TConverter_SparkParameters))]
    public TSparkParameters[] Sparks
    {
        get; set;
    }
    [JsonConverter(typeof(TConverter_SoundParameters))]
    public TSoundParameters[] Sounds
    {
        get; set;
    }

    // Parâmetros do Cabuto
    public float Power
    {
        get; set;
    }
    public int TravelTime
    {
        get; set;
    }
    public float TravelSpeedX
    {
        get; set;
    }      
    public float TravelSpeedY
    {
        get; set;
    }

    /// <summary>
    /// Keys missing from the JSON keep these values, for example Gravity 0.23, Friction 1.1 and
    /// TravelTime -1.
    /// </summary>
    public TImpulseParameter()
    {
        ResetCurrentSpeed = false;
        ResetCurrentSpeedX = false;
        ResetCurrentSpeedY = false;

        ResetFrictionDampingAndGravity = true;

        ImpulseX = 0;
        ImpulseY = 0;
        MaxSpeedX = 999;
        MaxSpeedY = 999;
        ImpulseXMultiplier = 1;
        ImpulseYMultiplier = 1;
        Friction = 1.1f;
        Damping = 0f;
        DampingY = 0f;
        Gravity = 0.23f;
        GravityX = 0f;

        Power = 0;

        TravelSpeedX = 0;
        TravelSpeedY = 0;
        TravelTime = -1;
    }

    public override void InitializeAsset(string assetName)
    {
        // A Name read from JSON wins over assetName.
        Name = Name ?? assetName;

        // Scaled in place by 60 or by 60×60: ImpulseX 5 becomes 300 and Gravity 0.23 becomes 828.
        // The multipliers, Power and TravelTime stay as authored, and a second call would scale
        // again.
        ImpulseX *= 60;
        ImpulseY *= 60;
        MaxSpeedX *= 60;
        MaxSpeedY *= 60;
        Friction *= 60 * 60;
        Damping *= 60 * 60;
        DampingY *= 60 * 60;
        Gravity *= 60 * 60;
        GravityX *= 60 * 60;
        TravelSpeedY *= 60;
        TravelSpeedX *= 60;

        // ResetCurrentSpeed only switches both axis flags on; it never clears them.
        if (ResetCurrentSpeed)
        {
            ResetCurrentSpeedX = true;
            ResetCurrentSpeedY = true;
        }
    }
    public override string ToString()
    {
        // Dividing by 60 and 3600 shows the authored values after InitializeAsset, so a Gravity of
        // 828 prints as 0.230.
        if (Ignore) return "Ignored";
        else return $"iX: {ImpulseX/60f:#0.0} iY: {ImpulseY / 60f:#0.0} f: {Friction / 3600:0.0} dx: {Damping / 3600:0.0} dy: {DampingY / 3600:0.0} g: {Gravity / 3600:0.000}";
    }
}
