/*
 * Rules and actions for a scripted fighter bot. Each rule's IsTrue checks the bot's fighter,
 * opponent, distance and power. Its Execute either queues inputs, dashes, jumps and attacks on the
 * bot or hands it a behaviour through SetBehaviour. Actions come from short strings (a
 * three-letter code, one skipped character, then parameters) and are parsed into an array that
 * TActionSequenceRule runs through bot.DoActionSequence. Every action offers Execute plus two
 * checks, CheckDoNextAction and CheckConditionEnd, which take the bot and read its state without
 * changing it.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class TBaseAction
{
    /// <summary>
    /// By default an action lets the sequence move on at once.
    /// </summary>
    public virtual bool CheckDoNextAction(TRuleBasedAI bot)
    {
        return true;
    }

    /// <summary>
    /// By default the end condition is never reached.
    /// </summary>
    public virtual bool CheckConditionEnd(TRuleBasedAI bot)
    {
        return false;
    }

    public virtual void Execute(TRuleBasedAI bot)
    {
    }

    /// <summary>
    /// The character at index 3 is skipped whatever it is, so "jmp:1;20" gives a jump action with
    /// "1;20". A string shorter than four characters makes Substring throw. An unknown code returns
    /// null, and ParseActions stores that null as it is.
    /// </summary>
    public static TBaseAction ParseAction(string rawAction)
    {
        var type = rawAction.Substring(0, 3);
        var param = rawAction.Substring(4);
        switch (type)
        {
            case "atk":
                return new TAttackAction(param);
            case "mov":
                return new TMoveAction(param);
            case "dsh":
                return new TDashAction(param);
            case "jmp":
                return new TJumpAction(param);
            case "wat":
                return new TWaitAction(param);
            default:
                return null;
        }
    }
}

public class TAttackAction : TBaseAction
{
    private readonly TAttackType attackType;

    public TAttackAction(string parameters)
    {
        attackType = Enum<TAttackType>.Parse(parameters);
    }

    /// <summary>
    /// A null AttackState means the fighter is not in an attack, so there is nothing to confirm.
    /// </summary>
    public override bool CheckDoNextAction(TRuleBasedAI bot)
    {
        if (bot.Player.CurrentState.AttackState == null)
            return false;
        // Moves on only once this very attack type has landed, not just any attack in progress.
        if (bot.Player.CurrentState.AttackState.HitConfirmed && bot.Player.CurrentState.AttackState.CurrentAttack.AttackType == attackType)
            return true;
        return false;
    }

    public override bool CheckConditionEnd(TRuleBasedAI bot)
    {
        // The first 4 counts of TimeOnCurrentBehaviour never end the action, even before the
        // attack has started.
        if (bot.TimeOnCurrentBehaviour < 4)
            return false;
        if (bot.Player.IsAttacking)
            return false;
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        bot.EnqueueAttack(attackType);
    }
}

public class TDashAction : TBaseAction
{
    /// <summary>
    /// The sign picks the direction (positive forward, negative backward) and a magnitude of 2
    /// passes true to EnqueueDash. Any value other than ±1 and ±2 queues nothing.
    /// </summary>
    private readonly int dashType;

    public TDashAction(string parameters)
    {
        dashType = int.Parse(parameters);
    }

    public override bool CheckDoNextAction(TRuleBasedAI bot)
    {
        if (bot.Player.IsDashing)
            return true;
        return false;
    }

    public override bool CheckConditionEnd(TRuleBasedAI bot)
    {
        if (bot.Player.IsDashing)
            return false;
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        switch (dashType)
        {
            case 1:
                bot.EnqueueDash(bot.Forward, false);
                break;
            case 2:
                bot.EnqueueDash(bot.Forward, true);
                break;
            case -1:
                bot.EnqueueDash(bot.Backward, false);
                break;
            case -2:
                bot.EnqueueDash(bot.Backward, true);
                break;
        }
    }
}

public class TJumpAction : TBaseAction
{
    /// <summary>
    /// The jump type's sign picks the direction and its magnitude the strength: 1 Weak, 2 Strong, 3
    /// Inpulse. Other values queue nothing.
    /// </summary>
    private readonly int jumpType;
    /// <summary>
    /// The time the fighter must have spent on the behaviour, while airborne, before the sequence
    /// moves on.
    /// </summary>
    private readonly int jumpDuration;

    public TJumpAction(string parameters)
    {
        // Parameters are "type;duration", e.g. "-2;15" is a strong backward jump that allows the
        // next action from 15 on. With no ';' the index 1 read throws.
        var jumpParams = parameters.Split(';');
        jumpType = int.Parse(jumpParams[0]);
        jumpDuration = int.Parse(jumpParams[1]);

    }

    public override bool CheckDoNextAction(TRuleBasedAI bot)
    {
        // Both conditions are needed: the jump must have left the ground and the minimum time must
        // have passed.
        if (bot.Player.IsOnTheAir() && bot.TimeOnCurrentBehaviour >= jumpDuration)
            return true;
        return false;
    }

    public override bool CheckConditionEnd(TRuleBasedAI bot)
    {
        if (bot.Player.IsOnTheAir())
            return false;
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        switch (jumpType)
        {
            case 1:
                bot.EnqueueJump(bot.Forward, TJumpType.Weak);
                break;
            case 2:
                bot.EnqueueJump(bot.Forward, TJumpType.Strong);
                break;
            case 3:
                bot.EnqueueJump(bot.Forward, TJumpType.Inpulse);
                break;
            case -1:
                bot.EnqueueJump(bot.Backward, TJumpType.Weak);
                break;
            case -2:
                bot.EnqueueJump(bot.Backward, TJumpType.Strong);
                break;
            case -3:
                bot.EnqueueJump(bot.Backward, TJumpType.Inpulse);
                break;
        }
    }
}

public class TMoveAction : TBaseAction
{
    /// <summary>
    /// The sign picks the direction and the magnitude the number of frames: -10 walks backward for
    /// 10. A value of 0 takes the backward branch with a count of 0.
    /// </summary>
    private readonly int moveFrames;

    public TMoveAction(string parameters)
    {
        moveFrames = int.Parse(parameters);
    }

    public override bool CheckDoNextAction(TRuleBasedAI bot)
    {
        if (bot.TimeOnCurrentBehaviour >= moveFrames)
            return true;
        return false;
    }

    public override bool CheckConditionEnd(TRuleBasedAI bot)
    {
        // Ends only when the fighter has stopped walking either way.
        if (bot.Player.IsMovingForward || bot.Player.IsMovingBackwards)
            return false;
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        if (moveFrames > 0)
            bot.EnqueueInput(bot.Forward, moveFrames);
        else
            bot.EnqueueInput(bot.Backward, Mathf.Abs(moveFrames));
    }
}

public class TWaitAction : TBaseAction
{
    /// <summary>
    /// The constructor always overwrites this default of 5.
    /// </summary>
    private readonly int duration = 5;

    public TWaitAction(string parameters)
    {
        duration = int.Parse(parameters);
    }

    public override bool CheckDoNextAction(TRuleBasedAI bot)
    {
        // Moves on only when the time equals the duration exactly, not on any later count.
        if (bot.TimeOnCurrentBehaviour == duration)
            return true;
        return false;
    }

    public override bool CheckConditionEnd(TRuleBasedAI bot)
    {
        // Ends only once the time has passed the duration, one count after the point at which
        // CheckDoNextAction is true.
        if (bot.TimeOnCurrentBehaviour <= duration)
            return false;
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        bot.EnqueueNone(duration);
    }
}


[Serializable]
public abstract class TBaseRule
{
    /// <summary>
    /// A null Name makes ToString fall back to the rule's type.
    /// </summary>
    public string Name { get; set; }
    public int Priority { get; set; }
    /// <summary>
    /// Defaults to 1 (the constructor).
    /// </summary>
    public float AcceptanceProbability { get; set; }

    protected TBaseRule()
    {
        Name = null;
        Priority = 0;
        AcceptanceProbability = 1.0f;
    }

    public virtual bool IsTrue(TRuleBasedAI bot)
    {
        return false;
    }

    public virtual void Execute(TRuleBasedAI bot)
    {
        // The base rule just queues one idle input.
        bot.EnqueueNone(1);
    }

    public override string ToString()
    {
        if (Name == null) return string.Format("({0}): {1}", Priority, GetType());
        return string.Format("({0}): {1}", Priority, Name);
    }
}

[Serializable]
public class TActionSequenceRule : TBaseRule
{
    /// <summary>
    /// Filled from the JSON key "Actions"; Actions stays null until ParseActions turns these
    /// strings into objects.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("Actions")]
    public string[] RawActions { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public TBaseAction[] Actions { get; set; }

    public int DistanceX { get; set; }
    public int DistanceY { get; set; }
    public int PowerAmount { get; set; }

    public void ParseActions()
    {
        // A null RawActions makes this throw, so the data must give an "Actions" list.
        Actions = new TBaseAction[RawActions.Length];
        for (var i = 0; i < RawActions.Length; i++)
        {
            Actions[i] = TBaseAction.ParseAction(RawActions[i]);
        }
    }

    public override bool IsTrue(TRuleBasedAI bot)
    {
        // Starts a sequence only from idle, with enough power, within range and against an
        // opponent still standing.
        if (!bot.Player.IsIdle) return false;
        if (bot.Player.CurrentState.Power < PowerAmount) return false;
        if (!bot.IsWithinRange(DistanceX, DistanceY)) return false;
        if (bot.Opponent.IsKnockedOut) return false;
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        // The lambda reads Actions when the bot runs it, so ParseActions must have been called by
        // then.
        bot.SetBehaviour(() => { bot.DoActionSequence(Actions); });
    }
}

[Serializable]
public class TAttackRule : TBaseRule
{
    public TAttackType Attack { get; set; }
    public int DistanceX { get; set; }
    public int DistanceY { get; set; }

    public bool DashFirst { get; set; }
    public bool CancellationOnly { get; set; }

    public int WaitBeforeAttacking { get; set; }

    public override bool IsTrue(TRuleBasedAI bot)
    {
        // Checked first, so the AttackParameters lookup further down finds this attack.
        if (bot.Player.Parameters.AttackParameters.ContainsKey(Attack) == false)
            return false;

        // A dash-in attack is only started from idle, since Execute queues the dash before the
        // attack.
        if (DashFirst && !bot.Player.IsIdle)
            return false;

        if (!bot.IsWithinRange(DistanceX, DistanceY) || !bot.CanAttack(Attack))
            return false;

        // Attack types after SuperAttacks (209) are treated as specials here and are not used on a
        // knocked-out opponent.
        if (Attack > TAttackType.SuperAttacks && bot.Opponent.IsKnockedOut) // special attacks conditions
            return false;

        // IsAttacking is tested first, so AttackState is only read while an attack is in progress.
        // The rule then fires only to cancel a hit that has landed.
        if (CancellationOnly && (!bot.Player.IsAttacking || !bot.Player.CurrentState.AttackState.HitConfirmed))
            return false;
        
        var attack = bot.Player.AttackParameters(Attack);
        // The attack's power is checked together with the current cancelation cost.
        if (!bot.Player.HasEnoughPower(attack.Power, bot.Player.CurrentCancelationCost)) return false;
        if (attack.RequiresWall && !bot.Player.IsOnTheWall()) return false;
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        // The queue runs in order: optional forward dash, the wait, the attack, then one idle
        // input.
        if (DashFirst)
        {
            bot.EnqueueDash(bot.Forward, false);
        }

        bot.EnqueueNone(WaitBeforeAttacking);
        bot.EnqueueAttack(Attack);
        bot.EnqueueNone(1);
    }

    public override string ToString()
    {
        if(Name == null)
        {
            // The "(Dashing)" mark appears only in the default text, never when a Name is set.
            string adjust = DashFirst ? "(Dashing)" : "";
            return string.Format("({0}): {1} {2}", Priority, Attack, adjust);
        }
        return string.Format("({0}): {1}", Priority, Name);
    }
}

[Serializable]
public class TAttackSequenceRule : TBaseRule
{
    public TAttackType[] Attacks { get; set; }
    public TPositionState State { get; set; }
    public int DistanceX { get; set; }
    public int DistanceY { get; set; }
    public int PowerAmount { get; set; }

    public TAttackSequenceRule()
    {
        // Without a State in the data, the rule applies only while on the ground.
        State = TPositionState.Ground;
    }

    public override bool IsTrue(TRuleBasedAI bot)
    {
        if (bot.Player.PositionState != State) return false;
        // A sequence never starts while the fighter is already attacking or being hit.
        if (bot.Player.IsAttacking || bot.Player.IsTakingDamage) return false;
        if (bot.Player.CurrentState.Power < PowerAmount) return false;
        if (!bot.IsWithinRange(DistanceX, DistanceY)) return false;
        if (bot.Opponent.IsKnockedOut) return false;
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        // bot.FindBestRule is passed as a method group, so AttackSequence can call it itself.
        bot.SetBehaviour(() => { bot.AttackSequence(Attacks, bot.FindBestRule); });
    }
}

[Serializable]
public class TDefenseRule : TBaseRule
{
    public float Distance { get; set; }
    public bool PreferDashing { get; set; }
    public bool DefendsProjectiles { get; set; }

    public override bool IsTrue(TRuleBasedAI bot)
    {
        // Without DefendsProjectiles the rule reacts to any opponent attack closer than Distance
        // on x. With it, the rule reacts only to the opponent's sparks.
        if (!DefendsProjectiles)
        {
            if (bot.Opponent.IsAttacking && bot.DistanceToOpponent.x < Distance)
                return true;
        }
        else
        {
            foreach (var spark in TSingleton<TSparks>.Instance.LivingSparks)
            {
                // Sparks owned by anyone but the opponent are skipped.
                if (spark.Owner != bot.Opponent) continue;
                // A spark counts only while one of its current colliders is an attack box and it
                // is within Distance of the fighter horizontally.
                if (spark.CurrentColliders.Any(x => x.IsAttackBox()) && Mathf.Abs(bot.Player.CurrentState.Position.x - spark.CurrentState.Position.x) < Distance)
                {
                    return true;
                }
            }

        }

        return false;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        // The back dash needs more than 120 to the back wall: at 100 only the blocking input is
        // queued.
        if (PreferDashing && bot.DistanceToBackWall > 120)
        {
            bot.EnqueueDash(bot.Backward, true);
        }
        
        var attackState = bot.Opponent.CurrentState.AttackState;
        // With no opponent attack state both comparisons are false, so the standing block is used.
        // A ducking attack or StrongDownwardAttack gets a crouching block (Down plus Backward) for
        // one input.
        if ( attackState?.CurrentAttack.PositionState == TPositionState.Ducking || attackState?.CurrentAttack.AttackType == TAttackType.StrongDownwardAttack )
        {
            bot.EnqueueInput(TInputKeys.Down | bot.Backward, 1);
        }
        else
        {
            bot.EnqueueInput(bot.Backward, 1);
        }
        
    }
}

[Serializable]
public class TEngageRule : TBaseRule
{
    /// <summary>
    /// Invalid is the default mode, and Execute queues nothing for it.
    /// </summary>
    public enum TEngageMode
    {
        Invalid,
        Run,
        Jump,
        JumpAndRun
    }

    public TEngageMode Mode { get; set; }
    public int DistanceX { get; set; }
    public int DistanceY { get; set; }

    public TEngageRule()
    {
        Mode = TEngageMode.Invalid;
        DistanceX = 0;
        DistanceY = 0;
    }

    public override bool IsTrue(TRuleBasedAI bot)
    {
        // Both distance components must be strictly below their limits.
        if (bot.DistanceToOpponent.x < DistanceX && bot.DistanceToOpponent.y < DistanceY)
            return true;
        return false;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        switch (Mode)
        {
            case TEngageMode.Run:
                // Running is a dash queued with true, followed by 12 forward inputs.
                bot.EnqueueDash(bot.Forward, true);
                bot.EnqueueInput(bot.Forward, 12);
                break;
            case TEngageMode.Jump:
                bot.EnqueueJump(bot.Forward, TJumpType.Strong);
                break;
            case TEngageMode.JumpAndRun:
                bot.EnqueueDash(bot.Forward, false);
                bot.EnqueueJump(bot.Forward, TJumpType.Strong);
                break;
        }
    }

    public override string ToString()
    {
        if(Name == null)
            return string.Format("({0}): Engage {1}", Priority, Mode);
        return string.Format("({0}): {1}", Priority, Name);
    }
}

[Serializable]
public class TGiveSpaceRule : TBaseRule
{
    public TPositionState OpponentState { get; set; }
    public int SafeDistance { get; set; }
    public int Duration { get; set; }

    public TGiveSpaceRule()
    {
        SafeDistance = 300;
        // 20 × 24 gives a default Duration of 480.
        Duration = 20 * 24;
    }

    public override bool IsTrue(TRuleBasedAI bot)
    {
        // Fires whenever the opponent is in OpponentState and this fighter is standing or walking.
        return bot.Opponent.PositionState == OpponentState && (bot.Player.IsStanding || bot.Player.IsWalking);
    }

    public override void Execute(TRuleBasedAI bot)
    {
        bot.SetBehaviour(() => { bot.GiveSpace(SafeDistance, Duration); });
    }

    public override string ToString()
    {
        if(Name == null)
            return string.Format("({0}): Giving space...", Priority);
        return string.Format("({0}): {1}", Priority, Name);
    }
}

[Serializable]
public class TMovementRule : TBaseRule
{
    public TInputKeys Move { get; set; }

    public override bool IsTrue(TRuleBasedAI bot)
    {
        // Always true, so this rule can always be chosen.
        return true;
    }

    public override void Execute(TRuleBasedAI bot)
    {
        TInputKeys direction;
        // The four relative keys become the bot's directions; any other key is queued unchanged.
        if (Move == TInputKeys.Forward) direction = bot.Forward;
        else if (Move == TInputKeys.Backward) direction = bot.Backward;
        else if (Move == TInputKeys.TowardsTheOpponent) direction = bot.TowardsOpponent;
        else if (Move == TInputKeys.OppositeToOpponent) direction = bot.OppositeToOpponent;
        else direction = Move;

        // Each movement is held for 25 inputs.
        bot.EnqueueInput(direction, 25);
    }

    public override string ToString()
    {
        if(Name == null)
            return string.Format("({0}): Moving {1}", Priority, Move);
        return string.Format("({0}): {1}", Priority, Name);
    }
}
