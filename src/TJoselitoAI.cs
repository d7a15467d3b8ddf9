/*
 * Waits until the opponent is within 180 units on x, then attacks for a limited number of frames
 * before waiting again.
 */
using UnityEngine;

public class TJoselitoAI : TBaseAI
{
    public TJoselitoAI(TPlayer player) : base("Joselito AI", player)
    {
        this.SetBehaviour(Waiting);
    }

    private void Waiting()
    {
        if (this.DistanceToOpponent.x <= 180f)
        {
            this.SetBehaviour(Attack);
        }
    }

    private void Attack()
    {
        // During its own BetaAttack it presses Beta again on a confirmed hit, followed by a
        // release frame; otherwise it waits one frame.
        if (Player.IsAttacking && Player.CurrentState.AttackState.CurrentAttack.AttackType == TAttackType.BetaAttack)
        {
            if (Player.CurrentState.AttackState.HitConfirmed)
            {
                EnqueueInput(TInputKeys.Beta);
                EnqueueInput(TInputKeys.None);
            }
            else
            {
                EnqueueInput(TInputKeys.None);
            }
        }
        else if (Opponent.IsAttacking)
        {
            // Backing off takes precedence over attacking while the opponent attacks.
            EnqueueInput(TInputKeys.Backward);
        }
        else if (Player.CurrentState.Power > 50f)
        {
            // Above 50 power, each run queues Down, Down and Down+Strong, adds Down+Alfa after 30
            // frames and Beta after 60, and returns to Waiting past 90. Example: a run at time 61
            // queues five frames.
            EnqueueInput(TInputKeys.Down);
            EnqueueInput(TInputKeys.Down);
            EnqueueInput(TInputKeys.Down | TInputKeys.Strong);
            if (TimeOnCurrentBehaviour > 30)
            {
                EnqueueInput(TInputKeys.Down | TInputKeys.Alfa);
            }
            if (TimeOnCurrentBehaviour > 60)
            {
                EnqueueInput(TInputKeys.Beta);
            }
            if (TimeOnCurrentBehaviour > 90)
            {
                this.SetBehaviour(Waiting);
            }
        }
        else
        {
            // Random.value splits the choice at about 5% forward weak, 20% strong, 30% down weak
            // and 45% weak, each held 5 frames; after 30 frames the AI returns to Waiting.
            float attackPick = Random.value;
            if (attackPick > 0.95)
            {
                EnqueueInput(this.Forward | TInputKeys.Weak, 5);
            }
            else if (attackPick > 0.75)
            {
                EnqueueInput(TInputKeys.Strong, 5);
            }
            else if (attackPick > 0.45)
            {
                EnqueueInput(TInputKeys.Down | TInputKeys.Weak, 5);
            }
            else
            {
                EnqueueInput(TInputKeys.Weak, 5);
            }

            if (TimeOnCurrentBehaviour > 30)
            {
                this.SetBehaviour(Waiting);
            }
        }
    }
}
