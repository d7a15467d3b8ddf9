using UnityEngine;

/// <summary>
/// Base of the game's behaviours: it knows the two fighters of the current match, gives access to
/// the gameplay parameters and offers the hooks TDebugDraw calls to draw debug overlays.
/// </summary>
public class TBehaviour : MonoBehaviour
{
    #region Players

    /// <summary>
    /// The fighter of player one. SelectScreen clears it, so it is null outside a match.
    /// </summary>
    public static TPlayer PlayerLocal { get; set; }

    /// <summary>
    /// The fighter of player two, human or computer.
    /// </summary>
    public static TPlayer PlayerRemote { get; set; }

    /// <summary>
    /// True only while both fighters exist; the match systems skip their work otherwise.
    /// </summary>
    public static bool HasPlayers => PlayerLocal != null && PlayerRemote != null;

    #endregion

    #region Parameters

    /// <summary>
    /// The gameplay parameters loaded by TAssets.
    /// </summary>
    public TGameParameters GameParameters => TAssets.GetGameParameters();

    #endregion

    #region Debug Draw

    /// <summary>
    /// Called once by TDebugDraw when it starts; elements prepare what their overlay needs here.
    /// Nothing to prepare by default.
    /// </summary>
    public virtual void DebugDraw_Initialize() { }

    /// <summary>
    /// Draws the element's GUI overlay while its debug drawing is on. Nothing is drawn by default.
    /// </summary>
    public virtual void DebugDraw_OnGUI() { }

    /// <summary>
    /// Draws the element's GL overlay (boxes, lines) while its debug drawing is on. Nothing is drawn
    /// by default.
    /// </summary>
    public virtual void DebugDraw_OnRender() { }

    /// <summary>
    /// The text shown for the element in the overlays; by default the name of its object.
    /// </summary>
    public virtual string DebugDraw_GetDebugString()
    {
        return name;
    }

    #endregion
}
