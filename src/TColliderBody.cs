/*
 * Body-type collider tagged with a body part.
 */
using System;

[Serializable]
public class TColliderBody : TCollider
{
	public TColliderBodyPart BodyPart { get; set; }

	public TColliderBody() : base(TColliderType.Body)
	{
	}
}
