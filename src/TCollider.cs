/*
 * Base for all animation colliders: a timed keyframe whose type is fixed by the subclass
 * constructor, with a box given by MinX, MaxX, MinY and MaxY.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public abstract class TCollider : TKeyframe, IComparable<TCollider>
{
	public TColliderType Type { get; protected set; }

	public float MinX { get; set; }
	public float MaxX { get; set; }
	public float MinY { get; set; }
	public float MaxY { get; set; }

	protected TCollider(TColliderType type)
	{
		this.Type = type;
	}

	public new int CompareTo(TCollider other)
	{
		return base.CompareTo(other);
	}

	public TRectangle GetRectangle()
	{
		// The four bounds go straight to the float constructor, which stores them without swapping
		// min and max.
		return new TRectangle(MinX, MinY, MaxX, MaxY);
	}
}
