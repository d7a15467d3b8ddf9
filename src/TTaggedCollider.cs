/*
 * Pairs a collider with the game element that owns it and stores a reference to the owner's
 * current animation at construction time. A null owner leaves Animation null, and later animation
 * changes on the owner are not reflected here.
 */
using System;

[Serializable]
public struct TTaggedCollider
{
    #region Properties 

    public TCollider Collider { get; }
    public TGameElement Owner { get; }

    public TAnimation Animation { get; }
    public int AnimationId => Animation.Id;

    public TPlayer Player => Owner.Owner;

    #endregion

    #region Constructors 

    public TTaggedCollider(TCollider collider, TGameElement owner)
    {
        this.Collider  = collider;
        this.Owner     = owner;
        this.Animation = owner?.CurrentState.CurrentAnimation;
    }

    #endregion

    public override string ToString()
    {
        return $"{Owner}'s {Collider.Type} box";
    }
}
