using Newtonsoft.Json;
using UnityEngine;

using static UnityEngine.Mathf;


public class TScenarioParameters : TAsset
{
    public string ScenarioName { get; set; }            // Nome do cenário (para a interface)
    public string BelongsTo { get; set; }               // Pasta que o cenário pertence

    [JsonConverter(typeof(TConverter_SoundParameters))] public TSoundParameters[] BGM { get; set; } // Música que toca no cenário
    public string PreviewImage { get; set; }                // Imagem que aparece quando seleciona no CS
    public string PreviewCardImage { get; set; }            // Imagem que aparece quando seleciona no CS
    public TScenarioLightParameters[] Lights { get; set; }  // Parâmetros de iluminação do cenário

    public TScenarioLayerParameters[] Layers { get; set; }  // Layers do cenário para usar o parallax effect de ambientação
    /// <summary>
    /// Layers and BGM start null, not empty, so callers must check for null.
    /// </summary>
    public TScenarioParameters()
    {
        ScenarioName = "Cenário não Inicializado";
        BelongsTo = ScenarioName;
        BGM = null;
        PreviewImage = null;
        PreviewCardImage = null;
        Layers = null;
    }
    
    /// <summary>
    /// Looks the image up by ScenarioName, not by BelongsTo.
    /// </summary>
    public Sprite GetScenarioSpriteFromName(string imageName)
    {
        return TAssets.GetScenarioSprite(ScenarioName, imageName);
    }
}
