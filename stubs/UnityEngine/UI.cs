// Stand-in for the Unity engine: UI types; they hold what the code sets and draw nothing.

namespace UnityEngine
{
    /// <summary>
    /// How a canvas is placed on screen.
    /// </summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    /// <summary>
    /// The root of a UI hierarchy.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode   { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera     worldCamera  { get; set; }
        public bool       pixelPerfect { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Sizes a canvas for the screen.
    /// </summary>
    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight,
            Expand,
            Shrink
        }

        public ScaleMode       uiScaleMode            { get; set; } = ScaleMode.ConstantPixelSize;
        public Vector2         referenceResolution    { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode        { get; set; } = ScreenMatchMode.MatchWidthOrHeight;
        public float           matchWidthOrHeight     { get; set; }
        public float           referencePixelsPerUnit { get; set; } = 100f;
    }

    /// <summary>
    /// Anything the UI draws: a tint and a material, laid out by the object's RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color    color    { get; set; } = Color.white;
        private Material materialValue;

        /// <summary>
        /// With none set, Unity hands out the default UI material; here each graphic gets its own.
        /// </summary>
        public Material material
        {
            get => materialValue ?? (materialValue = new Material(Shader.Find("UI/Default")));
            set => materialValue = value;
        }

        public RectTransform rectTransform => (RectTransform)transform;
    }

    /// <summary>
    /// Shows a sprite, possibly only partly filled.
    /// </summary>
    public class Image : Graphic
    {
        private float fill = 1f;

        public Sprite sprite { get; set; }

        /// <summary>
        /// The size SetNativeSize gave the image: its sprite's size in pixels. (The engine puts it
        /// in the RectTransform's sizeDelta, which this stand-in's RectTransform lacks.)
        /// </summary>
        public Vector2 nativeSize { get; private set; }

        /// <summary>
        /// How much of the image is shown, from 0 to 1.
        /// </summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp(value, 0f, 1f);
        }

        /// <summary>
        /// The sprite's size in pixels becomes the image's size.
        /// </summary>
        public void SetNativeSize()
        {
            if (sprite == null)
            {
                return;
            }
            nativeSize = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
}
