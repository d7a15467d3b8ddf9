/*
 * A singleton that plays sounds described by parameter entries. Voices replace the player's single
 * voice source according to priority. Effects take a pooled TSound, placed through FindOrigin and
 * tracked in LivingSounds. Each frame, Update destroys sounds whose emitter has left their bound
 * animation, and a positive channel cuts older sounds on the same channel. LivingSounds is created
 * in Start, so sounds cannot be created before then.
 */
using System.Collections.Generic;

using UnityEngine;

public class TSounds : TSingleton<TSounds>
{
    private Transform container;

    public List<TSound> LivingSounds { get; set; }

    public static void CreateSounds(TGameElement emitter, TSoundParameters[] sounds,
        THit hit = default(THit))
    {
        // If no TSounds instance exists, the null-conditional call makes this a no-op.
        Instance?.CreateSoundsInternal(emitter, sounds, hit);
    }

    private void Start()
    {
        LivingSounds = new List<TSound>();

        container = new GameObject("Sounds").transform;
    }

    private void Update()
    {
        foreach (var sound in LivingSounds)
        {
            // Criado para destruir vários sounds na sequência do mesmo frame caso sejam pra ser destruídos
            if (sound.destroyed)
            {
                continue;
            }

            // An AnimationBound of -1 or less leaves the sound unbound. A bound of 5 destroys the
            // sound as soon as the emitter's current animation id is anything other than 5.
            if (sound.Parameters.AnimationBound > -1 &&
                sound.Parameters.AnimationBound != sound.Emitter.CurrentAnimationId)
            {
                sound.destroyed = true;
                Destroy(sound.gameObject);
            }
        }

        // The debug shortcut destroys every sound not already destroyed and empties the list in
        // one go.
        if (TShortcuts.KillSoundsAndSparks)
        {
            foreach (var sound in LivingSounds)
            {
                if (!sound.destroyed)
                {
                    Destroy(sound.gameObject);
                }
            }

            LivingSounds.Clear();
        }
    }

    public override void DebugDraw_OnGUI()
    {
        foreach (var sound in LivingSounds)
        {
            if (sound.destroyed)
            {
                continue;
            }

            var positionOnScreen = Camera.main.WorldToScreenPoint(sound.Position);

            // A box 180 pixels wide, centred on the sound's screen x. GUI y is counted from the
            // top, so it sits 160 pixels above the bottom edge.
            var rect = new Rect(positionOnScreen.x - 90f, Screen.height - 160f, 180f, 256f);

            GUILayout.BeginArea(rect);
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Label($"({sound.Position.x:000.0}, {sound.Position.y:000.0})",
                TGL.CenteredStyle);
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        base.DebugDraw_OnGUI();
    }

    private void CreateSoundsInternal(TGameElement emitter, TSoundParameters[] sounds, THit hit)
    {
        // A null or empty array does nothing. Entries that are null, flagged Ignore or have no
        // clip name are skipped one by one.
        if (sounds == null || sounds.Length == 0)
        {
            return;
        }

        foreach (var s in sounds)
        {
            if (s == null || s.Ignore || string.IsNullOrEmpty(s.SoundClip))
            {
                continue;
            }

            if (s.IsVoice)
            {
                CreateVoice(emitter, hit, s);
            }
            else
            {
                CreateSFX(emitter, hit, s);
            }
        }
    }

    private void CreateVoice(TGameElement emitter, THit hit, TSoundParameters p)
    {
        var player = (TPlayer) emitter;

        var voice = player.Voice;

        // Only a current voice with strictly higher priority blocks the new one: with current
        // priority 3, a new 2 is dropped while a new 3 replaces it.
        if (voice.Parameters != null && voice.Parameters.VoicePriority > p.VoicePriority)
        {
            return;
        }

        voice.Source.Configure(p);
        voice.Parameters = p;
    }

    private void CreateSFX(TGameElement emitter, THit hit, TSoundParameters p)
    {
        // Origin
        var origin = TEventUtils.FindOrigin(emitter, hit, p.Origin);

        // Holder
        var newSound = TSoundPool.GetObject();
        // The origin is resolved before the pool object is taken.
        newSound.name       = "Sound: " + p.SoundClip;

        // Componente
        newSound.Parameters = p;
        newSound.Emitter    = emitter;

        newSound.Position = origin;

        // Defaults are applied first so that Configure's parameter values override them.
        newSound.Source.SetSFXDefaults();
        newSound.Source.Configure(p);

        // Hierarquia
        newSound.transform.parent = container;

        // Channel 0 or less never cuts. A positive channel stops and destroys every living sound
        // on the same channel before this one is added; they stay in LivingSounds, marked destroyed.
        if (newSound.Parameters.Channel > 0)
        {
            foreach (var sound in LivingSounds)
            {
                if (sound.destroyed || sound.Parameters.Channel != newSound.Parameters.Channel)
                {
                    continue;
                }

                sound.Source.Stop();
                sound.destroyed = true;
                Destroy(sound.gameObject);
            }
        }

        LivingSounds.Add(newSound);
    }
}
