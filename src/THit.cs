/*
 * Describes one collision between two tagged colliders, with a hit type and a flag for which side
 * receives it. Predicates classify the type, and the geometry properties derive spark points from
 * the colliders' world-space rectangles. The damage type is read from the owner of collider A,
 * which is treated as the attacker. Hits sort by their type's enum value.
 */
using System;

using UnityEngine;

[Serializable]
public struct THit : IComparable<THit>
{
    #region Properties 

    public THitType Type { get; set; }
    public TColliderPair Pair { get; }

    public TTaggedCollider A => Pair.A;
    public TTaggedCollider B => Pair.B;

    /// <summary>
    /// The setter is private, so only the constructor and Reversed change which side is the
    /// receiver.
    /// </summary>
    public bool IsTheReceiver { get; private set; }

    #endregion

    #region Constructors 

    public THit(THitType type, TColliderPair pair, bool isTheReceiver)
    {
        this.Type     = type;
        this.Pair     = pair;
        IsTheReceiver = isTheReceiver;

        // Construction asserts a non-Invalid type and two different owners, since a collider
        // cannot hit its own owner.
        this.Assert(Type != THitType.Invalid, "Tentando criar um Hit inválido");
        this.Assert(
            A.Owner != B.Owner,
            "As referências dos colisores não podem ser as mesmas. Não existe auto colisão"
        );
    }

    #endregion

    #region Predicates 

    public bool IsValid   => Type != THitType.Invalid;
    public bool IsEvent   => Type == THitType.Event;
    public bool IsDefense => Type == THitType.Defense;
    public bool IsArmor => Type == THitType.Armor;
    public bool IsAutoguard     => Type == THitType.AutoGuard;
    public bool IsCounterGuard  => Type == THitType.CounterGuard;
    /// <summary>
    /// Head, Counter and Body all count as damage; IsDamageOnCounterBox narrows this to Counter
    /// alone.
    /// </summary>
    public bool IsDamage =>
        Type == THitType.Head || Type == THitType.Counter || Type == THitType.Body;
    public bool IsDamageOnCounterBox => Type == THitType.Counter;
    public bool IsClash              => Type == THitType.Clash;
    public bool IsGrapple            => Type == THitType.Grapple;

    #endregion

    #region Methods 

    /// <summary>
    /// The struct is copied by value and only the receiver flag is flipped; Pair, A and B keep
    /// their order.
    /// </summary>
    public THit Reversed()
    {
        var hit              = this;
        hit.IsTheReceiver = !hit.IsTheReceiver;

        return hit;
    }

    public Vector2 IntersectionCenter
    {
        get
        {
            var a = A.Collider.ToWorldCoordinates(A.Owner);
            var b = B.Collider.ToWorldCoordinates(B.Owner);

            return TRectangle.IntersectionRectangle(a, b).Center;
        }
    }

    public Vector2 IntersectionCenterExtruded
    {
        get
        {
            var b = B.Collider.ToWorldCoordinates(B.Owner);

            var origin = (TPoint) IntersectionCenter;
            // Shifts x by B's width toward the side B's centre lies on. For example, an
            // intersection x of 20, a B centre x of 10 and a width of 30 give -10.
            origin.X += b.Width * (b.Center.X < origin.X ? -1 : 1);

            return origin;
        }
    }

    public TDamageType GetDamageType()
    {
        // For a player attacker, the current attack's damage type is used, falling back to Normal
        // when no attack exists. Otherwise A's owner is cast to TSpark: super sparks give Super
        // and all others give Special.
        if (A.Owner.IsPlayer)
        {
            var atk = ((TPlayer) A.Owner).CurrentState.AttackState?.CurrentAttack;
            this.Assert(atk != null, "Se o dano foi do player, ele tem que estar atacando");

            return atk?.DamageType ?? TDamageType.Normal;
        }

        return ((TSpark) A.Owner).Parameters.IsSuper ? TDamageType.Super : TDamageType.Special;
    }

    #endregion

    #region Interface Implementations 

    /// <summary>
    /// Only Type takes part, so two hits of the same type compare as equal whatever their
    /// colliders.
    /// </summary>
    public int CompareTo(THit other)
    {
        return Type.CompareTo(other.Type);
    }

    public override string ToString()
    {
        switch (Type)
        {
            case THitType.Event: return "Event";
            case THitType.Defense: return "Defesa";
            case THitType.AutoGuard: return "AutoGuard";
            case THitType.Body:
            case THitType.Head:
            case THitType.Counter:
                return $"{Type} hit (Int: {A.Collider.AsAttackBox().GetIntensity})";
            case THitType.Clash: return "Choque de Ataques";
            case THitType.Grapple: return "Agarrão";
            case THitType.Armor: return "Armor";
        }

        // Types without a case, such as Invalid, CounterGuard and Breakable, fall through to this
        // text.
        return "Unkown";
    }

    #endregion
}
