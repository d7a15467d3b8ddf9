using System;

using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A plain 2D vector for the game's data and fighter state. Its x and y are fields, so JSON reads
/// and writes it as {"x":..,"y":..}, the binary snapshots keep it, and a position's x or y can be
/// set in place. It turns into Vector3 (z 0) for the engine and comes from Vector2 or Vector3.
/// </summary>
[Serializable]
public struct BVector2
{
    #region Fields

    public float x;
    public float y;

    #endregion

    #region Constants

    public static readonly BVector2 Zero = new BVector2(0f, 0f);

    /// <summary>
    /// A sentinel no real position reaches: the movement code tests x == 9999 for "not set yet".
    /// </summary>
    public static readonly BVector2 Max = new BVector2(9999f, 9999f);

    #endregion

    public BVector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    #region Properties

    /// <summary>
    /// The same vector as an engine Vector2. Not part of the JSON.
    /// </summary>
    [JsonIgnore]
    public Vector2 Value => new Vector2(x, y);

    #endregion

    /// <summary>
    /// Scales the vector in place to length 1; a zero vector stays zero.
    /// </summary>
    public void Normalize()
    {
        var length = (float)Math.Sqrt(x * x + y * y);
        if (length > 0f)
        {
            x /= length;
            y /= length;
        }
    }

    #region Operators

    public static implicit operator BVector2(Vector2 v) => new BVector2(v.x, v.y);

    public static implicit operator BVector2(Vector3 v) => new BVector2(v.x, v.y);

    public static implicit operator Vector3(BVector2 v) => new Vector3(v.x, v.y, 0f);

    public static BVector2 operator +(BVector2 a, BVector2 b) => new BVector2(a.x + b.x, a.y + b.y);

    public static BVector2 operator +(BVector2 a, Vector2 b) => new BVector2(a.x + b.x, a.y + b.y);

    public static BVector2 operator *(BVector2 v, float k) => new BVector2(v.x * k, v.y * k);

    #endregion

    public override string ToString()
    {
        return $"({x:0.0}, {y:0.0})";
    }
}
