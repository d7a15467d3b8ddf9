/// <summary>
/// The keys one fighter holds, as its state machines read them: this tick's keys and those of the
/// two ticks before. TPlayerController shifts them and builds Current each fighting tick (the
/// directions of a human, the training dummy's fixed keys), then TInput adds the keys of the
/// fighter's TInputProvider.
/// </summary>
public class TInputState
{
    #region Keys

    public TInputKeys Current;
    public TInputKeys Previous;
    public TInputKeys PreviousPrevious;

    #endregion

    #region Held this tick

    public bool Up => Current.HasFlag(TInputKeys.Up);
    public bool Down => Current.HasFlag(TInputKeys.Down);
    public bool Left => Current.HasFlag(TInputKeys.Left);
    public bool Right => Current.HasFlag(TInputKeys.Right);
    public bool Weak => Current.HasFlag(TInputKeys.Weak);
    public bool Strong => Current.HasFlag(TInputKeys.Strong);

    /// <summary>
    /// Holding away from the opponent, which is what blocks: TPlayerController and TInput set the
    /// flag from Left or Right and the fighter's facing.
    /// </summary>
    public bool OppositeToOpponent => Current.HasFlag(TInputKeys.OppositeToOpponent);

    #endregion

    #region Pressed this tick

    public bool PressedLeft => Pressed(TInputKeys.Left);
    public bool PressedRight => Pressed(TInputKeys.Right);
    public bool PressedDown => Pressed(TInputKeys.Down);

    /// <summary>
    /// Forward and backward follow the facing: towards the opponent is the way the fighter faces.
    /// </summary>
    public bool PressedForward => Pressed(TInputKeys.TowardsTheOpponent);
    public bool PressedBackward => Pressed(TInputKeys.OppositeToOpponent);

    /// <summary>
    /// Some attack key (Weak, Strong, Alfa, Beta, CounterAttack) is down now that was not down on
    /// the tick before.
    /// </summary>
    public bool PressedAnyAttackButton => (Current & ~Previous & TInputKeys.AllAttacks) != TInputKeys.None;

    /// <summary>
    /// Down on this tick and up on the one before.
    /// </summary>
    private bool Pressed(TInputKeys key)
    {
        return Current.HasFlag(key) && !Previous.HasFlag(key);
    }

    #endregion
}
