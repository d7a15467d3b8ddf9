using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Prototype of a simple 1v1 AI character.
/// </summary>
public class TBaptistAI : TBaseAI
{
    public TBaptistAI(TPlayer player) : base("Baptist AI", player)
    {
        // The bot starts idle; every behaviour below returns here when done.
        SetBehaviour(Idle);
    }

    protected void Idle()
    {
        // if we are fairly close to our beloved target (aka Player) ...
        if (DistanceToOpponent.x <= 175)
        {
            // if player attacks us, we better retaliate by blocking his attacks :p ...
            if (Opponent.IsAttacking)
            {
                SetBehaviour(Block);
            }
            else
            {
                // otherwise is time to engage the combat...
                SetBehaviour(Attack);
            }
        }
        // if far from him...
        else
        {
            // Once in a while we hop a little closer
            if (Opponent.IsIdle && Random.value > 0.85)
            {
                EnqueueInput(Forward, 1);
            }
        }
    }


    private void Attack()
    {
        // Special sequences need more than 1000 power and under 130 units; roughly 35% long combo,
        // 45% short combo, 20% a basic attack.
        if (Player.CurrentState.Power > 1000 && DistanceToOpponent.x < 130)
        {
            // special attacks!!
            var attackPick = Random.value;
            if (attackPick < 0.35)
            {
                SetBehaviour(() =>
                {
                    AttackSequence(new[]
                    {
                        TAttackType.WeakDownwardAttack, TAttackType.WeakAttack, TAttackType.WeakAttack,
                        TAttackType.WeakAttack, TAttackType.StrongAttack, TAttackType.StrongForwardAttack,
                        TAttackType.SuperAttack
                    }, Idle);
                });
            }
            else if (attackPick < 0.8)
            {
                SetBehaviour(() =>
                {
                    AttackSequence(new[]
                    {
                        TAttackType.StrongDownwardAttack, TAttackType.StrongBackwardAttack,
                        TAttackType.AlphaDownwardAttack
                    }, Idle);
                });
            }
            else
            {
                BasicAttack();
            }
        }
        else
        {
            // basic attacks
            if (Player.IsIdle)
            {
                BasicAttack();
            }

            // Returns to Idle as soon as no attack is running, so a basic attack lasts one
            // decision.
            if (!Player.IsAttacking)
            {
                SetBehaviour(Idle);
            }
        }
    }


    public void BasicAttack()
    {
        var attackPick = Random.value;
        if (attackPick < 0.25)
        {
            EnqueueAttack(TAttackType.StrongForwardAttack);
        }
        else if (attackPick < 0.75)
        {
            EnqueueAttack(TAttackType.StrongAttack);
        }
        else if(attackPick > 0.75)
        {
            EnqueueAttack(TAttackType.StrongDownwardAttack);
        }
    }


    public void Block()
    {
        // Keeps holding backward one frame at a time until the opponent goes idle.
        if (Opponent.IsIdle)
        {
            SetBehaviour(Idle);
        }
        else
        {
            EnqueueInput(Backward, 1);
        }
    }
}
