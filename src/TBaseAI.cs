/*
 * Drives AI input one frame at a time. Each frame, ProvideKeys refreshes the distance and
 * direction keys from the fighters' positions, advances the behaviour timer, and lets Reason run
 * the current behaviour delegate. It then pops one entry from a key queue. Behaviours are subclass
 * methods installed with SetBehaviour, and they queue one key set per future frame through the
 * Enqueue helpers. Attacks given as TAttackParameters skip the queue and switch the attack state
 * machine at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public abstract class TBaseAI : TInputProvider
{
    public string Name { get; }

    public TBehaviourFunction Behaviour { get; private set; }

    /// <summary>
    /// Counts ProvideKeys calls since the last SetBehaviour, including frames spent draining queued
    /// keys, not only the frames on which the behaviour ran.
    /// </summary>
    public int TimeOnCurrentBehaviour { get; private set; }

    public TPlayer Player { get; set; }

    public TPlayer Opponent
    {
        get { return Player.Opponent; }
    }

    public List<THit> Collisions
    {
        get { return Player.CurrentState2.Collisions; }
    }

    public TGameParameters GameParameters
    {
        get { return TAssets.GetGameParameters(); }
    }

    public bool IsLocal
    {
        get { return Player.IsLocal; }
    }

    public Vector2 DistanceToOpponent { get; private set; }
    public float DistanceToBackWall { get; private set; }

    /// <summary>
    /// Forward/Backward follow the player's facing and TowardsOpponent/OppositeToOpponent follow
    /// where the opponent is; each pair is recomputed every frame as a Left/Right key.
    /// </summary>
    public TInputKeys Forward { get; private set; }

    public TInputKeys Backward { get; private set; }

    public TInputKeys TowardsOpponent { get; private set; }

    public TInputKeys OppositeToOpponent { get; private set; }

    /// <summary>
    /// Holds one entry per frame; when it is empty, ProvideKeys returns None for that frame and the
    /// behaviour is asked again.
    /// </summary>
    private readonly Queue<TInputKeys> nextKeyPresses;

    protected int iterator;

    public delegate void TBehaviourFunction();

    protected TBaseAI(string name, TPlayer player)
    {
        this.Name = name;
        this.Player = player;
        this.nextKeyPresses = new Queue<TInputKeys>();
        this.iterator = 0;
    }

    protected virtual void Reason()
    {
        // A nonempty queue means an earlier decision is still playing out, so the behaviour is not
        // run again until it drains; it is also skipped while either fighter is dead.
        if (this.nextKeyPresses.Count > 0)
            return;

		if (this.Player.IsDead || this.Opponent.IsDead)
			return;

        this.Behaviour();
    }

    /// <summary>
    /// Atualiza o estado atual do comportamento do inimigo.
    /// </summary>
    /// <param name="newBehaviour">Comportamento novo</param>
    public void SetBehaviour(TBehaviourFunction newBehaviour)
    {
        this.Behaviour = newBehaviour;
        // Restarting the timer and the sequence index lets the new behaviour count
        // TimeOnCurrentBehaviour and iterator from zero.
        this.TimeOnCurrentBehaviour = 0;
        this.iterator = 0;
    }

    /// <summary>
    /// Aperta um botão por n frames.
    /// </summary>
    /// <param name="keys">Botões a serem apertados</param>
    /// <param name="n">Quantidade de frames que o botão será apertado</param>
    public void EnqueueInput(TInputKeys keys, int n = 1)
    {
        for (int i = 0; i < n; i++)
        {
            this.nextKeyPresses.Enqueue(keys);
        }
    }

    public void EnqueueInput(TAttackParameters attack, int n = 1)
    {
        // Asks the player's controller for the state the attack buffer yields for this attack and
        // switches the attack state machine to it immediately, so nothing is queued and this
        // frame's key is unaffected.
        var newState = this.Player.Controller.AttackBuffer(attack);
         
        this.Player.CurrentState2.attackStateMachine.ChangeState(newState, "WhenAttacking", attack.AttackType, false);
    }

    /// <summary>
    /// Não aperta nada por n frames.
    /// </summary>
    /// <param name="n">Quantidade de frames sem apertar nada.</param>
    public void EnqueueNone(int n = 1)
    {
        this.EnqueueInput(TInputKeys.None, n);
    }

    public void EnqueueDash(TInputKeys direction, bool useStrongDash = false)
    {
        // Press, release, press makes a double tap of the direction over three frames; the strong
        // variant then holds the direction four frames more, seven frames in all.
        nextKeyPresses.Enqueue(direction);
        nextKeyPresses.Enqueue(TInputKeys.None);
        nextKeyPresses.Enqueue(direction);

        if (useStrongDash)
        {
            nextKeyPresses.Enqueue(direction);
            nextKeyPresses.Enqueue(direction);
            nextKeyPresses.Enqueue(direction);
            nextKeyPresses.Enqueue(direction);
        }
    }

    public void EnqueueJump(TInputKeys direction, TJumpType jumpType = TJumpType.Weak)
    {
        // Frames queued: Weak gives 3 (direction plus Up), Strong gives 3+5=8, and Inpulse first
        // adds Down and None for 2+3+5=10.
        if (jumpType == TJumpType.Inpulse)
        {
            EnqueueInput(TInputKeys.Down);
            EnqueueInput(TInputKeys.None);
        }

        EnqueueInput(direction | TInputKeys.Up, 3);

        if (jumpType != TJumpType.Weak)
        {
            EnqueueInput(direction, 5);
        }
    }

    public void EnqueueAttack(TAttackType attack)
    {

        // A missing attack only logs a warning; otherwise the attack starts through the attack
        // buffer.
        if (!Player.Parameters.AttackParameters.ContainsKey(attack))
        {
            TGlobalExtensions.LogWarning(this, $"O personagem '{Player.Character}' não possui o ataque '{attack}'");
            return;
        }

        var parameters = Player.Parameters.AttackParameters[attack];
        this.EnqueueInput(parameters);
    }

    /// <summary>
    /// Executa uma sequência predefinida de ataques do personagem.
    /// </summary>
    /// <param name="attacks">Sequencia de ataques</param>
    /// <param name="returnState">Estado a ser retornado após a sequência de ataques</param>
    public void AttackSequence(TAttackType[] attacks, TBehaviourFunction returnState)
    {
        // Runs as the behaviour on successive frames, with iterator as the index of the next
        // attack. Example with [A, B]: the first call starts A and sets iterator to 1. While A has
        // not confirmed a hit, each call queues one None frame. Once the hit is confirmed and A is
        // still the current attack, B starts and iterator becomes 2. When the player stops
        // attacking, iterator is reset and returnState takes over.
        if (iterator == 0)
        {
            var parameters = this.Player.Parameters.AttackParameters[attacks[iterator]];
            EnqueueInput(parameters);
            iterator += 1;
        }
        else if (Player.IsAttacking)
        {

            if (!Player.CurrentState.AttackState.HitConfirmed)
            {
                this.EnqueueNone();
            }
            else if (iterator < attacks.Length && Player.CurrentState.AttackState.CurrentAttack.AttackType == attacks[iterator - 1])
            {
                var parameters = this.Player.Parameters.AttackParameters[attacks[iterator]];
                EnqueueInput(parameters);
                iterator += 1;
            }
        }
        else
        {
            this.iterator = 0;
            // Behaviour is assigned directly rather than through SetBehaviour, so
            // TimeOnCurrentBehaviour keeps counting.
            this.Behaviour = returnState;
        }
        
    }

    /// <summary>
    /// Realiza uma avaliação se o personagem possui gana suficiente para atacar.
    /// </summary>
    /// <param name="attack">Tipo de ataque</param>
    public bool HasEnoughGana(TAttackType attack)
    {
        var parameters = this.Player.Parameters.AttackParameters[attack];
        return this.Player.HasEnoughPower(parameters.Power);
    }

    public bool HasEnoughGanaSequence(TAttackType[] attacks)
    {
        var enoughResult = true;
        foreach (TAttackType t in attacks)
        {
            var parameters = this.Player.Parameters.AttackParameters[t];
            // Each attack's Power is checked against the player on its own and the results are
            // ANDed; the costs are not added together.
            enoughResult = (enoughResult && this.Player.HasEnoughPower(parameters.Power));
        }
        return enoughResult;
    }

    /// <summary>
    /// Verifica se a distância em relação ao oponente está abaixo das máximas.
    /// </summary>
    /// <param name="maximumDistanceX">Distância máxima em X</param>
    /// <param name="maximumDistanceY">Distância máxima em Y</param>
    public bool IsWithinRange(int maximumDistanceX, int maximumDistanceY)
    {
        return
            Player.DistanceToOpponnent <= maximumDistanceX &&
            Player.DistanceToOpponnent_Y <= maximumDistanceY;
    }

    /// <summary>
    /// Verifica se o personagem pode realizar um ataque do seu cast em questão.
    /// </summary>
    /// <param name="attack">Tipo de Ataque</param>
    public bool CanAttack(TAttackType attack)
    {
        if (this.Player.Parameters.AttackParameters.ContainsKey(attack))
        {
            var ap = this.Player.Parameters.AttackParameters[attack];

            return this.CanAttack(ap);
        }
        else
        {
            // An attack the character lacks fails the assertion and counts as unavailable.
            TGlobalExtensions.Assert(this, false, "Tentando utilizar um ataque que o personagem não tem!");
            return false;
        }
    }

    public bool CanAttack(TAttackParameters ap)
    {
        if (Player.CanAttack(ap))
        {
            // Inside a cancelable attack, the new attack is allowed only after a confirmed hit and
            // only if the current attack is in its CancelableWith_HitConfirm list; in any other
            // state, Player.CanAttack alone decides.
            if (Player.IsAttacking && Player.CurrentState.AttackState.CanCancel())
            {
                if (Player.CurrentState.AttackState.HitConfirmed && ap.CancelableWith_HitConfirm.Contains(Player.CurrentState.AttackState.CurrentAttack.AttackType))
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

    /// <summary>
    /// Função que retorna o que os comandos do AI serão neste frame.
    /// </summary>
    public TInputKeys ProvideKeys()
    {
        this.DistanceToOpponent = (this.Player.CurrentState.Position.Value - this.Opponent.CurrentState.Position.Value).Abs();

        // Facing forward maps Forward to Left, so the back wall is the right one and the gap is
        // measured from it.
        if (Player.IsForward(true))
        {
            this.Forward = TInputKeys.Left;
            this.Backward = TInputKeys.Right;
            this.DistanceToBackWall = TScene.RightWall - this.Player.CurrentState.Position.x;
        }
        else
        {
            this.Forward = TInputKeys.Right;
            this.Backward = TInputKeys.Left;
            this.DistanceToBackWall = this.Player.CurrentState.Position.x - TScene.LeftWall;
        }

        if (Player.IsTowardsTheOpponent(true))
        {
            this.TowardsOpponent = TInputKeys.Left;
            this.OppositeToOpponent = TInputKeys.Right;
        }
        else
        {
            this.TowardsOpponent = TInputKeys.Right;
            this.OppositeToOpponent = TInputKeys.Left;
        }

        // The timer advances before Reason runs, so a behaviour set during the previous decision
        // sees 1 on its first run.
        this.TimeOnCurrentBehaviour += 1;
        this.Reason();

        if (this.nextKeyPresses.Count == 0)
            return TInputKeys.None;
        else
            return this.nextKeyPresses.Dequeue();
    }

    public virtual void OnGUI()
    {

    }

}
