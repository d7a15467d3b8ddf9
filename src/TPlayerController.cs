/*
 * Runs one fighter's per-frame control through four state machines: neutral movement, attack
 * listening, damage and defense. Each state is an iterator method that yields one history record
 * per frame. FixedUpdate reads keyboard and gamepad into a ControllerTick, appends clones to
 * rolling buffers, and CheckCommands matches those buffers against each attack's parsed input
 * sequences. CheckCommands then turns the held directions into the TInputState flags that the
 * iterators read. States hand control to each other by calling ChangeState on the shared machines
 * in Player.CurrentState2. InitializeController must run before Start and ControllerUpdate,
 * because both read Player and the machines it builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Assets.Scripts.Game;
using UnityEngine;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UMugen.Engine;
using Animations = Assets.Scripts.Game.Animations;
using Debug = UnityEngine.Debug;
using Key = UnityEngine.InputSystem.Key;
using Random = UnityEngine.Random;

/// <summary>
/// Unity calls Start and FixedUpdate on this component, while InitializeController and
/// ControllerUpdate are called from outside. Player has to be assigned before Start runs, because
/// Start reads Player.Parameters to build the move tables.
/// </summary>
[Serializable]
public class TPlayerController : TBehaviour
{
    /// <summary>
    /// Counts frames spent looping in WhenIdle. Each entry sets it to -1, so the first loop pass
    /// makes it 0. Once it passes 300 while animation 1 is showing, WhenIdle switches to Idle2.
    /// </summary>
    private int idleTimer;
    /// <summary>
    /// Frame counter for the scripted debug press in FixedUpdate. It advances only while debugMove
    /// is set, and the H key sets it back to 0 to replay the sequence.
    /// </summary>
    public int debugFrames;
    /// <summary>
    /// While true, FixedUpdate skips reading the local player's key bindings and injects an x+a
    /// press and release instead. It clears itself once the release frame is reached.
    /// </summary>
    public bool debugMove;
    /// <summary>
    /// Highest-priority attack matched by CheckCommands. The next FixedUpdate installs an
    /// AttackBuffer for it and sets it back to null, and WhenAttacking also clears it when it
    /// starts.
    /// </summary>
    private TAttackParameters attackSelected;
    
    /// <summary>
    /// Every other property here reads through Player, so none of them may be used before
    /// InitializeController has assigned it.
    /// </summary>
    public TPlayer Player { get; set; }
    public TPlayer Opponent => Player.Opponent;
    public TInputState Input => Player.Input;
    public List<THit> Collisions => Player.CurrentState2.Collisions;
    public bool IsLocal => Player.IsLocal;

    /// <summary>
    /// Builds the four machines, each with a default iterator factory and a label tagged Local or
    /// Remote. Their order in stateMachines is the order in which ControllerUpdate advances and
    /// updates them.
    /// </summary>
    public void InitializeController(TPlayer player)
    {
        Player = player;
        var origin = Player.IsLocal ? "Local" : "Remote";
        Player.CurrentState2.neutralStateMachine = new TStateMachine(WhenIdle, $"{origin} Neutral Logic");
        Player.CurrentState2.attackStateMachine = new TStateMachine(AttackListener, $"{origin} Attack Listener");
        Player.CurrentState2.damageStateMachine = new TStateMachine(DamageListener, $"{origin} Collision Listener");
        Player.CurrentState2.defenseStateMachine = new TStateMachine(DefenseListener, $"{origin} Defense Listener");
        Player.CurrentState2.stateMachines = new List<TStateMachine>
        {
            Player.CurrentState2.neutralStateMachine, 
            Player.CurrentState2.attackStateMachine, 
            Player.CurrentState2.damageStateMachine, 
            Player.CurrentState2.defenseStateMachine
        };
        // WhenFightOpened parks the attack, damage and defense machines in Standby on its first
        // step, so nothing reacts before the fight status becomes Fighting.
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenFightOpened(), name: "WhenFightOpened");
        
        Player.CurrentState2.neutralStateMachine.Update(); //Isso evita que haja um frame sem nenhum estado.
    }

    /// <summary>
    /// Linear search that returns true on the first equal element. An empty haystack gives false.
    /// It is used for animation ids and training dummy options.
    /// </summary>
    protected bool InArray(int needle, params int[] haystack)
    {
        foreach (var c in haystack)
        {
            if (c == needle)
                return true;
        }
        return false;
    }
    
    /// <summary>
    /// Defeated players return before anything advances, so every machine stays frozen on its
    /// current step.
    /// </summary>
    public void ControllerUpdate()
    {
        if (Player.IsDefeated)
            return;
        
        // While paused, only the defense machine is left unadvanced. All four machines still get
        // Update afterwards.
        if (!Player.CurrentState.IsPaused)
            foreach (var p in Player.CurrentState2.stateMachines)
                p.Advance();
        else
        {
            Player.CurrentState2.attackStateMachine.Advance(); //avanço do listener dos comandos para poder detectar os ataques
            Player.CurrentState2.damageStateMachine.Advance(); //avanço do listener dos ataques para poder facilitar dano
            Player.CurrentState2.neutralStateMachine.Advance();//avanço do listener principal para poder sair da pausa
        }
        
        // Update runs on every machine whether or not it was advanced this frame.
        foreach (var p in Player.CurrentState2.stateMachines)
            p.Update();
        
        // Runs last, so a machine that stopped unexpectedly this frame is running again before the
        // next one.
        RessurectFallenMachines();
    }
    
    /// <summary>
    /// Only machines whose EndedUnexpectedly flag is set are restarted. All others are left as they
    /// are.
    /// </summary>
    private void RessurectFallenMachines()
    {
        foreach (var p in Player.CurrentState2.stateMachines.Where(x => x.EndedUnexpectedly))
            p.Ressurect();
    }

    /// <summary>
    /// The compiler fills method and line from the call site, and the current State is captured
    /// with them. Every iterator yields one of these per frame, so the record is both the frame
    /// step and the debug trail.
    /// </summary>
    protected TPlayerStateHistory Message(string message, [CallerMemberName]string method = "", [CallerLineNumber] int line = 0)
    {
        return new TPlayerStateHistory(Player.CurrentState.State, method, line, message);  
    }
    
    /// <summary>
    /// Builds the debug panel text: position and state, then flags for dash, impulse jump, recover
    /// and hit confirm. After those come one line per machine's current description and the attack
    /// history.
    /// </summary>
    public override string DebugDraw_GetDebugString()
    {
        var sb = new StringBuilder();
        sb.Append($"{Player.PositionState} - {Player.CurrentState.State} ");
        // Only one dash flag is shown. DL wins when a left dash is possible, and DR appears only
        // if left is not possible but right is.
        sb.Append(Player.CanDash(true) ? "DL " : Player.CanDash(false) ? "DR " : "");
        sb.Append(Player.CanInpulseJump ? "I " : "");
        sb.Append(Player.CanRecover ? "R " : "");
        // A missing AttackState counts as no hit confirm.
        sb.Append((Player.CurrentState.AttackState?.HitConfirmed ?? false) ? "HC " : "");
        sb.AppendLine();
        if (Player.CurrentState.IsPaused)
            sb.AppendLine("Esperando a tremida acabar");
        foreach (var machine in Player.CurrentState2.stateMachines)
            sb.AppendLine(machine?.Current?.Description ?? "Failure");
        if (Player.CurrentState.AttackState != null) 
            sb.AppendLine(Player.CurrentState.AttackState.History);

        return sb.ToString();
    }
    
    public override void DebugDraw_OnGUI()
    {
        // A 352 by 256 box at height 220. The local player's box sits 20 px from the left edge.
        // The remote one starts at width minus 372, which leaves the same 20 px margin on the
        // right (372 = 352 + 20).
        GUILayout.BeginArea(new Rect(IsLocal ? 20 : (Screen.width - 372), 220, 352, 256));
        GUILayout.BeginVertical(GUI.skin.box);
        GUILayout.Label(DebugDraw_GetDebugString(), TGL.CenteredStyle);
        GUILayout.EndVertical();
        GUILayout.EndArea();    
    }
    /// <summary>
    /// Never ends on its own. A machine stays parked here until some other state calls ChangeState
    /// on it.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> Standby()
    {
        while (true)
        {
            yield return Message("Em standby");
        }
    }
    
    /// <summary>
    /// Runs on the neutral machine at startup. It parks the other three machines, yields every
    /// frame until the HUD reports Fighting, then installs the real listeners and replaces itself
    /// with WhenIdle.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenFightOpened()
    {
        Player.CurrentState2.attackStateMachine.ChangeState(Standby(), name: "Standby");
        Player.CurrentState2.damageStateMachine.ChangeState(Standby(), name: "Standby");
        Player.CurrentState2.defenseStateMachine.ChangeState(Standby(), name: "Standby");
        while (TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Fighting)
        {
            yield return Message("Esperando a luta começar");
        }
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
        Player.CurrentState2.attackStateMachine.ChangeState(AttackListener(), name: "AttackListener");
        Player.CurrentState2.damageStateMachine.ChangeState(DamageListener(), name: "DamageListener");
        Player.CurrentState2.defenseStateMachine.ChangeState(DefenseListener(), name: "DefenseListener");
    }
    
    /// <summary>
    /// Parks the attack, damage and defense machines and yields while the HUD status is not
    /// Fighting. When Fighting returns, the iterator simply ends and installs no successor itself.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenKOT()
    {
        Player.CurrentState2.attackStateMachine.ChangeState(Standby(), name: "Standby");
        Player.CurrentState2.damageStateMachine.ChangeState(Standby(), name: "Standby");
        Player.CurrentState2.defenseStateMachine.ChangeState(Standby(), name: "Standby");
        while (TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Fighting)
        {
            yield return Message("KOT");
        }
    }
    
    /// <summary>
    /// Each entry resets the per-combo state: juggle back to MaxJuggle, hit flags cleared and
    /// DamageMoves emptied. Because these run before the first yield, they take effect the moment
    /// the machine first steps this iterator.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenIdle()
    {
        Player.CurrentState.Juggle = Player.MaxJuggle;
        Player.CurrentState.IgnoreHit = false;
        Player.CurrentState.IsHardknock = false;
        Player.CurrentState.JuggleFree = false;
        Player.CurrentState.Reseted = false;
        Player.CurrentState.islocal = IsLocal;
        Player.CurrentState.LaunchedIntoAir = false;
        Player.CurrentState.DamageMoves.Clear();
        // Animation id -1 is handled as no animation at all, so Idle is forced before anything
        // reads it.
        if (Player.CurrentAnimationId == -1)
        {
            Debug.Log("Entrou na anim -1");
            Player.Idle();
        }

        // Entering idle while airborne reroutes the neutral machine to WhenInAir. This iterator
        // still runs on to its first yield.
        if (Player.IsOnTheAir())
        {
            this.LogWarning("Tentando ir pro Idle estando no ar. Ativado o WhenInAir no lugar");
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenInAir(), name: "WhenInAir");
        }

        idleTimer = -1;
        
        yield return Message("Entrou no idle");

        // Checked once per entry, after the first yield. Dizziness that starts later while idling
        // is not caught by this check.
        if(Player.IsDizzy)
            EnterDizzyState();

        // Each loop pass handles one frame. Down takes priority over Up, and Up over horizontal
        // input.
        while (true)
        {
            idleTimer++;
            
            if (Player.IsUncouncious)
                EnterCriticalState();

            // Example: after 301 idle frames, with animation 1 still current and animations 25 and
            // 26 both present for this character, Idle2 is requested. idleTimer is not reset here,
            // so the request repeats on every later frame that still shows animation 1.
            if (idleTimer > 300 && Player.CurrentAnimationId == 1 && TAssets.AnimationExists(Player.Source, 25) && TAssets.AnimationExists(Player.Source, 26) )
            {
                Player.Idle2();
            }
            // A KO reported by the HUD moves the neutral machine to WhenKOT, then yields so the
            // switch takes effect.
            if (TSingleton<BraveryHUD>.Instance.currentStatus == BraveryHUD.CurrentStatus.KO)
            {
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenKOT(), name: "WhenKOT");
                yield return Message("Entering KOT");
            }
            if (Input.Down)
            {
                Player.Duck(3);
                Player.RegisterImpulseIntent();
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenDucking(), name: "WhenDucking");
            }
            else if (Input.Up)
            {
                // Waits JumpDirectionWaitingTime frames before committing, so a diagonal can still
                // be read. IssueJumpCommand takes the direction from the input at the end of the
                // wait. Example with a wait of 3: Up on frame n, Left added on frame n+2, and the
                // jump goes left.
                for (var i = 0; i < GameParameters.JumpDirectionWaitingTime; i++)
                {
                    yield return Message($"Esperando pra ver a direção do pulo [{i + 1}/{GameParameters.JumpDirectionWaitingTime}]");
                }
                IssueJumpCommand();
            }
            else if (Input.Left || Input.Right)
            {
                // Dash if CanDash allows it. Otherwise walk, and register a dash intent so a
                // follow-up tap in the same direction can count toward a dash.
                if (Player.CanDash(Input.Left))
                {
                    Player.PreDash(Input.Left);
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenDashing(Input.Left), name: "WhenDashing", arguments: Input.Left);
                }
                else
                {
                    Player.Walk(Input.Left);
                    Player.RegisterDashIntent(Input.Left);
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenMoving(Input.Left), name: "WhenMoving", arguments: Input.Left);
                }
            }
            yield return Message("Loop no estado idle");
        }
    }

    /// <summary>
    /// Loops while the direction held on entry is still held. Releasing it, or holding only the
    /// other side, ends the walk and goes back to idle. Up still takes priority over Down inside
    /// the loop.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenMoving(bool left)
    {
        yield return Message("Entrou no Moving");

        while (left ? Input.Left : Input.Right)
        {
            if (Input.Up)
            {
                for (var i = 0; i < GameParameters.JumpDirectionWaitingTime; i++)
                {
                    yield return Message($"Esperando pra ver a direção do pulo [{i + 1}/{GameParameters.JumpDirectionWaitingTime}]");
                }
                IssueJumpCommand();
            }
            else if (Input.Down)
            {
                Player.Duck(3);
                Player.RegisterImpulseIntent();
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenDucking(), name: "WhenDucking");
            }
            yield return Message("Loop no estado Moving");
        }

        Player.EndWalk();
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
    }
    /// <summary>
    /// Three phases: wait for the anticipation animation, start the dash (as a run if the direction
    /// is still held), then either loop while running or loop until the dash ends. After that it
    /// returns to idle.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenDashing(bool left)
    {
        yield return Message("Entrou no Dashing");

        // Remembers Up pressed during anticipation, so a jump can be issued right after the dash
        // starts without a second press.
        var jumpRequested = false;

        while(!Player.IsFinishingCurrentAnimation)
        {
            // Remedeio para a Kung Fu Man, que possui uma animação feita inteiramente em pulo
            if (Input.Up)
                jumpRequested = true;
            else if (Input.Down)
                Player.RegisterImpulseIntent();
            
            yield return Message("Esperando a antecipação acabar");
        }
        
        //Caso o botao continue sendo pressionado irá continuar correndo
        if (left ? Input.Left : Input.Right)
            Player.Dash(left, true);
        else
            Player.Dash(left);
        
        // A jump buffered during anticipation is dropped when the dash animation is 23 or
        // backDashStrong.
        if (jumpRequested && Player.CurrentAnimationId != 23 && Player.CurrentAnimationId != Animations.backDashStrong)
            IssueJumpCommand();
        
        // IsRunning after Dash decides which loop follows. A run lasts while the direction is
        // held. A dash lasts until HasDashEnded.
        if (Player.IsRunning)
        {
            while( left ? Input.Left : Input.Right)
            {
                // Remedeio para a Kung Fu Man, que possui uma animação feita inteiramente em pulo
                if (Input.Up)
                {
                    for (var i = 0; i < GameParameters.JumpDirectionWaitingTime; i++)
                    {
                        yield return Message($"Esperando pra ver a direção do pulo [{i + 1}/{GameParameters.JumpDirectionWaitingTime}]");
                    }
                    IssueJumpCommand();
                }
                else if (Input.Down)
                    Player.RegisterImpulseIntent();

                yield return Message("Loop no estado Running");
            }
            
            // EndRun starts the stopping animation. The loop waits for it to finish before
            // Stop(-1) hands back to idle.
            Player.EndRun(left);
            while (!Player.IsFinishingCurrentAnimation)
            {
                yield return Message("Interrompendo o Running");
            }
            Player.Stop(-1);
        }
        else
        {
            // In a plain dash, Up is ignored while the animation is 23 or backDashStrong.
            // Otherwise it waits JumpDirectionWaitingTime frames and issues a jump.
            while (!Player.HasDashEnded)
            {
                // Remedeio para a Kung Fu Man, que possui uma animação feita inteiramente em pulo
                if (Input.Up && Player.CurrentAnimationId != 23 && Player.CurrentAnimationId != Animations.backDashStrong)
                {
                    for (var i = 0; i < GameParameters.JumpDirectionWaitingTime; i++)
                    {
                        yield return Message($"Esperando pra ver a direção do pulo [{i + 1}/{GameParameters.JumpDirectionWaitingTime}]");
                    }
                    IssueJumpCommand();
                }
                else if (Input.Down)
                    Player.RegisterImpulseIntent();
                
                yield return Message("Loop no estado Dashing");
            }

            Player.EndDash(left);
        }

        Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
    }
    /// <summary>
    /// dir was fixed by IssueJumpCommand. Strength is decided only after anticipation: if Up is
    /// still held, the jump is Strong, and if it was released during the wind-up, the jump is Weak.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenJumping(TJumpDirection dir)
    {
        yield return Message("Entrou no Jumping");
        while(!Player.IsFinishingCurrentAnimation )
        {
            yield return Message("Esperando a antecipação acabar");
        }
        
        Player.Jump(Input.Up ? TJumpType.Strong : TJumpType.Weak, dir);
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenInAir(), name: "WhenInAir");
    }
    
    /// <summary>
    /// After the anticipation, holding toward the jump direction gives a Strong wall jump and
    /// anything else gives Weak. isRecovering is passed through to Player.WallJump.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenWallJumping(TJumpDirection dir, bool isRecovering)
    {
        yield return Message("Entrou no WallJumping");
        while(!Player.IsFinishingCurrentAnimation)
        {
            yield return Message("Esperando a antecipação acabar");
        }
        
        if (dir == TJumpDirection.Left ? Input.Left : Input.Right)
            Player.WallJump(TJumpType.Strong, dir, isRecovering);
        else
            Player.WallJump(TJumpType.Weak, dir, isRecovering);
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenInAir(), name: "WhenInAir");
    }
    
    /// <summary>
    /// Sets LaunchedIntoAir after the first yield and loops until HasJumpEnded. Wall jumps are
    /// checked each frame while CanWallJump holds and the player is conscious.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenInAir()
    {
        yield return Message("Entrou no WhenInAir");
        Player.CurrentState.LaunchedIntoAir = true;
        while(!Player.HasJumpEnded)
        {
            if (Player.CanWallJump && !Player.IsUncouncious)
            {
                // Position.x below 0 takes the right-jump branch and above 0 takes the left-jump
                // branch. Pressing away starts a wall jump, and pressing toward registers an
                // impulse intent. At exactly x = 0 neither branch runs.
                if (Player.CurrentState.Position.x < 0)
                {
                    
                    if (Input.PressedRight)
                    {
                        Player.PreWallJump(TJumpType.Weak, TJumpDirection.Right);
                        Player.CurrentState2.neutralStateMachine.ChangeState(
                            WhenWallJumping(TJumpDirection.Right, false), name: "WhenWallJumping", arguments: TJumpDirection.Right);  
                    }
                    else if (Input.PressedLeft)
                        Player.RegisterImpulseIntent();                    
                }
                
                if (Player.CurrentState.Position.x > 0)
                {
                    if (Input.PressedLeft)
                    {
                        Player.PreWallJump(TJumpType.Weak, TJumpDirection.Left);
                        Player.CurrentState2.neutralStateMachine.ChangeState(
                            WhenWallJumping(TJumpDirection.Left, false), name: "WhenWallJumping", arguments: TJumpDirection.Left);  
                    }
                    else if (Input.PressedRight)
                        Player.RegisterImpulseIntent();
                }
            }
            
            yield return Message("Loop no estado Jumping");
        }
        
        // An unconscious landing goes to the critical state instead of ending the jump normally.
        if (Player.IsUncouncious)
        {
            EnterCriticalState();
        }
        else
        {
            Player.EndJump();
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
        }
    }
    
    /// <summary>
    /// Stays while Down is held. Releasing Down ends the duck and returns to idle.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenDucking()
    {
        yield return Message("Entrou no Ducking");
        while (Input.Down)
        {
            yield return Message("Loop no estado agachado");
        }

        Player.EndDuck();
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
    }
    
    /// <summary>
    /// Lies down for exactly TimeKnockedOut frames, starts the getting-up animation, then waits
    /// until the last queued animation is finishing. It stops the player and goes to WhenDizzy or
    /// WhenIdle depending on IsDizzy.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenKnockedOut()
    {
        yield return Message("Prosseguindo pro estado 'Caído no chão'");

        if (Player.IsUncouncious)
            EnterCriticalState();
        
        for (var i = 0; i < GameParameters.TimeKnockedOut; i++)
        {
            yield return Message($"Esperando o knockout acabar ({i + 1}/{GameParameters.TimeKnockedOut})");
        }

        Player.EndKnockout();
        while (!Player.IsFinishingTheLastQueuedAnimation)
        {
            yield return Message("Esperando a animação de levantar acabar");
        }

        this.Assert(Player.IsOnTheGround(0f), "Tentando levantar estando no ar");

        Player.Stop();
        if (Player.IsDizzy)
        {
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenDizzy(), name: "WhenDizzy");
        }
        else
        {
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
        }
    }
    
    /// <summary>
    /// Counts down a 3 second timer by Time.deltaTime. Any held button or direction in
    /// controllerStatus takes an extra 0.032 s per frame. Example at 1/60 s frames: untouched it
    /// lasts about 180 frames, and mashing throughout removes about 0.0487 s per frame, so it ends
    /// after about 62 frames.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenDizzy()
    {
        yield return Message("Entrando no estado de Tontura");

        var timer = 3f;
        var duration = 0f;
        
        Player.CurrentState.DamageMoves.Clear();
        // DizzyState is called only when the current animation id is not already 118.
        if (Player.CurrentAnimationId != 118)
            Player.DizzyState();
        TSparks.CreateSpark(Player, GameParameters.DizzySpark, null, default, 0);
        while (true)
        {
            timer -= Time.deltaTime;
            duration += Time.deltaTime;
            
            //Sai de Dizzy antes do tempo se apertar qualquer botão
            if (controllerStatus.ContainsButton() || controllerStatus.ContainsDirection())
                timer -= 32f*0.001f; 
            
            if (timer < 0f)
                break;
            yield return Message("Esperando a pose crítica acabar");
        }

        // When the timer expires, dizziness is removed and the idle, attack and damage states are
        // reinstalled. EnterDizzyState had parked the attack machine.
        Player.RemoveDizzines();
        Player.Stop();
        
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
        Player.CurrentState2.attackStateMachine.ChangeState(AttackListener(), name: "AttackListener");
        Player.CurrentState2.damageStateMachine.ChangeState(DamageListener(), name: "DamageListener");
    }
    
    /// <summary>
    /// After one yield, a player with IsLastResorts and no power left parks the neutral, attack and
    /// damage machines for good. Anyone else resumes normal play. The defense machine is not
    /// touched either way.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenCritical()
    {
        yield return Message("Entrando no estado de Pose Crítica / Derrota");

        if (Player.IsLastResorts && Player.CurrentState.Power <= 0f)
        {
            Player.CurrentState2.neutralStateMachine.ChangeState(Standby(), name: "Standby");
            Player.CurrentState2.attackStateMachine.ChangeState(Standby(), name: "Standby");
            Player.CurrentState2.damageStateMachine.ChangeState(Standby(), name: "Standby");
        }
        else
        {
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
            Player.CurrentState2.attackStateMachine.ChangeState(AttackListener(), name: "AttackListener");
            Player.CurrentState2.damageStateMachine.ChangeState(DamageListener(), name: "DamageListener");
        }
        
    }

    /// <summary>
    /// On the ground, the choice goes in this order: unconscious, then dizzy, then the
    /// preferDucking flag, then standing idle. In the air it always resumes WhenInAir and
    /// ResumeJump. The state is installed before the matching animation call.
    /// </summary>
    protected void ResumeState(bool preferDucking)
    {
        if (Player.IsOnTheGround())
        {
            if (Player.IsUncouncious)
            {
                EnterCriticalState();
            }
            else if (Player.IsDizzy)
            {
                EnterDizzyState();
            }
            else if (preferDucking)
            {
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenDucking(), name: "WhenDucking");
                Player.Duck();
            }
            else
            {
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
                Player.Stop();
            }
        }
        else
        {
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenInAir(), name: "WhenInAir");
            Player.ResumeJump();   
        }
    }

    /// <summary>
    /// Actual airborne status overrides the state argument. On the ground, Air means the attack
    /// ended while landing, so it resumes idle with EndJump. Any TPositionState not listed throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    protected void ResumeState(TPositionState state)
    {
        if(Player.IsOnTheAir())
        {
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenInAir(), name: "WhenInAir");
            Player.ResumeJump();   
        }
        else
        {
            switch (state)
            {
                case TPositionState.Air:
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
                    Player.EndJump();
                    break;
                case TPositionState.Ducking:
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenDucking(), name: "WhenDucking");
                    Player.Duck();
                    break;
                case TPositionState.Ground:
                case TPositionState.Stand:
                case TPositionState.Knocked:
                case TPositionState.BlockConfirm:
                {
                    
                    if (Player.IsDizzy)
                    {
                        Player.CurrentState2.neutralStateMachine.ChangeState(WhenDizzy(), name: "WhenDizzy");
                    }
                    else
                    {
                        Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
                        Player.Stop();
                    }
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, "Este estado de posição não é suportada");
            }
        }
    }

    /// <summary>
    /// Parks the attack and damage machines, so while critical no attack starts and no further hit
    /// is processed. Defense is left running.
    /// </summary>
    protected void EnterCriticalState()
    {
        Player.CriticalState();
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenCritical(), name: "WhenCritical");
        Player.CurrentState2.attackStateMachine.ChangeState(Standby(), name: "Standby");
        Player.CurrentState2.damageStateMachine.ChangeState(Standby(), name: "Standby");
    }
    
    /// <summary>
    /// Unlike the critical state, the damage listener is reinstalled, so hits still land while
    /// dizzy. Attacks are parked, and IgnoreHit is cleared so incoming hits are not skipped.
    /// </summary>
    protected void EnterDizzyState()
    {
        Player.CurrentState.IgnoreHit = false;
        Player.DizzyState();
        Player.CurrentState2.neutralStateMachine.ChangeState(WhenDizzy(), name: "WhenDizzy");
        Player.CurrentState2.attackStateMachine.ChangeState(Standby(), name: "Standby");
        Player.CurrentState2.damageStateMachine.ChangeState(DamageListener(), name: "DamageListener");
    }

    /// <summary>
    /// Direction comes from the input at call time, checked in the order Left, Right, then straight
    /// Up. The pre-jump is always Weak, and WhenJumping picks the final strength after the
    /// anticipation.
    /// </summary>
    protected void IssueJumpCommand()
    {
        if (Input.Left)
        {
            Player.PreJump(TJumpType.Weak, TJumpDirection.Left);
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenJumping(TJumpDirection.Left), name: "WhenJumping", arguments: TJumpDirection.Left);
        }
        else if (Input.Right)
        {
            Player.PreJump(TJumpType.Weak, TJumpDirection.Right);
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenJumping(TJumpDirection.Right), name: "WhenJumping", arguments: TJumpDirection.Right);
        }
        else
        {
            Player.PreJump(TJumpType.Weak, TJumpDirection.Up);
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenJumping(TJumpDirection.Up), name: "WhenJumping", arguments: TJumpDirection.Up);
        }
    }

    /// <summary>
    /// Also fills the shortcuts table. For each attack, each non-null input string adds one Move
    /// and one "name=frames==input" entry in moves. Move(p) parses all of p's inputs, so an attack
    /// with three strings gets three Moves with the same sequences.
    /// </summary>
    private void Start()
    {
        shortcuts.Add("Nuno", new[] { 0, 6, 9, 15, 21, 25, 29, 45, 46 });
        shortcuts.Add("Sebastian", new[] { 0, 3, 6, 9, 12, 14, 16, 32, 33 });

        foreach (var p in Player.Parameters.AttackParameters.Select(x=>x.Value))
        {
            if (p.Input != null)
            {
                parsedMoves.Add(new Move(p));
                // CheckCommands reads these entries by splitting on '='. Index 0 is the name and
                // index 1 is InputFrames. Example: a name "Fireball" with frames 15 and input
                // "D,F+x" is stored as "Fireball=15==D,F+x", which splits into Fireball, 15, an
                // empty part, then the input.
                moves.Add(string.Format("{0}={1}=={2}", p.Name, p.InputFrames, p.Input));
            }
            if (p.Input2 != null)
            {
                parsedMoves.Add(new Move(p));
                moves.Add(string.Format("{0}={1}=={2}", p.Name, p.InputFrames, p.Input2));
            }
            if (p.Input3 != null)
            {
                parsedMoves.Add(new Move(p));
                moves.Add(string.Format("{0}={1}=={2}", p.Name, p.InputFrames, p.Input3));
            }
            if (p.Input4 != null)
            {
                parsedMoves.Add(new Move(p));
                moves.Add(string.Format("{0}={1}=={2}", p.Name, p.InputFrames, p.Input4));
            }
            if (p.Input5 != null)
            {
                parsedMoves.Add(new Move(p));
                moves.Add(string.Format("{0}={1}=={2}", p.Name, p.InputFrames, p.Input5));
            }
            if (p.Input6 != null)
            {
                parsedMoves.Add(new Move(p));
                moves.Add(string.Format("{0}={1}=={2}", p.Name, p.InputFrames, p.Input6));
            }
            if (p.Input7 != null)
            {
                parsedMoves.Add(new Move(p));
                moves.Add(string.Format("{0}={1}=={2}", p.Name, p.InputFrames, p.Input7));
            }
        }
    }

    /// <summary>
    /// Rolling window of the last bufferLimit ticks scanned by CheckCommands for attack motions.
    /// </summary>
    private List<ControllerTick> commands = new List<ControllerTick>();
    /// <summary>
    /// Ticks that contained any input, capped at 22 entries.
    /// </summary>
    private List<ControllerTick> showCommands = new List<ControllerTick>();
    /// <summary>
    /// Separate window used by CheckSubCommands. It is cleared on a successful match and when an
    /// attack ends, so consumed input cannot fire a second transition.
    /// </summary>
    private List<ControllerTick> subCommands = new List<ControllerTick>();
    /// <summary>
    /// Both command windows are trimmed to this many ticks, which is the most any motion can span.
    /// </summary>
    private int bufferLimit = 60;
    /// <summary>
    /// Live tick that TreatButton updates in place each frame. Clones of it go into the buffers.
    /// </summary>
    private ControllerTick controllerStatus = new ControllerTick();
    private List<string> moves = new List<string>();
    private List<Move> parsedMoves = new List<Move>();
    private Dictionary<string, int[]> shortcuts = new Dictionary<string, int[]>();
    private GUIStyle guiStyle = new GUIStyle();
    private GUIStyle guiBtnStyle = new GUIStyle("Button");

    /// <summary>
    /// 0 for the local player and 1 for the remote one. TInputDetector uses it to pick the input
    /// device.
    /// </summary>
    private int playerId => Player.IsLocal ? 0 : 1;

    /// <summary>
    /// Queued ticks that replace controllerStatus, one per frame, before buffering.
    /// </summary>
    private List<ControllerTick> autoCommand = new List<ControllerTick>();
    /// <summary>
    /// Order matters here. It bails out on time-over or win, then installs any pending attack
    /// buffer and reads input for the side. Scripted debug presses and shortcuts follow, then any
    /// queued autoCommand overrides the tick. Finally the tick is buffered and CheckCommands runs
    /// on this frame's input.
    /// </summary>
    public void FixedUpdate()
    {
        if (TSingleton<BraveryHUD>.Instance.currentStatus == BraveryHUD.CurrentStatus.TimeOverWait || TSingleton<BraveryHUD>.Instance.currentStatus == BraveryHUD.CurrentStatus.Win)
        {
            // Clearing the live tick stops held buttons from carrying over once the round has
            // ended.
            controllerStatus.Clear();
            return;
        }
        
        var holdingTime = 1f;
        // A pending attackSelected left by the previous CheckCommands gets an AttackBuffer on the
        // attack machine and is then cleared.
        while(attackSelected != null && holdingTime > 0)
        {
            holdingTime -= Time.deltaTime; 
            var attackBuffer = AttackBuffer(attackSelected);
            Player.CurrentState2.attackStateMachine.ChangeState(attackBuffer, name: "WhenAttacking", attackSelected.AttackType, false);
        }
        attackSelected = null;
        
        if (Player.IsLocal)
        {
            if (!debugMove)
            {
                
                // The first ref is written when this player is the leftmost one, the second
                // otherwise. So the Left key feeds B (back) when on the left and F when on the
                // right, while L and R always follow the key itself.
                TreatButton(ref controllerStatus.B, ref controllerStatus.F, KeybindManager.Instance.p1.Keyboard.Left, KeybindManager.Instance.p1.Controller.Left, Key.LeftArrow);
                TreatButton(ref controllerStatus.F, ref controllerStatus.B, KeybindManager.Instance.p1.Keyboard.Right, KeybindManager.Instance.p1.Controller.Right, Key.RightArrow);
                TreatButton(ref controllerStatus.U, ref controllerStatus.U, KeybindManager.Instance.p1.Keyboard.Up, KeybindManager.Instance.p1.Controller.Up, Key.UpArrow);
                TreatButton(ref controllerStatus.D, ref controllerStatus.D, KeybindManager.Instance.p1.Keyboard.Down, KeybindManager.Instance.p1.Controller.Down, Key.DownArrow);
                TreatButton(ref controllerStatus.L, ref controllerStatus.L, KeybindManager.Instance.p1.Keyboard.Left, KeybindManager.Instance.p1.Controller.Left, Key.LeftArrow);
                TreatButton(ref controllerStatus.R, ref controllerStatus.R, KeybindManager.Instance.p1.Keyboard.Right, KeybindManager.Instance.p1.Controller.Right, Key.RightArrow);
                TreatButton(ref controllerStatus.a, ref controllerStatus.a, KeybindManager.Instance.p1.Keyboard.lightKick, KeybindManager.Instance.p1.Controller.lightKick);
                TreatButton(ref controllerStatus.b, ref controllerStatus.b, KeybindManager.Instance.p1.Keyboard.heavyKick, KeybindManager.Instance.p1.Controller.heavyKick);
                TreatButton(ref controllerStatus.x, ref controllerStatus.x, KeybindManager.Instance.p1.Keyboard.lightPunch, KeybindManager.Instance.p1.Controller.lightPunch);
                TreatButton(ref controllerStatus.y, ref controllerStatus.y, KeybindManager.Instance.p1.Keyboard.heavyPunch, KeybindManager.Instance.p1.Controller.heavyPunch);
                TreatButton(ref controllerStatus.s, ref controllerStatus.s, KeybindManager.Instance.p1.Keyboard.Select, KeybindManager.Instance.p1.Controller.Select);
            }
        }
        else
        {
            // The remote side reads player two's bindings in versus mode or when dummy option 4 is
            // chosen.
            if (StartupScreenManager.isVersusPlayer || TSingleton<BraveryHUD>.Instance.TrainingDummyStateOption == 4)
            {
                TreatButton(ref controllerStatus.B, ref controllerStatus.F, KeybindManager.Instance.p2.Keyboard.Left,KeybindManager.Instance.p2.Controller.Left, Key.LeftArrow);
                TreatButton(ref controllerStatus.F, ref controllerStatus.B, KeybindManager.Instance.p2.Keyboard.Right,KeybindManager.Instance.p2.Controller.Right, Key.RightArrow);
                TreatButton(ref controllerStatus.U, ref controllerStatus.U, KeybindManager.Instance.p2.Keyboard.Up,KeybindManager.Instance.p2.Controller.Up, Key.UpArrow);
                TreatButton(ref controllerStatus.D, ref controllerStatus.D, KeybindManager.Instance.p2.Keyboard.Down,KeybindManager.Instance.p2.Controller.Down, Key.DownArrow);
                TreatButton(ref controllerStatus.L, ref controllerStatus.L, KeybindManager.Instance.p2.Keyboard.Left,KeybindManager.Instance.p2.Controller.Left, Key.LeftArrow);
                TreatButton(ref controllerStatus.R, ref controllerStatus.R, KeybindManager.Instance.p2.Keyboard.Right,KeybindManager.Instance.p2.Controller.Right, Key.RightArrow);
                TreatButton(ref controllerStatus.a, ref controllerStatus.a, KeybindManager.Instance.p2.Keyboard.lightKick,KeybindManager.Instance.p2.Controller.lightKick);
                TreatButton(ref controllerStatus.b, ref controllerStatus.b, KeybindManager.Instance.p2.Keyboard.heavyKick,KeybindManager.Instance.p2.Controller.heavyKick);
                TreatButton(ref controllerStatus.x, ref controllerStatus.x, KeybindManager.Instance.p2.Keyboard.lightPunch,KeybindManager.Instance.p2.Controller.lightPunch);
                TreatButton(ref controllerStatus.y, ref controllerStatus.y, KeybindManager.Instance.p2.Keyboard.heavyPunch,KeybindManager.Instance.p2.Controller.heavyPunch);
                TreatButton(ref controllerStatus.s, ref controllerStatus.s, KeybindManager.Instance.p2.Keyboard.Select,KeybindManager.Instance.p2.Controller.Select);
            }
            else if (TSingleton<BraveryHUD>.Instance.TrainingDummyStateOption == 6)
            {
                // Dummy option 6 reads player one's bindings mirrored. Left feeds the forward and
                // R fields, and Right feeds the back and L fields.
                TreatButton(ref controllerStatus.F, ref controllerStatus.B, KeybindManager.Instance.p1.Keyboard.Left, KeybindManager.Instance.p1.Controller.Left, Key.LeftArrow);
                TreatButton(ref controllerStatus.B, ref controllerStatus.F, KeybindManager.Instance.p1.Keyboard.Right, KeybindManager.Instance.p1.Controller.Right, Key.RightArrow);
                TreatButton(ref controllerStatus.U, ref controllerStatus.U, KeybindManager.Instance.p1.Keyboard.Up, KeybindManager.Instance.p1.Controller.Up, Key.UpArrow);
                TreatButton(ref controllerStatus.D, ref controllerStatus.D, KeybindManager.Instance.p1.Keyboard.Down, KeybindManager.Instance.p1.Controller.Down, Key.DownArrow);
                TreatButton(ref controllerStatus.R, ref controllerStatus.R, KeybindManager.Instance.p1.Keyboard.Left, KeybindManager.Instance.p1.Controller.Left, Key.LeftArrow);
                TreatButton(ref controllerStatus.L, ref controllerStatus.L, KeybindManager.Instance.p1.Keyboard.Right, KeybindManager.Instance.p1.Controller.Right, Key.RightArrow);
                TreatButton(ref controllerStatus.a, ref controllerStatus.a, KeybindManager.Instance.p1.Keyboard.lightKick, KeybindManager.Instance.p1.Controller.lightKick);
                TreatButton(ref controllerStatus.b, ref controllerStatus.b, KeybindManager.Instance.p1.Keyboard.heavyKick, KeybindManager.Instance.p1.Controller.heavyKick);
                TreatButton(ref controllerStatus.x, ref controllerStatus.x, KeybindManager.Instance.p1.Keyboard.lightPunch, KeybindManager.Instance.p1.Controller.lightPunch);
                TreatButton(ref controllerStatus.y, ref controllerStatus.y, KeybindManager.Instance.p1.Keyboard.heavyPunch, KeybindManager.Instance.p1.Controller.heavyPunch);
                TreatButton(ref controllerStatus.s, ref controllerStatus.s, KeybindManager.Instance.p1.Keyboard.Select, KeybindManager.Instance.p1.Controller.Select);
            }
        }
        
        // The null-conditional with == true treats a missing keyboard as not pressed.
        if(UnityEngine.InputSystem.Keyboard.current?[Key.H].wasPressedThisFrame == true)
            debugFrames = 0;
        // Local presses x+a on debug frame 0 and releases them on frame 1. Remote does the same
        // one frame later. Both clear debugMove after the release.
        if (debugMove)
        {
            if (IsLocal)
            {
                if (debugFrames == 0)
                {
                    controllerStatus.x.Press();
                    controllerStatus.a.Press();
                }
                else if (debugFrames == 1)
                {
                    controllerStatus.x.Release();
                    controllerStatus.a.Release();
                    debugMove = false;
                }

            }
            else
            {
                if (debugFrames == 1)
                {
                    controllerStatus.x.Press();
                    controllerStatus.a.Press();
                }
                else if (debugFrames == 2)
                {
                    controllerStatus.x.Release();
                    controllerStatus.a.Release();
                    debugMove = false;
                }

            }
            debugFrames++;
        }
        
        if (Player.IsLocal && KeybindManager.Instance.p1.Shortcuts)
        {
            Shortcuts(KeybindManager.Instance.p1);
        }
        else if (!Player.IsLocal && KeybindManager.Instance.p2.Shortcuts)
        {
            Shortcuts(KeybindManager.Instance.p2);
        }
        
        // A queued tick replaces the live tick by reference for this frame and is removed from the
        // queue.
        if (autoCommand.Count > 0)
        {
            controllerStatus = autoCommand[0];
            autoCommand.RemoveAt(0);
        }
        // Clones keep later in-place edits of controllerStatus from changing ticks already stored.
        commands.Add(controllerStatus.Clone());
        if (controllerStatus.ContainsAny())
        {
            showCommands.Add(controllerStatus.Clone());
        }
        if (commands.Count > bufferLimit)
        {
            // (bufferLimit - Count) * -1 equals Count - bufferLimit, so only the oldest extra
            // ticks go. Example: 61 ticks with a limit of 60 removes index 0 only.
            commands.RemoveRange(0, (bufferLimit - commands.Count) * -1);
        }

        if (showCommands.Count > 22)
        {
            showCommands.RemoveRange(0, (22 - showCommands.Count) * -1);
        }
            
        subCommands.Add(controllerStatus.Clone());

        if (subCommands.Count > bufferLimit)
        {
            subCommands.RemoveRange(0, (bufferLimit - subCommands.Count) * -1);
        }
            
        // Runs after buffering, so the scan includes this frame's tick.
        CheckCommands();
    }

    public void OnGUI()
    {

    }

    private void Shortcuts(KeybindManager.Player player)
    {
        ShortcutsKeys(player.Keyboard, player.Controller, player);
    }
    /// <summary>
    /// Pairs of shortcut keys are tested before single keys, so holding shortcuts 1 and 2 gives
    /// index 5, not 1. Indexes 1 to 4 are single keys and 5 to 10 are pairs, and either the
    /// controller or the keyboard binding counts.
    /// </summary>
    private void ShortcutsKeys(KeybindManager.Keyboard keyboard, KeybindManager.Controller controller, KeybindManager.Player player)
    {
        var move = -1;
        if ((TInputDetector.GetKeyDown(playerId, controller.Shortcut1) && TInputDetector.GetKeyDown(playerId, controller.Shortcut2)) ||
            (TInputDetector.GetKeyDown(playerId, keyboard.Shortcut1) && TInputDetector.GetKeyDown(playerId, keyboard.Shortcut2)))
        {
            move = TestCombo(player, 5);
        }
        else if ((TInputDetector.GetKeyDown(playerId, controller.Shortcut1) && TInputDetector.GetKeyDown(playerId, controller.Shortcut3)) ||
                 (TInputDetector.GetKeyDown(playerId, keyboard.Shortcut1) && TInputDetector.GetKeyDown(playerId, keyboard.Shortcut3)))
        {
            move = TestCombo(player, 6);
        }
        else if ((TInputDetector.GetKeyDown(playerId, controller.Shortcut1) && TInputDetector.GetKeyDown(playerId, controller.Shortcut4)) ||
                 (TInputDetector.GetKeyDown(playerId, keyboard.Shortcut1) && TInputDetector.GetKeyDown(playerId, keyboard.Shortcut4)))
        {
            move = TestCombo(player, 7);
        }
        else if ((TInputDetector.GetKeyDown(playerId, controller.Shortcut2) && TInputDetector.GetKeyDown(playerId, controller.Shortcut3)) ||
                 (TInputDetector.GetKeyDown(playerId, keyboard.Shortcut2) && TInputDetector.GetKeyDown(playerId, keyboard.Shortcut3)))
        {
            move = TestCombo(player, 8);
        }
        else if ((TInputDetector.GetKeyDown(playerId, controller.Shortcut2) && TInputDetector.GetKeyDown(playerId, controller.Shortcut4)) ||
                 (TInputDetector.GetKeyDown(playerId, keyboard.Shortcut2) && TInputDetector.GetKeyDown(playerId, keyboard.Shortcut4)))
        {
            move = TestCombo(player, 9);
        }
        else if ((TInputDetector.GetKeyDown(playerId, controller.Shortcut3) && TInputDetector.GetKeyDown(playerId, controller.Shortcut4)) ||
                 (TInputDetector.GetKeyDown(playerId, keyboard.Shortcut3) && TInputDetector.GetKeyDown(playerId, keyboard.Shortcut4)))
        {
            move = TestCombo(player, 10);
        }
        else if (TInputDetector.GetKeyDown(playerId, controller.Shortcut1) || TInputDetector.GetKeyDown(playerId, keyboard.Shortcut1))
        {
            move = TestCombo(player, 1);
        }
        else if (TInputDetector.GetKeyDown(playerId, controller.Shortcut2) || TInputDetector.GetKeyDown(playerId, keyboard.Shortcut2))
        {
            move = TestCombo(player, 2);
        }
        else if (TInputDetector.GetKeyDown(playerId, controller.Shortcut3) || TInputDetector.GetKeyDown(playerId, keyboard.Shortcut3))
        {
            move = TestCombo(player, 3);
        }
        else if (TInputDetector.GetKeyDown(playerId, controller.Shortcut4) || TInputDetector.GetKeyDown(playerId, keyboard.Shortcut4))
        {
            move = TestCombo(player, 4);
        }

        // TestCombo turns the index into the first Combo slot bound to it, from 0 to 10. Slots
        // below 9 set pressFrame on b and y, slot 9 on a and b, slot 10 on x and y. -1 means
        // nothing is bound, and then nothing is pressed.
        if (move != -1)
        {
            if (move < 9)
            {
                controllerStatus.b.pressFrame = true;
                controllerStatus.y.pressFrame = true;
            }
            else
            {
                if (move == 9)
                {
                    Debug.Log("Double Punch");
                    controllerStatus.a.pressFrame = true;
                    controllerStatus.b.pressFrame = true;
                }
                else if (move == 10)
                {
                    Debug.Log("Double Kick");
                    controllerStatus.x.pressFrame = true;
                    controllerStatus.y.pressFrame = true;
                }
            }
        }
    }

    /// <summary>
    /// Checks Combo1 to Combo11 in order and returns the zero-based position of the first one equal
    /// to index, or -1. Example: Combo3 == 8 returns 2, unless Combo1 or Combo2 is also 8.
    /// </summary>
    private int TestCombo(KeybindManager.Player player, int index)
    {
        if (player.Combo1 == index)
            return 0;
        else if (player.Combo2 == index)
            return 1;
        else if (player.Combo3 == index)
            return 2;
        else if (player.Combo4 == index)
            return 3;
        else if (player.Combo5 == index)
            return 4;
        else if (player.Combo6 == index)
            return 5;
        else if (player.Combo7 == index)
            return 6;
        else if (player.Combo8 == index)
            return 7;
        else if (player.Combo9 == index)
            return 8;
        else if (player.Combo10 == index)
            return 9;
        else if (player.Combo11 == index)
            return 10;
        else
            return -1;
    }

    /// <summary>
    /// Filled each scan with "name=ticksBack" entries, one per sequence found complete.
    /// </summary>
    private List<string> findedMoves = new List<string>();
    /// <summary>
    /// Two parts: attack matching over the commands buffer, then turning held buttons into
    /// Player.Input flags. Both run only while the HUD reports Fighting. Outside it, input is
    /// cleared unless the game is in a pause status.
    /// </summary>
    private void CheckCommands()
    {
        findedMoves.Clear();
        
        if (TSingleton<BraveryHUD>.Instance.currentStatus == BraveryHUD.CurrentStatus.Fighting)
        {
            // Puts back every step consumed in earlier scans, so each frame's scan starts from
            // complete sequences.
            ResetInputs();
            
            var ticksBack = 0;
            // The scan runs only on ticks whose newest entry has a button, so a motion alone never
            // starts an attack. It walks from the newest tick to the oldest, and ticksBack counts
            // how many ticks back each match was found.
            if (commands.Last().ContainsButton())
            {
                for (var i = commands.Count - 1; i >= 0; i--)
                {
                    for (var j = 0; j < parsedMoves.Count; j++)
                    {
                        for (var m = 0; m < parsedMoves[j].inputs.Count; m++)
                        {
                            // Matching works backward. The sequence's last unmatched step is
                            // compared with this tick, and a step with no direction or no button
                            // matches on that part automatically. When a step matches, it moves to
                            // inputsHelper. If the tick holds both a button and a direction, the
                            // next remaining step is also consumed when it compares equal to the
                            // same tick.
                            var move = false;
                            if (parsedMoves[j].inputs[m].Count > 0)
                            {
                                if (!parsedMoves[j].inputs[m].Last().ContainsDirection() || commands[i].CheckDirection(parsedMoves[j].inputs[m].Last()))
                                {
                                    if (!parsedMoves[j].inputs[m].Last().ContainsButton() || commands[i].CheckButton(parsedMoves[j].inputs[m].Last()))
                                    {
                                        parsedMoves[j].RemoveLastInput(m);
                                        if (commands[i].ContainsButton() && commands[i].ContainsDirection() && parsedMoves[j].inputs[m].Count > 0)
                                        {
                                            if (commands[i] == parsedMoves[j].inputs[m].Last())
                                            {
                                                parsedMoves[j].RemoveLastInput(m);
                                            }
                                        }
                                        
                                        // The flag is set only on the tick that empties the list.
                                        // Older ticks then fail the Count > 0 test, so each
                                        // sequence reports at most once per scan. Example: D,F,F+x
                                        // matches F+x on the newest tick, F one tick back and D
                                        // four back, giving ticksBack 4.
                                        if (parsedMoves[j].inputs[m].Count == 0)
                                            move = true;
                                        
                                    }
                                }
                                
                                if (move)
                                {
                                    var name = parsedMoves[j].name;
                                    findedMoves.Add(name + "=" + ticksBack);
                                }
                            }

                        }
                    }
                        
                    ticksBack++;
                }
                
            }
        }

        if (TSingleton<BraveryHUD>.Instance.currentStatus == BraveryHUD.CurrentStatus.Fighting)
        {
            if (findedMoves.Count > 0)
            {
                var possibleAttacks = new List<TAttackParameters>();

                // A found move is accepted only when its distance is under the frame window stored
                // in its moves entry. Example: with InputFrames 12, a completion 10 ticks back is
                // accepted and one 12 back is not. Every attack with that name whose prerequisites
                // hold is then a candidate.
                foreach (var move in moves)
                {
                    var name = move.Split('=')[0];
                    var ticks = int.Parse(move.Split('=')[1]);

                    foreach (var finded in findedMoves)
                    {
                        var nameF = finded.Split('=')[0];
                        var ticksF = int.Parse(finded.Split('=')[1]);

                        if (nameF == name && ticksF < ticks)
                        {
                            foreach (var attack in Player.Attacks)
                            {
                                if (attack.Name == nameF && attack.HasPrerequisites(Player))
                                    possibleAttacks.Add(attack);
                            }
                        }
                    }
                }

                // Strict > means the earliest candidate wins among equal priorities.
                attackSelected = null;
                foreach (var at in possibleAttacks)
                {
                    if (attackSelected == null || at.Priority > attackSelected.Priority)
                        attackSelected = at;
                }
                
                // The attack starts now only if the player is not attacking, not in block stun and
                // not paused. Otherwise attackSelected stays set, and the next FixedUpdate
                // installs its buffer, which waits for a cancel window.
                if (attackSelected != null && !Player.IsAttacking && !Player.CurrentState.IsInBlockStun && !Player.CurrentState.IsPaused)
                {
                    // Elemental attacks need Health at 600 or less.
                    if (!attackSelected.UseElemental || (attackSelected.UseElemental && Player.CurrentState.Health <= 600))
                    {
                        var attackBuffer = AttackBuffer(attackSelected);
                        Player.CurrentState2.attackStateMachine.ChangeState(attackBuffer, name: "WhenAttacking", attackSelected.AttackType, false);
                        Player.CurrentState2.neutralStateMachine.ChangeState(WhenAttacking(attackSelected, false), name: "WhenAttacking", attackSelected.AttackType, false);
                        // LastSuccessfullAttack is what DamageListener reads later to decide
                        // whether an incoming hit is a counter.
                        Player.CurrentState.LastSuccessfullAttack = attackSelected;
                        Player.CurrentState.JuggleFree = false;
                    }
                }
                
            }

            if (TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.TimeOverWait ||
                TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Win)
            {
                // Shifts the flag history back two frames, then rebuilds Current from this frame's
                // held buttons, so TInputState can compare the last three frames.
                Player.Input.PreviousPrevious = Player.Input.Previous;
                Player.Input.Previous = Player.Input.Current;
                Player.Input.Current = TInputKeys.None;

                // Remote dummy in training mode. Option 1 holds Up and option 2 holds Down. Option
                // 3 holds back for one second after each frame with hits: blocktimer is set to 1,
                // counts down by deltaTime, and adds OppositeToOpponent while positive.
                if (!IsLocal && TSingleton<BraveryHUD>.Instance.trainingMode)
                {
                    if (TSingleton<BraveryHUD>.Instance.TrainingDummyStateOption == 1)
                    {
                        Player.Input.Current |= TInputKeys.Up;
                    }
                    else if (TSingleton<BraveryHUD>.Instance.TrainingDummyStateOption == 2)
                    {
                        Player.Input.Current |= TInputKeys.Down;
                    }
                    else if (TSingleton<BraveryHUD>.Instance.TrainingDummyStateOption == 3)
                    {
                        if(Player.CurrentState.DamageState?.Hits > 0)
                            blocktimer = 1f;
                        if (blocktimer > 0)
                        {
                            blocktimer -= Time.deltaTime;
                            Player.Input.Current |= TInputKeys.OppositeToOpponent;
                        }
                    }
                }
                
                // Only human-controlled sides fill flags from controllerStatus: local, versus, or
                // dummy options 4 and 6.
                if (IsLocal || StartupScreenManager.isVersusPlayer || InArray(TSingleton<BraveryHUD>.Instance.TrainingDummyStateOption, 4, 6))
                {
                    // Holding L and R together sets no horizontal flag. Otherwise the flag is
                    // turned relative to facing. Example: holding R while facing left adds Right
                    // and OppositeToOpponent, so it reads as back.
                    if (!controllerStatus.L.IsHolding() || !controllerStatus.R.IsHolding())
                    {
                        if (controllerStatus.R.IsHolding())
                        {
                            Player.Input.Current |= TInputKeys.Right;

                            if (Player.CurrentState.IsFacingLeft)
                                Player.Input.Current |= TInputKeys.OppositeToOpponent;
                            else
                                Player.Input.Current |= TInputKeys.TowardsTheOpponent;
                        }
                        else if (controllerStatus.L.IsHolding())
                        {
                            Player.Input.Current |= TInputKeys.Left;

                            if (Player.CurrentState.IsFacingLeft)
                                Player.Input.Current |= TInputKeys.TowardsTheOpponent;
                            else
                                Player.Input.Current |= TInputKeys.OppositeToOpponent;
                        }
                    }

                    // Up and Down cancel each other the same way.
                    if (!controllerStatus.U.IsHolding() || !controllerStatus.D.IsHolding())
                    {
                        if (controllerStatus.U.IsHolding())
                            Player.Input.Current |= TInputKeys.Up;
                        else if (controllerStatus.D.IsHolding())
                            Player.Input.Current |= TInputKeys.Down;
                    }
                }                
            }
            else
            {
                Player.Input.Current = TInputKeys.None;
            }
        }
        else if(TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Pause && TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.TrainingPause)
        {
            Player.Input.Current = TInputKeys.None;
        }
    }

    /// <summary>
    /// Parses a transition's input into a fresh Move and scans subCommands newest to oldest with
    /// the same backward matching as CheckCommands. It does not require the newest tick to hold a
    /// button. Success needs a sequence to complete fewer than InputFrames ticks back. On success
    /// it clears subCommands, so the same presses cannot satisfy another transition.
    /// </summary>
    public bool CheckSubCommands(TAttackTransition_Input inputs)
    {
        var move = new Move(inputs);

        var ticksBack = 0;
        for (var i = subCommands.Count - 1; i >= 0; i--)
        {
            for (var j = 0; j < move.inputs.Count; j++)
            {
                var valid = false;
                if (move.inputs[j].Count > 0)
                {
                    if (!move.inputs[j].Last().ContainsDirection() || subCommands[i].CheckDirection(move.inputs[j].Last()))
                    {
                        if (!move.inputs[j].Last().ContainsButton() || subCommands[i].CheckButton(move.inputs[j].Last()))
                        {
                            move.RemoveLastInput(j);
                                        
                            if (subCommands[i].ContainsButton() && subCommands[i].ContainsDirection() && move.inputs[j].Count > 0)
                            {
                                if (subCommands[i] == move.inputs[j].Last())
                                {
                                    move.RemoveLastInput(j);
                                }
                            }
                                
                            if (move.inputs[j].Count == 0)
                                valid = true;
                        }
                    }

                    // Returns on the first sequence to complete in range. A sequence that
                    // completes too far back only fails for that tick, and older ticks are still
                    // scanned.
                    if (valid && ticksBack < inputs.InputFrames)
                    {
                        subCommands.Clear();
                        return true;
                    }
                }
            }
            ticksBack++;
        }

        return false;
    }
    
    private void ResetInputs()
    {
        foreach (var m in parsedMoves)
        {
            m.ResetInputs();
        }
    }
    
    /// <summary>
    /// Updates one button. A press edge calls Press, a release edge calls Release, and a frame
    /// still held calls Increment only if the button is already marked holding. With no input at
    /// all it calls Reset. Which ref is touched depends on whether this player is leftmost. The
    /// return value is 1 when something was recorded and 0 otherwise.
    /// </summary>
    public int TreatButton(ref ButtonProperties btnFacingRightTick, ref ButtonProperties btnFacingLeftTick, Key key, GamepadButton? btn, Key axis = Key.None)
    {
        var leftmost = Player.IsLocal ? PlayerLocal.IsTheLeftmostPlayer : PlayerRemote.IsTheLeftmostPlayer;
        
        int foundInput = 0;
        if (TInputDetector.GetKeyDown(playerId, btn, key, axis))
        {
            foundInput++;
            if (leftmost)
                btnFacingRightTick.Press();
            else
                btnFacingLeftTick.Press();
        }
        else if (TInputDetector.GetKeyUp(playerId, btn, key, axis))
        {
            foundInput++;
            if (leftmost)
                btnFacingRightTick.Release();
            else
                btnFacingLeftTick.Release();
        }
        else if (TInputDetector.GetKey(playerId, btn, key, axis))
        {
            if (leftmost)
            {
                if (btnFacingRightTick.IsHolding())
                {
                    foundInput++;
                    btnFacingRightTick.Increment();
                }
            }
            else
            {
                if (btnFacingLeftTick.IsHolding())
                {
                    foundInput++;
                    btnFacingLeftTick.Increment();
                }
            }
        }
        else if (leftmost)
            btnFacingRightTick.Reset();
        else
            btnFacingLeftTick.Reset();
        return foundInput;
    }

    /// <summary>
    /// When any attack button is pressed, it waits two more frames and ORs in each frame's input,
    /// so buttons pressed a frame or two apart count as one chord. Example: x on frame 0 and a on
    /// frame 1 give a mask with both.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> AttackListener()
    {
        do
        {
            if (Input.PressedAnyAttackButton)
            {
                var inputMask = Input.Current;
                yield return Message("Esperando modificadores de ataque [1/2]");
                inputMask |= Input.Current;
                yield return Message("Esperando modificadores de ataque [2/2]");
                inputMask |= Input.Current;
                
                // Limpeza: Descarta pressionamentos de ataque desnecessários, visto que estamos checando pressionamentos acumulados do último
                // Seria ideal corrigir isso criando um estado intermediario per-frame (como foi pra MoveListener)
                // Porém, isto cumpre o papel esperado enquanto não mudamos a implementação dos ataques
                inputMask &= TInputKeys.AllAttacks;
                // Mantém o resto dos bits
                inputMask |= Input.Current & ~TInputKeys.AllAttacks; 
                
                var possibleAttacks = new List<TAttackParameters>();
                
                foreach (var attack in Player.Attacks)
                {
                    // Each matching attack installs its own AttackBuffer, each replacing the
                    // previous one, and this listener is replaced along with them. AttackBuffer
                    // reinstalls AttackListener when it finishes, which is how listening resumes.
                    if (attack.HasPrerequisites(Player, inputMask) == TAttackConfirmation.Successfull)
                    {
                        possibleAttacks.Add(attack);
                        
                        Player.CurrentState2.attackStateMachine.ChangeState(
                            AttackBuffer(attack), name: "WhenAttacking", attack.AttackType, false);

                    }
                }

                TAttackParameters biggestPriorityAttack = null;
                foreach (var pa in possibleAttacks)
                {
                    if (biggestPriorityAttack == null || pa.Priority > biggestPriorityAttack.Priority)
                        biggestPriorityAttack = pa;
                }
                
                // The highest-priority match also starts WhenAttacking directly unless the player
                // is in block stun or paused. Elemental attacks keep the same 600 health gate as
                // CheckCommands.
                if (biggestPriorityAttack != null && !Player.CurrentState.IsInBlockStun && !Player.CurrentState.IsPaused) 
                {
                    if(!biggestPriorityAttack.UseElemental || (biggestPriorityAttack.UseElemental && Player.CurrentState.Health <= 600))
                    {
                        Debug.Log("Executando2=" + biggestPriorityAttack.Name);
                        
                        var attackBuffer = AttackBuffer(biggestPriorityAttack);
                        
                        Player.CurrentState2.neutralStateMachine.ChangeState(
                            WhenAttacking(biggestPriorityAttack), name: "WhenAttacking", biggestPriorityAttack.AttackType, false);
                        
                        Player.CurrentState2.attackStateMachine.ChangeState(
                            attackBuffer, name: "WhenAttacking", biggestPriorityAttack.AttackType, false);
                    }
                }
            }
            else
            {
                yield return Message("Nenhum input de ataque");
            }
        } while (true);
    }

    /// <summary>
    /// With no current attack, anything is Compatible. At the attack's initial node the whole
    /// current attack decides, and past it the current node decides. The node is recognised by its
    /// ToString() being "InitialNode".
    /// </summary>
    public TAttackCompatibility IsAttackCompatible(TAttackParameters attack)
    {
        var comp = TAttackCompatibility.Compatible;
        if (Player.CurrentState.AttackState != null)
        {
            if (Player.CurrentState.AttackState.CurrentNode.ToString() == "InitialNode")
            {
                comp = Player.CurrentState.AttackState.CurrentAttack.IsCompatible(attack);
            }
            else
            {
                comp = Player.CurrentState.AttackState.CurrentNode.IsCompatible(attack);

            }
        }

        return comp;
    }

    /// <summary>
    /// Holds a requested attack for up to BufferDuration frames while waiting for control, then
    /// always reinstalls AttackListener. Example with BufferDuration 5: if the cancel window opens
    /// on the third try, the message reads 3/5 and WhenAttacking is installed. If it never opens,
    /// the buffer runs out after five yields.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> AttackBuffer(TAttackParameters attack)
    {
        var compatibility = IsAttackCompatible(attack);
        // An incompatible request yields one frame and returns to listening without retrying.
        if (compatibility == TAttackCompatibility.Incompatible)
        {
            yield return Message($"O ataque {attack} não é compatível com o ataque atual ({Player.CurrentState.AttackState?.CurrentAttack}");
        }
        else
        {
            for (var i = 0; i < attack.BufferDuration; i++)
            {
                if (Player.CanAttack(attack))
                {
                    if(Player.IsAttacking)
                    {

                        // Cancelling needs an open cancel window. The Compatible kinds fire at
                        // once, while the NeedsHitConfirm kinds wait for HitConfirmed. isCanceled
                        // marks the kinds that carry a cost.
                        if (Player.CurrentState.AttackState.CanCancel())
                        {
                            if (compatibility == TAttackCompatibility.Compatible || compatibility == TAttackCompatibility.CompatibleWithCost)
                            {
                                attack.isCanceled = compatibility == TAttackCompatibility.CompatibleWithCost;
                                Player.CurrentState2.neutralStateMachine.ChangeState(WhenAttacking(attack), name: "WhenAttacking", attack.AttackType, false);    
                                yield return Message($"Controle obtido. Atacando com {attack} ({i + 1}/{attack.BufferDuration}) (não requer hit confirm).");
                                break;
                            }
                            else
                            {
                                if (Player.CurrentState.AttackState.HitConfirmed)
                                {
                                    attack.isCanceled = compatibility == TAttackCompatibility.NeedsHitConfirmWithCost;
                                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenAttacking(attack), name: "WhenAttacking", attack.AttackType, false);
                                    yield return Message($"Controle obtido. Atacando com {attack} ({i + 1}/{attack.BufferDuration}) (hit confirmed).");
                                    break;
                                }
                                else
                                {
                                    yield return Message($"Esperando pelo hit confirm para realizar o cancelamento ({i + 1}/{attack.BufferDuration})");
                                    // Each continue comes after a yield, so every retry uses up
                                    // one frame of the buffer.
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            yield return Message($"Esperando pela janela de tempo para realizar o cancelamento ({i + 1}/{attack.BufferDuration})");
                            continue;
                        }

                    }
                    else
                    {
                        // When not attacking, the request ends on this frame either way. It does
                        // not retry through block stun or pause.
                        if (!Player.CurrentState.IsInBlockStun && !Player.CurrentState.IsPaused) 
                        {
                            if(!attack.UseElemental || (attack.UseElemental && Player.CurrentState.Health <= 600))
                                Player.CurrentState2.neutralStateMachine.ChangeState(WhenAttacking(attack), name: "WhenAttacking", attack.AttackType, false);
                            yield return Message($"Controle obtido. Atacando com {attack} ({i + 1}/{attack.BufferDuration}).");
                            break;
                        }
                        else
                        {
                            yield return Message($"Não foi possível obter controle para o ataque ({i + 1}/{attack.BufferDuration})");
                            break;
                        }
                    }
                }
                else
                {
                    // While CanAttack refuses, the request retries next frame until BufferDuration
                    // runs out.
                    yield return Message($"Não foi possível obter controle para o ataque ({i + 1}/{attack.BufferDuration})");
                }
            }
        }
        Player.CurrentState2.attackStateMachine.ChangeState(AttackListener(), name: "AttackListener");
    }

    /// <summary>
    /// Clears attackSelected, resets DamageMultiplier and waits out any pause unless this is a
    /// breaker. On the ground it flips to face the opponent and starts the attack. Each frame it
    /// then reads the current attack and node again, since Attack_Advance can change them, and
    /// picks at most one transition.
    /// </summary>
    public virtual IEnumerable<TPlayerStateHistory> WhenAttacking(TAttackParameters attack, bool isBreaker = false)
    {
        attackSelected = null;
        Player.CurrentState.DamageMultiplier = 1f;
        if (!isBreaker)
        {
            while (Player.CurrentState.IsPaused)
            {
                yield return Message($"Esperando a pausa acabar ({attack})");
            }
        }
        
        if(Player.IsOnTheGround())
            Player.FlipImmediatelyIfNeeded("Vira imediatamente ao executar um ataque");
        if (Player.Attack(attack) && Player.CurrentState.AttackState != null)
        {
            if (Player.CurrentState.AttackState.HasCanceled)
            {
                yield return Message($"Cancelando o ataque atual com '{attack}'");
            }
            else
            {
                yield return Message($"Atacando com '{attack}'");  
            }
            
            TAttackTransition waitingTransition = null; // Transição disponível, porém em espera, quando WaitUntilTheAnimationEnds = true
            var wasOnTheWall = false;
            var wasOnTheWall_NoDeadzone = false;

            var lastForward = -1; // Quanto tempo de frame começou a janela de double-tap para frente. Negativo = não começou
            var lastBackwards = -1;
            var lastDownwards = -1;
            TAttackTransition selectedTransition = null;
            
            while (true)
            {
                // Losing AttackState ends the loop with no transition, so the position of the
                // final attack decides how play resumes.
                if (Player.CurrentState.AttackState == null)
                {
                    selectedTransition = null;
                    break;
                }
                attack = Player.CurrentState.AttackState.CurrentAttack;
                var node = Player.CurrentState.AttackState.CurrentNode;
                
                // While a transition waits for its animation to end, no other transition is
                // checked. It is applied once the last queued animation is finishing.
                if (waitingTransition != null)
                {
                    if (Player.IsFinishingTheLastQueuedAnimation)
                    {
                        Player.Attack_Advance(waitingTransition);
                        waitingTransition = null;
                    }
                    yield return Message($"Esperando o '{attack}' acabar - Transição em Espera");
                }
                else
                {
                    selectedTransition = null;
                    // The checks run in a fixed order, and most fire only if nothing was chosen
                    // yet. Input, release and hold transitions come first, and release and hold
                    // ones overwrite an earlier choice. After them come double taps, then confirm,
                    // contact, time and match-end events, then animation end.
                    if (node.OnInputs != null)
                    {
                        foreach (var transitionInput in node.OnInputs)
                        {
                            // An input may come from the opponent's controller, in which case the
                            // opponent's subCommands are scanned and cleared on success.
                            var controller =
                                (transitionInput.InputSource == TPlayerType.Player ? Player : Opponent).Controller;
                            
                            if (controller.CheckSubCommands(transitionInput) && Player.IsTransitionPossible(transitionInput))
                            {
                                selectedTransition = transitionInput;
                                break;                               
                            }
                        }
                    }
                    
                    if (node.OnReleaseInputs != null)
                    {
                        foreach (var releaseTransitionInput in node.OnReleaseInputs)
                        {
                            // A release transition is enabled from FirstEnabledFrame and fires
                            // once the button is no longer held. A null entry fails the <= test.
                            // Example: FirstEnabledFrame 5 and ReleaseFrames 20 fire on a release
                            // at frame 12 but not at 25, and ReleaseFrames 0 has no upper limit.
                            if(releaseTransitionInput?.FirstEnabledFrame <= Player.CurrentState.CurrentFrame && !controllerStatus.IsHolding(releaseTransitionInput, true))
                            {
                                if(releaseTransitionInput.ReleaseFrames == 0 || Player.CurrentState.CurrentFrame < releaseTransitionInput.ReleaseFrames)
                                {
                                    
                                    if (releaseTransitionInput.DamageMultiplier != 0)
                                    {
                                        Player.CurrentState.DamageMultiplier = releaseTransitionInput.DamageMultiplier;
                                    }
                                    selectedTransition = releaseTransitionInput;
                                    break;                               
                                }
                            }
                        }
                    }

                    if (node.OnHoldInputs != null)
                    {
                        foreach (var holdTransitionInput in node.OnHoldInputs)
                        {
                            // No break here, so among several held matches the last one in the
                            // list wins.
                            if(holdTransitionInput != null && controllerStatus.IsHolding(holdTransitionInput, false))
                            {
                                selectedTransition = holdTransitionInput;
                            }
                        }
                    }

                    // Double Tap
                    if (Input.PressedForward)
                    {
                        if (lastForward >= 0 && selectedTransition == null && node.OnDoubleTapForward != null)
                            selectedTransition = node.OnDoubleTapForward;
                        else
                            lastForward = node.DoubleTapWindow;
                    }
                    if (Input.PressedBackward)
                    {
                        if (lastBackwards >= 0 && selectedTransition == null && node.OnDoubleTapBackwards != null)
                            selectedTransition = node.OnDoubleTapBackwards;
                        else
                            lastBackwards = node.DoubleTapWindow;
                    }
                    if (Input.PressedDown)
                    {
                        if (lastDownwards >= 0 && selectedTransition == null && node.OnDoubleTapDownwards != null)
                            selectedTransition = node.OnDoubleTapDownwards;
                        else
                            lastDownwards = node.DoubleTapWindow;
                    }
                    
                    // Clearing BlockConfirmed consumes the event, so one block fires this
                    // transition once.
                    if (selectedTransition == null && node.OnBlockConfirm != null && 
                        Player.CurrentState.AttackState.BlockConfirmed && Player.IsTransitionPossible(node.OnBlockConfirm))
                    {
                        selectedTransition = node.OnBlockConfirm;
                        Player.CurrentState.AttackState.BlockConfirmed = false;
                    }
                    // Needs CurrentFrame at or after FirstEnabledFrame. Frame -1 accepts any later
                    // frame, while any other Frame value fires only on that exact frame.
                    // HitConfirmed is cleared once it fires.
                    if (selectedTransition == null && node.OnHitConfirm != null && 
                        Player.CurrentState.AttackState.HitConfirmed && Player.IsTransitionPossible(node.OnHitConfirm) 
                        && Player.CurrentState.CurrentFrame >= node.OnHitConfirm.FirstEnabledFrame)
                    {
                        if(node.OnHitConfirm.Frame == -1 || Player.CurrentState.CurrentFrame == node.OnHitConfirm.Frame)
                        {
                            selectedTransition = node.OnHitConfirm;
                            Player.CurrentState.AttackState.HitConfirmed = false;
                        }
                    }

                    if (selectedTransition == null && node.OnHitConnected != null &&
                        Player.CurrentState.AttackState.HitConnected && Player.IsTransitionPossible(node.OnHitConnected)
                        && Player.CurrentState.CurrentFrame >= node.OnHitConnected.FirstEnabledFrame)
                    {
                        if (node.OnHitConnected.Frame == -1 || Player.CurrentState.CurrentFrame == node.OnHitConnected.Frame)
                        {
                            selectedTransition = node.OnHitConnected;
                            Player.CurrentState.AttackState.HitConfirmed = false;
                        }
                    }

                    if (selectedTransition == null && node.OnCounterConfirm != null && 
                        Player.CurrentState.AttackState.CounterConfirmed && Player.IsTransitionPossible(node.OnCounterConfirm))
                    {
                        selectedTransition = node.OnCounterConfirm;
                        Player.CurrentState.AttackState.CounterConfirmed = false;
                    }
                    
                    if (selectedTransition == null && node.OnGroundContact != null && 
                        Player.HasJumpEnded && Player.IsTransitionPossible(node.OnGroundContact))
                    {
                        selectedTransition = node.OnGroundContact;
                    }
                    
                    // Fires only on the first frame of contact, because wasOnTheWall holds the
                    // previous frame's state. The no-deadzone variant is tracked separately.
                    if (selectedTransition == null && node.OnWallContact != null && Player.IsOnTheWall() && !wasOnTheWall &&
                        Player.IsTransitionPossible(node.OnWallContact))
                    {
                        selectedTransition = node.OnWallContact;
                    }
                    
                    if (selectedTransition == null && node.OnWallContact_NoDeadzone != null && Player.IsOnTheWall_NoDeadzone() && !wasOnTheWall_NoDeadzone &&
                        Player.IsTransitionPossible(node.OnWallContact_NoDeadzone))
                    {
                        selectedTransition = node.OnWallContact_NoDeadzone;
                    }
                    
                    if (selectedTransition == null && node.OnTime != null && Player.IsTransitionPossible(node.OnTime))
                    {
                        selectedTransition = node.OnTime;
                    }
                    
                    // Relies on the status enum order: any status from TimeOver onward counts as
                    // the match having ended.
                    if (selectedTransition == null && node.OnMatchEnded != null && 
                        TSingleton<BraveryHUD>.Instance.currentStatus >= BraveryHUD.CurrentStatus.TimeOver && 
                        Player.IsTransitionPossible(node.OnMatchEnded))
                    {
                        selectedTransition = node.OnMatchEnded;
                    }
                    
                    // If the animation ends and the node has no OnFinished, the loop ends with no
                    // transition and play resumes by position.
                    if (selectedTransition == null && Player.IsFinishingTheLastQueuedAnimation)
                    {
                        if(node.OnFinished != null)
                        {
                            if (node.OnFinished.DamageMultiplier != 0)
                            {
                                Player.CurrentState.DamageMultiplier = node.OnFinished.DamageMultiplier;
                            }
                            selectedTransition = node.OnFinished;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Terminal transitions leave the loop and keep selectedTransition for the Goto
                    // switch below. Others either wait for the animation or advance right away.
                    if (selectedTransition != null)
                    {
                        if (selectedTransition.IsTerminal)
                        {
                            break;
                        }
                        
                        if (selectedTransition.WaitUntilTheAnimationEnds)
                        {
                            waitingTransition = selectedTransition;
                        }
                        else
                        {
                            Player.Attack_Advance(selectedTransition);
                        }
                    }
                    
                    // Windows count down one per frame and stop at -1, which means closed. The
                    // wall flags are recorded here for next frame's edge test.
                    lastForward = Mathf.Max(-1, lastForward - 1);
                    lastBackwards = Mathf.Max(-1, lastBackwards - 1);
                    lastDownwards = Mathf.Max(-1, lastDownwards - 1);
                    wasOnTheWall = Player.IsOnTheWall();
                    wasOnTheWall_NoDeadzone = Player.IsOnTheWall_NoDeadzone();    
                    
                    yield return Message($"Esperando o '{attack}' acabar");
                }
            }
            
            // A finished Taunt removes 500 power from the opponent, and the HUD shows the angry
            // effect only when AlterPower reports success.
            if (attack.Name == "Taunt" && Opponent.AlterPower(-500f))
            {
                TSingleton<BraveryHUD>.Instance.ShowAngry(Player.IsLocal);
            }  
        
            // Inputs used during this attack cannot trigger transitions in whatever comes next.
            subCommands.Clear();
            if (selectedTransition == null)
            {
                ResumeState(attack.PositionState);
            }
            else
            {
                // Goto names the resume state. EndAsIs and EndStanding both resume standing. The
                // dash endings start a dash forward or backward, but only on the ground. An
                // unknown name asserts and then resumes standing.
                switch (selectedTransition.Goto)
                {
                    case "End":
                        ResumeState(attack.PositionState);
                        break;
                    case "EndAsIs":
                    case "EndStanding":
                        ResumeState(false);
                        break;
                    case "EndDucking":
                        ResumeState(true);
                        break;
                    case "EndLanding":
                        ResumeState(TPositionState.Air);
                        break;
                    case "EndDashingForward":
                    {
                        if (Player.IsOnTheGround())
                        {
                            var left = Player.IsForward(true);
                            Player.PreDash(left);
                            Player.CurrentState2.neutralStateMachine.ChangeState(WhenDashing(left), name: "WhenDashing", arguments: left);   
                        }
                        else
                        {
                            ResumeState(attack.PositionState);
                        }
                        break;
                    }

                    case "EndDashingBackwards":
                    {
                        if (Player.IsOnTheGround())
                        {
                            var left = Player.IsForward(false);
                            Player.PreDash(left);
                            Player.CurrentState2.neutralStateMachine.ChangeState(WhenDashing(left), name: "WhenDashing", arguments: left);   
                        }
                        else
                        {
                            ResumeState(attack.PositionState);
                        }
                        break;
                    }

                    default:
                        this.Assert(false, $"Transição final indefinida {selectedTransition}");
                        ResumeState(false);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Remembers an attack box that has already hit, by owner, animation and box id, so the same
    /// box does not hit again on later frames.
    /// </summary>
    protected struct ForgottenColliders
    {
        public TGameElement Reference { get; }
        public int Animation { get; }
        public int BoxID { get; }

        public ForgottenColliders(THit hit)
        {
            Reference = hit.A.Owner;
            Animation = hit.A.AnimationId;
            BoxID = hit.A.Collider.AsAttackBox().BoxId;
        }

        public bool Compare(THit hit)
            => (hit.A.Owner == Reference) && (hit.A.AnimationId == Animation) && (hit.A.Collider.AsAttackBox().BoxId == BoxID);

        /// <summary>
        /// An entry expires once its owner changes animation, or, for a spark, once the spark's
        /// emitter is gone.
        /// </summary>
        public bool Expired =>
            Reference.CurrentAnimationId != Animation ||
            (Reference.IsSpark && ((TSpark) Reference).Emitter == null);
        
        public override string ToString() => $"{Reference.name} {Animation}-{BoxID}";
    }
    
    /// <summary>
    /// Each frame it handles every new hit in which this player is the receiver, and yields a
    /// summary of the collisions. Removals collected in one frame are applied at the start of the
    /// next, so an expired entry stays one extra frame.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> DamageListener()
    {
        var forgottenColliders = new List<ForgottenColliders>(16);
        var toBeRemovedColliders = new List<ForgottenColliders>(16);

        while(true)
        {
            toBeRemovedColliders.ForEach(x => forgottenColliders.Remove(x));
            toBeRemovedColliders.Clear();
            
            // Dano da Jada
            toBeRemovedColliders.AddRange(forgottenColliders.Where(x => x.Expired));
            
            // Dano do PU-PU
            if (Opponent.CurrentState.AttackState?.HasCanceled ?? false)
            {
                // When the opponent cancels, boxes from its current animation are forgotten so the
                // follow-up can hit again. The cancel flag is consumed here.
                toBeRemovedColliders.AddRange(forgottenColliders.Where(x => x.Reference == Opponent && x.Animation == Opponent.CurrentAnimationId));    
                Opponent.CurrentState.AttackState.HasCanceled = false;
            }
            
            foreach (var hit in Collisions)
            {
                if (hit.IsTheReceiver)
                {
                    this.Assert(hit.A.Collider.IsAttackBox() || hit.A.Collider.IsGrappleBox(), "Tentando olhar um dano/defesa sem uma caixa de ataque");
                    this.Assert(hit.A.Owner != Player, "Inconsistência: o dono da caixa de ataque é o próprio receiver!");
                    this.Assert(hit.A.Player == Opponent, $"Inconsistência: ataque não veio do oponente: {hit.A.Player} != {Opponent}");
                    this.Assert(hit.B.Player == Player, "Inconsistência: O objeto que tomou dano não é o player");

                    if (!forgottenColliders.Any(x => x.Compare(hit)))
                    {
                        var requiresDucking = Player.IsDucking;
                        // DamageMoves counts hits per attacker animation. Example with HitLimit 3:
                        // hits one to three are counted 1, 2, 3, and the fourth finds 3 >= 3 and
                        // is skipped, unless an over-limit knockback or intensity is set. The
                        // count is cleared on each WhenIdle entry and in WhenDizzy.
                        if(Player.CurrentState.DamageMoves.ContainsKey(hit.A.AnimationId))
                        {
                            int hitCount = Player.CurrentState.DamageMoves[hit.A.AnimationId];
                            if (hit.A.Collider.IsAttackBox() && hitCount >= hit.A.Collider.AsAttackBox().HitLimit
                                && !hit.A.Collider.AsAttackBox().KnockbackOverLimitX.HasValue
                                && !hit.A.Collider.AsAttackBox().KnockbackOverLimitY.HasValue
                                && !hit.A.Collider.AsAttackBox().IntensityOverLimit.HasValue)
                            {
                                continue;
                            }
                            Player.CurrentState.DamageMoves[hit.A.AnimationId] = hitCount + 1;
                        }
                        else
                        {
                            Player.CurrentState.DamageMoves.Add(hit.A.AnimationId, 1);
                        }
                        
                        if (hit.A.Collider.IsAttackBox())
                        {
                            hit.A.Collider.AsAttackBox().CurrentHits = Player.CurrentState.DamageMoves[hit.A.AnimationId];
                        }
                        
                        if (Player.WillDieFromThisDamage(hit) || hit.IsDamage)
                        {
                            var counter = false;
                            
                            // opponentAttacking actually tests whether this player was in the
                            // initial animation of its own last attack, with the opponent not in
                            // animation 250. If CounterStart is set, CurrentFrame must lie between
                            // CounterStart and CounterEnd, and otherwise any active attack box of
                            // this player counts.
                            var opponentAttacking = Player.CurrentState.LastSuccessfullAttack != null
                                                    && Player.CurrentAnimationId == Player.CurrentState.LastSuccessfullAttack.InitialNode.Animation
                                                    && Opponent.CurrentAnimationId != 250;

                            if (opponentAttacking)
                            {
                                if (Player.CurrentState.LastSuccessfullAttack.CounterStart != -1)
                                {
                                    opponentAttacking = Player.CurrentState.CurrentFrame >= Player.CurrentState.LastSuccessfullAttack.CounterStart
                                                        && Player.CurrentState.CurrentFrame <= Player.CurrentState.LastSuccessfullAttack.CounterEnd;
                                }
                                else
                                {
                                    opponentAttacking = Player.CurrentColliders.Any(x => x.IsAttackBox());
                                }
                            }

                            // A counter also needs the last attack to be Counterable and the hit's
                            // intensity to be above 2.
                            counter = opponentAttacking && Player.CurrentState.LastSuccessfullAttack.Counterable 
                                      && hit.A.Collider.AsAttackBox().Intensity > 2;
                            
                            Player.TakeDamage(hit, counter);
                            // The first-attack alert is shown once. BraveryHUD.FirstAttackOcurred
                            // is a static flag.
                            if(!BraveryHUD.FirstAttackOcurred)
                            {
                                BraveryHUD.FirstAttackOcurred = true;
                                TSingleton<BraveryHUD>.Instance.DisplayAlert(IsLocal ? 1 : 0, BraveryHUD.AlertType.FirstAttack);
                            }
                            if(counter)
                                TSingleton<BraveryHUD>.Instance.DisplayAlert(IsLocal ? 1 : 0, BraveryHUD.AlertType.Counter); 
                            else if (opponentAttacking)
                                TSingleton<BraveryHUD>.Instance.DisplayAlert(IsLocal ? 1 : 0, BraveryHUD.AlertType.SimpleCounter);

                            // A counter always uses the ground damage state, even in the air.
                            // Otherwise ground hits use the ground state after the floor reaction,
                            // and air hits use the air state.
                            if (counter)
                            {
                                Player.TakeDamage_Counter(hit);
                                Player.CurrentState2.neutralStateMachine.ChangeState(WhenTakingDamageOnTheGround(hit, requiresDucking), name: "WhenTakingDamageOnTheGround", arguments: new object[] {hit, requiresDucking});  
                            }
                            else if(Player.IsOnTheGround())                                
                            {
                                Player.TakeDamage_UponHittingTheFloor();
                                Player.CurrentState2.neutralStateMachine.ChangeState(WhenTakingDamageOnTheGround(hit, requiresDucking), name: "WhenTakingDamageOnTheGround", arguments: new object[] {hit, requiresDucking});  
                            }
                            else
                            {
                                Player.CurrentState2.neutralStateMachine.ChangeState(WhenTakingDamageOnTheAir(hit), name: "WhenTakingDamageOnTheAir", arguments: new object[] {hit, false});                                
                            }   
                        }
                        else if(hit.IsDefense && Player.IsBlocking)
                        {
                            Player.BlockConfirm(hit);   
                            Player.CurrentState2.neutralStateMachine.ChangeState(WhenBlockConfirm(hit), name: "WhenBlockConfirm", arguments: new object[] {hit, false});                                
                        }
                        else if (hit.IsArmor)
                        {
                            Player.ArmorHit(hit);
                        }
                        else if (hit.IsCounterGuard)
                        {
                            Player.CounterHit(hit);
                            if (Player.CurrentState.AttackState != null)
                            {
                                Player.CurrentState.AttackState.CounterConfirmed = true;   
                            }
                        }
                        else if(hit.IsAutoguard)
                        {
                            Player.Autoblock(hit);
                            // Autoguard with Guard used up goes to WhenBlockConfirm, which then
                            // takes its guard-break path because Guard is not above 0.
                            if (Player.CurrentState.Guard <= 0f)
                            {
                                Player.CurrentState2.neutralStateMachine.ChangeState(WhenBlockConfirm(hit), name: "WhenBlockConfirm", arguments: new object[] {hit, false});  
                            }
                            else if(Player.IsUncouncious)
                            {
                                EnterCriticalState();
                            }
                        }
                        else if (hit.IsGrapple && !Opponent.CurrentState.AlreadyTakingGrapple && !Player.IsTakingDamage)
                        {
                            Player.TakeGrapple(hit);
                            Player.CurrentState2.neutralStateMachine.ChangeState(WhenAttached(hit), name: "WhenAttached", arguments: new object[] {hit, false});  
                        }
                        else
                        {
                            // Hits of any other kind are skipped and not remembered, although
                            // their DamageMoves count was already raised.
                            continue;
                        }

                        // Grapple boxes are not remembered, so they can trigger again.
                        if(!hit.IsGrapple)
                            forgottenColliders.Add(new ForgottenColliders(hit));
                    }
                }
            }
            
            yield return Message(Collisions.ToCsv(0, ", ", "Nenhuma Colisão"));
        }
    }

    /// <summary>
    /// Unpauses this player, forces the breaker attack (isBreaker skips the pause wait), spends
    /// cost elemental and pauses the opponent with a value of 10.
    /// </summary>
    public void ExecuteBreaker(int cost)
    {
        Player.Unpause();
        Player.CurrentState2.neutralStateMachine
            .ChangeState(WhenAttacking(Player.Parameters.AttackParameters[TAttackType.Breaker], true), name: "WhenAttacking", TAttackType.Breaker, true);
        TSingleton<BraveryHUD>.Instance.DisplayAlert(IsLocal ? 0 : 1, BraveryHUD.AlertType.Breaker);
        Player.AlterElemental(-cost);
        Opponent.Pause(10);
    }
    
    /// <summary>
    /// Unity coroutine. At the end of each frame it installs the GrabBreak attack again, until
    /// animation 251 is current.
    /// </summary>
    public IEnumerator ExecuteGrabBreaker()
    {
        Player.Unpause();
        while (Player.CurrentAnimationId != 251)
        {
            yield return new WaitForEndOfFrame();
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenAttacking(Player.Parameters.AttackParameters[TAttackType.GrabBreak], true), name: "WhenAttacking", TAttackType.GrabBreak, true);
        }
    }
    
    /// <summary>
    /// Each frame it checks, in order: breaker input, end of the damage animation, quick recovery,
    /// being grabbed, recover intent, being launched, wall bounce, knockout, and animation changes.
    /// The loop ends only when TakeDamage_UponAnimationEnded queues nothing new.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenTakingDamageOnTheGround(THit hit, bool requiresDucking)
    {
        yield return Message("Levando dano no Chão");
        
        while (true)
        {
            // Needs elemental of 1000 or more and y+b together in subCommands, and costs 1000.
            if (Player.CurrentState.Elemental >= 1000 && Player.CanExecuteBreaker)
            {
                TAttackTransition_Input breakerInput = new TAttackTransition_Input("y+b");
                if (CheckSubCommands(breakerInput))
                {
                    ExecuteBreaker(1000);
                }
            }
            if (Player.IsFinishingTheLastQueuedAnimation && !Player.IsOnLoopingAnimation)
            {
                Player.TakeDamage_UponAnimationEnded();
                if (Player.IsFinishingTheLastQueuedAnimation)
                    break;
            }
            
            //Hades precisa antecipar os inputs de recuperação da tontura
            if (Player.CurrentState.CurrentFrame < 4 && InArray(Player.CurrentAnimationId, 115, 116, 114))
            {
                Player.TryQuickRecovery();
            }
            
            if (Opponent.IsAttached)
            {
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenAttached(hit), name: "WhenAttached", arguments: new object[] {hit, false});  
                yield return Message("Sendo agarrado!");
            }
            
            if (Input.Weak || Input.Strong)
            {
                Player.RegisterRecoverIntent();
            }
            
            if (Player.IsOnTheAir())                                
            {
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenTakingDamageOnTheAir(hit), name: "WhenTakingDamageOnTheAir", arguments: new object[] {hit, false});  
            }
            
            if (Player.IsOnTheWall() && InArray(Player.CurrentAnimationId, 122, 123))
            {
                Player.TakeDamage_UponHittingTheWallOnFloor();
            }
            
            if (Player.IsKnockedOut)
            {
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenKnockedOut(), name: "WhenKnockedOut");                
            }

            // Each change or loop of animation applies the floor reaction again, except in
            // animations 123 and 124.
            if (Player.HasChangedOrLoopedAnimation && Player.CurrentAnimationId != 123 && Player.CurrentAnimationId != 124)
            {
                Player.TakeDamage_UponHittingTheFloor();
            }

            yield return Message("Esperando o dano acabar (solo)");
        }
        
        this.Assert(Player.IsOnTheGround(0f), "Tentando finalizar a lógica de dano no solo sem estar no solo");
        // requiresDucking was captured when the hit arrived, so a crouching player resumes
        // crouched.
        ResumeState(requiresDucking);
    }

    /// <summary>
    /// Each frame it checks recover intent, being grabbed, landing, wall contact, knockout and
    /// animation end. A landing in animation 83 or below goes straight to idle, and any higher id
    /// continues as ground damage.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenTakingDamageOnTheAir(THit hit)
    {
        yield return Message("Levando dano no Ar");

        while (true)
        {
            string playerPosition = "ar";
            
            if (Input.Weak || Input.Strong)
            {
                Player.RegisterRecoverIntent();
            }
            
            if (Opponent.IsAttached)
            {
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenAttached(hit), name: "WhenAttached", arguments: new object[] {hit, false});  
                yield return Message("Sendo agarrado!");
            }            
            
            if (Player.IsOnTheGround())
            {
                Player.TakeDamage_UponHittingTheFloor();

                if (Player.CurrentAnimationId <= 83)
                {
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
                    yield return Message("Pousando!");
                }
                else
                {
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenTakingDamageOnTheGround(hit, false), name: "WhenTakingDamageOnTheGround", arguments: new object[] {hit, false});  
                    playerPosition = "chão";
                }
            }
            else if (Player.IsOnTheWall())
            {
                Player.TakeDamage_UponHittingTheWall();
                if(Player.IsPreJumping)
                {
                    // A wall-jump recovery pushes away from the wall: a position left of centre
                    // jumps right.
                    var direction = Player.CurrentState.Position.x < 0 ? TJumpDirection.Right : TJumpDirection.Left;
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenWallJumping(direction, true), 
                        name: "WhenWallJumping", direction);                    
                }

                playerPosition = "parede";

            }
            if (Player.IsKnockedOut)
            {
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenKnockedOut(), name: "WhenKnockedOut");                
            }
            if (Player.IsFinishingTheLastQueuedAnimation && !Player.IsOnLoopingAnimation)
            {
                Player.TakeDamage_UponAnimationEnded();
                if (Player.IsFinishingTheLastQueuedAnimation)
                    break;
            }

            yield return Message("Esperando o dano acabar (" + playerPosition + ")");
        }
        
        this.Assert(Player.IsOnTheAir(0f), "Tentando finalizar a lógica de dano no ar sem estar no ar");
        ResumeState(false);
    }
    
    /// <summary>
    /// Waits while the opponent holds the grab, then hands off to ground or air damage, or to
    /// knockout if that applies. Dizzy is refilled to MaxDizzy if it was active when the grab
    /// began, and AlreadyTakingGrapple is cleared before one last yield.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenAttached(THit hit)
    {
        yield return Message("Levando dano agarrado");

        var removeDizzy = Player.IsDizzy;
        
        while (Opponent.IsAttached)
        {
            yield return Message("Agarrado");
        }
        
        if (Player.IsOnTheGround())
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenTakingDamageOnTheGround(hit, false), name: "WhenTakingDamageOnTheGround", arguments: new object[] {hit, false});  
        else
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenTakingDamageOnTheAir(hit), name: "WhenTakingDamageOnTheAir", arguments: new object[] {hit, false});  
        
        if (Player.IsKnockedOut)
        {
            Player.CurrentState2.neutralStateMachine.ChangeState(WhenKnockedOut(), name: "WhenKnockedOut");                
        }

        if (removeDizzy)
        {
            Player.CurrentState.Dizzy = Player.MaxDizzy;            
        }
        Player.CurrentState.AlreadyTakingGrapple = false;

        yield return Message("Saindo do agarrão");
    }

    /// <summary>
    /// True when the opponent is attacking with an attack box now or next frame, the attack can be
    /// blocked, and the distance is below BlockAlertMaximalDistance.
    /// </summary>
    private bool ShouldTriggerBlockAlertOpponent()
    {
        if (Opponent.IsAttacking)
        {
            if (Opponent.CurrentColliders.Any(x => x.IsAttackBox()) || Opponent.NextColliders.Any(x => x.IsAttackBox()))
            {
                if (Opponent.CurrentState.AttackState.CanBeBlocked())
                    return Player.DistanceToOpponnent < GameParameters.BlockAlertMaximalDistance;
            }
        }

        return false;
    }

    /// <summary>
    /// The same test for a spark: it must belong to the opponent, have an attack or grapple box now
    /// or next frame, be defensible, and be within its own DefensableDistance.
    /// </summary>
    private bool ShouldTriggerBlockAlertSpark(TSpark effect)
    {
        if (effect.Owner == Opponent)
        {
            if (effect.CurrentColliders.Any(x => x.Type == TColliderType.Attack || x.Type == TColliderType.Grapple) || 
                effect.NextColliders.Any(x => x.Type == TColliderType.Attack || x.Type == TColliderType.Grapple))
            {
                if (effect.Parameters.IsDefensable)
                    return effect.DistanceTo(Player) < effect.Parameters.DefensableDistance;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Holding back while a threat exists starts block alert on the neutral machine and hands this
    /// machine to DefenseListener_WhenDefending. Without a threat, or without block control, it
    /// only yields.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> DefenseListener()
    {
        while (true)
        {
            if (Input.OppositeToOpponent)
            {
                var opponentAttacks = ShouldTriggerBlockAlertOpponent();
                var sparkAttacks = TSingleton<TSparks>.Instance.LivingSparks.Any(ShouldTriggerBlockAlertSpark);

                if (opponentAttacks || sparkAttacks)
                {
                    var positionState = Player.PositionState;
                    if(Player.CanBlockAlert(positionState))
                    {
                        Player.BlockAlert(positionState);
                        Player.CurrentState2.neutralStateMachine.ChangeState(WhenBlockAlert(positionState), name: "WhenBlockAlert", positionState);
                        Player.CurrentState2.defenseStateMachine.ChangeState(DefenseListener_WhenDefending(), name: "DefenseListener_WhenDefending");
                        yield return Message("Ativando o block alert");
                    }
                    else
                    {
                        yield return Message($"Sem controle de block no {positionState}");                        
                    }
                }
                else
                {
                    yield return Message("Sem razão para bloquear");                                            
                }
            }
            else
            {
                yield return Message("Aguardando input de block");
            }
        }
    }

    /// <summary>
    /// Waits while IsBlocking, then puts DefenseListener back.
    /// </summary>
    protected IEnumerable<TPlayerStateHistory> DefenseListener_WhenDefending()
    {
        while( Player.IsBlocking )
        {
            yield return Message($"Esperando o {Player.CurrentState.State}");
        }
        Player.CurrentState2.defenseStateMachine.ChangeState(DefenseListener(), name: "DefenseListener");
    }
    
    /// <summary>
    /// Keeps its own copy of the position state. Air turns into Ground or Ducking on landing,
    /// Ground ducks on Down or jumps on Up, and Ducking stands when Down is released. It ends when
    /// back is released or no threat remains, then resumes air, idle or ducking.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenBlockAlert(TPositionState positionState)
    {
        yield return Message("Entrando no estado de Block Alert");
        
        while (Input.OppositeToOpponent)
        {
            var opponentAttacks = ShouldTriggerBlockAlertOpponent();
            var sparkAttacks = TSingleton<TSparks>.Instance.LivingSparks.Any(ShouldTriggerBlockAlertSpark);
            
            if (!opponentAttacks && !sparkAttacks)
            {
                break;
            }
            
            if(positionState == TPositionState.Air)
            {
                if (Player.IsOnTheGround())
                {
                    if (Input.Down)
                    {
                        Player.BlockAlert_Duck();
                        Player.RegisterImpulseIntent();
                        positionState = TPositionState.Ducking;
                    }
                    else
                    {
                        Player.BlockAlert_Stand();
                        positionState = TPositionState.Ground;
                    }
                }
            }
            else if(positionState == TPositionState.Ground)
            {
                if (Input.Down)
                {
                    Player.BlockAlert_Duck();
                    Player.RegisterImpulseIntent();
                    positionState = TPositionState.Ducking;
                }
                else if(Input.Up)
                {
                    IssueJumpCommand();
                }
            }
            else if(positionState == TPositionState.Ducking)
            {
                if (!Input.Down)
                {
                    Player.BlockAlert_Stand();
                    positionState = TPositionState.Ground;
                }
                else if (Input.Up)
                {
                    // This Up check is reached only while Down is also held, since releasing Down
                    // is handled first.
                    IssueJumpCommand();
                }
            }

            yield return Message($"Segurando o Block Alert");
        }
        var wasInAir = positionState == TPositionState.Air;
        Player.EndBlock(false);
        if (wasInAir)
        {
            Player.CurrentState2.neutralStateMachine.ChangeState(Player.IsOnTheAir() ? WhenInAir() : WhenIdle(), name: Player.IsOnTheAir() ? "WhenInAir" : "WhenIdle");   
        }
        else
        {
            switch (Player.PositionState)
            {
                case TPositionState.Ground:
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");                    
                    break;
                case TPositionState.Ducking:
                    Player.CurrentState2.neutralStateMachine.ChangeState(WhenDucking(), name: "WhenDucking");
                    break;
            }
        }       
    }
    
    /// <summary>
    /// With Guard above 0 it counts block stun down from BlockStun(hit). Example: 12 gives twelve
    /// yields unless a breaker fires or an airborne block lands. Afterwards it goes critical,
    /// re-enters block alert, or ends the block. With no guard left it plays the guard break
    /// instead.
    /// </summary>
    public IEnumerable<TPlayerStateHistory> WhenBlockConfirm(THit hit)
    {
        yield return Message("Entrando no estado de Block Confirm");
        
        var wasInAir = Player.IsOnTheAir();
        
        if(Player.CurrentState.Guard > 0)
        {
            var totalBlockStun = Player.BlockStun(hit);

            for (var i = totalBlockStun; i > 0; i--)
            {
                // IsInBlockStun is set every stunned frame. AttackListener and CheckCommands
                // refuse to start attacks while it is true.
                Player.CurrentState.IsInBlockStun = true;
                if(Player.CurrentState.Elemental >= 500)
                {
                    // A breaker during block stun needs elemental of 500 or more and y+b in
                    // subCommands, costs 500 and clears block stun at once.
                    TAttackTransition_Input breakerInput = new TAttackTransition_Input("y+b");
                    if (CheckSubCommands(breakerInput))
                    {
                        ExecuteBreaker(500);

                        Player.CurrentState.IsInBlockStun = false;
                        yield break;
                    }
                }

                if (wasInAir && Player.IsOnTheGround())
                {
                    break;
                }

                new WaitForEndOfFrame();
                yield return Message($"Block Stun: {i}");
            }
            Player.CurrentState.IsInBlockStun = false;

            if (Player.IsUncouncious)
            {
                EnterCriticalState();
                yield break;
            }
            else
            {
                var blockAlert = false;
                // Still holding back against an attacking opponent within
                // BlockAlertMaximalDistance goes straight back into block alert instead of ending
                // the block.
                if (Opponent.IsAttacking && Input.OppositeToOpponent)
                {
                    if (Player.DistanceToOpponnent < GameParameters.BlockAlertMaximalDistance)
                    {
                        Player.BlockAlert(Player.PositionState);
                        Player.CurrentState2.neutralStateMachine.ChangeState(WhenBlockAlert(Player.PositionState),
                            name: "WhenBlockAlert", Player.PositionState);
                        Player.CurrentState2.defenseStateMachine.ChangeState(DefenseListener_WhenDefending(),
                            name: "DefenseListener_WhenDefending");
                        blockAlert = true;
                    }
                }

                if (!blockAlert)
                {
                    Player.EndBlock(wasInAir);
                    switch (wasInAir)
                    {
                        case true:
                            Player.CurrentState2.neutralStateMachine.ChangeState(Player.IsOnTheAir() ? WhenInAir() : WhenIdle(), name: Player.IsOnTheAir() ? "WhenInAir" : "WhenIdle");
                            yield break;
                        case false when Player.PositionState == TPositionState.Ground:
                            Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
                            yield break;
                        case false when Player.PositionState == TPositionState.Ducking:
                            Player.CurrentState2.neutralStateMachine.ChangeState(WhenDucking(), name: "WhenDucking");
                            yield break;
                    }
                    yield break;
                }
                else
                {
                    yield return Message("Reentrando no BlockAlert");
                    yield break;
                }
            }
        }

        // Guard break: waits for the animation to finish, or only until landing if the block
        // started in the air. It then resets guard and resumes by position.
        while (!Player.IsFinishingTheLastQueuedAnimation)
        {
            if( wasInAir && Player.IsOnTheGround())
            {
                break;
            }
            yield return Message("Defesa quebrada!");
        }
        
        Player.EndGuardBreak(wasInAir);
        Player.ResetGuard();
        switch (Player.PositionState)
        {
            case TPositionState.Air:
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenInAir(), name: "WhenInAir");
                break;
            case TPositionState.Ground:
            case TPositionState.Ducking:
                Player.CurrentState2.neutralStateMachine.ChangeState(WhenIdle(), name: "WhenIdle");
                break;
        }
    }

    /// <summary>
    /// One attack's parsed input sequences. inputs holds the steps still unmatched for each
    /// sequence, and inputsHelper holds the consumed steps in consumption order. Example: from
    /// D,F,F+x, two matches leave inputs [D] and helper [F+x, F]. ResetInputs takes from the
    /// helper's end, adding F and then F+x back to restore D,F,F+x.
    /// </summary>
    public class Move
    {
        public int timeFrame;
        public TAttackParameters ap;
        public string name = "";
        public List<List<ControllerTick>> inputs = new List<List<ControllerTick>>();
        public List<List<ControllerTick>> inputsHelper = new List<List<ControllerTick>>();

        public Move(TAttackParameters attackParameter)
        {
            ap = attackParameter;
            name = ap.Name;
            timeFrame = ap.InputFrames;
            ConvertToListTicks(ap, ref inputs, ref inputsHelper);
        }

        /// <summary>
        /// Transition inputs have no attack parameters, so ap is null and the name is "temp".
        /// </summary>
        public Move(TAttackTransition_Input input)
        {
            ap = null;
            name = "temp";
            timeFrame = input.InputFrames;
            ConvertToListTicks(input, ref inputs, ref inputsHelper);
        }

        /// <summary>
        /// Expects inputs[j] to be non-empty. The removed step goes to inputsHelper[j] so
        /// ResetInputs can restore it.
        /// </summary>
        public void RemoveLastInput(int j)
        {
            inputsHelper[j].Add(inputs[j].Last());
            inputs[j].RemoveAt(inputs[j].Count - 1);
        }

        public void ResetInputs()
        {
            for (var j = 0; j < inputsHelper.Count; j++)
            {
                while (inputsHelper[j].Count > 0)
                {
                    inputs[j].Add(inputsHelper[j].Last());
                    inputsHelper[j].RemoveAt(inputsHelper[j].Count - 1);
                }
            }
        }

        /// <summary>
        /// Input is parsed unconditionally, while Input2 to Input7 are added only when non-null.
        /// Each sequence gets its own empty helper list, so indices in inputs and inputsHelper stay
        /// aligned.
        /// </summary>
        private void ConvertToListTicks(TAttackParameters attackParameter, ref List<List<ControllerTick>> inputs, ref List<List<ControllerTick>> inputsHelper)
        {
            inputs.Add(ConvertToTicks(attackParameter.Input));
            inputsHelper.Add(new List<ControllerTick>());
            if (attackParameter.Input2 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input2));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input3 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input3));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input4 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input4));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input5 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input5));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input6 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input6));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input7 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input7));
                inputsHelper.Add(new List<ControllerTick>());
            }
        }
        private void ConvertToListTicks(TAttackTransition_Input attackParameter, ref List<List<ControllerTick>> inputs, ref List<List<ControllerTick>> inputsHelper)
        {
            inputs.Add(ConvertToTicks(attackParameter.Input));
            inputsHelper.Add(new List<ControllerTick>());
            if (attackParameter.Input2 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input2));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input3 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input3));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input4 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input4));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input5 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input5));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input6 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input6));
                inputsHelper.Add(new List<ControllerTick>());
            }

            if (attackParameter.Input7 != null)
            {
                inputs.Add(ConvertToTicks(attackParameter.Input7));
                inputsHelper.Add(new List<ControllerTick>());
            }
        }
        /// <summary>
        /// Commas separate steps and '+' joins keys pressed together. Each token sets every field
        /// whose letter it contains, with case mattering. Example: "D,DF,F+x" gives three ticks: D
        /// alone, D with F, and F with x.
        /// </summary>
        private List<ControllerTick> ConvertToTicks(string inputList)
        {
            var steps = inputList.Split(',');
            List<ControllerTick> returnList = new List<ControllerTick>();
            for (int i = 0; i < steps.Length; i++)
            {
                ControllerTick returnedTick = new ControllerTick();
                string[] keys;
                if (steps[i].Contains("+"))
                {
                    keys = steps[i].Split('+');
                }
                else
                {
                    keys = new string[] { steps[i] };
                }

                for (int j = 0; j < keys.Length; j++)
                {
                    if (keys[j].Contains("D"))
                    {
                        ConvertBTN(ref returnedTick.D, keys[j]);
                    }

                    if (keys[j].Contains("U"))
                    {
                        ConvertBTN(ref returnedTick.U, keys[j]);
                    }

                    if (keys[j].Contains("B"))
                    {
                        ConvertBTN(ref returnedTick.B, keys[j]);
                    }

                    if (keys[j].Contains("F"))
                    {
                        ConvertBTN(ref returnedTick.F, keys[j]);
                    }

                    if (keys[j].Contains("a"))
                    {
                        ConvertBTN(ref returnedTick.a, keys[j]);
                    }

                    if (keys[j].Contains("b"))
                    {
                        ConvertBTN(ref returnedTick.b, keys[j]);
                    }

                    if (keys[j].Contains("c"))
                    {
                        ConvertBTN(ref returnedTick.c, keys[j]);
                    }

                    if (keys[j].Contains("x"))
                    {
                        ConvertBTN(ref returnedTick.x, keys[j]);
                    }

                    if (keys[j].Contains("y"))
                    {
                        ConvertBTN(ref returnedTick.y, keys[j]);
                    }

                    if (keys[j].Contains("z"))
                    {
                        ConvertBTN(ref returnedTick.z, keys[j]);
                    }

                    if (keys[j].Contains("s"))
                    {
                        ConvertBTN(ref returnedTick.s, keys[j]);
                    }
                }
                
                returnList.Add(returnedTick);
            }

            return returnList;
        }
        /// <summary>
        /// The modifiers are checked in order: '~' marks a release, '/' a hold, '-' an exclusive
        /// press, and anything else a plain press. The token's digits become releaseTicks, so
        /// "~30a" gives a release with 30. A token with no digits fails TryParse and sets
        /// releaseTicks to 0.
        /// </summary>
        private void ConvertBTN(ref ButtonProperties btn, string btnSTR)
        {
            if (btnSTR.Contains("~"))
            {
                btn.releaseFrame = true;
            }
            else if(btnSTR.Contains("/"))
            {
                btn.needHolding = true; 
            }
            else if(btnSTR.Contains("-"))
            {
                btn.pressFrame = true;
                btn.needExclusivity = true;
            }
            else
            {
                btn.pressFrame = true;
            }

            btnSTR = System.Text.RegularExpressions.Regex.Replace(btnSTR, @"[^\d]", string.Empty);
            Int32.TryParse(btnSTR, out btn.releaseTicks);
        }
    }
    
    /// <summary>
    /// Starts at one second, so dummy option 3 also holds back for the first second before any hit.
    /// </summary>
    private float blocktimer = 1f;
}
