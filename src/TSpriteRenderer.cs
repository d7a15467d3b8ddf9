/*
 * Draws a sprite through a set of child SpriteRenderers: the first is the visible body, and the
 * others are shadow copies, stage-lighting overlays and trail ghosts built from it. ApplyEffect
 * stores flash, palette/ramp and trail effects, and FixedUpdate advances each one by one tick
 * whenever TTime reports a new frame, writing shader properties on the main renderer or the
 * ghosts. Update handles the material swap for "-P" sprites, the stage overlays and shadow
 * visibility every rendered frame. UpdateShadows rebuilds the shadow and overlay children from the
 * current stage's lights. Start must run before effects are applied, since it allocates the
 * palette buffer and ghost deque.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TSpriteRenderer : TBehaviour
{
    /// <summary>
    /// Index 0 is the main renderer that every property getter reads; shadow and stage renderers
    /// also live here, so the broadcasting setters reach them too.
    /// </summary>
    private List<SpriteRenderer> subRenderers;
    private List<SpriteRenderer> shadowRenderers;
    private List<SpriteRenderer> stageRenderers;

    private TEffectParameters flashParameters;
    private int elapsedFlashTime;

    private bool shadowState = false;
    public bool isCharacter = false;

    /// <summary>
    /// Setters copy the value to every sub renderer, so shadows and overlays always show the same
    /// frame, layer, order and flip as the main body.
    /// </summary>
    public Sprite sprite { get => subRenderers[0].sprite; set => subRenderers.ForEach(sr => sr.sprite = value); }
    /// <summary>
    /// Unlike the other properties, only the main renderer's material is changed, so shadows and
    /// overlays keep their own materials.
    /// </summary>
    public Material material { get => subRenderers[0].material; set => subRenderers[0].material = value; }
    public string sortingLayerName { get => subRenderers[0].sortingLayerName; set => subRenderers.ForEach(sr => sr.sortingLayerName = value); }
    public int sortingOrder { get => subRenderers[0].sortingOrder; set => subRenderers.ForEach(sr => sr.sortingOrder = value); }
    public bool flipX { get => subRenderers[0].flipX; set => subRenderers.ForEach(sr => sr.flipX = value); }
    public bool flipY { get => subRenderers[0].flipY; set => subRenderers.ForEach(sr => sr.flipY = value); }
    public TPlayer Owner { get; set; }

    private TEffectParameters paletteParameters;
    private Color[] paletteColors;
    private int elapsedPaletteTime;
    private int currentPosition;

    private TEffectParameters trailParameters;
    private TDeque<TGhost> trailGhosts;
    private int elapsedTrailTime;

    private Material originalMaterial;
    private bool ownPal = false;

    void Awake()
    {
        subRenderers = new List<SpriteRenderer>();
        shadowRenderers = new List<SpriteRenderer>();
        stageRenderers = new List<SpriteRenderer>();

        // The first call adds the renderer to the list before its properties are read, so each
        // getter reads the new renderer itself instead of indexing an empty list.
        AddSubRenderer();
    }

    public void ApplyEffect(TEffectParameters effect)
    {
        // Effects other than Scenario need an Owner, because the bound checks in the update
        // methods read its state.
        if (effect.Target != TEffectTarget.Scenario && Owner == null)
            return;

        switch (effect.Type)
        {
            case TEffectType.Flash:
                flashParameters = effect;
                // The flash counter counts down from Duration; UpdateFlash treats values of 0 and
                // above as running.
                elapsedFlashTime = effect.Duration;
                break;
            case TEffectType.Palette:
            case TEffectType.Ramp:
                // Reapplying the same effect instance only restarts its countdown and keeps the
                // current colour rotation.
                if (paletteParameters != effect)
                {
                    paletteParameters = effect;
                    elapsedPaletteTime = effect.Duration;
                    currentPosition = 0;

                    // The shader flag is 0 for Palette and 1 for Ramp; both use the same
                    // six-colour buffer.
                    subRenderers[0].material.SetInt("_IsRamp", paletteParameters.Type == TEffectType.Palette ? 0 : 1);

                    for (int i = 0; i < 6; i++)
                        paletteColors[i] = paletteParameters.Colors[(i + currentPosition) % 6];
                }
                else
                    elapsedPaletteTime = effect.Duration;
                break;
            case TEffectType.Trail:
                // A different trail instance removes every ghost of the previous trail at once,
                // while the same instance only restarts its spawn window.
                if (trailParameters != effect)
                {
                    trailParameters = effect;
                    elapsedTrailTime = trailParameters.Duration;
                    foreach (var ghost in trailGhosts)
                        Destroy(ghost.renderer.gameObject);
                    trailGhosts.Clear();
                }
                else
                    elapsedTrailTime = trailParameters.Duration;
                break;
            default:
                break;
        }
    }

    private SpriteRenderer AddSubRenderer()
    {
        // The child sits at the parent's origin and copies the main renderer's sprite, material,
        // sorting and flip, so it starts as an exact overlay.
        var child = new GameObject($"SubRenderer {transform.childCount}");
        child.transform.parent = transform;
        child.transform.localPosition = Vector3.zero;

        var sr = child.AddComponent<SpriteRenderer>();
        subRenderers.Add(sr);

        sr.sprite = sprite;
        sr.material = material;
        sr.sortingLayerName = sortingLayerName;
        sr.sortingOrder = sortingOrder;
        sr.flipX = flipX;
        sr.flipY = flipY;

        return sr;
    }

    private void DeleteSubRenderer(SpriteRenderer sr)
    {
        // Removal destroys the child GameObject, so only renderers parented to this object may be
        // passed in.
        this.Assert(sr.transform.parent == transform, "Tentando deletar um subrenderer de outro objeto");
        subRenderers.Remove(sr);
        Destroy(sr.gameObject);
    }


    void Start()
    {
        flashParameters = null;
        // Counter sentinels: -2 means idle for flash and palette, and -1 means idle for the trail.
        elapsedFlashTime = -2;

        paletteParameters = null;
        paletteColors = new Color[6];
        elapsedPaletteTime = -2;
        currentPosition = 0;

        trailParameters = null;
        trailGhosts = new TDeque<TGhost>();
        elapsedTrailTime = -1;

        SpriteRenderer sr = subRenderers[0];

        sr.material.SetColor("_FlashColor", Color.white);
        sr.material.SetFloat("_FlashAmount", 0);

        sr.material.SetColorArray("_PaletteEffectColors", paletteColors);
        sr.material.SetFloat("_PaletteEffectAmount", 0);

        // The material read here becomes the one restored after a "-P" sprite has used the
        // scenario material.
        originalMaterial = sr.material;

        StageEffectBlinkTimer = StageEffectBlinkSpeed;

        // Stage overlays are made in pairs: index 0 sits behind the body and index 1 sits in front
        // of it.
        if (isCharacter && BraveryHUD.Instance.CurrentStage.UseShadowEffects)
        {
            stageRenderers.Add(AddSubRenderer());
            stageRenderers.Add(AddSubRenderer());
        }

    }

    private bool StageEffectBlink = true;
    public float StageEffectBlinkTimer = 0.30f;
    public float StageEffectBlinkSpeed = 0.020f;
    public float StageEffectBlinkOffsetY = 0.68f;
    public float StageEffectBlinkOffsetX = 0.68f;

    void Update()
    {
        if (sprite != null && isCharacter)
        {
            // Sprites whose name ends in "-P" switch the main renderer to the scenario material,
            // and ownPal keeps the swap from repeating every frame.
            if (sprite.name.EndsWith("-P"))
            {
                if (!ownPal)
                {
                    ownPal = true;
                    subRenderers[0].material = TDefaults.Instance.ScenarioMaterial;
                }

            }
            else if (ownPal)
            {
                ownPal = false;
                subRenderers[0].material = originalMaterial;
            }
        }
        {

            if (BraveryHUD.Instance.CurrentStage.UseShadowEffects)
            {
                if (isCharacter || (sprite != null && sprite.name.StartsWith("Sparks 125")))
                {

                    // UpdateShadows clears the overlays, so they are recreated here on the next
                    // frame they are needed.
                    if (stageRenderers.Count == 0)
                    {
                        stageRenderers.Add(AddSubRenderer());
                        stageRenderers.Add(AddSubRenderer());
                    }

                    if (BraveryHUD.Instance.CurrentStage.rainEffect || BraveryHUD.Instance.CurrentStage.fireEffect)
                    {
                        stageRenderers[0].transform.position = new Vector3(subRenderers[0].transform.position.x, subRenderers[0].transform.position.y + StageEffectBlinkOffsetY, subRenderers[0].transform.position.z);

                        if (BraveryHUD.Instance.CurrentStage.fireEffect)
                        {
                            // More than 10 units from fireCenter, the rear copy is moved
                            // horizontally by StageEffectBlinkOffsetX toward the centre; within
                            // that band it keeps the vertical offset set just above.
                            if (subRenderers[0].transform.position.x > BraveryHUD.Instance.CurrentStage.fireCenter + 10)
                            {
                                stageRenderers[0].transform.position = new Vector3(subRenderers[0].transform.position.x - StageEffectBlinkOffsetX, subRenderers[0].transform.position.y, subRenderers[0].transform.position.z);
                            }
                            else if (subRenderers[0].transform.position.x < BraveryHUD.Instance.CurrentStage.fireCenter - 10)
                            {
                                stageRenderers[0].transform.position = new Vector3(subRenderers[0].transform.position.x + StageEffectBlinkOffsetX, subRenderers[0].transform.position.y, subRenderers[0].transform.position.z);
                            }

                        }

                        stageRenderers[0].material.SetColor("_FlashColor", BraveryHUD.Instance.CurrentStage.rainColor);

                        stageRenderers[0].material.SetFloat("_FlashAmount", 1);

                        // The rear copy blinks, shown or hidden according to the toggled
                        // StageEffectBlink flag.
                        stageRenderers[0].gameObject.SetActive(StageEffectBlink);

                        // Sorting is reapplied every frame because the sortingOrder setter gives
                        // all sub renderers the same value.
                        stageRenderers[0].sortingOrder = subRenderers[0].sortingOrder - 1;
                    }
                    else
                    {
                        stageRenderers[0].gameObject.SetActive(false);
                    }

                    stageRenderers[1].material.SetColor("_FlashColor", BraveryHUD.Instance.CurrentStage.effectColor);

                    stageRenderers[1].material.SetFloat("_FlashAmount", 1);


                    stageRenderers[1].sortingOrder = subRenderers[0].sortingOrder + 1;

                    if (sprite != null)
                    {
                        if (sprite.name.StartsWith("Sparks 125") || sprite.name.StartsWith("Sebastian 710-10"))
                        {
                            stageRenderers[0].color = new Color(1, 1, 1, 0.3f);
                            stageRenderers[1].color = new Color(1, 1, 1, 0.3f);
                        }
                    }

                    if (sprite != null && sprite.name.StartsWith("Sebastian 710-10") && BraveryHUD.Instance.CurrentRound == 2)
                    {
                        stageRenderers[1].color = new Color(1, 1, 1, 0.3f);
                    }

                    // The timer uses real frame time, so with a speed of 0.020 the blink flag
                    // flips about every 20 ms, whatever the tick rate.
                    StageEffectBlinkTimer -= Time.deltaTime;

                    if (StageEffectBlinkTimer <= 0)
                    {
                        StageEffectBlinkTimer = StageEffectBlinkSpeed;

                        StageEffectBlink = !StageEffectBlink;
                    }
                }
            }
        }


        foreach (var sr in shadowRenderers)
        {
            // Shadows are hidden during animations 135 and 401. This requires Owner to be set
            // whenever shadow renderers exist.
            sr.gameObject.SetActive(Owner.CurrentAnimationId != 135 && Owner.CurrentAnimationId != 401);
        }
    }

    void FixedUpdate()
    {
        // All effect counters below are in ticks, and a tick happens only when TTime reports a
        // changed frame.
        if (!TTime.HasChangedFrame)
            return;
        UpdateFlash();
        UpdatePaletteEffect();
        UpdateTrail();
    }

    private void UpdateFlash()
    {
        if (flashParameters == null)
            return;

        if (elapsedFlashTime >= 0)
        {
            // InverseLerp(0, Duration, elapsed) falls from 1 to 0. For example, with Duration 10
            // and Normal fade, elapsed 10 gives 1.0, elapsed 5 gives 0.5 and elapsed 0 gives 0.
            float factor = ComputeFade(flashParameters.Duration, 0, elapsedFlashTime, flashParameters.Fade);

            SpriteRenderer sr = subRenderers[0];

            sr.material.SetColor("_FlashColor", flashParameters.Colors[0]);
            sr.material.SetFloat("_FlashAmount", factor);

            elapsedFlashTime--;
        }
        else if (elapsedFlashTime == -1)
        {
            SpriteRenderer sr = subRenderers[0];

            sr.material.SetColor("_FlashColor", Color.white);
            sr.material.SetFloat("_FlashAmount", 0);

            elapsedFlashTime--;
            flashParameters = null;
        }
    }

    private void UpdatePaletteEffect()
    {
        if (paletteParameters == null)
            return;

        bool active = true;

        // A bound that fails ends the effect in the else branch below; it does not pause it.
        if (paletteParameters.AnimationBound != null)
            active &= paletteParameters.AnimationBound.Contains(Owner.CurrentAnimationId);
        if (paletteParameters.AttackBound)
            active &= Owner?.IsAttacking ?? false;
        if (paletteParameters.DamageBound)
            active &= Owner?.IsTakingDamage ?? false;

        // The test is > 0, so the last frame drawn has elapsed 1, and the tick after it clears the
        // effect.
        if (elapsedPaletteTime > 0 && active)
        {
            float factor = ComputeFade(paletteParameters.Duration, 0, elapsedPaletteTime, paletteParameters.Fade);

            // On the first frame and at each Period boundary the colours are refilled, then
            // currentPosition moves on one, so the next refill rotates them by one place.
            if (elapsedPaletteTime % paletteParameters.Period == 0 || elapsedPaletteTime == paletteParameters.Duration)
            {
                for (int i = 0; i < 6; i++)
                    paletteColors[i] = paletteParameters.Colors[(i + currentPosition) % 6];
                currentPosition++;
            }

            SpriteRenderer sr = subRenderers[0];

            sr.material.SetColorArray("_PaletteEffectColors", paletteColors);
            sr.material.SetFloat("_PaletteEffectAmount", factor);

            elapsedPaletteTime--;
        }
        else
        {
            subRenderers[0].material.SetFloat("_PaletteEffectAmount", 0);

            elapsedPaletteTime = -2;
            paletteParameters = null;
        }
    }

    private void UpdateTrail()
    {
        if (trailParameters == null)
            return;

        if (elapsedTrailTime >= 0)
        {
            bool active = true;

            if (trailParameters.AnimationBound != null)
                active &= trailParameters.AnimationBound.Contains(Owner.CurrentAnimationId);
            if (trailParameters.AttackBound)
                active &= Owner?.IsAttacking ?? false;
            if (trailParameters.DamageBound)
                active &= Owner?.IsTakingDamage ?? false;

            // A ghost spawns every Period ticks while the trail window lasts, but only when the
            // bounds hold and a sprite exists.
            if (elapsedTrailTime % trailParameters.Period == 0 && active && sprite != null)
            {
                var instantGhost = AddSubRenderer();
                // The ghost is taken out of subRenderers so later sprite and flip changes leave it
                // frozen on the frame it copied.
                subRenderers.RemoveAt(subRenderers.Count - 1);
                trailGhosts.AddToBack(new TGhost
                {
                    renderer = instantGhost,
                    lifetime = trailParameters.GhostDuration,
                    position = transform.position,
                    rotation = transform.rotation,
                });
            }
        }

        elapsedTrailTime--;

        // TGhost is a class, so changing lifetime and position through the loop variable updates
        // the stored ghost.
        foreach (var ghost in trailGhosts)
        {
            ghost.lifetime--;
            ghost.position += (Vector3.forward * .01f);
            // The stored world pose is written each tick so the ghost stays in place while the
            // parent moves, and its z creeps by 0.01 per tick.
            ghost.renderer.transform.position = ghost.position;
            ghost.renderer.transform.rotation = ghost.rotation;

            if (trailParameters.Fade != TFadeMode.None)
            {
                // The value is inverted, so a ghost starts untinted and moves toward Colors[0] as
                // its lifetime runs down.
                float factor = 1.0f- ComputeFade(trailParameters.GhostDuration, 0, ghost.lifetime, trailParameters.Fade);

                ghost.renderer.material.SetColor("_FlashColor", trailParameters.Colors[0]);
                ghost.renderer.material.SetFloat("_FlashAmount", factor);
            }
        }

        if (trailGhosts.Count > 0)
        {
            // Ghosts are queued in spawn order with the same lifetime, so the front one expires
            // first; at most one is removed per tick.
            if (trailGhosts[0].lifetime < 0)
            {
                Destroy(trailGhosts[0].renderer.gameObject);
                trailGhosts.RemoveFromFront();
            }
        }
        else if (elapsedTrailTime < 0)
        {
            trailParameters = null;
            elapsedTrailTime = -1;
        }
    }

    /// <summary>
    /// Every shadow and overlay child is destroyed and rebuilt, so calling this again after a stage
    /// change replaces the old setup instead of adding to it.
    /// </summary>
    public void UpdateShadows(bool newShadowState)
    {
        if (isCharacter)
        {
            shadowState = newShadowState;

            foreach (var shadow in shadowRenderers)
                DeleteSubRenderer(shadow);

            foreach (var stageRender in stageRenderers)
                DeleteSubRenderer(stageRender);

            stageRenderers.Clear();

            shadowRenderers.Clear();

            if (BraveryHUD.Instance.stages.CurrentStage != null)
            {
                // With shadow effects on, only one shadow is built: from light 1 if the stage
                // effect is active, otherwise from light 0.
                if (BraveryHUD.Instance.CurrentStage.UseShadowEffects)
                {
                    if (BraveryHUD.Instance.CurrentStage.isEffectActive)
                    {
                        UpdateShadow(1);
                    }
                    else { UpdateShadow(0); }
                }
                else
                {
                    // Without shadow effects, one shadow renderer is built for each stage light.
                    for (int i = 0; i < BraveryHUD.Instance.CurrentStage.lights.Length; i++)
                    {
                        UpdateShadow(i);
                    }
                }
            }

        }

    }

    /// <summary>
    /// Each shadow is a sub renderer, so it follows the body's sprite, but it is given the
    /// character shadow material with this light's parameters.
    /// </summary>
    private void UpdateShadow(int i)
    {
        StageParameters.Light light = BraveryHUD.Instance.CurrentStage.lights[i];

        SpriteRenderer shadowRenderer = AddSubRenderer();

        shadowRenderer.material = TDefaults.Instance.CharactersShadowMaterial;
        shadowRenderer.material.SetFloat("_ShadowSize", light.ShadowSize);
        shadowRenderer.material.SetFloat("_ShadowCenter", light.ShadowCenter);
        shadowRenderer.material.SetFloat("_ShadowAngularFactor", light.ShadowAngularFactor);
        shadowRenderer.material.SetColor("_ShadowColor", light.ShadowColor);
        shadowRenderer.material.SetFloat("_ShadowIntensity", light.ShadowIntensity);
        shadowRenderer.material.SetFloat("_ShadowFadeFactor", light.ShadowFadeFactor);
        shadowRenderers.Add(shadowRenderer);
    }

    private float ComputeFade(float max, float min, float current, TFadeMode mode)
    {
        // InverseLerp clamps to 0 to 1, so counters outside the range still give a valid factor.
        float alpha = Mathf.InverseLerp(min, max, current);

        return mode switch
        {
            TFadeMode.None => 1,
            TFadeMode.Normal => alpha, // t
            TFadeMode.Fast => alpha * alpha * alpha,
            TFadeMode.Slow => SlowFade(alpha),
            _ => 0,
        };
    }    

    /// <summary>
    /// Computes 1 - (1 - t)^3, which rises quickly and then levels off; at t = 0.5 it gives 0.875.
    /// </summary>
    private float SlowFade(float t)
    {
        t -= 1f;

        return (t * (t * t)) + 1f;
    }

    /// <summary>
    /// Ghost state is kept in a reference type, so the decrement and movement in UpdateTrail's
    /// foreach change the queued objects.
    /// </summary>
    private sealed class TGhost
    {
        public SpriteRenderer renderer;
        public Vector3 position;
        public Quaternion rotation;
        public int lifetime;
    }
}
