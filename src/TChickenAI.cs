/*
 * Keeps away from the opponent. It stays idle until the opponent comes within 200 units on x, then
 * backs off, dash-tapping if the opponent dashes or runs. Against a wall it wall-jumps over a
 * grounded opponent or runs forward under an airborne one.
 */
using UnityEngine;

public class TChickenAI : TBaseAI
{
    public TChickenAI(TPlayer player) : base("Chicken AI", player)
    {
        this.SetBehaviour(Idle);
    }

    private void Idle()
    {
        if (Player.IsIdle)
        {
            if (this.DistanceToOpponent.x <= 200f)
            {
                this.SetBehaviour(RunAway);
            }
        }
        else
        {
            this.EnqueueNone();
        }
    }

    private void RunAway()
    {
        if (this.Player.IsOnTheWall_NoDeadzone(0f))
        {
            if (!this.Opponent.IsOnTheAir(0f))
            {
                this.SetBehaviour(WallJump);
            }
            else
            {
                this.SetBehaviour(RunForward);
            }
        }
        else
        {
            if (this.Opponent.IsDashing || this.Opponent.IsRunning)
            {
                this.EnqueueDash(this.Backward);
            }
            else
            {
                this.EnqueueInput(this.Backward);
            }
        }

        // This check comes after the wall branch, so a far opponent sends the AI back to Idle even
        // on a frame that just chose WallJump or RunForward.
        if (DistanceToOpponent.x > 200f)
        {
            this.SetBehaviour(Idle);
        }
    }

    private void WallJump()
    {
        // Queues 13 frames: a crouch, 10 frames of Up, a back tap and a forward tap.
        this.EnqueueInput(TInputKeys.Down);
        this.EnqueueInput(TInputKeys.Up, 10);
        this.EnqueueInput(this.Backward);
        this.EnqueueInput(this.Forward);
        this.SetBehaviour(RunAway);
    }

    private void RunForward()
    {
        // Example: the first run at time 1 queues a three-frame dash. The next run comes at time 4
        // and walks forward one frame per run until time 40, then the AI returns to Idle.
        if (TimeOnCurrentBehaviour < 3)
        {
            EnqueueDash(Forward);
        }
        else if (TimeOnCurrentBehaviour < 40)
        {
            EnqueueInput(Forward);
        }
        else
        {
            this.SetBehaviour(Idle);
        }
    }
}
