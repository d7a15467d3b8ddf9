using UnityEngine;

/// <summary>
/// One parallax layer of a stage, moved by TCamera after the camera center is final for the frame.
/// The layer follows the camera's x by its factor: 0 stays fixed in the world like the fighters'
/// floor, 1 moves with the camera and so looks infinitely far away, and values in between make
/// the layer drift slower than the foreground.
/// </summary>
public class StageParallax : MonoBehaviour
{
    [Tooltip("Quanto da movimentação horizontal da câmera esta camada acompanha (0 a 1).")]
    public float factor;

    private float startX;

    private bool hasStartX;

    /// <summary>
    /// Places the layer from where the scene put it, shifted by the camera's x times the factor.
    /// For example, with factor 0.5 and the camera center at 100 the layer is moved by 50. The
    /// scene's x is taken on the first call, before the layer has ever been moved.
    /// </summary>
    public void UpdateParallax(float cameraCenterX)
    {
        if (!hasStartX)
        {
            startX    = transform.localPosition.x;
            hasStartX = true;
        }

        Vector3 position = transform.localPosition;
        position.x = startX + cameraCenterX * factor;
        transform.localPosition = position;
    }
}
