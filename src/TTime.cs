using System;

using UnityEngine;

/// <summary>
/// The game's logical clock. The fight runs in logical frames of a fixed 1/60 s, counted from the
/// engine's fixed step clock: the first time anyone asks in a new physics step, the step's time is
/// added to the clock (unless the game is paused) and the frame is worked out again. Every
/// FixedUpdate of the same physics step therefore sees the same frame and the same HasChangedFrame,
/// whatever the order the engine calls them in. Pausing stops the clock but not the engine, so the
/// pause menu (run from BraveryHUD.FixedUpdate, timed with Time.deltaTime) keeps working while the
/// fighters, collisions, sparks and effects stand still.
/// </summary>
public static class TTime
{
    #region Fields

    /// <summary>
    /// The fixed time of the last physics step counted; none at the start.
    /// </summary>
    private static float lastStepTime = float.NegativeInfinity;

    /// <summary>
    /// Seconds of unpaused game time counted so far.
    /// </summary>
    private static double logicalTime;

    private static int  currentFrame = -1;
    private static bool hasChangedFrame;

    #endregion

    #region Properties

    /// <summary>
    /// The length of a logical frame: the fight always steps 1/60 s, whatever the frame rate.
    /// </summary>
    public static float DeltaTime => 1f / 60f;

    /// <summary>
    /// The current logical frame, 0 at the first physics step. It does not advance while paused.
    /// </summary>
    public static int CurrentFrame
    {
        get
        {
            CountStep();
            return currentFrame;
        }
    }

    /// <summary>
    /// True during the physics step in which a new logical frame began; false on the other steps of
    /// the same frame and on every step while paused.
    /// </summary>
    public static bool HasChangedFrame
    {
        get
        {
            CountStep();
            return hasChangedFrame;
        }
    }

    public static bool IsPaused { get; private set; }

    #endregion

    #region Pause

    /// <summary>
    /// The step in which the pause is asked for is counted first, so it keeps the answer the other
    /// behaviours already saw in it; the clock stops from the next step on.
    /// </summary>
    public static void PauseGame()
    {
        CountStep();
        IsPaused = true;
    }

    /// <summary>
    /// The steps spent paused up to now are counted as paused before the clock runs again.
    /// </summary>
    public static void UnpauseGame()
    {
        CountStep();
        IsPaused = false;
    }

    #endregion

    /// <summary>
    /// Counts the current physics step once. Time.fixedTime is the same for every FixedUpdate of a
    /// step and grows by Time.fixedDeltaTime from one step to the next, so a different value means
    /// a new step; steps nobody asked about are added in one go.
    /// </summary>
    private static void CountStep()
    {
        var stepTime = Time.fixedTime;
        if (stepTime == lastStepTime)
        {
            return;
        }

        // The first step counted starts the clock at frame 0.
        var elapsed  = float.IsNegativeInfinity(lastStepTime) ? 0.0 : stepTime - lastStepTime;
        lastStepTime = stepTime;

        if (IsPaused)
        {
            hasChangedFrame = false;
            return;
        }

        logicalTime += elapsed;

        // Rounded to the nearest frame, so a step time that float rounding puts just short of a
        // whole frame still counts as that frame.
        var frame       = (int)Math.Round(logicalTime / DeltaTime);
        hasChangedFrame = frame != currentFrame;
        currentFrame    = frame;
    }
}
