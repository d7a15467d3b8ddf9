using UnityEngine;
using System.IO;
using UnityEngine.Audio;

/// <summary>
/// Representa as configurações padrão de um projeto TUnionStation.
/// </summary>
public class TDefaults : TSingleton<TDefaults>
{
    /// <summary>
    /// Key names used to store each player's input bindings.
    /// </summary>
    public static string PlayFabPlayerOneBindings = "PlayerOneBindings";
    public static string PlayFabPlayerTwoBindings = "PlayerTwoBindings";
    /// <summary>
    /// Placeholder value; it has to be replaced with a real title id before any service using it is
    /// reached.
    /// </summary>
    public static string titleId = "YOUR_TITLE_ID";

    /// <summary>
    /// Textura a ser utilizada quando uma textura não puder ser carregada.
    /// </summary>
    public Sprite FileNotFoundTexture;

    /// <summary>
    /// Som a ser utilizado quando um som não puder ser carregado.
    /// </summary>
    public AudioClip FileNotFoundAudio;

    /// <summary>
    /// Textura a ser utilizada quando uma textura for desabilitada.
    /// </summary>
    public Texture2D PaletteNotFoundTexture;

    /// <summary>
    /// O material de personagens.
    /// </summary>
    public Material CharactersMaterial;

    /// <summary>
    /// O material de personagens.
    /// </summary>
    public Material CharactersMaterial2;

    /// <summary>
    /// O material das sombras dos personagens.
    /// </summary>
    public Material CharactersShadowMaterial;

    /// <summary>
    /// O material de sparks.
    /// </summary>
    public Material SparksMaterial;

    /// <summary>
    /// O material dos cenários.
    /// </summary>
    public Material ScenarioMaterial;

    /// <summary>
    /// O material da interface.
    /// </summary>
    public Material UIMaterial;

    /// <summary>
    /// A skin de Debug
    /// </summary>
    public GUISkin DebugGUISkin;

    /// <summary>
    /// Caminho raiz dos assets.
    /// </summary>
    public static string AssetsRoot { get { return Application.streamingAssetsPath; } }

    /// <summary>
    /// Caminho da pasta de animações.
    /// </summary>
    public static string AnimationFolder { get { return Path.Combine(AssetsRoot, "Animations"); } }

    /// <summary>
    /// Caminho da pasta de packs.
    /// </summary>
    public static string PacksFolder { get { return "Packs"; } }

    /// <summary>
    /// Extensão padrão para um Pack.
    /// </summary>
    public const string AnimationPackExtension = ".trafPack";

    /// <summary>
    /// Extensão padrão para um Arquivo de Animação.
    /// </summary>
    public const string AnimationFileExtension = ".trafAnimation";



    /// <summary>
    /// Caminho da pasta de paletas.
    /// </summary>
    public static string PaletteFolder { get { return Path.Combine(AssetsRoot, "Palettes"); } }

    /// <summary>
    /// Extensão do Spritesheet PNG.
    /// </summary>
    public const string SpritePackExtension = ".png";

    /// <summary>
    /// Extensão do arquivo de sprite PNG.
    /// </summary>
    public const string SpriteFileExtension = ".png";




    /// <summary>
    /// Caminho da pasta de cenários.
    /// </summary>
    public static string ScenariosFolder { get { return Path.Combine(AssetsRoot, "Scenarios"); } }

    /// <summary>
    /// Caminho da pasta de sons.
    /// </summary>
    public static string SoundsFolder { get { return Path.Combine(AssetsRoot, "Sounds"); } }

    /// <summary>
    /// Extensão dos arquivos de som.
    /// </summary>
    public const string SoundFileExtension = ".ogg";

    /// <summary>
    /// Caminho da pasta de parâmetros gerais.
    /// </summary>
    public static string ParametersFolder { get { return Path.Combine(AssetsRoot, "ParametersAndDefinitions"); } }

    /// <summary>
    /// Caminho da pasta de locales.
    /// </summary>
    public static string LocalesFolder { get { return Path.Combine(AssetsRoot, "Locale"); } }

    /// <summary>
    /// Caminho da pasta de regras.
    /// </summary>
    public static string RulesFolder { get { return Path.Combine(AssetsRoot, "Rules"); } }
    
    /// <summary>
    /// Caminho da pasta de interfaces.
    /// </summary>
    public static string UIsFolder { get { return Path.Combine(AssetsRoot, "UI"); } }

    /// <summary>
    /// Extensão de arquivo de animações de interfaces.
    /// </summary>
    public const string UIAnimationFileExtension = ".trafUIAnimation";

    /// <summary>
    /// Extensão de arquivo de Charparameters.
    /// </summary>
    public const string CharacterParametersExtension = ".trafCharParams";

    /// <summary>
    /// Extensão de arquivo de CharacterRules.
    /// </summary>
    public const string CharacterRulesExtension = ".trafRules";

    /// <summary>
    /// Extensão de arquivo de informações de cenário.
    /// </summary>
    public const string ScenarioParametersExtension = ".trafScenario";

    /// <summary>
    /// Extensão de arquivo de configurações da HUD.
    /// </summary>
    public const string HUDSettingsExtension = ".trafHUDSettings";

    /// <summary>
    /// Extensão de arquivo do changelog.
    /// </summary>
    public const string ChangelogExtension = ".trafChangelog";

    /// <summary>
    /// Caminho da pasta de changelog.
    /// </summary>
    public static string ChangelogFolder { get { return Path.Combine(AssetsRoot, "Changelog"); } }

    /// <summary>
    /// Caminho da pasta com as artes da HUD.
    /// </summary>
    public static string HUDArtFolder { get { return "HUDArte"; } }
    /// <summary>
    /// Scene names, so renaming either scene in the build means changing these strings too.
    /// </summary>
    public static string CharacterSelectionScreen { get { return "CharacterSelectionScreen"; } }
    public static string VSPostMatchScreen { get { return "VSPostMatchScreen"; } }

    /// <summary>
    /// Parâmetro nulo.
    /// </summary>
    public const string NullParameter = "NULL";

    /// <summary>
    /// O valor mínimo do raio de uma joystick.
    /// </summary>
    public const float AxisDeadzone = 0.7f;

    /// <summary>
    /// O mixer padrão da música de fundo.
    /// </summary>
    public AudioMixerGroup BGMChannel;

    /// <summary>
    /// O mixer padrão dos sons.
    /// </summary>
    public AudioMixerGroup SFXChannel;

    /// <summary>
    /// O mixer padrão das vozes.
    /// </summary>
    public AudioMixerGroup VoiceChannel;
}
