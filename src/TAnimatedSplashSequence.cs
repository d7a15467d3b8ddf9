using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static UnityEngine.UI.CanvasScaler;

/// <summary>
/// Sequência de Splash que gerencia um Animator para animações de splash.
/// </summary>
[RequireComponent(typeof (Animator))]
public class TAnimatedSplashSequence : TSplashSequence 
{
    /// <summary>
    /// O Animator que será apresentado na Sequência.
    /// </summary>
    [Header("AnimatedSplashSequence Settings")] public Animator AnimatorRef;

    /// <summary>
    /// O Canvas que será apresentado na Sequência.
    /// </summary>
    public Canvas CanvasRef;

    /// <summary>
    /// O CanvasScaler que será apresentado na Sequência.
    /// </summary>
    public CanvasScaler CanvasScalerRef;

    /// <summary>
    /// The components are looked up again here, replacing any references set in the Inspector.
    /// </summary>
    protected void Start()
    {
        // Procuramos o componente de animator.
        AnimatorRef = GetComponent<Animator>();
        // Procuramos o componente de Canvas.
        CanvasRef = GetComponentInChildren<Canvas>();
        // Procuramos o componente de CanvasScaler.
        CanvasScalerRef = GetComponentInChildren<CanvasScaler>();

        // Checagem de segurança para saber se os componentes foram achados.
        this.Assert(AnimatorRef != null, $"Não pode encontrar o componente Animator.");
        this.Assert(CanvasRef != null, $"Não pode encontrar o componente Canvas.");
        this.Assert(CanvasScalerRef != null, $"Não pode encontrar o componente CanvasScaler.");

        // Stops before configuring anything if a component is missing, so the Asserts above only
        // report the problem.
        if (AnimatorRef == null || CanvasRef == null || CanvasScalerRef == null) return;

        // Configura o Canvas para os padrões do jogo.
        CanvasRef.renderMode = RenderMode.ScreenSpaceCamera;
        CanvasRef.pixelPerfect = true;
        // ScreenSpaceCamera needs a camera; Camera.main is the one tagged MainCamera when Start
        // runs.
        CanvasRef.worldCamera = Camera.main;
        CanvasScalerRef.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        CanvasScalerRef.referenceResolution = new Vector2(1280, 720);
        CanvasScalerRef.screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        // A value of 1 matches height only, so the UI scales by screen height divided by 720 and
        // width is free.
        CanvasScalerRef.matchWidthOrHeight = 1;
        CanvasScalerRef.referencePixelsPerUnit = 100;
    }

    /// <summary>
    /// Um evento dispardo no final da animação que termina a sequência.
    /// </summary>
    public void AnimationEndEvent()
    {
        // Disabling the Animator keeps the animation from running again after the sequence has
        // ended.
        AnimatorRef.enabled = false;
        EndSequence();
    }

    public override void PlaySequence()
    {
        // Ao dar play na sequência, liga o animator para iniciar a animação.
        base.PlaySequence();
        AnimatorRef.enabled = true;
    }
}
