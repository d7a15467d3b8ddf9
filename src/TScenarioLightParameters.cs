using UnityEngine;

using static UnityEngine.Mathf;

/// <summary>
/// Not a TAsset, so it gets no InitializeAsset step and no unit scaling.
/// </summary>
public class TScenarioLightParameters
{
    public float ShadowSize { get; set; }           // Tamanho da sombra que essa fonte de luz causa
    public float ShadowCenter { get; set; }         // Onde a sombra começa a diminuir de intensidade (de 0 a 1)
    public float ShadowAngularFactor { get; set; }  // Distorce a sombra para ela ter o formato da luz
    public Color ShadowColor { get; set; }          // Cor da sombra
    public float ShadowIntensity { get; set; }      // Intensidade máxima da sombra
    public float ShadowFadeFactor { get; set; }     // Fator de esmaecimento da sombra
}
