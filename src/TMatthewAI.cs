/*
 * Uses the same priority-based rule selection as THyruleAI, except that a chosen rule returns a
 * key through ResultFunction instead of starting an attack directly. The default result is the
 * Strong key, and only CustomRule overrides it. The list built in the constructor holds no rules,
 * so each decision queues a single None frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TMatthewAI : TBaseAI
{
    readonly List<Rule> rules;

    public TMatthewAI(TPlayer player) : base("Matthew AI", player)
    {
        this.SetBehaviour(this.FindBestRule);
        var ap = player.Parameters.AttackParameters;

        rules = new List<Rule>()
        {
        
        };
    }

    public void FindBestRule()
    {
        // One pass keeps the true rules with the highest priority seen: an equal rule joins, a
        // higher one replaces, and a lower one is dropped. Example: true rules with priorities
        // 100, 300, 300 and 50, in that order, leave the two 300 rules.
        var validRules = new List<Rule>();

        // Seleciona regras que podem ser cumpridas
        foreach (var rule in rules)
        {
            if (rule.IsTrue(this.Player, this.Opponent))
            {
                if (!validRules.Any() || rule.Priority == validRules[0].Priority)
                {
                    validRules.Add(rule);
                }
                else if (rule.Priority > validRules[0].Priority)
                {
                    validRules.Clear();
                    validRules.Add(rule);
                }
            }
        }

        TInputKeys finalKey;

        // Executa regra de maior prioridade
        if (validRules.Any() == false)
        {
            finalKey = TInputKeys.None;
        }
        else
        {
            // Each tied rule is equally likely, since the integer Random.Range excludes Count.
            var randomChoice = UnityEngine.Random.Range(0, validRules.Count);
            finalKey = validRules[randomChoice].ResultFunction();
        }

        // If both generic flags are present, Forward wins; the matching facing-based Left/Right
        // key is added.
        if (finalKey.HasFlag(TInputKeys.Forward))
        {
            finalKey |= this.Forward;
        }
        else if (finalKey.HasFlag(TInputKeys.Backward))
        {
            finalKey |= this.Backward;
        }

        this.EnqueueInput(finalKey);
    }

    abstract class Rule
    {
       

        public int Priority { get; }

        protected Rule(int priority)
        {
            Priority = priority;
        }

        public abstract bool IsTrue(TPlayer player, TPlayer opponent);

        /// <summary>
        /// AttackRule does not override this, so a true attack rule presses the Strong key whatever
        /// its attack is.
        /// </summary>
        public virtual TInputKeys ResultFunction()
        {
            return TInputKeys.Strong;
        }
    }

    class AttackRule : Rule
    {
        int DistanceX { get; }
        int DistanceY { get; }
        TAttackParameters Attack { get; }

        public AttackRule(int dx, int dy, TAttackParameters ap, int priority) : base(priority)
        {
            this.DistanceX = dx;
            this.DistanceY = dy;
            this.Attack = ap;
        }

        public override bool IsTrue(TPlayer player, TPlayer opponent)
        {
            float distance = player.DistanceToOpponnent;

            // Distances are strict upper bounds; inside a cancel window, a hit must be confirmed
            // and the attack must list the current one in CancelableWith_HitConfirm.
            if (distance < DistanceX && player.DistanceToOpponnent_Y < DistanceY && player.CanAttack(Attack))
            {
                if (player.IsAttacking && player.CurrentState.AttackState.CanCancel())
                {
                    if (player.CurrentState.AttackState.HitConfirmed && Attack.CancelableWith_HitConfirm.Contains(player.CurrentState.AttackState.CurrentAttack.AttackType))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }
    }

    class CancelingRule : AttackRule
    {
        public CancelingRule(int dx, int dy, TAttackParameters ap, int priority) : base(dx, dy, ap, priority)
        {

        }

        public override bool IsTrue(TPlayer player, TPlayer opponent)
        {
            // True only while the player is already attacking.
            return player.IsAttacking && base.IsTrue(player, opponent);
        }
    }

    class CustomRule : Rule
    {
        public delegate bool CustomPredicate(TPlayer player, TPlayer opponent);

        CustomPredicate Logic { get; }

        TInputKeys Input { get; }

        public CustomRule(int priority, TInputKeys input, CustomPredicate predicate) : base(priority)
        {
            Input = input;
            Logic = predicate;
        }

        public override bool IsTrue(TPlayer player, TPlayer opponent)
        {
            return Logic(player, opponent);
        }

        public override TInputKeys ResultFunction()
        {
            return Input;
        }
    }
}
