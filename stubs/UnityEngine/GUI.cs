// Stand-in for the Unity engine: immediate-mode GUI types; nothing is drawn, the labels of the frame are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    #region Styles

    /// <summary>
    /// Where text sits inside its box, in the engine's order.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    /// <summary>
    /// How a GUI element's text looks.
    /// </summary>
    public class GUIStyle
    {
        public string     name      { get; set; } = "";
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public int        fontSize  { get; set; }

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name      = other.name;
            alignment = other.alignment;
            fontSize  = other.fontSize;
        }

        /// <summary>
        /// The style of that name in the current skin.
        /// </summary>
        public static implicit operator GUIStyle(string styleName) => GUI.skin.FindStyle(styleName);
    }

    /// <summary>
    /// A set of GUI styles.
    /// </summary>
    public class GUISkin : Object
    {
        public GUIStyle box   { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };

        /// <summary>
        /// The skin's style of that name (case-insensitive), or a new plain style named so.
        /// </summary>
        internal GUIStyle FindStyle(string styleName)
        {
            if (string.Equals(styleName, box.name, System.StringComparison.OrdinalIgnoreCase))
            {
                return box;
            }
            if (string.Equals(styleName, label.name, System.StringComparison.OrdinalIgnoreCase))
            {
                return label;
            }
            return new GUIStyle { name = styleName };
        }
    }

    /// <summary>
    /// A layout option (fixed width, expansion...); none is built by the game.
    /// </summary>
    public sealed class GUILayoutOption
    {
        private GUILayoutOption()
        {
        }
    }

    #endregion

    #region GUI

    /// <summary>
    /// The GUI state shared by every OnGUI call.
    /// </summary>
    public static class GUI
    {
        private static GUISkin currentSkin = new GUISkin();

        /// <summary>
        /// The skin in use; setting null goes back to the default skin.
        /// </summary>
        public static GUISkin skin
        {
            get => currentSkin;
            set => currentSkin = value ?? new GUISkin();
        }

        public static Color backgroundColor { get; set; } = Color.white;
    }

    /// <summary>
    /// A label drawn by GUILayout: its text, style and the screen area it was laid out in.
    /// </summary>
    public struct GUILabel
    {
        public string   text;
        public GUIStyle style;
        public Rect     area;
    }

    /// <summary>
    /// Automatic layout. Areas and vertical groups nest; each label is recorded in
    /// <see cref="Labels"/> with the area that holds it, for the host to show.
    /// </summary>
    public static class GUILayout
    {
        /// <summary>
        /// The labels drawn in the frame <see cref="LabelsFrame"/>; emptied by the first label of a
        /// new frame.
        /// </summary>
        public static readonly List<GUILabel> Labels = new List<GUILabel>();

        /// <summary>
        /// The frame (Time.frameCount) the labels belong to.
        /// </summary>
        public static int LabelsFrame { get; private set; } = -1;

        private static readonly Stack<Rect> groups = new Stack<Rect>();

        /// <summary>
        /// The area of the innermost group, or the whole screen.
        /// </summary>
        private static Rect CurrentArea => groups.Count > 0 ? groups.Peek() : new Rect(0f, 0f, Screen.width, Screen.height);

        public static void BeginArea(Rect screenRect)
        {
            groups.Push(screenRect);
        }

        public static void EndArea()
        {
            groups.Pop();
        }

        /// <summary>
        /// A vertical group fills the area it is in.
        /// </summary>
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            groups.Push(CurrentArea);
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            groups.Push(CurrentArea);
        }

        public static void EndVertical()
        {
            groups.Pop();
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            if (LabelsFrame != Time.frameCount)
            {
                Labels.Clear();
                LabelsFrame = Time.frameCount;
            }
            Labels.Add(new GUILabel { text = text, style = style, area = CurrentArea });
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Label(text, GUI.skin.label, options);
        }
    }

    #endregion
}
