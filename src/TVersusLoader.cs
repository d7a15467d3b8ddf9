using UnityEngine;

/// <summary>
/// Carries the menu choices (language, fighters, palettes, stage) into the "Combat" scene. There
/// its Start, which the script execution order puts after TAssets.Start (the palettes) and before
/// the fighters' and the fight's, sets the scene's two fighters up from those choices and
/// registers them as PlayerLocal and PlayerRemote, ready for TPlayerController.Start (which reads
/// its fighter's attacks) and for TPlayerSystem.Start to call InitializePlayer.
/// </summary>
public class TVersusLoader : MonoBehaviour
{
    #region menu choices

    private static Languages defaultLanguage = Languages.Portuguese;

    /// <summary>
    /// Setting the language also makes its locale the current one.
    /// </summary>
    public static Languages DefaultLanguage
    {
        get
        {
            return defaultLanguage;
        }
        set
        {
            defaultLanguage = value;
            TAssets.SetCurrentLocale(value.ToString());
        }
    }

    /// <summary>
    /// Fighter names as the assets know them ("Nuno", "Sebastian").
    /// </summary>
    public static string DefaultPlayerOneCharacter = "Nuno";
    public static string DefaultPlayerTwoCharacter = "Sebastian";

    /// <summary>
    /// Index into TAssets.GetPalettes of each fighter.
    /// </summary>
    public static int PlayerOnePaletteIndex;
    public static int PlayerTwoPaletteIndex;

    /// <summary>
    /// Stage name: "Nuno", "Sebastian" or "Training" (Stages picks the stage of this name).
    /// </summary>
    public static string DefaultScenario = "Nuno";

    #endregion

    #region fight

    /// <summary>
    /// The characters the fighters of the running fight were given.
    /// </summary>
    public static string PlayerOneCharacter => TBehaviour.PlayerLocal.Character;
    public static string PlayerTwoCharacter => TBehaviour.PlayerRemote.Character;

    /// <summary>
    /// Where each fighter stands at the start of every round: the x at which the scene places it.
    /// </summary>
    public static float PlayerOneStartPosX { get; private set; }
    public static float PlayerTwoStartPosX { get; private set; }

    #endregion

    #region scene

    public TPlayer playerOne;
    public TPlayer playerTwo;

    void Start()
    {
        PlayerOneStartPosX = playerOne.transform.position.x;
        PlayerTwoStartPosX = playerTwo.transform.position.x;

        SetupPlayer(playerOne, DefaultPlayerOneCharacter, PlayerOnePaletteIndex, true, PlayerOneStartPosX);
        SetupPlayer(playerTwo, DefaultPlayerTwoCharacter, PlayerTwoPaletteIndex, false, PlayerTwoStartPosX);

        TBehaviour.PlayerLocal  = playerOne;
        TBehaviour.PlayerRemote = playerTwo;
    }

    /// <summary>
    /// The fighter stands on the floor at its start x, since InitializePlayer takes its first
    /// position from the transform.
    /// </summary>
    private void SetupPlayer(TPlayer player, string character, int paletteIndex, bool isLocal, float startPosX)
    {
        player.Character          = character;
        player.Palette            = TAssets.GetPalettes(character)[paletteIndex];
        player.IsLocal            = isLocal;
        player.transform.position = new Vector3(startPosX, TScene.Floor, player.transform.position.z);
        player.GetComponent<TPlayerController>().Player = player;
    }

    #endregion
}
