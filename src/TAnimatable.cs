/*
 * Plays frame-by-frame sprite animation for a game object. CurrentState holds a queue of animation
 * ids, the loaded current animation, the current frame and an optional pending action.
 * InitializeAnimations must run before the layer, material and animation methods, because it
 * creates the renderer array and the queue they index. PlayAnimation replaces the queue and sets
 * the frame to -1, so the next UpdateAnimation lands on frame 0. Each update advances the frame,
 * moves to the next queued animation when a non-looping one ends, fires that frame's events
 * through ExecuteEvent and rebuilds one renderer per TAnimationLayer in SetupSprites. SetMaterial
 * also fills the player HUD from the same Source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class TAnimatable : TBehaviour
{
    /// <summary>
    /// InitializeAnimations sets this back to the same value, so an inspector edit does not survive
    /// initialization.
    /// </summary>
    public float pixelSize = 1f / 255f;

    /// <summary>
    /// Shared by every animation member here: queue, loaded animation, current frame and pending
    /// post action.
    /// </summary>
    public PlayerState CurrentState = new PlayerState();
    public PlayerState2 CurrentState2 = new PlayerState2();

    /// <summary>
    /// É a camada para a qual esse elemento será renderizado, com base em seu estado atual.
    /// </summary>
    public TGameLayer Layer { get; set; }

    /// <summary>
    /// Não é o nome da pasta, mas o próprio caminho da fonte dos assets de animação.
    /// </summary>
    public string Source { get; set; }

    /// <summary>
    /// Qual a paleta deste elemento?
    /// </summary>
    public TPaletteParameters Palette { get; set; }

    /// <summary>
    /// Se true, inverte-se todas as animações.
    /// </summary>
    public bool Mirror { get; set; }

    /// <summary>
    /// Se true, quando a animação acabar, o objeto animável deixará de existir.
    /// </summary>
    public bool DestroyOnAnimationEnd { get; set; }

    public bool IsOnFrontLayer => Layer == TGameLayer.Front;

    /// <summary>
    /// Indexed by (int)TAnimationLayer, with one renderer per layer; it stays null until
    /// InitializeAnimations runs.
    /// </summary>
    public TSpriteRenderer[] SpriteRenderers { get; private set; }

    /// <summary>
    /// Every renderer gets the sorting layer name of the game layer; only the sorting order differs
    /// between branches.
    /// </summary>
    public void SetLayer(TGameLayer layer)
    {
        Layer = layer;

        for (var i = 0; i < Enum<TAnimationLayer>.Count; i++)
        {
            SpriteRenderers[i].sortingLayerName = layer.ToLayerName();
        }

        if (layer == TGameLayer.Sparks || layer == TGameLayer.Overlay)
        {
            for (var i = 0; i < Enum<TAnimationLayer>.Count; i++)
            {
                // Sparks and Overlay use the plain renderer index as the order, so layer 0 draws
                // under layer 1 and so on.
                SpriteRenderers[i].sortingOrder = i;
            }
        }
        else
        {
            for (var i = 0; i < Enum<TAnimationLayer>.Count; i++)
            {
                // For example, renderer index 2 on a game layer whose value is 1 gets order 2*3+1
                // = 7. A higher renderer index moves up by three, and the game layer's value
                // shifts the order within that step.
                SpriteRenderers[i].sortingOrder = (i * 3) + (int)layer;
            }
        }
    }

    /// <summary>
    /// The player branch reads palette.Palette, so a call with isPlayer true needs a non-null
    /// palette. The two flags stored here are what ExecuteEvent checks for Turn and AddPosition.
    /// </summary>
    public void SetMaterial(Material material, TPaletteParameters palette = null, bool isPlayer = false, bool isLocal = true)
    {
        for (var i = 0; i < Enum<TAnimationLayer>.Count; i++)
        {
            SpriteRenderers[i].material = material;
        }

        if (palette != null)
        {
            Palette = palette;
            for (var i = 0; i < Enum<TAnimationLayer>.Count; i++)
            {
                // The texture is set on each renderer's own material after the material assignment
                // above, so the order of the two loops matters.
                SpriteRenderers[i].material.SetTexture("_Palette", palette.Palette);
            }

        }

        this.isPlayer = isPlayer;
        this.isLocal = isLocal;
        if (isPlayer)
        {
            // A local player fills the p1 HUD widgets and any other player fills the p2 widgets,
            // all from sprite group 0 of Source.
            if (isLocal)
            {
                TSingleton<BraveryHUD>.Instance.p1PortraitImage.sprite = TAssets.GetAnimationSprite(Source, 0, 1);
                // A new Material copied from CharactersMaterial gives this image its own palette
                // texture instead of changing the shared defaults material.
                TSingleton<BraveryHUD>.Instance.p1PortraitImage.material = new Material(TSingleton<TDefaults>.Instance.CharactersMaterial);
                TSingleton<BraveryHUD>.Instance.p1PortraitImage.material.SetTexture("_Palette", palette.Palette);
                TSingleton<BraveryHUD>.Instance.p1PortraitImage.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p1AngryImage.sprite = TAssets.GetAnimationSprite(Source, 0, 2);
                TSingleton<BraveryHUD>.Instance.p1AngryImage.material = new Material(TSingleton<TDefaults>.Instance.CharactersMaterial);
                TSingleton<BraveryHUD>.Instance.p1AngryImage.material.SetTexture("_Palette", palette.Palette);
                TSingleton<BraveryHUD>.Instance.p1AngryImage.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p1Name.SetText(TVersusLoader.DefaultPlayerOneCharacter);
                // Each sequence is every consecutive sprite id from the given start until the
                // first missing one (see GetAnimationSprites).
                TSingleton<BraveryHUD>.Instance.p1ElementalAnim.Sprites(GetAnimationSprites(0, 101));
                TSingleton<BraveryHUD>.Instance.p1ElementalExaust.Sprites(GetAnimationSprites(0, 201));
                // The bar animation also receives the single sprite at id 10, the same one
                // assigned to p1ElementalBar below.
                TSingleton<BraveryHUD>.Instance.p1ElementalBarAnimation.Sprites(GetAnimationSprites(0, 301), TAssets.GetAnimationSprite(Source, 0, 10));

                TSingleton<BraveryHUD>.Instance.p1ElementalBackground.sprite = TAssets.GetAnimationSprite(Source, 0, 14);
                TSingleton<BraveryHUD>.Instance.p1ElementalBackground.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p1ElementalBar.sprite = TAssets.GetAnimationSprite(Source, 0, 10);
                TSingleton<BraveryHUD>.Instance.p1ElementalBar.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p1ElementalHalfway.sprite = TAssets.GetAnimationSprite(Source, 0, 13);
                TSingleton<BraveryHUD>.Instance.p1ElementalHalfway.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p1ElementalHalfwayElement.sprite = TAssets.GetAnimationSprite(Source, 0, 12);
                TSingleton<BraveryHUD>.Instance.p1ElementalHalfwayElement.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p1ElementalInative.sprite = TAssets.GetAnimationSprite(Source, 0, 11);
                TSingleton<BraveryHUD>.Instance.p1ElementalInative.SetNativeSize();
            }
            else
            {
                // Unlike the p1 branch, the images keep their current material and only its
                // palette texture is replaced.
                TSingleton<BraveryHUD>.Instance.p2PortraitImage.sprite = TAssets.GetAnimationSprite(Source, 0, 1);
                TSingleton<BraveryHUD>.Instance.p2PortraitImage.material.SetTexture("_Palette", palette.Palette);
                TSingleton<BraveryHUD>.Instance.p2PortraitImage.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p2AngryImage.sprite = TAssets.GetAnimationSprite(Source, 0, 2);
                TSingleton<BraveryHUD>.Instance.p2AngryImage.material.SetTexture("_Palette", palette.Palette);
                TSingleton<BraveryHUD>.Instance.p2AngryImage.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p2Name.SetText(TVersusLoader.DefaultPlayerTwoCharacter);
                TSingleton<BraveryHUD>.Instance.p2ElementalAnim.Sprites(GetAnimationSprites(0, 101));
                TSingleton<BraveryHUD>.Instance.p2ElementalExaust.Sprites(GetAnimationSprites(0, 201));
                TSingleton<BraveryHUD>.Instance.p2ElementalBarAnimation.Sprites(GetAnimationSprites(0, 301), TAssets.GetAnimationSprite(Source, 0, 10));

                TSingleton<BraveryHUD>.Instance.p2ElementalBackground.sprite = TAssets.GetAnimationSprite(Source, 0, 14);
                TSingleton<BraveryHUD>.Instance.p2ElementalBackground.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p2ElementalBar.sprite = TAssets.GetAnimationSprite(Source, 0, 10);
                TSingleton<BraveryHUD>.Instance.p2ElementalBar.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p2ElementalHalfway.sprite = TAssets.GetAnimationSprite(Source, 0, 13);
                TSingleton<BraveryHUD>.Instance.p2ElementalHalfway.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p2ElementalHalfwayElement.sprite = TAssets.GetAnimationSprite(Source, 0, 12);
                TSingleton<BraveryHUD>.Instance.p2ElementalHalfwayElement.SetNativeSize();

                TSingleton<BraveryHUD>.Instance.p2ElementalInative.sprite = TAssets.GetAnimationSprite(Source, 0, 11);
                TSingleton<BraveryHUD>.Instance.p2ElementalInative.SetNativeSize();
            }
        }
    }

    /// <summary>
    /// Walks ids upward from start and stops at the first id with no sprite. If ids 101, 102 and
    /// 103 exist but 104 does not, three sprites are returned and any sprite after that gap is
    /// skipped. A missing start id gives an empty array.
    /// </summary>
    public Sprite[] GetAnimationSprites(int group, int start)
    {
        var result = new List<Sprite>();
        var id = start;
        while (true)
        {
            var sprite = TAssets.GetAnimationSprite(Source, group, id);

            if (sprite == null)
            {
                break;
            }

            result.Add(sprite);
            id++;
        }
        return result.ToArray();
    }

    private Quaternion rotacaoHoraria => Quaternion.Euler(0f, 0f, -90f);

    private Quaternion rotacaoAntiHoraria => Quaternion.Euler(0f, 0f, 90f);

    /// <summary>
    /// Counts from the current frame, so an animation with a Duration of 10 at frame 3 has 7 frames
    /// left, and one at frame -1 right after PlayAnimation has 11.
    /// </summary>
    public int RemainingAnimationDuration => CurrentState.CurrentAnimation.Duration - CurrentState.CurrentFrame;

    public bool IsAnimating => CurrentState.AnimationQueue.Count > 0;

    /// <summary>
    /// Returns -1 for an empty queue, otherwise the head id. The head is the id CurrentAnimation
    /// was loaded from, since play, morph and advance all load from index 0.
    /// </summary>
    public int CurrentAnimationId
    {
        get
        {
            if (!IsAnimating)
            {
                return -1;
            }

            return CurrentState.AnimationQueue[0];
        }
    }

    public IEnumerable<TFrame> CurrentFrames => CurrentState.CurrentAnimation.GetHoveredFrames(CurrentState.CurrentFrame);

    /// <summary>
    /// Mathf.Max clamps the -1 frame set by PlayAnimation, so colliders of frame 0 are reported
    /// before the first update.
    /// </summary>
    public IEnumerable<TCollider> CurrentColliders
        => CurrentState.CurrentAnimation.GetHoveredColliders(Mathf.Max(0, CurrentState.CurrentFrame));

    public IEnumerable<TCollider> NextColliders
        => CurrentState.CurrentAnimation.GetHoveredColliders(Mathf.Max(0, CurrentState.CurrentFrame + 1));

    public IEnumerable<TGrappleAnchor> CurrentAnchors
        => CurrentState.CurrentAnimation.GetHoveredGrappleAnchors(Mathf.Max(0, CurrentState.CurrentFrame));

    /// <summary>
    /// For a Duration of 5, this is true from frame 4 on.
    /// </summary>
    public bool IsLastAnimationFrame => CurrentState.CurrentFrame >= CurrentState.CurrentAnimation.Duration - 1;

    /// <summary>
    /// Animations that loop or hold their last frame never count as finishing.
    /// </summary>
    public bool IsFinishingCurrentAnimation => !IsOnLoopingAnimation && IsLastAnimationFrame;

    /// <summary>
    /// Only true while the finishing animation is the sole entry left in the queue.
    /// </summary>
    public bool IsFinishingTheLastQueuedAnimation => IsFinishingCurrentAnimation && CurrentState.AnimationQueue.Count == 1;

    public bool IsOnLoopingAnimation => CurrentState.CurrentAnimation.Loop || CurrentState.CurrentAnimation.LoopAtTheLastFrame;

    /// <summary>
    /// Frame 0 is reached after the first update following PlayAnimation, after a Loop wrap, or
    /// after MoveToNextAnimation switches animations.
    /// </summary>
    public bool HasChangedOrLoopedAnimation => CurrentState.CurrentFrame == 0;

    /// <summary>
    /// Each layer is a child GameObject at the local origin with no rotation, so the offsets
    /// SetupSprites writes are relative to this object. Owner is set only when this object is a
    /// TPlayer, and isCharacter follows from it. Every renderer starts on the "Game" sorting layer
    /// until SetLayer is called.
    /// </summary>
    protected void InitializeAnimations()
    {
        CurrentState.AnimationQueue = new List<int>();
        SpriteRenderers = new TSpriteRenderer[Enum<TAnimationLayer>.Count];

        pixelSize = 1f / 255f;
        for (var i = 0; i < Enum<TAnimationLayer>.Count; i++)
        {
            var layer = new GameObject($"Layer {(TAnimationLayer)i}");
            layer.transform.parent = transform;
            layer.transform.localPosition = Vector3.zero;
            layer.transform.localRotation = Quaternion.identity;

            SpriteRenderers[i] = layer.AddComponent<TSpriteRenderer>();
            SpriteRenderers[i].Owner = this is TPlayer player ? player : null;
            SpriteRenderers[i].isCharacter = SpriteRenderers[i].Owner != null;
            SpriteRenderers[i].sortingLayerName = "Game";
        }
    }

    private void SetupSprites()
    {
        this.Assert(CurrentState.CurrentAnimation != null, "Tentando configurar sprites pruma animação nula");

        // All sprites are cleared first, so a layer with no frame at the current frame renders
        // nothing instead of a stale sprite.
        foreach (var sr in SpriteRenderers)
        {
            sr.sprite = null;
        }

        foreach (var currentFrame in CurrentFrames)
        {
            var layer = (int)currentFrame.Layer;

            var currentSprite = TAssets.GetAnimationSprite(Source, currentFrame.SpriteSet, currentFrame.SpriteId);

            var renderer = SpriteRenderers[layer];

            renderer.sprite = currentSprite;

            renderer.transform.localPosition = Vector2.zero;
            renderer.transform.localRotation = Quaternion.identity;

            var transform = currentFrame.Transform;

            if (Mirror)
            {
                // Mirroring shifts the transform by half the enum's count, wrapping around. With a
                // count of 8, value 1 becomes 5 and value 6 becomes 2.
                transform = (TAnimationTransform)(((int)transform + (Enum<TAnimationTransform>.Count / 2)) % Enum<TAnimationTransform>.Count);
            }

            switch (transform)
            {
                case TAnimationTransform.Original:
                    renderer.flipX = false;
                    renderer.flipY = false;
                    renderer.transform.localRotation = Quaternion.identity;
                    break;
                case TAnimationTransform.Horaria:
                    renderer.flipX = false;
                    renderer.flipY = false;
                    renderer.transform.localRotation = rotacaoHoraria;
                    break;
                case TAnimationTransform.HorizontalVertical:
                    renderer.flipX = true;
                    renderer.flipY = true;
                    renderer.transform.localRotation = Quaternion.identity;
                    break;
                case TAnimationTransform.AntiHoraria:
                    renderer.flipX = false;
                    renderer.flipY = false;
                    renderer.transform.localRotation = rotacaoAntiHoraria;
                    break;
                case TAnimationTransform.Horizontal:
                    renderer.flipX = true;
                    renderer.flipY = false;
                    renderer.transform.localRotation = Quaternion.identity;
                    break;
                case TAnimationTransform.VerticalHoraria:
                    renderer.flipX = true;
                    renderer.flipY = false;
                    renderer.transform.localRotation = rotacaoHoraria;
                    break;
                case TAnimationTransform.Vertical:
                    renderer.flipX = false;
                    renderer.flipY = true;
                    renderer.transform.localRotation = Quaternion.identity;
                    break;
                case TAnimationTransform.HorizontalHoraria:
                    renderer.flipX = false;
                    renderer.flipY = true;
                    renderer.transform.localRotation = rotacaoHoraria;
                    break;
                default:
                    break;
            }

            // OffsetY is negated, then the offset is rotated by the renderer's rotation and
            // mirrored on each flipped axis. Position and flip then agree with the drawn sprite.
            var offset = (Vector2)(renderer.transform.localRotation * new Vector2(currentFrame.OffsetX, -currentFrame.OffsetY));

            offset = renderer.flipX ? offset.FlipX() : offset;
            offset = renderer.flipY ? offset.FlipY() : offset;

            // When exactly one axis is flipped, the rotation is reversed, so the clockwise -90
            // becomes 90. The position uses the offset computed before that reversal in both
            // branches.
            if (renderer.flipX ^ renderer.flipY) //: Frame Inversion
            {
                renderer.transform.localRotation = Quaternion.Inverse(renderer.transform.localRotation);
                renderer.transform.localPosition = offset;
            }
            else
            {
                renderer.transform.localPosition = offset;
            }

            // The shader gets 1 for a single-axis flip, such as Horizontal or Vertical, and 0 for
            // none or both, such as HorizontalVertical.
            renderer.material.SetFloat("_Flip", renderer.flipX ^ renderer.flipY ? 1.0f : 0.0f);
        }
    }

    /// <summary>
    /// Faz com que o sprite deste objeto não seja mais renderizado.
    /// </summary>
    protected void HideSprite()
    {
        // Only clears the sprites; the next UpdateAnimation rebuilds them through SetupSprites.
        foreach (var sr in SpriteRenderers)
        {
            sr.sprite = null;
        }
    }

    /// <summary>
    /// Call this once per tick. It runs SetupSprites, which asserts that a current animation
    /// exists, so an animation must be played before the first update.
    /// </summary>
    protected void UpdateAnimation()
    {
        _pixel = pixel * pixelSize;
        // Only the main layer's renderer receives the pixel value; it scales 0..255 by pixelSize into 0..1.
        SpriteRenderers[(int)TAnimationLayer.M].material.SetFloat("_Pixel", _pixel);
        if (IsAnimating)
        {
            // The frame advances before the end check, so the -1 set by PlayAnimation becomes 0 on
            // the first update.
            CurrentState.CurrentFrame++;

            if (CurrentState.CurrentFrame >= CurrentState.CurrentAnimation.Duration)
            {
                // The frame grows by one per tick, so reaching Duration means it equals Duration
                // exactly, unless something set it higher.
                this.Assert(CurrentState.CurrentFrame == CurrentState.CurrentAnimation.Duration,
                    "Por alguma razão, o frame atual passou da duração da animação");

                if (CurrentState.CurrentAnimation.Loop)
                {
                    // Wrapping to 0 makes frame 0's events fire again on every loop.
                    CurrentState.CurrentFrame = 0;
                }
                else if (CurrentState.CurrentAnimation.LoopAtTheLastFrame)
                {
                    // Holding on Duration-1 means the events at that frame are looked up again
                    // every tick while the animation is held.
                    CurrentState.CurrentFrame = CurrentState.CurrentAnimation.Duration - 1;
                }
                else
                {
                    MoveToNextAnimation();
                }
            }

            // Events run after the end handling, so after a queue switch they come from the new
            // animation's frame 0.
            if (CurrentState.CurrentAnimation.Events.Length > 0)
            {
                foreach (var @event in CurrentState.CurrentAnimation.GetHoveredEvents(CurrentState.CurrentFrame))
                {
                    ExecuteEvent(@event);
                }
            }
        }

        // With an empty queue the frame is not advanced above, so a pending -1 is raised to 0 here
        // before SetupSprites reads it.
        if (CurrentState.CurrentFrame == -1)
        {
            CurrentState.CurrentFrame++;
        }

        SetupSprites();
    }

    public void PlayAnimation(int animationToPlay, bool forceLoop = false)
    {
        // The pending action runs before the queue is replaced, so it still sees the old
        // animation.
        ExecutePostAnticipationAction();

        CurrentState.AnimationQueue.Clear();
        CurrentState.AnimationQueue.Add(animationToPlay);
        CurrentState.CurrentAnimation = TAssets.GetAnimation(Source, CurrentState.AnimationQueue[0]);
        // The forced loop is cleared on every play, so it only applies when this call passes
        // forceLoop.
        CurrentState.CurrentAnimation.ResetForcedLoop();
        if (forceLoop)
        {
            CurrentState.CurrentAnimation.ForceLoop();
        }

        CurrentState.CurrentFrame = -1;
    }

    /// <summary>
    /// Ids play in the given order. PlayAnimation(5, 7) shows 5, then 7 from frame 0 once 5 ends,
    /// and IsFinishingTheLastQueuedAnimation becomes true only on 7's last frame.
    /// </summary>
    protected void PlayAnimation(params int[] animationsToPlay)
    {
        this.Assert(animationsToPlay.Length > 0, "Um conjunto vazio de animações foi enviado para execução");

        ExecutePostAnticipationAction();

        CurrentState.AnimationQueue.Clear();
        CurrentState.AnimationQueue.AddRange(animationsToPlay);
        CurrentState.CurrentAnimation = TAssets.GetAnimation(Source, CurrentState.AnimationQueue[0]);
        CurrentState.CurrentAnimation.ResetForcedLoop();
        CurrentState.CurrentFrame = -1;
    }

    /// <summary>
    /// Only the head id and the loaded animation change. CurrentFrame, the rest of the queue and
    /// the pending action stay as they are, so the new animation continues from the same frame
    /// index. The queue must not be empty.
    /// </summary>
    protected void MorphCurrentAnimation(int newAnimation)
    {
        this.Assert(CurrentAnimationId != newAnimation, $"Tentando transformar uma animação nela mesma: {newAnimation}");

        CurrentState.AnimationQueue[0] = newAnimation;
        CurrentState.CurrentAnimation = TAssets.GetAnimation(Source, CurrentState.AnimationQueue[0]);
    }

    /// <summary>
    /// Called from UpdateAnimation when a non-looping animation passes its Duration. With nothing
    /// left queued, the object either dies or raises a break.
    /// </summary>
    protected void MoveToNextAnimation()
    {
        ExecutePostAnticipationAction();

        CurrentState.AnimationQueue.RemoveAt(0);

        if (CurrentState.AnimationQueue.Count > 0)
        {
            // Called from UpdateAnimation, which fires this frame's events next, so the next
            // animation starts on frame 0 and its frame-0 events fire.
            CurrentState.CurrentAnimation = TAssets.GetAnimation(Source, CurrentState.AnimationQueue[0]);
            CurrentState.CurrentFrame = 0;
        }
        else if (DestroyOnAnimationEnd)
        {
            // Die is empty here; a subclass override decides what removal means.
            Die();
        }
        else
        {
            this.Break(true, "Nenhuma animação está tocando no momento");
        }
    }

    /// <summary>
    /// With an empty queue the head id is -1, so an id list containing -1 matches then.
    /// </summary>
    public bool IsAnimation(params int[] ids) => ids.Contains(CurrentAnimationId);

    protected virtual void Die()
    {
    }

    /// <summary>
    /// The action runs once, at the next PlayAnimation or MoveToNextAnimation, and then it is
    /// dropped. Setting it again before then replaces the earlier action.
    /// </summary>
    protected void SetPostCurrentAnimationAction(Action action)
    {
        CurrentState.PostAnticipationAction = action;
    }

    /// <summary>
    /// Executa qualquer ação nescessária antes da animação mudar.
    /// </summary>
    private void ExecutePostAnticipationAction()
    {
        var action = CurrentState.PostAnticipationAction;
        // The field is cleared before the action runs, so an action that calls PlayAnimation finds
        // nothing pending and does not run itself again.
        CurrentState.PostAnticipationAction = null;
        action?.Invoke();
    }

    private void ExecuteEvent(TAnimationEvent e)
    {
        // Events are ignored for animatables that are not TGameElement.
        if (!(this is TGameElement element))
        {
            return;
        }

        switch (e.Type)
        {
            case TAnimationEventType.Print:
                element.Log("AnimationEvent: " + e.Data);
                break;
            case TAnimationEventType.Sound:
                // Probability is a percentage, so a value of 25 becomes 0.25 and plays the sounds
                // on about a quarter of the passes.
                if (UnityEngine.Random.Range(0.0f, 1.0f) < e.Probability * 0.01f)
                {
                    TSounds.CreateSounds(element, e.SoundsData);
                }
                break;
            case TAnimationEventType.Sparks:
                // The event offset goes in as an override, and TSparks adds it to the spark's
                // configured offset instead of replacing it.
                var overrides = new TSparksParametersOverride
                {
                    Offset = new BVector2(e.OffsetX, e.OffsetY),
                };
                Debug.Log($"Spark anim event");
                TSparks.CreateSpark(element, e.SparksData, overrides);
                break;
            case TAnimationEventType.Turn:
                // Turn and AddPosition act only when SetMaterial was called with isPlayer true,
                // and isLocal selects which player object is moved.
                if (isPlayer)
                {
                    if (isLocal)
                    {
                        PlayerLocal.FlipImmediatelyIfNeeded("Flipped by animation end");
                    }
                    else
                    {
                        PlayerRemote.FlipImmediatelyIfNeeded("Flipped by animation end");
                    }
                }
                break;
            case TAnimationEventType.AddPosition:
                if (isPlayer)
                {
                    if (isLocal)
                    {
                        // X is subtracted when facing left, so a positive OffsetX moves the player
                        // in its facing direction. Y is always added: an OffsetX of 10 moves x by
                        // -10 when facing left and by 10 otherwise.
                        if (PlayerLocal.CurrentState.IsFacingLeft)
                        {
                            PlayerLocal.CurrentState.Position.x -= e.OffsetX;
                            PlayerLocal.CurrentState.Position.y += e.OffsetY;
                        }
                        else
                        {
                            PlayerLocal.CurrentState.Position.x += e.OffsetX;
                            PlayerLocal.CurrentState.Position.y += e.OffsetY;
                        }
                    }
                    else
                    {
                        if (PlayerRemote.CurrentState.IsFacingLeft)
                        {
                            PlayerRemote.CurrentState.Position.x -= e.OffsetX;
                            PlayerRemote.CurrentState.Position.y += e.OffsetY;
                        }
                        else
                        {
                            PlayerRemote.CurrentState.Position.x += e.OffsetX;
                            PlayerRemote.CurrentState.Position.y += e.OffsetY;
                        }
                    }
                }
                break;
            default:
                // Any event type without a case above throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    public void UseShadows(bool useShadows)
    {
        foreach (var sr in SpriteRenderers)
        {
            sr.UpdateShadows(useShadows);
        }
    }

    /// <summary>
    /// A null effect is ignored instead of being passed to each renderer.
    /// </summary>
    public void ApplyEffect(TEffectParameters effect)
    {
        if (effect == null)
        {
            return;
        }

        foreach (var sr in SpriteRenderers)
        {
            sr.ApplyEffect(effect);
        }
    }

    /// <summary>
    /// UpdateAnimation multiplies this by pixelSize each tick and sends the result to the main
    /// layer's material.
    /// </summary>
    [Range(0, 255)] public int pixel;

    public float _pixel;
    /// <summary>
    /// Both flags are false until SetMaterial sets them, and they are only read by ExecuteEvent.
    /// </summary>
    private bool isPlayer = false;
    private bool isLocal = false;
}
