// Stand-in for the Unity engine: TextMesh Pro text types; they hold what the code sets and draw nothing.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Text alignment, with the package's values.
    /// </summary>
    public enum TextAlignmentOptions
    {
        Center = 514
    }

    /// <summary>
    /// The colours of the four corners of each character.
    /// </summary>
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color)
        {
            topLeft     = color;
            topRight    = color;
            bottomLeft  = color;
            bottomRight = color;
        }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft     = color0;
            topRight    = color1;
            bottomLeft  = color2;
            bottomRight = color3;
        }
    }

    /// <summary>
    /// A text on screen.
    /// </summary>
    public class TMP_Text : Graphic
    {
        /// <summary>
        /// Raised each time a text's value changes, with the text and its new value, so the host
        /// can print what is shown on screen.
        /// </summary>
        public static event Action<TMP_Text, string> TextChanged;

        private string currentText = "";

        public string text
        {
            get => currentText;
            set
            {
                if (currentText == value)
                {
                    return;
                }
                currentText = value;
                TextChanged?.Invoke(this, value);
            }
        }

        public TextAlignmentOptions alignment            { get; set; } = TextAlignmentOptions.Center;
        public VertexGradient       colorGradient        { get; set; } = new VertexGradient(Color.white);
        public bool                 enableVertexGradient { get; set; }
        public float                fontSize             { get; set; } = 36f;
    }

    /// <summary>
    /// A text on a UI canvas.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
