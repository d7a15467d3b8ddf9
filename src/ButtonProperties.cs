/// <summary>
/// One button or direction of a ControllerTick. It serves two purposes:
/// in a tick read from the keys (TPlayerController.TreatButton) it records the press, the hold
/// and the release of that key; in a tick parsed from an attack's input string
/// (TPlayerController.Move.ConvertBTN) it holds what that step asks for: a press ("x"), a release
/// ("~x"), a hold ("/x") or an exclusive press ("-x"), and the digits of the step as releaseTicks.
/// </summary>
public struct ButtonProperties
{
    #region Fields

    /// <summary>
    /// Keys: pressed on this tick. Step: asks for a press (a held direction also answers it).
    /// </summary>
    public bool pressFrame;

    /// <summary>
    /// Keys: released on this tick. Step: asks for a release.
    /// </summary>
    public bool releaseFrame;

    /// <summary>
    /// Step only: asks for the key to be held.
    /// </summary>
    public bool needHolding;

    /// <summary>
    /// Step only: no other key of the same group (directions or buttons) may be down.
    /// </summary>
    public bool needExclusivity;

    /// <summary>
    /// Keys: ticks the key has been held since its press, kept on the release tick. Step: the least
    /// number of ticks held that a release or hold asks for ("~30x", "/30x"); 0 asks for none.
    /// </summary>
    public int releaseTicks;

    /// <summary>
    /// Keys: down since a press that was seen.
    /// </summary>
    private bool holding;

    #endregion

    #region Key events

    /// <summary>
    /// The key went down on this tick: a new hold starts counting from 0.
    /// </summary>
    public void Press()
    {
        pressFrame   = true;
        releaseFrame = false;
        holding      = true;
        releaseTicks = 0;
    }

    /// <summary>
    /// The key went up on this tick: the ticks held stay readable on this tick.
    /// </summary>
    public void Release()
    {
        pressFrame   = false;
        releaseFrame = true;
        holding      = false;
    }

    /// <summary>
    /// The key stays down one more tick.
    /// </summary>
    public void Increment()
    {
        pressFrame   = false;
        releaseFrame = false;
        releaseTicks++;
    }

    /// <summary>
    /// The key is up and was not released on this tick: nothing is left of it.
    /// </summary>
    public void Reset()
    {
        this = default(ButtonProperties);
    }

    public bool IsHolding()
    {
        return holding;
    }

    #endregion
}
