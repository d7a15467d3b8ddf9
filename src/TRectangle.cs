using System;
using UnityEngine;

/// <summary>
/// Basic struct definition of a rectangle in a 2D space. Serializable.
/// Attention: The Inverted Y-Axis, where Y is positive down.
/// </summary>
[Serializable]
public struct TRectangle
{
	/// <summary>
	/// Only the (min, max) constructor reorders corners. The four-float constructor and the setters
	/// keep whatever order they are given.
	/// </summary>
	private TPoint min;
	private TPoint max;

	/// <summary>
	/// The minimum (most up-left) point in this rectangle.
	/// </summary>
	public TPoint Min
	{
		get
		{
			return min;
		}
		set
		{
			// The new value is combined with the current Min and then clamped by Max, so Min can
			// only move up-left. A value larger than the current Min leaves it unchanged.
			this.min = TPoint.Min(min, value);
			this.min = TPoint.Min(min, max);
		}
	}

	/// <summary>
	/// The maximum (most down-right) point in this rectangle.
	/// </summary>
	public TPoint Max
	{
		get
		{
			return max;
		}
		set
		{
			// Mirror of Min: Max can only move down-right. A smaller value leaves it unchanged.
			this.max = TPoint.Max(max, value);
			this.max = TPoint.Max(min, max);
		}
	}

	/// <summary>
	/// The left coordinate of this rectangle.
	/// </summary>
	public float Left
	{
		get
		{
			return this.Min.X;
		}
		set
		{
			this.Min = new TPoint(value, this.Min.Y);
		}
	}

	/// <summary>
	/// The right coordinate of this rectangle.
	/// </summary>
	public float Right
	{
		get
		{
			return this.Max.X;
		}
		set
		{
			this.Max = new TPoint(value, this.Max.Y);
		}
	}

	/// <summary>
	/// The top coordinate of this rectangle.
	/// </summary>
	public float Top
	{
		get
		{
			return this.Min.Y;
		}
		set
		{
			this.Min = new TPoint(this.Min.X, value);
		}
	}

	/// <summary>
	/// The bottom coordinate of this rectangle.
	/// </summary>
	public float Bottom
	{
		get
		{
			return Max.Y;
		}
		set
		{
			this.Max = new TPoint(this.Max.X, value);
		}
	}

	/// <summary>
	/// The width of this rectangle.
	/// </summary>
	public float Width
	{
		get
		{
			return this.Max.X - this.Min.X;
		}
		set
		{
			// Goes through Max, which only grows. A width smaller than the current one, including
			// a negative width, leaves Right as it was.
			this.Right = this.Left + value;
		}
	}

	/// <summary>
	/// The height of this rectangle.
	/// </summary>
	public float Height
	{
		get
		{
			return this.Max.Y - this.Min.Y;
		}
		set
		{
			this.Bottom = this.Top + value;
		}
	}

	/// <summary>
	/// The location of the most up left point of this rectangle.
	/// </summary>
	public TPoint Location
	{
		get
		{
			return this.Min;
		}
	}

	/// <summary>
	/// The size of this rectangle. Same as Extents * 2.
	/// </summary>
	public TPoint Size
	{
		get
		{
			return this.Max - this.Min;
		}
	}

	/// <summary>
	/// Half the size of the rectangle.
	/// </summary>
	public TPoint Extents
	{
		get
		{
			// For example, a size of (10, 6) gives extents of (5, 3).
			return this.Size / 2;
		}
	}

	/// <summary>
	/// The real center of this rectangle.
	/// </summary>
	public TPoint Center
	{
		get
		{
			return this.Min + this.Extents;
		}
	}

	/// <summary>
	/// A copy of this Rectangle.
	/// </summary>
	public TRectangle Rectangle
	{
		get
		{
			// Rebuilding through the (min, max) constructor also reorders the corners.
			return new TRectangle(this.Min, this.Max);
		}
	}

	/// <summary>
	/// Basic Rectangle constructor.
	/// </summary>
	/// <param name="min">The minimum (most up-left) point in this rectangle.</param>
	/// <param name="max">The maximum (most down-right) point in this rectangle.</param>
	public TRectangle(TPoint min, TPoint max)
	{
		this.max = TPoint.Max(min, max);
		this.min = TPoint.Min(min, max);
	}

	/// <summary>
	/// Simple rectangle constructor.
	/// </summary>
	/// <param name="min">The minimum (most up-left) point of this rectangle.</param>
	/// <param name="width">The width of this rectangle.</param>
	/// <param name="height">The height of this rectangle.</param>
	public TRectangle(TPoint min, float width, float height)
	{
		// Starts as a zero-size rectangle at min so the Width and Height setters can only push
		// Right and Bottom outward. For example, min (10, 20) with width 5 and height 3 gives max
		// (15, 23).
		this.max = min;
		this.min = min;
		this.Width = width;
		this.Height = height;
	}

	/// <summary>
	/// Simple constructor with pure floats.
	/// </summary>
	/// <param name="xmin">The minimum X (leftmost point) of this rectangle.</param>
	/// <param name="ymin">The minimum Y (topmost point) of this rectangle.</param>
	/// <param name="xmax">The maximum X (rightmost point) of this rectangle.</param>
	/// <param name="ymax">The maximum Y (bottommost point) of this rectangle.</param>
	public TRectangle(float xmin, float ymin, float xmax, float ymax)
	{
		this.min = new TPoint(xmin, ymin);
		this.max = new TPoint(xmax, ymax);
	}

	/// <summary>
	/// Creates a new rectangle from a center point and extents (half of the rectangle).
	/// </summary>
	/// <param name="center">The center point of the rectangle.</param>
	/// <param name="extents">The extents (half)</param>
	/// <returns></returns>
	public static TRectangle FromCenterExtents(TPoint center, TPoint extents)
	{
		return new TRectangle(center - extents, center + extents);
	}

	/// <summary>
	/// Creates a new rectangle translated by a given offset.
	/// </summary>
	/// <param name="amount">The amount to translate</param>
	/// <returns>A new, translated TRectangle</returns>
	public TRectangle Translate(TPoint amount)
	{
		return new TRectangle(this.Min + amount, this.Max + amount);
	}

	/// <summary>
	/// Inflates (scale) this rectangle by a given value in both X and Y axes.
	/// </summary>
	/// <param name="amount">The amount that defines each axis</param>
	/// <returns>The new rectangle shifted, but with the same size</returns>
	public TRectangle Inflate(float amount)
	{
		return Inflate(amount, amount);
	}

	/// <summary>
	/// Inflates (scale) this rectangle by a given value per axis.
	/// </summary>
	/// <param name="x">The amount that covers the X axis</param>
	/// <param name="y">The amount that covers the Y axis</param>
	/// <returns>The new rectangle shifted, but with the same size</returns>
	public TRectangle Inflate(float x, float y)
	{
		return Inflate(new TPoint(x, y));
	}

	/// <summary>
	/// Inflates (scale) this rectangle by a given amount.
	/// </summary>
	/// <param name="amount">The amount to inflate</param>
	/// <returns>A new rectangle, inflated</returns>
	public TRectangle Inflate(TPoint amount)
	{
		// Each side moves out by amount. For example, width 10 inflated by 2 becomes 14 around the
		// same centre. Negative amounts shrink it.
		return FromCenterExtents(this.Center, this.Extents + amount);
	}

	/// <summary>
	/// Scale this rectangle by a given amount per axis.
	/// </summary>
	/// <param name="amount">The amount on which to scale the axis</param>
	/// <returns>A new rectangle with the same center, but inflated on the axis</returns>
	public TRectangle Scale(TPoint amount)
	{
		// Extents are multiplied per axis around the same centre. For example, (2, 1) doubles the
		// width and keeps the height.
		return FromCenterExtents(this.Center, this.Extents * amount);
	}

	/// <summary>
	/// Test if a given TPoint is inside the rectangle boundaries.
	/// </summary>
	/// <param name="p">The point to test</param>
	/// <returns>A boolean indicating if the point is inside</returns>
	public bool IsInside(TPoint p)
	{
		// Strict comparisons, so points on an edge count as outside.
		return this.Location < p && p < this.Location + this.Size;
	}

	/// <summary>
	/// Test if two rectangles are intersecting.
	/// </summary>
	/// <param name="a">The first rectangle</param>
	/// <param name="b">The second rectangle</param>
	/// <returns>A boolean indicating if the rectangles are intersecting</returns>
	public static bool Intersect(TRectangle a, TRectangle b)
	{
		// The overlap must be positive on both axes. Rectangles that only touch at an edge do not
		// intersect.
		return TPoint.Min(a.max, b.max) > TPoint.Max(a.min, b.min);
	}

	/// <summary>
	/// Gets a new rectangle formed by the common intersection of the two given rectangles.
	/// </summary>
	/// <param name="a">The first rectangle</param>
	/// <param name="b">The second rectangle</param>
	/// <returns>A new TRectangle formed by their intersection</returns>
	public static TRectangle IntersectionRectangle(TRectangle a, TRectangle b)
	{
		// When the rectangles do not intersect, the constructor reorders the corners and the
		// result spans the gap between them. Test with Intersect first when that matters.
		return new TRectangle(TPoint.Max(a.min, b.min), TPoint.Min(a.max, b.max));
	}

	/// <summary>
	/// Gets a new rectangle formed by the union of two rectangles.
	/// Note that this can create a combined rectangle bigger than the sum of their areas.
	/// </summary>
	/// <param name="a">The first rectangle</param>
	/// <param name="b">The second rectangle</param>
	/// <returns>A new TRectangle formed by the union of both rectangles</returns>
	public static TRectangle Union(TRectangle a, TRectangle b)
	{
		// Bounding box of both rectangles. It includes any empty space between them.
		return new TRectangle(TPoint.Min(a.min, b.min), TPoint.Max(a.max, b.max));
	}

	/// <summary>
	/// A null b returns a unchanged.
	/// </summary>
	public static TRectangle SafeUnion(TRectangle a, TRectangle? b)
	{
		return b == null ? a : Union(a, b.Value);
	}

	public override string ToString()
	{
		return "[X: " + Left.ToString("0.##") + ", Y: " + Top.ToString("0.##") + ", W: " + Width.ToString("0.##") + ", H: " + Height.ToString("0.##") + "]";
	}
}
