using System;
using UnityEngine;

/// <summary>
/// The settings of one round layout of a stage: its floor, lights and shadows, rain and fire
/// overlays, background characters and the black layer that darkens it during some attacks. The
/// HUD reads the active layout through Stages; only one layout of a stage is active at a time.
/// </summary>
public class StageParameters : MonoBehaviour
{
    #region lights

    /// <summary>
    /// One light of the stage, cast on the fighters as a shadow (see TSpriteRenderer.UpdateShadow).
    /// </summary>
    [Serializable]
    public class Light
    {
        public float ShadowSize;          // Tamanho da sombra que essa fonte de luz causa
        public float ShadowCenter;        // Onde a sombra começa a diminuir de intensidade (de 0 a 1)
        public float ShadowAngularFactor; // Distorce a sombra para ela ter o formato da luz
        public Color ShadowColor;         // Cor da sombra
        public float ShadowIntensity;     // Intensidade máxima da sombra
        public float ShadowFadeFactor;    // Fator de esmaecimento da sombra
    }

    /// <summary>
    /// Without shadow effects each light casts a shadow. With them, one shadow is cast from light 0,
    /// or from light 1 while the stage effect is active, so such a stage needs two lights.
    /// </summary>
    public Light[] lights;

    [Tooltip("Sombra única e camadas de chuva/fogo e de cor sobre os personagens.")]
    public bool UseShadowEffects;

    [Tooltip("Usa a segunda luz para a sombra.")]
    public bool isEffectActive;

    #endregion

    #region effects

    [Tooltip("Altura do chão onde os personagens caem.")]
    public float floor = TScene.Floor;

    /// <summary>
    /// Rain or fire light flickers on the fighters in rainColor. With fire the flicker leans
    /// towards fireCenter, the x of the fire.
    /// </summary>
    public bool rainEffect;
    public bool fireEffect;
    public float fireCenter;
    public Color rainColor;

    /// <summary>
    /// The colour laid over the fighters in front of their sprite.
    /// </summary>
    public Color effectColor;

    #endregion

    #region black layer

    /// <summary>
    /// Darkens the stage while it is active (LightsOff); LightFadeIn brings the stage back.
    /// </summary>
    public SpriteRenderer blackLayer;

    [Tooltip("Segundos que o blackLayer leva para sumir no LightFadeIn.")]
    public float lightFadeInTime = 0.5f;

    public StageNpc[] npcs;

    private float lightFadeTimer;

    private bool isFadingIn;

    /// <summary>
    /// Fades the black layer out from black over lightFadeInTime, then hides it and leaves it black
    /// for the next LightsOff.
    /// </summary>
    public void LightFadeIn()
    {
        lightFadeTimer   = lightFadeInTime;
        isFadingIn       = true;
        blackLayer.color = Color.black;
    }

    /// <summary>
    /// The alpha falls from 1 to 0 as the fade runs down. For example, with lightFadeInTime 0.5
    /// and 0.125 seconds left, alpha is 0.25.
    /// </summary>
    void Update()
    {
        if (!isFadingIn)
        {
            return;
        }

        // Hiding the layer or making it black again (LightsOn, LightsOff, the end of a super)
        // while it fades takes over from the fade.
        if (!blackLayer.gameObject.activeSelf || blackLayer.color.a != lightFadeTimer / lightFadeInTime)
        {
            isFadingIn = false;
            return;
        }

        lightFadeTimer -= Time.deltaTime;

        if (lightFadeTimer <= 0)
        {
            isFadingIn = false;
            blackLayer.gameObject.SetActive(false);
            blackLayer.color = Color.black;
        }
        else
        {
            blackLayer.color = new Color(0, 0, 0, lightFadeTimer / lightFadeInTime);
        }
    }

    #endregion
}
