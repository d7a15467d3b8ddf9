/*
 * Holds a fixed input until first hit, then adds Backward while it is being hit or the opponent
 * attacks, and goes back to the first state after 60 consecutive quiet frames.
 */
using UnityEngine;

public class TFirstHitAI : TSimpleInputAI
{
    private const int resetDuration = 60;
    private int resetCounter;

    public TFirstHitAI(TPlayer player, TInputKeys input, string name) : base(player, input, "First Hit " + name)
    {
        this.SetBehaviour(FirstHit);
    }

    protected void FirstHit()
    {
        if (Player.IsTakingDamage)
        {
            this.SetBehaviour(AfterHit);
            this.EnqueueInput(input | this.Backward);
        }
        else
        {
            this.EnqueueInput(input);
        }

    }

    protected void AfterHit()
    {
        if (Player.IsTakingDamage || Opponent.IsAttacking)
        {
            this.EnqueueInput(input | this.Backward);
            // Any hit or enemy attack restarts the 60-frame quiet count.
            resetCounter = 0;
        }
        else
        {
            resetCounter++;
            this.EnqueueInput(input);
            if (this.resetCounter == resetDuration)
            {
                this.SetBehaviour(FirstHit);
            }
        }
    }
}
