/*
 * Base for AIs that pick their behaviour from rules supplied by a subclass. The constructor starts
 * the AI in GiveSpace, which keeps away from the opponent and hands control to FindBestRule after
 * a set time. FindBestRule executes one top-priority rule. DoActionSequence steps through an
 * action array using iterator and returns to FindBestRule once an action's end condition holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class TRuleBasedAI : TBaseAI
{
    private TBaseRule selectedRule = null;

    private TBaseAction action = null;

    protected TRuleBasedAI(string name, TPlayer player) : base(name, player)
    {
        // Keeps a distance of 300 until TimeOnCurrentBehaviour exceeds 120.
        this.SetBehaviour(() => GiveSpace(300, 120));
    }

    protected abstract IEnumerable<TBaseRule> EnumerateRules();

    public void FindBestRule()
    {
        var validRules = new List<TBaseRule>();

        // Seleciona regras que podem ser cumpridas
        this.selectedRule = null;
        foreach (var rule in EnumerateRules())
        {
            // A rule qualifies when its condition holds and a random draw passes its acceptance
            // probability. Only the highest priority seen is kept. With qualifying priorities 2,
            // 5, 3, 5, the list ends with the two priority-5 rules.
            if (rule.IsTrue(this) && ((UnityEngine.Random.Range(0f, 1f) <= rule.AcceptanceProbability)))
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

        if (validRules.Count > 0)
        {
            //Executa regra de maior prioridade de modo aleatorio
            var randomChoice = UnityEngine.Random.Range(0, validRules.Count);

            selectedRule = validRules[randomChoice];
            selectedRule.Execute(this);
        }
    }

    public void GiveSpace(int safeDistance, int duration)
    {
        if (this.DistanceToOpponent.x > safeDistance)
        {
            // Beyond 1.3 times the safe distance (390 for 300), a draw under 0.04 queues a
            // back-then-forward feint, with an extra back step under 0.02. A draw from 0.04 to
            // 0.08 mirrors this, and 0.08 to 0.14 holds Down.
            if (this.DistanceToOpponent.x > 1.3f * safeDistance)
            {
                var rng = UnityEngine.Random.value;


                if (rng < 0.04f)
                {
                    // With integer Range, 9 + Range(-2, 2) yields 7 to 10.
                    EnqueueInput(this.Backward, 9 + UnityEngine.Random.Range(-2, 2));
                    EnqueueInput(this.Forward, 15 + UnityEngine.Random.Range(-4, 2));

                    if (rng < 0.02f)
                    {
                        EnqueueInput(this.Backward, 11 + UnityEngine.Random.Range(-6, 6));
                    }

                    EnqueueNone(4);
                }
                else if (rng > 0.04f && rng < 0.08f)
                {
                    EnqueueInput(this.Forward, 9 + UnityEngine.Random.Range(-2, 2));
                    EnqueueInput(this.Backward, 15 + UnityEngine.Random.Range(-4, 2));

                    if (rng < 0.06f)
                    {
                        EnqueueInput(this.Forward, 11 + UnityEngine.Random.Range(-8, 8));
                    }

                    EnqueueNone(4);
                }
                else if (rng > 0.08f && rng < 0.14f)
                {
                    EnqueueInput(TInputKeys.Down, 36 + UnityEngine.Random.Range(-12, 6));
                }
            }

            EnqueueNone(4);
        }
        else if (this.Player.IsOnTheWall_NoDeadzone(0))
        {
            if (!this.Opponent.IsOnTheAir(0))
            {
                EnqueueInput(TInputKeys.Down, 1);
                EnqueueInput(TInputKeys.Up, 10);
                EnqueueInput(this.Backward, 1);
                EnqueueInput(this.Forward, 5);
            }
            else
            {
                EnqueueDash(this.Forward, true);
                EnqueueInput(this.Forward, 40);
            }
        }
        else
        {
            if (this.Opponent.IsDashing || this.Opponent.IsRunning)
            {
                EnqueueDash(this.Backward, true);
                EnqueueNone(5);
            }
            else
            {
                EnqueueInput(this.Backward);
            }
        }

        if (this.TimeOnCurrentBehaviour > duration)
        {
            this.SetBehaviour(this.FindBestRule);
        }
    }

    public void DoActionSequence(TBaseAction[] actions)
    {
        if (iterator == 0)
        {
            this.action = actions[iterator];
            iterator += 1;
            this.action.Execute(this);
            UnityEngine.Debug.Log("Do action1?" + this.action);
        }

        // A failed step ends the sequence once the current action's end condition holds; resetting
        // iterator makes the next sequence start from its first action. Otherwise it waits one
        // empty input.
        if (iterator < actions.Length && this.action.CheckDoNextAction(this))
        {
            this.action = actions[iterator];
            iterator += 1;
            this.action.Execute(this);
            UnityEngine.Debug.Log("Do action2?" + this.action);
        }
        else
        {
            UnityEngine.Debug.Log("Do action3?" + this.action);
            //Ação não pode ser feita, reseta para fazer ataque em sequencia anterior
            if (this.action.CheckConditionEnd(this))
            {
                iterator = 0;
                this.SetBehaviour(this.FindBestRule);
            }
            else
            {
                EnqueueNone(1);
            }
        }
    }
    
}
