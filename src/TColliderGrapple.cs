/*
 * Grapple-type attack box with its own target-state flags and a minimum distance; by default it
 * hits only standing targets.
 */
using System;

[Serializable]
public class TColliderGrapple : TColliderAttackBase
{
	public bool HitsStanding { get; set; }
	public bool HitsCrouching { get; set; }
	public bool HitsJumping { get; set; }
	public bool HitsKnockedOut { get; set; }

	public int MinimumDistance { get; set; }

	public TColliderGrapple() : base(TColliderType.Grapple)
	{
		this.HitsStanding = true;
	}
}
