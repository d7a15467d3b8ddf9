/*
 * Rule-based AI that decides each time the key queue is empty. FindBestRule tests every rule
 * against the two fighters, keeps only the true rules with the highest priority, and runs one of
 * them at random for one frame. Attack rules start attacks through the attack buffer when the
 * fighters are within per-attack x and y distances. Canceling rules do the same, but only while an
 * attack is already in progress. Custom rules return a fixed key from a predicate, and generic
 * Forward/Backward flags in the result are combined with the facing-based direction key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Obsolete("A Hyrule foi substituída pela Kokiri, que é melhor e menos propensa a erros")]
public class THyruleAI : TBaseAI
{
    readonly List<Rule> rules;

    public THyruleAI(TPlayer player) : base("Hyrule AI", player)
    {
        this.SetBehaviour(this.FindBestRule);
        // Every attack type is listed, with null for those the fighter lacks, so a rule naming an
        // attack the fighter doesn't have never holds.
        var ap = Enum.GetValues(typeof(TAttackType)).Cast<TAttackType>().ToDictionary(t => t, t => player.Parameters.AttackParameters.GetValueOrDefault(t));

        // Arguments are x range, y range, attack and priority; the ranges are strict upper bounds
        // on the distances to the opponent, and a larger priority wins. The priority-1000 custom
        // rule presses Backward whenever the opponent attacks and outranks every other rule, while
        // the last rule is always true at priority 0, so at least one rule holds on every
        // decision.
        rules = new List<Rule>()
        {
            new AttackRule(50, 80, ap[TAttackType.WeakAttack], 250),
            new AttackRule(90, 80, ap[TAttackType.WeakForwardAttack], 50),
            new AttackRule(90, 80, ap[TAttackType.WeakDownwardAttack], 50),
            new AttackRule(110, 80, ap[TAttackType.StrongAttack], 150),
            new AttackRule(150, 80, ap[TAttackType.StrongForwardAttack], 150),
            new AttackRule(170, 80, ap[TAttackType.StrongDownwardAttack], 140),
            new AttackRule(60, 350, ap[TAttackType.WeakDownwardAirAttack], 50),
            new AttackRule(150, 280, ap[TAttackType.WeakAirAttack], 40),
            new AttackRule(150, 280, ap[TAttackType.StrongAirAttack], 40),
            new AttackRule(150, 350, ap[TAttackType.KnockedForwardAttack], 100),
            new AttackRule(150, 350, ap[TAttackType.KnockedBackwardAttack], 100),
            new CancelingRule(450, 200, ap[TAttackType.AlphaAttack], 250),
            new CancelingRule(450, 200, ap[TAttackType.AlphaForwardAttack], 250),
            new CancelingRule(100, 200, ap[TAttackType.AlphaDownwardAttack], 250),
            new CancelingRule(250, 300, ap[TAttackType.AlphaAirAttack], 250),
            new CancelingRule(450, 200, ap[TAttackType.AlphaForwardAirAttack], 250),
            new CancelingRule(40, 80, ap[TAttackType.ForwardGrapple], 250),
            new CancelingRule(40, 80, ap[TAttackType.ForwardAirGrapple], 250),
            new CancelingRule(40, 80, ap[TAttackType.BackwardGrapple], 250),
            new CancelingRule(450, 200, ap[TAttackType.BetaAttack], 200),
            new CancelingRule(60, 200, ap[TAttackType.SuperDownwardAttack], 400),
            new CancelingRule(120, 200, ap[TAttackType.SuperAttack], 400),
            new CancelingRule(300, 300, ap[TAttackType.SuperAirAttack], 400),
            new CancelingRule(100, 300, ap[TAttackType.SuperDownwardAirAttack], 450),
            new CustomRule(1000, TInputKeys.Backward, (p,o) => o.IsAttacking),
            new CustomRule(0, TInputKeys.Up | TInputKeys.Forward, (p,o) => p.DistanceToOpponnent < 250f ),
            new CustomRule(0,TInputKeys.Forward, (p,o) => true),
        };
    }

    public void FindBestRule()
    {
        // One pass keeps the best true rules: a rule equal to the current best joins the list, a
        // higher one replaces it, and a lower one is ignored. Example: with the opponent attacking
        // and WeakAttack in range, WeakAttack (250) joins first. The 1000 Backward rule then
        // clears and replaces it, and the later priority-0 rules are ignored.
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
            // Integer Random.Range excludes its maximum, so every tied rule is equally likely.
            var randomChoice = UnityEngine.Random.Range(0, validRules.Count);
            finalKey = validRules[randomChoice].Execute(this);
        }

        // Example: the Up|Forward rule, while facing forward, yields Up|Forward|Left; only one
        // generic flag is expanded, and Forward is checked first.
        if (finalKey.HasFlag(TInputKeys.Forward))
        {
            finalKey |= this.Forward;
        }
        else if (finalKey.HasFlag(TInputKeys.Backward))
        {
            finalKey |= this.Backward;
        }

        // Only one frame is queued, so the rules are tested again on the next frame.
        this.EnqueueInput(finalKey);
    }

    /// <summary>
    /// A priority, a truth test on the two fighters, and an action that yields this frame's key.
    /// </summary>
    abstract class Rule
    {
       

        public int Priority { get; }

        protected Rule(int priority)
        {
            Priority = priority;
        }

        public abstract bool IsTrue(TPlayer player, TPlayer opponent);

        /// <summary>
        /// Acts on the chosen rule and gives the key to press this frame.
        /// </summary>
        public abstract TInputKeys Execute(THyruleAI ai);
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

            // A null Attack marks an attack the fighter lacks and makes the rule false. Within
            // range, the cancel check matches TBaseAI.CanAttack: inside a cancel window, only a
            // hit-confirmed cancel listed in CancelableWith_HitConfirm counts.
            if (Attack != null && distance < DistanceX && player.DistanceToOpponnent_Y < DistanceY && player.CanAttack(Attack))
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

        public override TInputKeys Execute(THyruleAI ai)
        {
            // The attack starts through the attack buffer, so no key is pressed for it.
            ai.EnqueueInput(Attack);
            return TInputKeys.None;
        }
    }

    class CancelingRule : AttackRule
    {
        public CancelingRule(int dx, int dy, TAttackParameters ap, int priority) : base(dx, dy, ap, priority)
        {

        }

        public override bool IsTrue(TPlayer player, TPlayer opponent)
        {
            // Requiring IsAttacking first limits these attacks to follow-ups of an attack already
            // in progress.
            return player.IsAttacking && base.IsTrue(player, opponent);
        }
    }

    class CustomRule : Rule
    {
        public delegate bool CustomPredicate(TPlayer player, TPlayer opponent);

        CustomPredicate Logic { get; }

        TInputKeys Input { get; }

        /// <summary>
        /// Ignores distances; the rule's truth comes from the predicate, and its result is the
        /// fixed key, which may carry the generic Forward/Backward flags.
        /// </summary>
        public CustomRule(int priority, TInputKeys input, CustomPredicate predicate) : base(priority)
        {
            Input = input;
            Logic = predicate;
        }

        public override bool IsTrue(TPlayer player, TPlayer opponent)
        {
            return Logic(player, opponent);
        }

        public override TInputKeys Execute(THyruleAI ai)
        {
            return Input;
        }
    }
}
