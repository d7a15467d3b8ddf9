using System;
using UnityEngine;

/// <summary>
/// Basic struct definition of a point in a 2D space. Serializable.
/// Attention: The Inverted Y-Axis, where Y is positive down.
/// The constructor also defines a right-handed axis system.
/// </summary>
[Serializable]
public struct TPoint : IComparable<TPoint>
{
	public static TPoint Zero { get => new TPoint(); }
	public static TPoint One { get => new TPoint(1, 1); }
	/// <summary>
	/// Y grows downward, so Up is negative Y and Down is positive Y.
	/// </summary>
	public static TPoint Up { get => new TPoint(0, -1); }
	public static TPoint Down { get => -Up; }
	public static TPoint Left { get => new TPoint(-1, 0); }
	public static TPoint Right { get => -Left; }

	public static TPoint ImageResolution { get => new TPoint(640, 480); }

	public float X { get; set; }
	public float Y { get; set; }

	/// <summary>
	/// Simple constructor for the TPoint struct.
	/// </summary>
	/// <param name="x">The X coordinate.</param>
	/// <param name="y">The Y coordinate.</param>
	public TPoint(float x, float y)
	{
		X = x;
		Y = y;
	}

	/// <summary>
	/// Simple constructor for the TPoint struct.
	/// </summary>
	/// <param name="xy">The X and Y coordinates.</param>
	public TPoint(float xy) : this(xy, xy)
	{
	}

	/// <summary>
	/// Get the magnitude value for this TPoint (around 0, 0)
	/// </summary>
	/// <returns>The magnitude of this TPoint as a vector</returns>
	public float Magnitude()
	{
		// A zero vector has magnitude 0, so Normalized and Normalize divide by zero and give NaN
		// components.
		return (float)Math.Sqrt(SqrMagnitude());
	}

	/// <summary>
	/// Get the squared magnitude value for this TPoint (around 0, 0). Faster than <see cref="TPoint.Magnitude"/>.
	/// </summary>
	/// <returns></returns>
	public float SqrMagnitude()
	{
		// Returns the squared length. For example, (3, 4) gives 25.
		return this.X * this.X + this.Y * this.Y;
	}

	/// <summary>
	/// Normalize the coordinates.
	/// </summary>
	/// <returns>This point, normalized.</returns>
	public TPoint Normalized()
	{
		float length = Magnitude();
		return new TPoint(this.X / length, this.Y / length);
	}

	/// <summary>
	/// Normalize this point.
	/// </summary>
	public void Normalize()
	{
		float length = Magnitude();
		this.X /= length;
		this.Y /= length;
	}

	public void Round()
	{
		this.X = (float)Math.Round(this.X);
		this.Y = (float)Math.Round(this.Y);
	}

	/// <summary>
	/// Gets the most small coordinates given the two TPoints.
	/// </summary>
	/// <param name="a">The first point</param>
	/// <param name="b">The second point</param>
	/// <returns>The smallest coordinates formed by the two points</returns>
	public static TPoint Min(TPoint a, TPoint b)
	{
		return new TPoint(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
	}

	/// <summary>
	/// Gets the most large coordinates given the two TPoints.
	/// </summary>
	/// <param name="a">The first point</param>
	/// <param name="b">The second point</param>
	/// <returns>The largest coordinates formed by the two points</returns>
	public static TPoint Max(TPoint a, TPoint b)
	{
		return new TPoint(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
	}

	public static TPoint operator +(TPoint lhs, TPoint rhs)
	{
		return new TPoint(lhs.X + rhs.X, lhs.Y + rhs.Y);
	}

	public static TPoint operator -(TPoint lhs, TPoint rhs)
	{
		return new TPoint(lhs.X - rhs.X, lhs.Y - rhs.Y);
	}

	public static TPoint operator -(TPoint lhs)
	{
		return new TPoint(-lhs.X, -lhs.Y);
	}

	/// <summary>
	/// Multiplies per component. It is not a dot product.
	/// </summary>
	public static TPoint operator *(TPoint lhs, TPoint rhs)
	{
		return new TPoint(lhs.X * rhs.X, lhs.Y * rhs.Y);
	}

	public static TPoint operator *(TPoint lhs, float rhs)
	{
		return new TPoint(lhs.X * rhs, lhs.Y * rhs);
	}

	public static TPoint operator /(TPoint lhs, TPoint rhs)
	{
		return new TPoint(lhs.X / rhs.X, lhs.Y / rhs.Y);
	}

	public static TPoint operator /(TPoint lhs, float rhs)
	{
		return new TPoint(lhs.X / rhs, lhs.Y / rhs);
	}

	/// <summary>
	/// True only when both coordinates are smaller, so two points can be neither &lt; nor &gt; each
	/// other. This is not the order used by CompareTo.
	/// </summary>
	public static bool operator <(TPoint lhs, TPoint rhs)
	{
		return lhs.X < rhs.X && lhs.Y < rhs.Y;
	}

	public static bool operator >(TPoint lhs, TPoint rhs)
	{
		return lhs.X > rhs.X && lhs.Y > rhs.Y;
	}

	public static implicit operator Vector2(TPoint p)
	{
		return new Vector2(p.X, p.Y);
	}

	/// <summary>
	/// Z is set to 0.
	/// </summary>
	public static implicit operator Vector3(TPoint p)
	{
		return new Vector3(p.X, p.Y, 0);
	}

	public static implicit operator TPoint(Vector2 p)
	{
		return new TPoint(p.x, p.y);
	}

	/// <summary>
	/// Z is dropped.
	/// </summary>
	public static implicit operator TPoint(Vector3 p)
	{
		return new TPoint(p.x, p.y);
	}

	public override string ToString()
	{
		return $"{X.ToString("0.##")} - {Y.ToString("0.##")}";
	}

	/// <summary>
	/// Compares X first and uses Y only to break ties.
	/// </summary>
	public int CompareTo(TPoint other)
	{
		var comparison = this.X.CompareTo(other.X);
		return comparison != 0 ? comparison : this.Y.CompareTo(other.Y);
	}
}
