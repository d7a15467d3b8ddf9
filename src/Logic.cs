/*
 * Runs the per-frame play of a two-fighter match in Unity, from the order in which the fighters
 * step to where the camera looks. TPlayerSystem advances both fighters through fixed phases once
 * per new frame. TGameElement holds the movement, impulse, pause and hit rules that fighters and
 * sparks apply to their CurrentState. TCamera follows the midpoint of the two fighters, smooths
 * and shakes that point, and moves the stage layers; its cameraCenterX also sets the walls and
 * safe bounds that TGameElement checks. TParallax reads the camera's normalized position and zoom,
 * and TMatchStatistics keeps static match tallies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One record of a fighter's state. Frame is taken from TTime.CurrentFrame when the record is
/// built, so it marks the frame in which the record was made.
/// </summary>
[Serializable]
public class TPlayerStateHistory
{
    public int Frame { get; }

    public TPlayerState State { get; }

    public string Method { get; }

    public int Line { get; }

    public string Description { get; }

    public TPlayerStateHistory(TPlayerState state, string method, int line, string description)
    {
        Frame = TTime.CurrentFrame;
        State = state;
        Method = method;
        Line = line;
        Description = description;
    }

    public override string ToString()
    {
        // Produces "(frame) - state @ method (line): description", using the state's own string
        // form.
        return string.Format("({0}) - {1} @ {2} ({3}): {4}", Frame, State, Method, Line, Description);
    }
}

public class TPlayerSystem : TSingleton<TPlayerSystem>
{
    /// <summary>
    /// Both fighters are set up before either controller, so each controller is given a fighter
    /// that is already set up.
    /// </summary>
    private void Start()
    {
        TBehaviour.PlayerLocal.InitializePlayer();
        TBehaviour.PlayerRemote.InitializePlayer();
        TBehaviour.PlayerLocal.Controller.InitializeController(TBehaviour.PlayerLocal);
        TBehaviour.PlayerRemote.Controller.InitializeController(TBehaviour.PlayerRemote);
    }

    /// <summary>
    /// Both fighters step in a fixed order, with the back-layer fighter first (a) and the
    /// front-layer fighter second (b). This keeps results the same on both machines. The frame is
    /// skipped when no new frame has begun, or when the fighters are missing.
    /// </summary>
    private void FixedUpdate()
    {
        if (!TTime.HasChangedFrame || !TBehaviour.HasPlayers)
        {
            return;
        }

        TPlayer a;
        TPlayer b;
        if (TBehaviour.PlayerLocal.IsOnFrontLayer)
        {
            a = TBehaviour.PlayerRemote;
            b = TBehaviour.PlayerLocal;
        }
        else
        {
            a = TBehaviour.PlayerLocal;
            b = TBehaviour.PlayerRemote;
        }

        a.PreControllerUpdate();
        b.PreControllerUpdate();
        a.Controller.ControllerUpdate();
        b.Controller.ControllerUpdate();
        a.PostControllerUpdate();
        b.PostControllerUpdate();
        // The late phase runs in reverse order, with the front-layer fighter before the back-layer
        // one.
        b.PostControllerLateUpdate();
        a.PostControllerLateUpdate();
    }
}

/// <summary>
/// Keeps its own AudioSource for a fighter's voice, along with the parameters of the sound now
/// playing.
/// </summary>
public class TPlayerVoice : TBehaviour
{
    public TPlayer Player { get; set; }

    public TSoundParameters Parameters { get; set; }

    public AudioSource Source { get; set; }

    private void Awake()
    {
        Player = GetComponent<TPlayer>();
        Source = gameObject.AddComponent<AudioSource>();
        Source.SetVoiceDefaults();
    }

    private void Update()
    {
        // Parameters is cleared once playback stops, so after this Update a non-null value means
        // the voice is still playing.
        if (!Source.isPlaying)
        {
            Parameters = null;
        }
    }
}

[RequireComponent(typeof(Camera))]
public class TCamera : TSingleton<TCamera>
{
    /// <summary>
    /// xAxis, yAxis and the Axis class below hold smoothed camera ranges; Update below computes the
    /// camera position without them.
    /// </summary>
    private Camera cameraComponent;

    private Axis xAxis;

    private Axis yAxis;

    private TPlayer p1;
    private TPlayer p2;

    public Vector3 offset;

    [HideInInspector]
    public Vector3 shakeOffset;

    public float jumpoffset = 4f;

    public Vector2 limits;

    /// <summary>
    /// Center is the camera transform's x and y. NormalizedCenter maps each of them from the range
    /// -90..90 to 0..1, clamped.
    /// </summary>
    public static Vector2 Center => TSingleton<TCamera>.Instance.transform.position;

    public static Vector2 NormalizedCenter => new Vector2(Mathf.InverseLerp(-90f, 90f, Center.x), Mathf.InverseLerp(-90f, 90f, Center.y));

    /// <summary>
    /// Position is the bottom middle of the view, found by going down one orthographic size from
    /// Center. With size 180 and Center (0,0), Position is (0,-180), and NormalizedPosition maps it
    /// over -320..320 and -360..0 to (0.5,0.5).
    /// </summary>
    public static Vector2 Position => Center + Vector2.down * OrtographicSize;

    public static Vector2 NormalizedPosition => new Vector2(Mathf.InverseLerp(-320f, 320f, Position.x), Mathf.InverseLerp(-360f, 0f, Position.y));

    public static float OrtographicSize => TSingleton<TCamera>.Instance.cameraComponent.orthographicSize;

    /// <summary>
    /// Zoom is 0 at size 180 and 1 at size 360. A size of 270 gives 0.5.
    /// </summary>
    public static float Zoom => Mathf.InverseLerp(MinOrthographicSize, MaxOrthographicSize, TSingleton<TCamera>.Instance.cameraComponent.orthographicSize);

    public static Vector2 HalfExtents => new Vector2(OrtographicSize * AspectRatio, OrtographicSize);

    public Vector3 ExactPosition => cameraComponent.transform.position;

    public Vector3 LastExactPosition { get; set; }

    public float wallBounceLimit = 130f;

    public float cameraCenterX;

    public float cameraCenterY;

    public float safePosition = 131f;

    /// <summary>
    /// The walls sit wallBounceLimit on each side of the smoothed center. With cameraCenterX 0 they
    /// are at -130 and 130.
    /// </summary>
    public float WallLeft => cameraCenterX - wallBounceLimit;

    public float WallRight => cameraCenterX + wallBounceLimit;

    public StageParallax[] parallax;

    private float newCameraCenterX;

    private float newCameraCenterY;

    public bool CameraLerp;

    public const float MaximumWidth = 1280f;

    public const float MinimumWidth = 640f;

    public const float MaximumHeight = 720f;

    public const float MinimumHeight = 360f;

    public const float MaxOrthographicSize = 360f;

    public const float MinOrthographicSize = 180f;

    public const float AspectRatio = MaximumWidth / MaximumHeight;

    public const float InverseAspectRatio = MaximumHeight / MaximumWidth;

    public const float LeftMargin = 50f;

    public const float RightMargin = 50f;

    public const float TopMargin = 50f;

    public const float BottomMargin = 37f;

    public const float PlayerHeight = 160f;

    public const float ZoomSpeed = 360f;

    private TShakeParameters shakeParams;

    private int shakeRemainingTime;

    private void Start()
    {
        cameraComponent = GetComponent<Camera>();
        p1 = TBehaviour.PlayerLocal;
        p2 = TBehaviour.PlayerRemote;
    }

    /// <summary>
    /// The shake is updated first so that this frame's shakeOffset goes into both centers.
    /// </summary>
    private void Update()
    {
        UpdateShake();
        // The X target is the midpoint of the two fighters plus the X offset and shake, then held
        // within limits.x..limits.y. With fighters at -100 and 60 and no offset, the target is
        // -20.
        newCameraCenterX = CalcCenter(offset.x + shakeOffset.x, p1.CurrentState.Position.x, p2.CurrentState.Position.x);

        //Movimentação da camera no eixo X
        if (newCameraCenterX < limits.x)
        {
            newCameraCenterX = limits.x;
        }
        else if (newCameraCenterX > limits.y)
        {
            newCameraCenterX = limits.y;
        }

        //Movimentação da camera no eixo Y
        newCameraCenterY = CalcCenter(offset.y + shakeOffset.y, p1.CurrentState.Position.y, p2.CurrentState.Position.y);

        // Adding 323 cancels TScene.Floor, so two fighters standing on the floor give 0 when there
        // is no Y offset. Dividing by jumpoffset then damps jumps. With one fighter at -123, the
        // center is -223+323=100, and 100/4=25.
        newCameraCenterY += 323f;

        if (newCameraCenterY != 0)
        {

            newCameraCenterY = newCameraCenterY / jumpoffset;
        }

        // With lerp on, each unpaused Update moves 20% of the remaining gap: 0 toward 100 gives
        // 20, then 36. While paused the centers hold, but the position is still rewritten, so
        // shake stays visible.
        if (CameraLerp)
        {
            if (!TTime.IsPaused)
            {
                cameraCenterX = Mathf.Lerp(cameraCenterX, newCameraCenterX, 0.2f);
                cameraCenterY = Mathf.Lerp(cameraCenterY, newCameraCenterY, 0.2f);
            }

            // The Y offset and shake go in here at full value, on top of their share inside
            // cameraCenterY, which was divided by jumpoffset. The base of -257 puts the floor view
            // at camera y -257 plus the offset.
            cameraComponent.transform.position = new Vector3
            (
                cameraCenterX,
                -257f + cameraCenterY + offset.y + shakeOffset.y,
                -1f + offset.z
            );

        }
        else
        {
            cameraCenterX = newCameraCenterX;
            cameraCenterY = newCameraCenterY;

            cameraComponent.transform.position = new Vector3
            (
                cameraCenterX,
                -257f + cameraCenterY + offset.y + shakeOffset.y,
                -1f + offset.z
            );

        }

        // The parallax layers follow the smoothed center, not the raw target.
        foreach (StageParallax parallax in parallax)
        {
            parallax.UpdateParallax(cameraCenterX);
        }
    }

    /// <summary>
    /// Returns the midpoint of p1 and p2 plus offset, in either order. For p1=60, p2=-100 and
    /// offset 5: lower is -100, halfSpan is 80, and the result is -15.
    /// </summary>
    public float CalcCenter(float offset, float p1, float p2)
    {
        float lower = Mathf.Min(p1, p2);
        float halfSpan = (Mathf.Max(p1, p2) - lower) / 2f;
        return lower + halfSpan + offset;
    }

    public void SetPosition(Vector3 pos)
    {
        // The old position is recorded before it is overwritten, so LastExactPosition holds the
        // position from before the latest SetPosition.
        LastExactPosition = cameraComponent.transform.position;
        cameraComponent.transform.position = pos;
    }

    public override void DebugDraw_OnGUI()
    {
        // Shows smoothed FPS in a box at the top right. Labels for the camera, P1 and P2 go near
        // the bottom of the screen, because GUI y counts down from the top.
        float fps = 1f / Time.smoothDeltaTime;
        GUILayout.BeginArea(new Rect(Screen.width - 60, 0f, 60f, 50f));
        GUILayout.BeginVertical(GUI.skin.box);
        GUILayout.Label($"{fps:0.0}");
        GUILayout.EndVertical();
        GUILayout.EndArea();
        Vector3 p1Screen = Camera.main.WorldToScreenPoint(TBehaviour.PlayerLocal.CurrentState.Position);
        Vector3 p2Screen = Camera.main.WorldToScreenPoint(TBehaviour.PlayerRemote.CurrentState.Position);
        float p1LabelOffset = -40f;
        float p2LabelOffset = -40f;
        float cameraLabelOffset = -40f;
        // When any two of the three x positions pass TMath.Similar with 200, the player labels are
        // raised to -80 and -120 so the three labels stack instead of overlapping.
        if (TMath.Similar(TBehaviour.PlayerLocal.CurrentState.Position.x, TBehaviour.PlayerRemote.CurrentState.Position.x, 200f) || TMath.Similar(TBehaviour.PlayerLocal.CurrentState.Position.x, Camera.main.transform.position.x, 200f) || TMath.Similar(TBehaviour.PlayerRemote.CurrentState.Position.x, Camera.main.transform.position.x, 200f))
        {
            p1LabelOffset = -80f;
            p2LabelOffset = -120f;
        }

        GUILayout.BeginArea(new Rect(Screen.width / 2 - 90, Screen.height + cameraLabelOffset, 180f, 256f));
        GUILayout.BeginVertical(GUI.skin.box);
        GUILayout.Label($"({Camera.main.transform.position.x:000.0}, {Camera.main.transform.position.y:000.0})", TGL.CenteredStyle);
        GUILayout.EndVertical();
        GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(p1Screen.x - 90f, Screen.height + p1LabelOffset, 180f, 256f));
        GUILayout.BeginVertical(GUI.skin.box);
        GUILayout.Label($"P1({TBehaviour.PlayerLocal.CurrentState.Position.x:000.0}, {TBehaviour.PlayerLocal.CurrentState.Position.y:000.0})", TGL.CenteredStyle);
        GUILayout.EndVertical();
        GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(p2Screen.x - 90f, Screen.height + p2LabelOffset, 180f, 256f));
        GUILayout.BeginVertical(GUI.skin.box);
        GUILayout.Label($"P2({TBehaviour.PlayerRemote.CurrentState.Position.x:000.0}, {TBehaviour.PlayerRemote.CurrentState.Position.y:000.0})", TGL.CenteredStyle);
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    public override void DebugDraw_OnRender()
    {
    }

    /// <summary>
    /// Starts a camera shake that replaces any running one, and spawns the shake's sparks and
    /// sounds from the emitter.
    /// </summary>
    public void Shake(TPlayer emitter, TShakeParameters shake)
    {
        shakeParams = shake;
        shakeRemainingTime = shake.Duration;
        TSparks.CreateSpark(emitter, shake.Sparks, null, default, 0);
        TSounds.CreateSounds(emitter, shake.Sounds, default);
    }

    private void UpdateShake()
    {
        if (shakeParams != null)
        {
            // The shake is sampled at the remaining time and then counted down. A Duration of 3
            // samples at 3, 2, 1 and 0, and the shake clears when the count reaches -1, which
            // gives four Updates.
            shakeOffset = shakeParams.GetShakeAt(shakeRemainingTime, true);
            shakeRemainingTime--;
            if (shakeRemainingTime == -1)
            {
                shakeParams = null;
                shakeOffset = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// One smoothed camera range. Begin and End bound the view, PlayersMin and PlayersMax bound the
    /// fighters, and Minimum and Maximum bound the stage.
    /// </summary>
    private class Axis
    {
        private float begin;

        private float end;

        public float Minimum { get; }

        public float Begin
        {
            get
            {
                return begin;
            }
            set
            {
                // Begin is held between Minimum and PlayersMin, so it never moves past the nearest
                // fighter on its side. End mirrors this between PlayersMax and Maximum.
                begin = Mathf.Clamp(value, Minimum, PlayersMin);
            }
        }

        public float PlayersMin { get; private set; }

        public float PlayersMax { get; private set; }

        public float End
        {
            get
            {
                return end;
            }
            set
            {
                end = Mathf.Clamp(value, PlayersMax, Maximum);
            }
        }

        public float Maximum { get; }

        public float Scale { get; }

        private float BeginMark { get; set; }

        private float EndMark { get; set; }

        /// <summary>
        /// MinimalDistance is half the stage span. From -640..640 it is 640.
        /// </summary>
        private float MinimalDistance => (Maximum - Minimum) / 2f;

        private float PlayersDiff => PlayersMax - PlayersMin;

        private float BeginDiff => PlayersMin - Begin;

        private float EndDiff => End - PlayersMax;

        public float Center => (Begin + End) / 2f;

        public float Extent => End - Begin;

        /// <summary>
        /// Zoom is 0 when Extent equals MinimalDistance and 1 when Extent is twice that. An extent
        /// of 960 over 640 gives 0.5.
        /// </summary>
        public float Zoom => (Extent - MinimalDistance) / MinimalDistance;

        public Axis(float min, float begin, float end, float max, float scale)
        {
            Minimum = min;
            this.begin = begin;
            this.end = end;
            Maximum = max;
            Scale = scale * 360f;
        }

        /// <summary>
        /// This falloff goes from 0 at t=0 to 1 at t=1, fast at first. t=0.5 gives 1-0.125=0.875.
        /// </summary>
        private float CubicFalloff(float t)
        {
            return 1f - (1f - t) * (1f - t) * (1f - t);
        }

        /// <summary>
        /// The edge speed is 0 when the edge sits on the fighter bound and grows toward 1 as it
        /// nears the mark recorded when the edge last snapped.
        /// </summary>
        private float BeginSpeed => CubicFalloff(Mathf.InverseLerp(PlayersMin, BeginMark, Begin));

        private float EndSpeed => CubicFalloff(Mathf.InverseLerp(PlayersMax, EndMark, End));

        public void Update(float pMin, float pMax)
        {
            // The fighter bounds are clamped to the stage, then kept within MinimalDistance-25 of
            // the opposite edge.
            PlayersMin = Mathf.Max(Minimum, pMin);
            PlayersMin = Mathf.Min(PlayersMin, End - MinimalDistance + 25f);
            PlayersMax = Mathf.Min(pMax, Maximum);
            PlayersMax = Mathf.Max(Begin + MinimalDistance - 25f, PlayersMax);
            // A negative diff means a fighter is past that edge. When both fighters are out, both
            // edges snap to them and the marks are reset.
            if (BeginDiff < 0f && EndDiff < 0f)
            {
                Begin = PlayersMin;
                BeginMark = Begin;
                End = PlayersMax;
                EndMark = End;
            }
            else if (BeginDiff < 0f)
            {
                // Only Begin is passed. End shifts by the same amount, to keep the width, but not
                // inside PlayersMax. Begin then snaps to the fighter, and End eases inward at
                // double speed.
                End = Mathf.Max(PlayersMax, End + BeginDiff);
                Begin = PlayersMin;
                BeginMark = Begin;
                End -= 2f * EndSpeed * Scale * TTime.DeltaTime;
            }
            else if (EndDiff < 0f)
            {
                Begin = Mathf.Min(PlayersMin, Begin - EndDiff);
                End = PlayersMax;
                EndMark = End;
                Begin += 2f * BeginSpeed * Scale * TTime.DeltaTime;
            }
            else if (Extent > Mathf.Max(MinimalDistance, PlayersDiff))
            {
                float center = Center;
                float beginLimit = Mathf.Min(PlayersMin, center - MinimalDistance / 2f);
                float endLimit = Mathf.Max(PlayersMax, center + MinimalDistance / 2f);
                Begin += BeginSpeed * Scale * TTime.DeltaTime;
                End -= EndSpeed * Scale * TTime.DeltaTime;
                Begin = Mathf.Min(Begin, beginLimit);
                End = Mathf.Max(End, endLimit);
            }
        }
    }
}

public class TParallax : TBehaviour
{
    [Header("Configurações")]
    [Tooltip("O valor do X deste objeto quando a câmera estiver no seu XMin.")]

    public float MinX;

    [Tooltip("O valor do X deste objeto quando a câmera estiver no seu XMax.")]

    public float MaxX;

    [Tooltip("O valor do Y deste objeto quando a câmera estiver no seu YMin.")]

    public float MinY;

    [Tooltip("O valor do Y deste objeto quando a câmera estiver no seu YMin.")]

    public float MaxY;

    [Tooltip("O valor do size deste objeto quando o size (zoom) da câmera for 180.")]
    public float ZoomAtMinimumSize;

    [Tooltip("O valor do size deste objeto quando o size (zoom) da câmera for 360.")]
    public float ZoomAtMaximumSize = 1f;

    /// <summary>
    /// Places and scales this object from the camera, once per new frame.
    /// </summary>
    private void FixedUpdate()
    {
        if (!TTime.HasChangedFrame)
        {
            return;
        }

        // Each value is a lerp over the camera's 0..1 values. With NormalizedPosition.x 0.25, MinX
        // -40 and MaxX 40, x is -20.
        float x = Mathf.Lerp(MinX, MaxX, TCamera.NormalizedPosition.x);
        float y = Mathf.Lerp(MinY, MaxY, TCamera.NormalizedPosition.y);
        float scale = Mathf.Lerp(ZoomAtMinimumSize, ZoomAtMaximumSize, TCamera.Zoom);
        base.transform.localPosition = new Vector3(x, y, 0f);
        base.transform.localScale = Vector3.one * scale;
    }
}

public class TScene
{
    public const float LeftMostCoordinate = -640f;

    public const float RightMostCoordinate = 640f;

    public const float BottomMostCoordinate = -360f;

    public const float TopMostCoordinate = 360f;

    public const float LeftWall = -590f;

    public const float RightWall = 590f;

    /// <summary>
    /// The floor height of -323 is the value that TCamera adds back as +323 for its vertical
    /// center.
    /// </summary>
    public const float Floor = -323f;

    public const float Ceilling_Raw = 310f;

    public const float Ceilling = 150f;
}

[Serializable]
public class TGameElement : TAnimatable
{
    /// <summary>
    /// Yields lazily: the local fighter, then the remote one, then each living spark as the
    /// enumeration reaches it.
    /// </summary>
    public static IEnumerable<TGameElement> EnumerateAllGameElements()
    {
        yield return TBehaviour.PlayerLocal;
        yield return TBehaviour.PlayerRemote;
        foreach (TSpark livingSpark in TSingleton<TSparks>.Instance.LivingSparks)
        {
            yield return livingSpark;
        }
    }

    /// <summary>
    /// Compared by reference with the two fighters; IsSpark is true for anything else.
    /// </summary>
    public bool IsPlayer => this == TBehaviour.PlayerLocal || this == TBehaviour.PlayerRemote;

    public bool IsSpark => !IsPlayer;

    public TPlayer Owner { get; protected set; }

    public bool IsCollidable => CurrentColliders.Any();

    /// <summary>
    /// Clamps x to a band of safePosition around the camera center, made 3 units narrower on the
    /// side the element faces, and clamps y between the floor and the ceiling. With center 0,
    /// facing right, and x 200, the result is (128, y).
    /// </summary>
    public Vector2 SafePosition()
    {
        float left = TSingleton<TCamera>.Instance.cameraCenterX - TSingleton<TCamera>.Instance.safePosition;
        float right = TSingleton<TCamera>.Instance.cameraCenterX + TSingleton<TCamera>.Instance.safePosition;
        if (CurrentState.IsFacingLeft)
        {
            left += 3f;
        }
        else
        {
            right -= 3f;
        }

        float y = Mathf.Clamp(CurrentState.Position.y, TScene.Floor, TScene.Ceilling);
        if (CurrentState.Position.x > right)
        {
            return new Vector2(right, y);
        }

        if (CurrentState.Position.x < left)
        {
            return new Vector2(left, y);
        }

        return new Vector2(CurrentState.Position.x, y);
    }

    public bool IsRising => CurrentState.SpeedY > 0f;

    /// <summary>
    /// Zero vertical speed counts as falling, so an element standing still can pass IsOnTheGround.
    /// </summary>
    public bool IsFalling => CurrentState.SpeedY <= 0f;

    public bool IsAbove(float height)
    {
        return CurrentState.Position.y >= height;
    }

    public bool IsOnTheGround(float tolerance = 0f)
    {
        // Grounded means not rising and strictly below Floor+JumpTolerance+tolerance.
        return IsFalling && !IsAbove(TScene.Floor + GameParameters.JumpTolerance + tolerance);
    }

    public bool IsOnTheAir(float tolerance = 0f)
    {
        return !IsOnTheGround(tolerance);
    }

    public bool IsOnTheWall(float tolerance = 0f)
    {
        return IsOnTheWall(tolerance, GameParameters.WallDeadzone);
    }

    public bool IsOnTheWall_NoDeadzone(float tolerance = 0f)
    {
        return IsOnTheWall(tolerance, -323f);
    }

    public bool IsOnTheWall(float tolerance, float deadzone)
    {
        // Tests x against the camera walls, with tolerance widening the test. With center 0,
        // x=-125 and tolerance 5, -130<=-130 returns true.
        return CurrentState.Position.x - tolerance <= TSingleton<TCamera>.Instance.WallLeft || CurrentState.Position.x + tolerance >= TSingleton<TCamera>.Instance.WallRight;
    }

    /// <summary>
    /// Horizontal distance only; height is ignored.
    /// </summary>
    public float DistanceTo(TGameElement other)
    {
        return Mathf.Abs(CurrentState.Position.x - other.CurrentState.Position.x);
    }

    protected virtual void ApplyImpulse(TImpulseParameter parameters, bool leftReference)
    {
        if (parameters.Ignore)
        {
            return;
        }

        // Names build up as a comma-separated list. GameElementUpdate empties it each frame.
        CurrentState.AppliedImpulses += ((CurrentState.AppliedImpulses == "") ? parameters.Name : (", " + parameters.Name));
        // ClearAll zeroes speeds and forces and returns before any travel or speed-cap values are
        // set.
        if (parameters.ClearAll)
        {
            CurrentState.SpeedX = 0f;
            CurrentState.SpeedY = 0f;
            CurrentState.Friction = 0f;
            CurrentState.Damping = 0f;
            CurrentState.DampingY = 0f;
            CurrentState.Gravity = 0f;
            CurrentState.GravityX = 0f;
            return;
        }

        CurrentState.ImpulseTravelSpeedX = parameters.TravelSpeedX;
        CurrentState.ImpulseTravelSpeedY = parameters.TravelSpeedY;
        CurrentState.ImpulseTravelTime = parameters.TravelTime;
        // Speeds are reset, then the impulse is added, with x mirrored for leftReference, then the
        // multiplier is applied. Speed 100, ImpulseX 200, left reference and multiplier 0.5 give
        // (100-200)*0.5=-50.
        CurrentState.SpeedX = (parameters.ResetCurrentSpeedX ? 0f : CurrentState.SpeedX);
        CurrentState.SpeedY = (parameters.ResetCurrentSpeedY ? 0f : CurrentState.SpeedY);
        CurrentState.SpeedX += parameters.ImpulseX * ((!leftReference) ? 1 : (-1));
        CurrentState.SpeedY += parameters.ImpulseY;
        CurrentState.SpeedX *= parameters.ImpulseXMultiplier;
        CurrentState.SpeedY *= parameters.ImpulseYMultiplier;
        if (parameters.ResetFrictionDampingAndGravity)
        {
            CurrentState.Friction = 0f;
            CurrentState.Damping = 0f;
            CurrentState.DampingY = 0f;
            CurrentState.Gravity = 0f;
            CurrentState.GravityX = 0f;
        }

        // Forces add to the current ones unless the reset flag cleared them first. The speed caps
        // are replaced, taking the lower of the global and the impulse cap.
        CurrentState.Friction += parameters.Friction;
        CurrentState.Damping += parameters.Damping;
        CurrentState.DampingY += parameters.DampingY;
        CurrentState.Gravity += parameters.Gravity;
        CurrentState.GravityX += parameters.GravityX * ((!leftReference) ? 1 : (-1));
        CurrentState.MaxSpeedX = Mathf.Min(GameParameters.MaxSpeedX, parameters.MaxSpeedX);
        CurrentState.MaxSpeedY = Mathf.Min(GameParameters.MaxSpeedY, parameters.MaxSpeedY);
        CurrentState.SpeedX = Mathf.Clamp(CurrentState.SpeedX, 0f - CurrentState.MaxSpeedX, CurrentState.MaxSpeedX);
        CurrentState.SpeedY = Mathf.Clamp(CurrentState.SpeedY, 0f - CurrentState.MaxSpeedY, CurrentState.MaxSpeedY);
    }

    public virtual void Pause(int duration, TShakeParameters shake = null, bool isSuperOrKO = false)
    {
        // The counter counts down in GameElementUpdate, and -1 means not paused, as Unpause sets.
        CurrentState.PauseCounter = duration;
        CurrentState.CurrentShake = shake;
        CurrentState.IsPauseSuperOrKO = isSuperOrKO;
    }

    public virtual void Shake(TShakeParameters shake = null)
    {
        CurrentState.CurrentShake = shake;
    }

    public virtual void Unpause()
    {
        CurrentState.PauseCounter = -1;
        CurrentState.CurrentShake = null;
        CurrentState.IsPauseSuperOrKO = false;
    }

    protected void GameElementUpdate()
    {
        // The counter stops at -1. Pause(2) gives 1, then 0, then -1 over three updates.
        if (CurrentState.PauseCounter > -1)
        {
            CurrentState.PauseCounter = Mathf.Max(-1, CurrentState.PauseCounter - 1);
        }

        // The super/KO flag survives only while the counter is 0 or more. The shake is dropped
        // once IsPaused turns false.
        CurrentState.IsPauseSuperOrKO = CurrentState.PauseCounter >= 0 && CurrentState.IsPauseSuperOrKO;
        CurrentState.CurrentShake = (CurrentState.IsPaused ? CurrentState.CurrentShake : null);
        CurrentState.AppliedImpulses = "";
    }

    protected void ShakeUpdate()
    {
        // The shake is sampled at the pause counter; with no shake the offset is zero.
        CurrentState.Offset = CurrentState.CurrentShake?.GetShakeAt(CurrentState.PauseCounter, false) ?? BVector2.Zero;
    }

    protected void MovementUpdate()
    {
        //Atualiza a propriedade X em CurrentState com o valor atual de X dentro do SafePosition().
        if ((int)CurrentState.LastPosition.x != (int)SafePosition().x || CurrentState.LastDiffPosition.x == 9999f)
        {
            CurrentState.LastDiffPosition = CurrentState.LastPosition;
        }

        // LastPosition stores the clamped safe position, not the raw one.
        CurrentState.LastPosition = SafePosition();
        CurrentState.LastSpeedX = CurrentState.SpeedX;
        CurrentState.LastSpeedY = CurrentState.SpeedY;
        // The position moves with the speeds from before this frame's forces, which are applied
        // below.
        CurrentState.Position += new Vector2(CurrentState.SpeedX, CurrentState.SpeedY) * TTime.DeltaTime;

        /*
        Checa para ver se o ImpulseTravelTime é maior que 0.
        Se for ele subtrai 1 da ImpulseTravelTime e checa para ver se a ImpulseTravelSpeedX é diferente de 0
        Se for ele atribui o valor de ImpulseTravelSpeedX para a SpeedX atual de um dos players.
        E Também checa para ver se a ImpulseTravelSpeedY é diferente de 0
        Se for ele atribui o valor de ImpulseTravelSpeedY para a SpeedY atual de um dos players.
        */
        CurrentState.Offset = Vector2.zero;
        // While travel time remains, each non-zero travel speed overrides the matching speed. The
        // forces below then act on that value.
        if (CurrentState.ImpulseTravelTime > 0)
        {
            CurrentState.ImpulseTravelTime--;
            if (CurrentState.ImpulseTravelSpeedX != 0f)
            {
                CurrentState.SpeedX = CurrentState.ImpulseTravelSpeedX;
            }

            if (CurrentState.ImpulseTravelSpeedY != 0f)
            {
                CurrentState.SpeedY = CurrentState.ImpulseTravelSpeedY;
            }
        }

        // In the air, horizontal gravity acts with the opposite sign and damping slows x. Vertical
        // gravity and damping are skipped for animation ids 122 and 123. On the ground, friction
        // slows x and vertical speed is zeroed.
        if (IsOnTheAir(0f))
        {
            CurrentState.SpeedX = TMath.ApplyGravityForce(CurrentState.SpeedX, 0f - CurrentState.GravityX, TTime.DeltaTime);
            CurrentState.SpeedX = TMath.ApplyResistanceForce(CurrentState.SpeedX, CurrentState.Damping, TTime.DeltaTime);
            if (Owner.CurrentAnimationId != 122 && Owner.CurrentAnimationId != 123)
            {
                CurrentState.SpeedY = TMath.ApplyGravityForce(CurrentState.SpeedY, CurrentState.Gravity, TTime.DeltaTime);
                CurrentState.SpeedY = TMath.ApplyResistanceForce(CurrentState.SpeedY, CurrentState.DampingY, TTime.DeltaTime);
            }
        }
        else
        {
            CurrentState.SpeedX = TMath.ApplyGravityForce(CurrentState.SpeedX, CurrentState.GravityX, TTime.DeltaTime);
            CurrentState.SpeedX = TMath.ApplyResistanceForce(CurrentState.SpeedX, CurrentState.Friction, TTime.DeltaTime);
            CurrentState.SpeedY = 0f;
        }



        //Força as velocidades X e Y de ambos os players para ste dentro dos valores MaxSpeedX e MaxSpeedY.
        CurrentState.SpeedX = Mathf.Clamp(CurrentState.SpeedX, 0f - CurrentState.MaxSpeedX, CurrentState.MaxSpeedX);
        CurrentState.SpeedY = Mathf.Clamp(CurrentState.SpeedY, 0f - CurrentState.MaxSpeedY, CurrentState.MaxSpeedY);
    }

    protected void ClearSpeed()
    {
        CurrentState.SpeedX = 0f;
        CurrentState.SpeedY = 0f;
    }

    protected void ClearForces()
    {
        CurrentState.Friction = 0f;
        CurrentState.Damping = 0f;
        CurrentState.DampingY = 0f;
        CurrentState.Gravity = 0f;
        CurrentState.GravityX = 0f;
        // A cap of 9999 keeps the clamp in MovementUpdate from limiting speed in practice.
        CurrentState.MaxSpeedX = 9999f;
        CurrentState.MaxSpeedY = 9999f;
    }

    protected void ClearMovement()
    {
        ClearSpeed();
        ClearForces();
        Unpause();
    }

    /// <summary>
    /// Hits where this element is not the receiver are always stored. Received hits keep one entry
    /// per attacking owner, which a later hit replaces only if its Type is higher. With Type 1
    /// stored, a new Type 2 replaces it and a Type 1 is ignored.
    /// </summary>
    public void RegisterHit(THit hit)
    {
        if (!hit.IsTheReceiver)
        {
            CurrentState2.Collisions.Add(hit);
            return;
        }

        THit storedHit = CurrentState2.Collisions.FirstOrDefault((THit x) => x.IsTheReceiver && x.A.Owner == hit.A.Owner);
        // A stored Type of 0 is taken to mean no earlier hit from that owner, so the new hit is
        // added.
        if (storedHit.Type != 0)
        {
            if (storedHit.Type < hit.Type)
            {
                CurrentState2.Collisions.Remove(storedHit);
                CurrentState2.Collisions.Add(hit);
            }
        }
        else
        {
            CurrentState2.Collisions.Add(hit);
        }
    }
}

public class TMatchStatistics : MonoBehaviour
{
    public enum MatchResult
    {
        Draw,
        PlayerOne,
        PlayerTwo
    }

    /// <summary>
    /// The tallies are static, so they keep their values as scenes change until
    /// ResetStatisticsValue runs.
    /// </summary>
    public static float MatchNumber = 1f;

    public static MatchResult WinnerPlayer = MatchResult.PlayerOne;

    public static float PlayerOneWins = 0f;

    public static float PlayerTwoWins = 0f;

    public static float Draws = 0f;

    public static void ResetStatisticsValue()
    {
        MatchNumber = 1f;
        // A reset sets the winner to Draw, while the field itself starts as PlayerOne.
        WinnerPlayer = MatchResult.Draw;
        PlayerOneWins = 0f;
        PlayerTwoWins = 0f;
        Draws = 0f;
    }

    public static void ConfigureToRematch()
    {
        // A rematch only advances the match count; the win and draw tallies stay.
        MatchNumber++;
    }
}
