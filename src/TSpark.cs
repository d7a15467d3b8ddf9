/*
 * A pooled visual/collision element whose per-frame logic runs in FixedUpdate, and only on frames
 * where game time advanced. A frame may be spent waiting out a delay. Otherwise the spark
 * repositions, updates animation and movement according to the pause type, and then runs ordered
 * death checks. Those checks cover binding, breakable hits, hits, wall, ground, events, lifetime
 * and world bounds. Die spawns an optional death spark and death sounds, removes the spark from
 * LivingSparks, clears Parameters and returns the spark to TSparkPool. Emitter, Parameters and
 * delay are read by InitializeSpark, so they must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

public class TSpark : TGameElement
{
    #region Properties 

    public string Name => Parameters.Name;

    public TGameElement Emitter { get; set; }
    public TSparkParameters Parameters { get; set; }
    public TSparksParametersOverride Override { get; set; }

    private int AliveDuration { get; set; }

    /// <summary>
    /// Being alive means only that Parameters is non-null. Die clears it, so a spark sitting in the
    /// pool reads as dead.
    /// </summary>
    private bool IsAlive => Parameters != null;
    private bool IsDead => !IsAlive;

    /// <summary>
    /// Dies with its emitter only when the flag is set and the emitter is a spark that is itself
    /// dead.
    /// </summary>
    private bool EmitterBound => Parameters.EmitterBound && Emitter.IsSpark && ((TSpark) Emitter).IsDead;

    /// <summary>
    /// A null AnimationBound means no restriction. Otherwise the spark dies once the emitter's
    /// animation id is not in the list.
    /// </summary>
    private bool AnimationUnbound => Parameters.AnimationBound != null && !Parameters.AnimationBound.Contains(Emitter.CurrentAnimationId);
    private bool AttackUnbound => Parameters.AttackBound && Emitter.IsPlayer && !((TPlayer) Emitter).IsAttacking;
    private bool DamageUnbound => Parameters.DamageBound && Emitter.IsPlayer && !((TPlayer) Emitter).IsTakingDamage;

    public int delay { get; set; }

    #endregion

    #region Methods 

    private void Awake()
    {
        Source                     = "Sparks";
        DestroyOnAnimationEnd      = true;
        CurrentState2.Collisions   = new List<THit>();
        InitializeAnimations();
    }

    public void InitializeSpark(TImpulseParameter impulse, int[] animations)
    {
        ClearMovement();
        ApplyImpulse(impulse, Mirror);
        PlayAnimation(animations);
        UpdateAnimation();

        // Takes the emitter's owner, or null when there is no emitter.
        Owner = Emitter?.Owner;

        AliveDuration = 0;
        CurrentState2.Collisions.Clear();

        // Reset on each use because a pooled object keeps its field values from its previous life.
        lifePoints = 3;

        // Hiding the sprite at once keeps a delayed spark invisible from its very first frame.
        if (delay > 0)
        {
            HideSprite();
        }
    }

    #region Impacto costas de Sebastian 

    private int           lifePoints = 3;
    private List<THit> ignoreHits = new List<THit>();

    #endregion



    private void FixedUpdate()
    {
        if (!TTime.HasChangedFrame)
        {
            return;
        }

        // Delay
        if (delay > 0)
        {
            HideSprite();
            // While delayed, the spark only follows the emitter's movement since last frame; even
            // the lifetime counter does not advance. An emitter moving from (0, 0) to (5, 0)
            // shifts the spark 5 units in x.
            var pOffset = (Vector2) Emitter.transform.position - Emitter.CurrentState.LastPosition.Value;
            CurrentState.Position += pOffset;
            delay--;
            return;
        }

        // Positioning
        if (Parameters.FollowEmitter)
        {
            var pOffset = (Vector2) Emitter.transform.position - Emitter.CurrentState.LastPosition.Value;
            CurrentState.Position += pOffset;
        }
        else if (Parameters.FollowScreen)
        {
            // The offset is scaled by 1 + zoom and added to the camera position: an offset of (10,
            // 0) at zoom 0.5 lands 15 units right of the camera.
            CurrentState.Position =
                Parameters.Offset.Value * (1 + TCamera.Zoom) + (Vector2)TCamera.Instance.ExactPosition;
        }

        if (Parameters.ScaleToScreen)
        {
            // Mathf.Lerp clamps zoom to the range 0 to 1, so the scale runs from Scale up to twice
            // Scale.
            transform.localScale = new Vector2(1, 1) * Mathf.Lerp(Parameters.Scale, Parameters.Scale * 2, TCamera.Zoom);
        }

        // Update
        GameElementUpdate();

        // Verifica se está em pause
        if (!CurrentState.IsPaused || Parameters.PauseType == TPauseType.HUD)
        {
            // A HUD pause type keeps updating during pauses. During a super or KO pause nothing
            // updates; any other pause lets PauseType choose what runs.
            UpdateAnimation();
            MovementUpdate();
            ShakeUpdate();
        }
        // Ignora quando não é para atualizar durante pausa
        else if (!CurrentState.IsPauseSuperOrKO)
        {
            // Verifica o tipo de pause
            switch (Parameters.PauseType)
            {
                case TPauseType.AnimationAndMovement:
                    break;
                case TPauseType.AnimationOnly:
                    UpdateAnimation();
                    break;
                case TPauseType.MovementOnly:
                    MovementUpdate();
                    ShakeUpdate();
                    break;
                case TPauseType.None:
                    UpdateAnimation();
                    MovementUpdate();
                    ShakeUpdate();
                    break;
            }
        }

        // Stops here if Parameters was cleared during the updates above, which is what Die does.
        if (Parameters == null)
        {
            return;
        }

        // Death Checks
        if (EmitterBound || AnimationUnbound || AttackUnbound || DamageUnbound)
        {
            Die(Parameters.OnDeathSpark_Bound);
            return;
        }

        // Event collisions do not count as hits. Once no real hit remains, ignoreHits is emptied,
        // so the same hit can be counted again on a later contact.
        var hasHit = CurrentState2.Collisions.Any(x => !x.IsEvent);
        if (!hasHit)
        {
            ignoreHits.Clear();
        }

        #region Impacto costas de Sebastian 

        // Only the first collision is examined. For one named character in animation 130, a
        // breakable hit counts only after frame 8 or near a wall, and each distinct hit is counted
        // once while contact lasts. Intensity other than 0 or 2 breaks the spark at once;
        // otherwise it costs one of its 3 life points.
        if (Parameters.IsBreakable && hasHit && CurrentState2.Collisions[0].Type == THitType.Breakable)
        {
            if (Owner.Character == "Sebastian" && CurrentAnimationId == 130)
            {
                if ((CurrentState.CurrentFrame > 8 || IsOnTheWall(50)) &&
                    !ignoreHits.Contains(CurrentState2.Collisions[0]))
                {
                    ignoreHits.Add(CurrentState2.Collisions[0]);
                    if (CurrentState2.Collisions[0].A.Collider.AsAttackBox().GetIntensity != 0 &&
                        CurrentState2.Collisions[0].A.Collider.AsAttackBox().GetIntensity != 2)
                    {
                        lifePoints = 0;
                    }
                    else
                    {
                        lifePoints--;
                    }

                    // Each counted hit spawns the game's ice spark 30 units up and calls Pause(8,
                    // …) with the counter shake.
                    TSparks.CreateSpark(this, GameParameters.IceSpark,
                        new TSparksParametersOverride()
                        {
                            Offset = new BVector2(0, 30),
                        }, CurrentState2.Collisions[0]);
                    Pause(8, GameParameters.CounterShake, false);

                    if (lifePoints <= 0)
                    {
                        Die(Parameters.OnDeathSpark_Break);
                        return;
                    }
                }
            }
            else
            {
                Die(Parameters.OnDeathSpark_Break);
                return;
            }
        }

        // In that same character-and-animation case, a Body hit after frame 8 or near a wall ends
        // the spark with its hit death spark. Other sparks ignore a Body hit here and fall through
        // to DieOnHit.
        if (Parameters.IsBreakable && hasHit && CurrentState2.Collisions[0].Type == THitType.Body)
        {
            if (Owner.Character == "Sebastian" && CurrentAnimationId == 130)
            {
                if (CurrentState.CurrentFrame > 8 || IsOnTheWall(50))
                {
                    Die(Parameters.OnDeathSpark_Hit);
                    return;
                }
            }
        }

        #endregion

        // Hit
        if (Parameters.DieOnHit && hasHit)
        {
            // DieOnHit applies the same frame-8-or-wall gate in that case and dies at once in
            // every other case.
            if (Owner.Character == "Sebastian" && CurrentAnimationId == 130)
            {
                if (CurrentState.CurrentFrame > 8 || IsOnTheWall(50))
                {
                    Die(Parameters.OnDeathSpark_Hit);
                    return;
                }
            }
            else
            {
                Die(Parameters.OnDeathSpark_Hit);
                return;
            }
        }

        // ContactWall
        if (Parameters.DieOnWallContact && IsOnTheWall(Parameters.ContactRadius))
        {
            Die(Parameters.OnDeathSpark_Wall);
            return;
        }

        // ContactGround
        if (Parameters.DieOnGroundContact && IsOnTheGround(Parameters.ContactRadius))
        {
            Die(Parameters.OnDeathSpark_Ground);
            return;
        }

        // OnEventSpark & DieOnEvent
        if (Parameters.OnEventSpark != null || Parameters.DieOnEvent)
        {
            // Se tiver evento
            if (CurrentState2.Collisions.Any(x => x.IsEvent))
            {
                // Cria e bota o som do evento
                TSparks.CreateSpark(this, Parameters.OnEventSpark);
                TSounds.CreateSounds(this, Parameters.OnEventSound);

                // Morre
                if (Parameters.DieOnEvent)
                {
                    Die(Parameters.OnDeathSpark_Event);
                    return;
                }
            }
        }

        // Lifetime
        AliveDuration++;
        // With LastFor = 10, the spark dies on the frame AliveDuration reaches 11.
        if (Parameters.LastFor < AliveDuration)
        {
            Die(Parameters.OnDeathSpark);
            return;
        }

        // Positioning
        transform.position = CurrentState.Position + CurrentState.Offset;

        // Leaving the range of -1000 to 1000 on either axis kills the spark without a death spark,
        // though Die still plays the death sounds.
        if (CurrentState.Position.x < -1000f || CurrentState.Position.x > 1000f ||
            CurrentState.Position.y < -1000f || CurrentState.Position.y > 1000f)
        {
            Die();
            return;
        }
    }

    public void Die(string deathSpark)
    {
        // The death spark is created with this spark as emitter before Die clears Emitter and
        // Parameters.
        TSparks.CreateSpark(this, new[] { TAssets.GetSparkParameters(deathSpark) });
        Die();
    }

    protected override void Die()
    {
        // Death sounds must be read before Parameters is nulled a few lines below.
        TSounds.CreateSounds(this, Parameters.OnDeathSound);

        TSparks.Instance.LivingSparks.Remove(this);

        Emitter        = null;
        Parameters     = null;
        Override       = null;
        AliveDuration  = 1;
        ClearMovement();
        TSparkPool.ReturnObject(this);
    }

    public override string DebugDraw_GetDebugString()
    {
        var sb = new StringBuilder();
        sb.AppendLine(Name);
        if (CurrentState.IsPaused)
        {
            sb.AppendLine($"{CurrentAnimationId:000}: Pausa {CurrentState.PauseCounter}");
        }
        else
        {
            // The frame number is shown 1-based against the animation's duration.
            sb.AppendLine($"{CurrentAnimationId:000}: {CurrentState.CurrentFrame + 1:#00} / {CurrentState.CurrentAnimation.Duration:#00} -> {CurrentState.AnimationQueue.ToCsv(1)}");
        }

        sb.AppendLine($"({CurrentState.Position.x:000.0}, {CurrentState.Position.y:000.0})");
        return sb.ToString();
    }

    #endregion
}
