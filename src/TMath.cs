using System;

using UnityEngine;

/// <summary>
/// Small numeric helpers for the fight's physics, the sprite packer and the data converters.
/// Speeds are in units per second and forces in units per second squared, with y pointing up.
/// </summary>
public static class TMath
{
    /// <summary>
    /// True when a and b differ by no more than tolerance.
    /// </summary>
    public static bool Similar(float a, float b, float tolerance)
    {
        return Math.Abs(a - b) <= tolerance;
    }

    /// <summary>
    /// Applies a constant pull for dt seconds. A positive gravity pulls towards negative values
    /// (down for y), so a fighter rising at 600 with gravity 828 slows to 586.2 in one 1/60 frame.
    /// </summary>
    public static float ApplyGravityForce(float speed, float gravity, float dt)
    {
        return speed - gravity * dt;
    }

    /// <summary>
    /// Slows the speed towards zero by resistance × dt, stopping at zero instead of reversing: a
    /// speed of 30 with a friction of 3960 stops within one 1/60 frame (66 > 30).
    /// </summary>
    public static float ApplyResistanceForce(float speed, float resistance, float dt)
    {
        return Mathf.MoveTowards(speed, 0f, resistance * dt);
    }

    /// <summary>
    /// Reads a colour written in the data as an HTML colour: "#RRGGBB", "#RRGGBBAA", "#RGB",
    /// "#RGBA" or a colour name; the '#' may be left out of the hex forms. Colours are written
    /// without commas because colour lists are split on commas.
    /// </summary>
    public static Color ColorFromString(string s)
    {
        s = s.Trim();

        if (!ColorUtility.TryParseHtmlString(s, out var color))
        {
            ColorUtility.TryParseHtmlString("#" + s, out color);
        }

        return color;
    }

    /// <summary>
    /// Where value lies between a and b, as (value - a) / (b - a), without clamping: the result is
    /// below 0 or above 1 outside the range.
    /// </summary>
    public static float UnboundedInverseLerp(float a, float b, float value)
    {
        return (value - a) / (b - a);
    }
}
