/*
 * Holds a fixed input every frame and adds the OppositeToOpponent key flag on frames when the
 * opponent is attacking.
 */
using UnityEngine;

public class TBlockingAI : TSimpleInputAI
{
    public TBlockingAI(TPlayer player, TInputKeys input, string name) : base(player, input, "Block " + name)
    {
        this.SetBehaviour(BlockingBehaviour);
    }

    protected void BlockingBehaviour()
    {
        if (Opponent.IsAttacking)
        {
            this.EnqueueInput(input | TInputKeys.OppositeToOpponent);
        }
        else
        {
            this.EnqueueInput(input);
        }

    }
}
