/*
 * Spawns and tracks TSpark effects. The static CreateSpark calls do nothing while no instance
 * exists. Otherwise each usable parameter set becomes a pooled TSpark, configured in turn with
 * material, palette, mirroring, scale, position, layer and animation, then parented under a
 * "Sparks" container and added to LivingSparks. Start must run before any spark is created,
 * because it builds that list and container. An array starting with RandomSparkMarker plays one
 * random entry instead of all of them. A new spark kills older unique sparks with the same name,
 * and the kill shortcut destroys every tracked spark.
 */
using System.Collections.Generic;
using UnityEngine;

public class TSparks : TSingleton<TSparks>
{
    /// <summary>
    /// Compared by reference: only this exact instance in slot 0 triggers a random pick.
    /// </summary>
    public static TSparkParameters RandomSparkMarker = new TSparkParameters();

    public List<TSpark> LivingSparks { get; set; }

    private Transform container;

    public static void CreateSpark(TGameElement emitter, TSparkParameters[] sparks, TSparksParametersOverride overrides = null,
        THit hit = default, int frameDelay = 0)
    {
        Instance?.CreateSparksInternal(emitter, sparks, overrides, hit, frameDelay);
    }

    public static void CreateSpark(TGameElement emitter, TSparkParameters[] sparks, int frameDelay)
    {
        Instance?.CreateSparksInternal(emitter, sparks, null, default, frameDelay);
    }

    private void Start()
    {
        LivingSparks = new List<TSpark>();

        var obj = new GameObject("Sparks");
        container = obj.transform;
    }

    private void Update()
    {
        // While the shortcut is set, every tracked spark's GameObject is destroyed and the list is
        // emptied.
        if (TShortcuts.KillSoundsAndSparks)
        {
            foreach (var spark in LivingSparks)
            {
                Destroy(spark.gameObject);
            }

            LivingSparks.Clear();
        }
    }

    public override void DebugDraw_OnGUI()
    {
        foreach (var spark in LivingSparks)
        {
            var worldPosition = spark.CurrentState.Position.Value;
            var screenPoint = Camera.main.WorldToScreenPoint(worldPosition);
            // The label rises 0.3 screen pixels for each world unit the spark sits above a fixed
            // baseline, which keeps labels of stacked sparks apart.
            var extraHeight = (spark.CurrentState.Position.y - -323f) * 0.3f;
            GUILayout.BeginArea(new Rect(screenPoint.x - 120, Screen.height - 190 - extraHeight, 240, 200));
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Label(spark.DebugDraw_GetDebugString(), TGL.CenteredStyle);
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        base.DebugDraw_OnGUI();
    }

    private void CreateSparksInternal(TGameElement emitter, TSparkParameters[] sparks, TSparksParametersOverride overrides,
        THit hit, int delay)
    {
        if (sparks == null || sparks.Length == 0)
        {
            return;
        }

        if (sparks[0] == RandomSparkMarker)
        {
            this.Assert(sparks.Length > 2, "Random de menos que 2 sparks");

            // Choose a spark to play randomly
            var chosen = sparks[Random.Range(1, sparks.Length)];
            Create(emitter, overrides, hit, chosen, delay);
        }
        else
        {
            foreach (var toCreate in sparks)
            {
                // Para cancelar o fade do blackLayer que rola no hud dos personagens
                // por conta de um evento que pode acontecer antes
                if (toCreate != null && toCreate.Name == "MaxNunoEnd")
                {

                    TSingleton<BraveryHUD>.Instance.CurrentStage.blackLayer.color = Color.black;
                    TSingleton<BraveryHUD>.Instance.CurrentStage.blackLayer.gameObject.SetActive(false);
                }
                Create(emitter, overrides, hit, toCreate, delay);

            }
        }
    }

    private void Create(TGameElement emitter, TSparksParametersOverride overrides, THit hit, TSparkParameters p, int delay)
    {
        // Null or ignored entries, and entries with no sprite ids, create nothing.
        if (p == null || p.Ignore || p.Sparks.Length == 0)
        {
            return;
        }

        var spark = TPool<TSpark>.GetObject();
        spark.delay = delay;

        // The name includes the sprite id list, and the uniqueness check below compares these
        // names.
        spark.name = $"{spark.name}: {p.Sparks.ToCsv(0, ", ", "")}";

        spark.Emitter = emitter;

        // Each override field, when non-null, replaces the parameter's own value; otherwise the
        // parameter is used.
        spark.Source = overrides?.Source ?? p.Source;

        var palette = overrides?.Palette ?? p.Palette;

        // "CopyOwner" reuses the emitter's palette, any other name is looked up as a palette
        // asset, and no palette at all falls back to the scenario material with no palette.
        if (!palette.IsNullOrEmpty())
        {
            if (palette == "CopyOwner")
            {
                spark.SetMaterial(TSingleton<TDefaults>.Instance.CharactersMaterial, emitter?.Palette);

            }
            else
            {
                spark.SetMaterial(TSingleton<TDefaults>.Instance.CharactersMaterial, TAssets.GetPalette(palette));
            }
        }
        else
        {
            spark.SetMaterial(TSingleton<TDefaults>.Instance.ScenarioMaterial, null);
        }

        spark.Parameters = p;

        spark.Override = overrides;

        // The emitter's mirror flips the spark's own setting. A mirrored emitter with Mirrored
        // true gives an unmirrored spark.
        spark.Mirror = (emitter?.Mirror ?? false) ^ (overrides?.Mirrored ?? p.Mirrored);
        spark.transform.localScale = Vector3.one * (overrides?.Scale ?? p.Scale);
        spark.CurrentState.IsBreakable = p.IsBreakable;

        // X and Y are resolved from separate origins, so an override can anchor each axis to a
        // different reference.
        var origin = new Vector2(TEventUtils.FindOrigin(emitter, hit, overrides?.OriginX ?? p.Origin).x,
                                 TEventUtils.FindOrigin(emitter, hit, overrides?.OriginY ?? p.Origin).y);

        var offset = p.Offset.Value;

        if (overrides != null)
        {
            offset.x += overrides.Offset.Value.x;
            offset.y += overrides.Offset.Value.y;
        }

        // Only when both axes use the camera center are origin and scale multiplied by 1 + Zoom.
        // With Zoom 0.5 and scale 2, the scale becomes 3 and the origin is multiplied by 1.5.
        if ((overrides?.OriginX ?? p.Origin) == TEventOrigin.CameraCenter)
        {
            if ((overrides?.OriginY ?? p.Origin) == TEventOrigin.CameraCenter)
            {
                var factor = 1.0f + TCamera.Zoom;
                var scale = (overrides?.Scale ?? p.Scale) * factor;

                origin.x *= factor;
                origin.y *= factor;

                spark.transform.localScale = new Vector3(scale, scale, 1);
            }
        }

        if (spark.Mirror)
        {
            spark.CurrentState.Position = origin + offset;
        }
        else
        {
            spark.CurrentState.Position = origin + offset.FlipX();
        }

        if (p.RandomRadius > 0.0f)
        {
            spark.CurrentState.Position += Random.insideUnitCircle * p.RandomRadius;
        }

        // Sparks is the default layer. BehindEverything takes precedence over Overlay when both
        // flags are set.
        spark.SetLayer(TGameLayer.Sparks);

        if (p.IsBehindEverything)
        {
            spark.SetLayer(TGameLayer.BehindEverything);
        }
        else if (p.IsOverlay)
        {
            spark.SetLayer(TGameLayer.Overlay);
        }

        // The wet sprite list is used only in the "Sebastian" scenario, and only when it has
        // entries.
        if (TVersusLoader.DefaultScenario == "Sebastian" && p.SparksWet.Length > 0)
        {
            spark.InitializeSpark(overrides?.Impulse ?? p.Impulse, p.SparksWet);
        }
        else
        {
            spark.InitializeSpark(overrides?.Impulse ?? p.Impulse, p.Sparks);
        }
        // The transform is placed after InitializeSpark, from the final CurrentState.Position.
        spark.transform.position = spark.CurrentState.Position;
        spark.transform.parent = container;

        var uniqueSparks = new List<TSpark>();

        // The new spark is not in LivingSparks yet, so it is never killed by its own check. Only
        // older sparks whose own parameters are unique and whose name matches are killed, each
        // spawning its OnDeathSpark.
        foreach (var uniqueSpark in LivingSparks)
        {
            if (uniqueSpark.Parameters.IsUnique && uniqueSpark.name == spark.name)
            {
                uniqueSparks.Add(uniqueSpark);
            }
        }

        foreach (var dieSpark in uniqueSparks)
        {
            dieSpark.Die(dieSpark.Parameters.OnDeathSpark);
        }

        LivingSparks.Add(spark);

        TSounds.CreateSounds(spark, p.Sounds);
    }
}
