using UnityEngine;

/// <summary>
/// A background character of a stage. It reacts when a fighter's attack turns the stage lights
/// back on (the LightsOn and LightsFadeIn attack events) by playing its interaction animation.
/// </summary>
[RequireComponent(typeof(Animator))]
public class StageNpc : MonoBehaviour
{
    [Tooltip("O estado do Animator tocado quando as luzes do cenário voltam.")]
    public string interactState = "SpecialInteract";

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void SpecialInteract()
    {
        animator.Play(interactState);
    }
}
