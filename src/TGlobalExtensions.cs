using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

/// <summary>
/// Extensions shared by the whole game: checks and logging on any object (also called as
/// TGlobalExtensions.Assert(this, ...)), string, vector and flag helpers, the reflection helpers of
/// the assets' auto initializers, and the audio source setup used by TSounds.
/// </summary>
public static class TGlobalExtensions
{
    #region Checks and Logging

    /// <summary>
    /// Reports an error when the condition does not hold; the game carries on, so the caller
    /// decides what to do next.
    /// </summary>
    public static void Assert(this object obj, bool condition, string message)
    {
        if (!condition)
        {
            obj.LogError("Assertion failed: " + message);
        }
    }

    /// <summary>
    /// Reports an error when the condition holds: the spot where a debugger should stop.
    /// </summary>
    public static void Break(this object obj, bool condition, string message)
    {
        if (condition)
        {
            obj.LogError("Break: " + message);
        }
    }

    public static void Log(this object obj, string message)
    {
        Debug.Log(Tagged(obj, message));
    }

    /// <summary>
    /// Frequent traces (every flip of a fighter) go to the trace listeners, the report, and not to
    /// the game's log.
    /// </summary>
    public static void LogReportOnly(this object obj, string message)
    {
        System.Diagnostics.Trace.WriteLine(Tagged(obj, message));
    }

    public static void LogWarning(this object obj, string message)
    {
        Debug.LogWarning(Tagged(obj, message));
    }

    public static void LogError(this object obj, string message)
    {
        Debug.LogError(Tagged(obj, message));
    }

    /// <summary>
    /// Prefixes the message with the type of the object that logs it.
    /// </summary>
    private static string Tagged(object obj, string message)
    {
        return $"[{obj?.GetType().Name}] {message}";
    }

    #endregion

    #region Strings and Numbers

    /// <summary>
    /// Splits a comma separated list and trims each entry; blank entries are dropped, so an empty
    /// string gives an empty array. "SFX Soco, SFX Chute" gives "SFX Soco" and "SFX Chute".
    /// </summary>
    public static string[] SplitAndTrim(this string s)
    {
        return s.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
    }

    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }

    /// <summary>
    /// The nearest whole number, so pixel sizes read as floats keep their value.
    /// </summary>
    public static int AsInt(this float value)
    {
        return Mathf.RoundToInt(value);
    }

    /// <summary>
    /// Joins the items after the first skip ones with the separator; when nothing is left, gives
    /// the empty text. The animation queue [1, 20, 22] with skip 1 gives "20, 22".
    /// </summary>
    public static string ToCsv<T>(this IEnumerable<T> items, int skip, string separator = ", ", string empty = "")
    {
        var rest = items.Skip(skip).ToList();
        return rest.Count == 0 ? empty : string.Join(separator, rest);
    }

    #endregion

    #region Vectors

    public static Vector2 FlipX(this Vector2 v)
    {
        return new Vector2(-v.x, v.y);
    }

    public static Vector2 FlipY(this Vector2 v)
    {
        return new Vector2(v.x, -v.y);
    }

    public static Vector2 Abs(this Vector2 v)
    {
        return new Vector2(Math.Abs(v.x), Math.Abs(v.y));
    }

    #endregion

    #region Flags

    /// <summary>
    /// Sets the flag when value is true and clears it otherwise, leaving the other keys as they are.
    /// </summary>
    public static TInputKeys AssignFlag(this TInputKeys keys, TInputKeys flag, bool value)
    {
        return value ? keys | flag : keys & ~flag;
    }

    #endregion

    #region Reflection

    /// <summary>
    /// The public readable instance properties whose type is T or derives from it.
    /// </summary>
    public static IEnumerable<PropertyInfo> GetAllPropertiesOfType<T>(this object obj)
    {
        return obj.GetType()
                  .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                  .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && typeof(T).IsAssignableFrom(p.PropertyType));
    }

    /// <summary>
    /// The value of the property on obj, as T.
    /// </summary>
    public static T GetValueTyped<T>(this PropertyInfo property, object obj)
    {
        return (T)property.GetValue(obj);
    }

    /// <summary>
    /// The value of the property on obj, as T; the same as property.GetValueTyped&lt;T&gt;(obj).
    /// </summary>
    public static T GetValueTyped<T>(this object obj, PropertyInfo property)
    {
        return property.GetValueTyped<T>(obj);
    }

    #endregion

    #region Audio

    /// <summary>
    /// Destroys every object of the table and empties it, then lets the collector reclaim them, so
    /// a reload does not keep the old clips alive.
    /// </summary>
    public static void DestroyAndCollect<TKey, TValue>(this Dictionary<TKey, TValue> table) where TValue : UnityEngine.Object
    {
        foreach (var value in table.Values)
        {
            UnityEngine.Object.Destroy(value);
        }

        table.Clear();
        GC.Collect();
    }

    /// <summary>
    /// Sound effects: on the SFX mixer, played once.
    /// </summary>
    public static void SetSFXDefaults(this AudioSource source)
    {
        source.outputAudioMixerGroup = TSoundChannel.SFX.GetMixer();
        source.loop                  = false;
    }

    /// <summary>
    /// A fighter's voice: on the Voice mixer, played once.
    /// </summary>
    public static void SetVoiceDefaults(this AudioSource source)
    {
        source.outputAudioMixerGroup = TSoundChannel.Voice.GetMixer();
        source.loop                  = false;
    }

    /// <summary>
    /// Loads the cue's clip and settings into the source and starts it, after the cue's delay in
    /// seconds. A voice source already speaking is cut by the new line.
    /// </summary>
    public static void Configure(this AudioSource source, TSoundParameters p)
    {
        source.clip                  = TAssets.GetSoundClip(p.SoundClip);
        source.volume                = p.Volume;
        source.pitch                 = p.Pitch;
        source.panStereo             = p.StereoPan;
        source.priority              = p.Priority;
        source.bypassListenerEffects = p.BypassListenerEffects;

        if (p.Delay > 0f)
        {
            source.PlayDelayed(p.Delay);
        }
        else
        {
            source.Play();
        }
    }

    #endregion
}
