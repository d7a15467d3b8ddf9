/// <summary>
/// One image layer of a stage. MinX..MaxY bound how far the layer follows the camera, and the two
/// zoom values match the camera's smallest and largest view.
/// </summary>
public class TScenarioLayerParameters : TAsset
{
    public string FileName { get; set; } // PNG da camada
    
    public int SpriteOrderInLayer { get; set; } // Ordem da camada, quanto mais, mais a camada fica na frente, 0 é onde o jogador tá, quanto mais <0, mais longe da frente
    public bool IsParallaxEnabled { get; set; }
    public float MinX { get; set; }             // Mínimo de X que o fundo pode acompanhar
    public float MaxX { get; set; }             // Máximo de X que o fundo pode acompanhar
    public float MinY { get; set; }             // Mínimo de Y que o fundo pode acompanhar
    public float MaxY { get; set; }             // Máximo de Y que o fundo pode acompanhar
    public float ZoomAtMinimumSize { get; set; }// Tamanho do zoom quando a câmera está mostrando o tamanho mínimo do fundo
    public float ZoomAtMaximumSize { get; set; }// Tamanho do zoom quando a câmera está mostrando o tamanho máximo do fundo
}
