using UnityEngine;

/// <summary>
/// A pooled audio object that returns itself to the pool once its source stops playing.
/// </summary>
public class TSound : TBehaviour
{
    public bool destroyed = false;

    #region Properties 

    public TSoundParameters Parameters { get; set; }
    public TGameElement Emitter { get; set; }

    public AudioSource Source { get; set; }
    public Vector2 Position { get => transform.position; set => transform.position = value; }

    #endregion

    private void Awake()
    {
        Source = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// This runs every frame, so a source that never started playing goes back to the pool on the
    /// next frame. A sound in the pool is no longer one of the living sounds.
    /// </summary>
    private void Update()
    {
        if (!Source.isPlaying)
        {
            TSounds.Instance.LivingSounds.Remove(this);
            TSoundPool.ReturnObject(this);
        }
    }
}

public class TSoundPool : TPool<TSound> { }
