/*
 * Copies the opponent's current input every frame with the horizontal direction mirrored.
 */
using UnityEngine;

public class TMimickingAI : TBaseAI
{
    public TMimickingAI(TPlayer player) : base("Mimicking AI", player)
    {
        this.SetBehaviour(MimickBehaviour);
    }

    protected void MimickBehaviour()
    {
        // Left is assigned from whether the opponent held Right, and Right from Left; every other
        // flag is copied unchanged.
        var opponentInput = Opponent.Input.Current;
        var finalInput = opponentInput;

        //Joystick
        finalInput = finalInput.AssignFlag(TInputKeys.Left, opponentInput.HasFlag(TInputKeys.Right));
        finalInput = finalInput.AssignFlag(TInputKeys.Right, opponentInput.HasFlag(TInputKeys.Left));

        this.EnqueueInput(finalInput);
    }
}
