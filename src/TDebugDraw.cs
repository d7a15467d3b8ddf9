/*
 * Keeps a fixed list of debuggable game elements, each with an on/off flag and an optional
 * keyboard key, and forwards Unity's GUI and render callbacks to the elements that are switched
 * on. Start builds the list and initializes every element. Update flips the flags from key
 * presses. OnGUI and OnRenderObject then draw the enabled elements. All three per-frame callbacks
 * do nothing until players exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Adds debugging drawing functionality to the main objects of the game
/// </summary>
public class TDebugDraw : TSingleton<TDebugDraw>
{
    /// <summary>
    /// Pairs one drawable element with the key that toggles it; every entry starts disabled.
    /// </summary>
    private sealed class TDebugDrawable
    {
        public TBehaviour Element { get; }
        public Key Key { get; }
        public bool Enabled { get; private set; }

        public TDebugDrawable(TBehaviour element, Key key)
        {
            Element = element;
            Key = key;
            Enabled = false;
        }

        public void Toggle()
        {
            Enabled = !Enabled;
        }

        public void Set()
        {
            Enabled = true;
        }

        public void Reset()
        {
            Enabled = false;
        }
    }

    private List<TDebugDrawable> drawables;

    private void Start()
    {
        // Order matters: ToggleColliders reaches the collision entry by index 5. Both player
        // controllers share one key, so a single press toggles both. The Key.None player entries
        // change only through the global toggle.
        drawables = new List<TDebugDrawable>
        {
            // Keyboard debug shortcuts
            new TDebugDrawable(TBehaviour.PlayerLocal, Key.None),
            new TDebugDrawable(TBehaviour.PlayerRemote, Key.None),
            new TDebugDrawable(TBehaviour.PlayerLocal.GetComponent<TPlayerController>(), TShortcuts.PlayerControllerInfo),
            new TDebugDrawable(TBehaviour.PlayerRemote.GetComponent<TPlayerController>(), TShortcuts.PlayerControllerInfo),
            new TDebugDrawable(TSingleton<TCamera>.Instance, TShortcuts.CameraInfo),
            new TDebugDrawable(TSingleton<TCollision>.Instance, TShortcuts.CollidersInfo),
            new TDebugDrawable(TSingleton<TSparks>.Instance, TShortcuts.SparksInfo)
        };


        foreach (var entity in drawables)
            entity.Element.DebugDraw_Initialize();
    }

    /// <summary>
    /// Toggles drawing of character's hitboxes.
    /// </summary>
    /// <param name="enable">
    /// True to draw hitboxes / False to stop drawing hitboxes
    /// </param>
    public void ToggleColliders(bool enable)
    {
        // Returns when the list is null (Start has not run yet) or empty, because a null count
        // compared with 0 gives false.
        if (!(drawables?.Count > 0))
            return;

        if (enable)
            drawables[5].Set();
        else
            drawables[5].Reset();
    }

    private void Update()
    {
        if (!TBehaviour.HasPlayers)
            return;

        if (TShortcuts.ToogleDebugDraw)
        {
            // A global toggle turns everything off if every entry is on, and turns everything on
            // if even one is off. Returning here skips the per-key handling for this frame.
            if (drawables.All(x => x.Enabled))
            {
                foreach (var entity in drawables)
                    entity.Reset();
            }
            else
            {
                foreach (var entity in drawables)
                    entity.Set();
            }

            return;
        }

        foreach (var entity in drawables)
        {
            if (entity.Key == Key.None)
                continue;

            // Per-entry keys only act in developer mode.
            if (Keyboard.current[entity.Key].wasPressedThisFrame && TShortcuts.DeveloperMode)
            {
                entity.Toggle();
            }
        }
    }

    private void OnGUI()
    {
        if (!TBehaviour.HasPlayers)
            return;

        foreach (var entity in drawables.Where(x => x.Enabled))
        {
            // The skin and background are set again before each enabled element draws.
            GUI.skin = TSingleton<TDefaults>.Instance.DebugGUISkin;
            GUI.backgroundColor = new Color(0.12f, 0.12f, 0.12f, 0.98f);
            entity.Element.DebugDraw_OnGUI();
        }
    }

    private void OnRenderObject()
    {
        if (!TBehaviour.HasPlayers)
            return;

        foreach (var entity in drawables.Where(x => x.Enabled))
            entity.Element.DebugDraw_OnRender();
    }
}
