using System;
using UnityEngine;

/// <summary>
/// Changes applied to the character when a node starts, or to the opponent when it is held in stun.
/// </summary>
[System.Serializable]
public class TAttackSideEffects : TAsset
{
    // Vira o personagem e a velocidade dele pelo Flip dele.
    public bool Flip { get; set; }

    // Vira o personagem mas mantém a velocidade atual dele.
    public bool FlipAndFlipSpeed { get; set; }

    // O personagem fica grudado no blockground.
    public bool ForceFloor { get; set; }

    // Ajusta a distância do elemento principal do ataque (não o filho) e inverte.
    public bool AutoCorrect { get; set; }

    // Ajusta a distância do elemento principal do ataque (não o filho) e NÃO inverte.
    public bool AutoCorrectAndFlipSpeed { get; set; }

    public bool ResetSpeed { get; set; }
    public bool ResetForces { get; set; }

    public bool ResetMovement { get; set; }

    /// <summary>
    /// Write-only shorthand that sets both flags to the same value.
    /// </summary>
    public bool ResetSpeedAndForces
    {
        set
        {
            ResetSpeed = value;
            ResetForces = value;
        }
    }
}
