/*
 * Shared immediate-mode drawing helpers for debug overlays. Start creates a colored line material
 * and four label styles from the debug GUI skin, so the static styles stay null until Start has
 * run. UseLineMaterial activates the material's first pass for the GL calls that follow. Each
 * shape is emitted as groups of four GL vertices, with thickness taken from the static Margin.
 */
using UnityEngine;

public class TGL : TSingleton<TGL>
{
    public static float Margin = 2.0f;
    public static GUIStyle LeftAlignedStyle;
    public static GUIStyle CenteredStyle;
    public static GUIStyle RightAlignedStyle;
    public static GUIStyle ConsoleTextStyle;

    private Material lineMaterial;

    private void Start()
    {
        // The material is hidden and is not saved with the scene; its blend, cull and depth-write
        // shader properties are set here.
        this.lineMaterial = new Material(Shader.Find("Hidden/Internal-Colored")) { hideFlags = HideFlags.HideAndDontSave };
        this.lineMaterial.SetInt("_SrcBlend", 5);
        this.lineMaterial.SetInt("_DstBlend", 10);
        this.lineMaterial.SetInt("_Cull", 0);
        this.lineMaterial.SetInt("_ZWrite", 0);

        var defaultSkin = TSingleton<TDefaults>.Instance.DebugGUISkin;

        LeftAlignedStyle = new GUIStyle(defaultSkin.label) { alignment = TextAnchor.MiddleLeft };
        CenteredStyle = new GUIStyle(defaultSkin.label) { alignment = TextAnchor.MiddleCenter };
        RightAlignedStyle = new GUIStyle(defaultSkin.label) { alignment = TextAnchor.MiddleRight };
        ConsoleTextStyle = new GUIStyle(defaultSkin.label) { alignment = TextAnchor.MiddleLeft, fontSize = 22 };
    }

    public static void UseLineMaterial()
    {
        var gl = TSingleton<TGL>.Instance;
        gl.lineMaterial.SetPass(0);
    }


    /// <summary>
    /// Emits a full-height bar 2*Margin wide. With Margin 2, DrawVertical(100) covers x 98 to 102,
    /// from y -360 to 360.
    /// </summary>
    public static void DrawVertical(float x)
    {
        GL.Vertex3(x - Margin, 360.0f, 0.0f);
        GL.Vertex3(x + Margin, 360.0f, 0);
        GL.Vertex3(x + Margin, -360.0f, 0);
        GL.Vertex3(x - Margin, -360.0f, 0);
    }

    /// <summary>
    /// Same shape turned horizontal: it spans x -640 to 640 and is 2*Margin tall around y.
    /// </summary>
    public static void DrawHorizontal(float y)
    {
        GL.Vertex3(-640.0f, y - Margin, 0.0f);
        GL.Vertex3(640.0f, y - Margin, 0.0f);
        GL.Vertex3(640.0f, y + Margin, 0.0f);
        GL.Vertex3(-640.0f, y + Margin, 0.0f);
    }

    /// <summary>
    /// Emits one four-vertex strip per edge, each Margin thick. The top strip extends above top and
    /// the bottom strip extends below bottom, while the side strips extend inward from right and
    /// from left.
    /// </summary>
    public static void DrawRectangle(float left, float right, float top, float bottom)
    {
        GL.Vertex3(left, top, 0.0f);
        GL.Vertex3(right, top, 0.0f);
        GL.Vertex3(right, top + Margin, 0.0f);
        GL.Vertex3(left, top + Margin, 0.0f);

        GL.Vertex3(right, top, 0.0f);
        GL.Vertex3(right, bottom, 0.0f);
        GL.Vertex3(right - Margin, bottom, 0.0f);
        GL.Vertex3(right - Margin, top, 0.0f);

        GL.Vertex3(left, bottom, 0.0f);
        GL.Vertex3(right, bottom, 0.0f);
        GL.Vertex3(right, bottom - Margin, 0.0f);
        GL.Vertex3(left, bottom - Margin, 0.0f);

        GL.Vertex3(left, top, 0.0f);
        GL.Vertex3(left, bottom, 0.0f);
        GL.Vertex3(left + Margin, bottom, 0.0f);
        GL.Vertex3(left + Margin, top, 0.0f);
    }

    /// <summary>
    /// A square of side 2*Margin centred on the point.
    /// </summary>
    public static void DrawPoint(float x, float y)
    {
        GL.Vertex3(x - Margin, y - Margin, 0.0f);
        GL.Vertex3(x + Margin, y - Margin, 0.0f);
        GL.Vertex3(x + Margin, y + Margin, 0.0f);
        GL.Vertex3(x - Margin, y + Margin, 0.0f);
    }
}
