using System.Linq;

/// <summary>
/// The state of one player's controls on one tick, or one step of an attack's input string
/// ("D,DF,F+x" gives three steps). Directions: U, D, B (away from the opponent), F (towards it),
/// and the raw L and R; buttons: a, b, c, x, y, z and s. A tick read from the keys is matched
/// against a step with CheckDirection and CheckButton.
/// </summary>
public class ControllerTick
{
    #region Fields

    public ButtonProperties U;
    public ButtonProperties D;
    public ButtonProperties B;
    public ButtonProperties F;
    public ButtonProperties L;
    public ButtonProperties R;
    public ButtonProperties a;
    public ButtonProperties b;
    public ButtonProperties c;
    public ButtonProperties x;
    public ButtonProperties y;
    public ButtonProperties z;
    public ButtonProperties s;

    #endregion

    #region State

    public void Clear()
    {
        U = default(ButtonProperties);
        D = default(ButtonProperties);
        B = default(ButtonProperties);
        F = default(ButtonProperties);
        L = default(ButtonProperties);
        R = default(ButtonProperties);
        a = default(ButtonProperties);
        b = default(ButtonProperties);
        c = default(ButtonProperties);
        x = default(ButtonProperties);
        y = default(ButtonProperties);
        z = default(ButtonProperties);
        s = default(ButtonProperties);
    }

    /// <summary>
    /// The fields are structs, so the copy shares nothing with this tick.
    /// </summary>
    public ControllerTick Clone()
    {
        return (ControllerTick)MemberwiseClone();
    }

    /// <summary>
    /// Something happened on this tick (a press or a release), or the step asks for something.
    /// A key merely held since an earlier tick does not count.
    /// </summary>
    public bool ContainsAny()
    {
        return ContainsDirection() || ContainsButton() || IsSet(L) || IsSet(R);
    }

    public bool ContainsDirection()
    {
        return IsSet(U) || IsSet(D) || IsSet(B) || IsSet(F);
    }

    public bool ContainsButton()
    {
        return IsSet(a) || IsSet(b) || IsSet(c) || IsSet(x) || IsSet(y) || IsSet(z) || IsSet(s);
    }

    #endregion

    #region Matching

    /// <summary>
    /// Whether the directions of this tick answer those of the step. A direction held since an
    /// earlier tick answers a press, so "D,DF,F+x" can be rolled.
    /// </summary>
    public bool CheckDirection(ControllerTick step)
    {
        var exclusive = step.U.needExclusivity || step.D.needExclusivity || step.B.needExclusivity || step.F.needExclusivity;
        return Matches(U, step.U, true, exclusive) &&
               Matches(D, step.D, true, exclusive) &&
               Matches(B, step.B, true, exclusive) &&
               Matches(F, step.F, true, exclusive);
    }

    /// <summary>
    /// Whether the buttons of this tick answer those of the step. A button must be pressed on this
    /// very tick to answer a press.
    /// </summary>
    public bool CheckButton(ControllerTick step)
    {
        var exclusive = step.a.needExclusivity || step.b.needExclusivity || step.c.needExclusivity || step.x.needExclusivity ||
                        step.y.needExclusivity || step.z.needExclusivity || step.s.needExclusivity;
        return Matches(a, step.a, false, exclusive) &&
               Matches(b, step.b, false, exclusive) &&
               Matches(c, step.c, false, exclusive) &&
               Matches(x, step.x, false, exclusive) &&
               Matches(y, step.y, false, exclusive) &&
               Matches(z, step.z, false, exclusive) &&
               Matches(s, step.s, false, exclusive);
    }

    /// <summary>
    /// Whether the keys named by the transition's input are held on this tick. The last step of
    /// each input variant is checked, and the transition holds when one variant does.
    /// release = false (hold transitions): every key of the step is held, each for at least the
    /// step's releaseTicks. release = true (release transitions): any key of the step is still
    /// held, so the release counts only once all of them are up.
    /// </summary>
    public bool IsHolding(TAttackTransition_Input input, bool release)
    {
        var move = new TPlayerController.Move(input);
        foreach (var steps in move.inputs.Where(l => l.Count > 0))
        {
            var step = steps.Last();
            if (release ? HoldsAny(step) : HoldsAll(step))
                return true;
        }
        return false;
    }

    private bool HoldsAll(ControllerTick step)
    {
        return step.ContainsAny() &&
               Holds(U, step.U) && Holds(D, step.D) && Holds(B, step.B) && Holds(F, step.F) &&
               Holds(a, step.a) && Holds(b, step.b) && Holds(c, step.c) && Holds(x, step.x) &&
               Holds(y, step.y) && Holds(z, step.z) && Holds(s, step.s);
    }

    private bool HoldsAny(ControllerTick step)
    {
        return (IsSet(step.U) && U.IsHolding()) || (IsSet(step.D) && D.IsHolding()) ||
               (IsSet(step.B) && B.IsHolding()) || (IsSet(step.F) && F.IsHolding()) ||
               (IsSet(step.a) && a.IsHolding()) || (IsSet(step.b) && b.IsHolding()) ||
               (IsSet(step.c) && c.IsHolding()) || (IsSet(step.x) && x.IsHolding()) ||
               (IsSet(step.y) && y.IsHolding()) || (IsSet(step.z) && z.IsHolding()) ||
               (IsSet(step.s) && s.IsHolding());
    }

    /// <summary>
    /// A key the step does not name holds trivially.
    /// </summary>
    private static bool Holds(ButtonProperties key, ButtonProperties wanted)
    {
        return !IsSet(wanted) || (key.IsHolding() && key.releaseTicks >= wanted.releaseTicks);
    }

    /// <summary>
    /// A press or a release on a tick (a bare hold is not set); a press, a release or a hold asked
    /// by a step.
    /// </summary>
    private static bool IsSet(ButtonProperties key)
    {
        return key.pressFrame || key.releaseFrame || key.needHolding;
    }

    private static bool IsDown(ButtonProperties key)
    {
        return key.pressFrame || key.releaseFrame || key.IsHolding();
    }

    /// <summary>
    /// How a key of this tick answers the same key of a step. A key the step does not name is
    /// free, unless the step is exclusive: then it must be up.
    /// </summary>
    private static bool Matches(ButtonProperties key, ButtonProperties wanted, bool isDirection, bool exclusive)
    {
        if (wanted.releaseFrame)
            return key.releaseFrame && key.releaseTicks >= wanted.releaseTicks;
        if (wanted.needHolding)
            return key.IsHolding() && key.releaseTicks >= wanted.releaseTicks;
        if (wanted.pressFrame)
            return key.pressFrame || (isDirection && key.IsHolding());
        return !exclusive || !IsDown(key);
    }

    #endregion

    #region Equality

    /// <summary>
    /// Two ticks are equal when every key has the same flags and tick count (the hold itself is
    /// not compared, so a tick read from the keys can equal a parsed step).
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as ControllerTick;
        return !ReferenceEquals(other, null) &&
               Same(U, other.U) && Same(D, other.D) && Same(B, other.B) && Same(F, other.F) &&
               Same(L, other.L) && Same(R, other.R) && Same(a, other.a) && Same(b, other.b) &&
               Same(c, other.c) && Same(x, other.x) && Same(y, other.y) && Same(z, other.z) &&
               Same(s, other.s);
    }

    public override int GetHashCode()
    {
        var hash = 0;
        foreach (var key in new[] { U, D, B, F, L, R, a, b, c, x, y, z, s })
        {
            hash = hash * 31 + (key.pressFrame ? 1 : 0) + (key.releaseFrame ? 2 : 0) + (key.needHolding ? 4 : 0) +
                   (key.needExclusivity ? 8 : 0) + key.releaseTicks * 16;
        }
        return hash;
    }

    public static bool operator ==(ControllerTick left, ControllerTick right)
    {
        if (ReferenceEquals(left, right))
            return true;
        if (ReferenceEquals(left, null))
            return false;
        return left.Equals(right);
    }

    public static bool operator !=(ControllerTick left, ControllerTick right)
    {
        return !(left == right);
    }

    private static bool Same(ButtonProperties one, ButtonProperties other)
    {
        return one.pressFrame      == other.pressFrame &&
               one.releaseFrame    == other.releaseFrame &&
               one.needHolding     == other.needHolding &&
               one.needExclusivity == other.needExclusivity &&
               one.releaseTicks    == other.releaseTicks;
    }

    #endregion
}
