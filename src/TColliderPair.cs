/*
 * Builds and checks pairs of touching colliders from two game elements; the collision step creates
 * them through Test and then consumes them. Test decides whether the two owners count as friendly
 * and orders the pair so the attacking or grappling collider sits in A. It then checks overlap in
 * world coordinates and returns NullPair on any miss. The guard checks later read the attack in A
 * against the defense in B, and Reversed swaps the sides when a receiver needs itself in B.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public struct TColliderPair
{
    /// <summary>
    /// A pair whose A collider is null, which IsNull reports. Test returns it whenever nothing
    /// collides.
    /// </summary>
    public static TColliderPair NullPair = new TColliderPair(new TTaggedCollider(null, null), new TTaggedCollider(null, null), false);

    public TTaggedCollider A, B;

    public bool IsBreakable;

    #region static stuff

    public static TColliderPair Test(TGameElement a, TCollider ac, TGameElement b, TCollider bc)
    {
        // Elements with the same owner start as friendly. Friendliness is dropped when either
        // state is not friendly, or when a player's attack box meets an element whose state is
        // breakable; that last case also sets the breakable flag. Only the first matching attack
        // branch is checked, so if a's box is a player's attack, the b side is not examined.
        var areFriendly = a.Owner == b.Owner;

        var appliesClashBecauseIsBreakable = false;
        if (areFriendly)
        {
            if (!a.CurrentState.IsFriendly || !b.CurrentState.IsFriendly)
                areFriendly = false;
            else if (ac.IsAttackBox() && a.IsPlayer)
            {
                if (b.CurrentState.IsBreakable)
                {
                    areFriendly = false;
                    appliesClashBecauseIsBreakable = true;
                }
            }
            else if (bc.IsAttackBox() && b.IsPlayer)
            {
                if (a.CurrentState.IsBreakable)
                {
                    areFriendly = false;
                    appliesClashBecauseIsBreakable = true;
                }
            }
        }

        // Compatibility is directional, so both orders are tried and the first match decides which
        // element becomes A. Attack against attack already matches in the first order, so a stays
        // in A.
        if (IsCompatible(ac, bc, areFriendly))
            return InternalTest(a, ac, b, bc, appliesClashBecauseIsBreakable);
        else if (IsCompatible(bc, ac, areFriendly))
            return InternalTest(b, bc, a, ac, appliesClashBecauseIsBreakable);

        return NullPair;
    }

    private static TColliderPair InternalTest(TGameElement a, TCollider ac, TGameElement b, TCollider bc, bool addBreakeable)
    {
        var rectA = ac.ToWorldCoordinates(a);
        var rectB = bc.ToWorldCoordinates(b);
        var intersect = TRectangle.Intersect(rectA, rectB);
        if (intersect)
            return new TColliderPair(new TTaggedCollider(ac, a), new TTaggedCollider(bc, b), addBreakeable);
        else
            return NullPair;
    }

    /// <summary>
    /// True when a may act on b: an unfriendly attack against a body, defense or attack box; an
    /// unfriendly grapple against a body box; or two event body boxes, which match even between
    /// friends.
    /// </summary>
    private static bool IsCompatible(TCollider a, TCollider b, bool isFriendly)
    {
        if (a.IsAttackBox() && !isFriendly)
        {
            if (b.IsBodyBox())
                return true;

            if (b.IsDefenseBox())
                return true;

            if (b.IsAttackBox())
                return true;
        }

        if (a.IsGrappleBox() && !isFriendly)
        {
            if (b.IsBodyBox())
                return true;
        }

        if (a.IsBodyBox() && a.BodyPart() == TColliderBodyPart.Event && b.IsBodyBox() && b.BodyPart() == TColliderBodyPart.Event)
        {
            return true;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Compares the Player of each side, not the Owner that Test uses.
    /// </summary>
    public bool IsFriendly { get { return A.Player == B.Player; } }
    public bool IsNull { get { return A.Collider == null; } }

    public TColliderPair(TTaggedCollider a, TTaggedCollider b, bool IsBreakable)
    {
        A = a;
        B = b;
        this.IsBreakable = IsBreakable;
    }

    public bool DefaultGuardCompatibility()
    {
        this.Assert(A.Collider.IsAttackBox(), "Tentando testar a compatibilidade da defesa sem ser contra um ataque");
        this.Assert(B.Collider.IsDefenseBox(), "Tentando testar a compatibilidade da defesa sem ter uma caixa de guard");
        this.Assert(A.Player.IsAttacking || A.Owner.IsSpark, "Tentando testar a compatibilidade da defesa contra um oponente que não tá atacando");
        this.Assert(B.Player.IsBlocking, "Tentando testar a compatibilidade da defesa sem estar defendendo");
        this.Assert(B.Collider.AsDefenseBox().DefenseType != TColliderDefenseType.AutoGuard, string.Format("Esse método só lida com defesas padrão: {0}", B.Collider.AsDefenseBox().DefenseType));

        if (A.Collider.Type == TColliderType.Attack)
        {
            var ataqueConflitante = (TColliderAttack)A.Collider;

            // The defender's posture picks which of the attack's defensible flags applies: air is
            // checked first, then ducking, and otherwise standing.
            if (B.Player.IsOnTheAir())
            {
                return ataqueConflitante.DefensableJumping;
            }
            else if (B.Player.IsDucking)
            {
                return ataqueConflitante.DefensableCrouching;
            }
            else
            {
                return ataqueConflitante.DefensableStanding;
            }
        }
        return false;
    }

    public bool AutoGuardCompatibility()
    {
        this.Assert(A.Collider.IsAttackBox(), "Tentando testar a compatibilidade da defesa sem ser contra um ataque");
        this.Assert(B.Collider.IsDefenseBox(), "Tentando testar a compatibilidade da defesa sem ter uma caixa de guard");
        this.Assert(A.Player.IsAttacking || A.Owner.IsSpark, "Tentando testar a compatibilidade da defesa contra um oponente que não tá atacando");
        this.Assert(B.Collider.AsDefenseBox().DefenseType == TColliderDefenseType.AutoGuard, string.Format("Esse método só lida com autoguard: {0}", B.Collider.AsDefenseBox().DefenseType));

        // Blocks when the guard level reaches the attack's priority: level 2 stops priority 2 but
        // not priority 3.
        var priorityOfAttack = A.Collider.AsAttackBox().Priority;
        return B.Collider.AsDefenseBox().AutoGuardLevel >= priorityOfAttack;
    }

    /// <summary>
    /// Swaps the sides and keeps the breakable flag, so the other element can appear in B.
    /// </summary>
    public TColliderPair Reversed()
    {
        return new TColliderPair(B, A, IsBreakable);
    }

    public override string ToString()
    {
        return string.Format("{0} x {1}", A.Collider.Type, B.Collider.Type);
    }
}
