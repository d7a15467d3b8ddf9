/// <summary>
/// Lives on the persistent "InputManager" object. Holds each fighter's TInputState and the
/// TInputProvider that plays for each side, and every fighting tick adds what the provider presses
/// to that fighter's keys.
/// A human has no provider (null): TPlayerController reads the human's keys itself from
/// KeybindManager's bindings into controllerStatus and Current. An opponent installed with
/// ChangeKeysProvider (TAISelector) plays through ProvideKeys.
/// Order within a tick: both TPlayerController.FixedUpdate (shift Previous, clear and rebuild
/// Current), then this FixedUpdate (add the provider's keys), then TPlayerSystem.FixedUpdate (the
/// state machines read Current).
/// </summary>
public class TInput : TSingleton<TInput>
{
    #region Fields

    /// <summary>
    /// The keys of TBehaviour.PlayerLocal and TBehaviour.PlayerRemote (TPlayer.Input).
    /// </summary>
    public static TInputState LocalPlayerInputs  = new TInputState();
    public static TInputState SecondPlayerInputs = new TInputState();

    private TInputProvider playerOneProvider;

    /// <summary>
    /// Who plays player two now.
    /// </summary>
    public TInputProvider playerTwoProvider;

    /// <summary>
    /// Player two's own keys, put back when the opponent is removed (TAISelector.OnDestroy): null,
    /// the human read through KeybindManager.
    /// </summary>
    public TInputProvider playerTwoBindings;

    #endregion

    #region Providers

    public void ChangeKeysProvider(bool isPlayerOne, TInputProvider provider)
    {
        if (isPlayerOne)
            playerOneProvider = provider;
        else
            playerTwoProvider = provider;
    }

    #endregion

    #region Tick

    /// <summary>
    /// Runs on the ticks the fighters step (TTime.HasChangedFrame, as TPlayerSystem), so a
    /// provider is asked once per fighter step.
    /// </summary>
    private void FixedUpdate()
    {
        if (!TTime.HasChangedFrame)
            return;

        Feed(TBehaviour.PlayerLocal, LocalPlayerInputs, playerOneProvider);
        Feed(TBehaviour.PlayerRemote, SecondPlayerInputs, playerTwoProvider);
    }

    /// <summary>
    /// Only while the fight runs: TPlayerController leaves Current empty or untouched otherwise,
    /// and an opponent must not act in the intro, the pause or after the KO.
    /// </summary>
    private void Feed(TPlayer player, TInputState state, TInputProvider provider)
    {
        if (provider == null || !TBehaviour.HasPlayers)
            return;
        if (TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Fighting)
            return;

        state.Current |= Resolve(provider.ProvideKeys(), player);
    }

    /// <summary>
    /// Turns the provider's keys into those the state machines read, as TPlayerController does for
    /// a human: Forward and Backward become Left or Right by the fighter's facing, and a single
    /// Left or Right also sets TowardsTheOpponent or OppositeToOpponent (the latter is what
    /// blocks).
    /// </summary>
    private static TInputKeys Resolve(TInputKeys keys, TPlayer player)
    {
        var facingLeft = player.CurrentState.IsFacingLeft;

        if (keys.HasFlag(TInputKeys.Forward))
            keys |= facingLeft ? TInputKeys.Left : TInputKeys.Right;
        else if (keys.HasFlag(TInputKeys.Backward))
            keys |= facingLeft ? TInputKeys.Right : TInputKeys.Left;

        var left  = keys.HasFlag(TInputKeys.Left);
        var right = keys.HasFlag(TInputKeys.Right);
        if (left != right)
            keys |= left == facingLeft ? TInputKeys.TowardsTheOpponent : TInputKeys.OppositeToOpponent;

        return keys;
    }

    #endregion
}
