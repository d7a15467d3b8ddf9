using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A classe base para uma sequência de Splash, um logo, por exemplo.
/// </summary>
public class TSplashSequence : MonoBehaviour {
    /// <summary>
    /// Evento chamado quando a sequência acaba.
    /// </summary>
    public UnityAction OnSplashEnd;

    public virtual void PlaySequence() { }
    /// <summary>
    /// Every subclass calls this once when it finishes; the sequencer subscribes NextSplash here.
    /// </summary>
    public virtual void EndSequence() => OnSplashEnd.Invoke();
}
