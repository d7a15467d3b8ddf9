/*
 * Solid-type collider whose overlap tolerance starts as Normal.
 */
using System;

[Serializable]
public class TColliderSolid : TCollider
{
	public enum TOverlapTolerance
	{
		Normal,
		Relaxed,
		Forced
	}

	public TOverlapTolerance Tolerance;

	public TColliderSolid() : base(TColliderType.Solid)
	{
	}
}
