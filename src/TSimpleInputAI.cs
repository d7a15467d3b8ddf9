/*
 * Presses one fixed key combination every frame; subclasses reuse the stored input and the name
 * suffix.
 */
using UnityEngine;

public class TSimpleInputAI : TBaseAI
{
    protected readonly TInputKeys input;

    public TSimpleInputAI(TPlayer player, TInputKeys input, string name) : base(name + " AI", player)
    {
        this.SetBehaviour(SimpleInputBehaviour);
        this.input = input;
    }

    protected void SimpleInputBehaviour()
    {
        this.EnqueueInput(input);
    }
}
