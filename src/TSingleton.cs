using UnityEngine;

/// <summary>
/// A behaviour with one live instance, reachable as Instance (TSingleton&lt;X&gt;.Instance or
/// X.Instance). The instance registers itself in Awake, which the engine runs for every object of
/// a scene before any Start, so Start methods may use any singleton of their scene or of the kept
/// objects. A scene reload destroys the scene's singletons before the new ones wake, so the newest
/// one takes the place; the kept objects (SystemComponents, InputManager) are created once by
/// TSystemLoader, which checks their tags, so they never have a second copy.
/// </summary>
public class TSingleton<T> : TBehaviour where T : TSingleton<T>
{
    #region Properties

    /// <summary>
    /// The live instance; null before it wakes and after it is destroyed.
    /// </summary>
    public static T Instance { get; private set; }

    #endregion

    protected virtual void Awake()
    {
        Instance = (T)this;
    }

    /// <summary>
    /// A subclass with its own OnDestroy hides this one and calls DestroySingleton itself.
    /// </summary>
    protected virtual void OnDestroy()
    {
        DestroySingleton();
    }

    /// <summary>
    /// Clears Instance if it is still this object, so a destroyed instance never clears the one
    /// that replaced it.
    /// </summary>
    protected void DestroySingleton()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
