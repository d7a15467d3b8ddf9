/*
 * One sprite keyframe on an animation layer: sprite set and id, transform and offset. Offset packs
 * OffsetX and OffsetY into a TPoint and is not serialized itself. Layer defaults to M.
 */
using Newtonsoft.Json;
using System;

/// <summary>
/// A single layer of an animation.
/// </summary>
[Serializable]
public class TFrame : TKeyframe, IComparable<TFrame>
{
	public TAnimationLayer Layer;

	public int SpriteSet;
	public int SpriteId;
	public TAnimationTransform Transform;

	public float OffsetX;
	public float OffsetY;

	[JsonIgnore]
	public TPoint Offset { get => new TPoint(OffsetX, OffsetY); set { OffsetX = value.X; OffsetY = value.Y; } }

	public TFrame(TAnimationLayer layer = TAnimationLayer.M)
	{
		Layer = layer;
	}

	public new int CompareTo(TFrame other)
	{
		return base.CompareTo(other);
	}
}
