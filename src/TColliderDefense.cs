/*
 * Defense-type collider with a defense kind, a counter kind and an auto-guard level.
 */
using System;

[Serializable]
public class TColliderDefense : TCollider
{
	public TColliderDefenseType DefenseType { get; set; }
	public TColliderCounterType CounterType { get; set; }
	public int AutoGuardLevel { get; set; }

	public TColliderDefense() : base(TColliderType.Defense)
	{
	}
}
