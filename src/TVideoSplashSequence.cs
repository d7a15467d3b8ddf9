using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Sequência de Splash que gerencia a hierarquia de componentes em função de oferecer o player de vídeo.
/// </summary>
[RequireComponent(typeof(VideoPlayer), typeof(AudioSource))]
public class TVideoSplashSequence : TSplashSequence
{
    /// <summary>
    /// O vídeo que será tocado na sequência.
    /// </summary>
    [Header("VideoSplashSequence Settings")] public VideoClip VideoToPlay;

    private VideoPlayer VideoPlayerRef;
    private AudioSource VideoAudioSrcRef;

    protected void Start()
    {
        // Procura a referencia do VideoPlayer e de AudioSource.
        VideoPlayerRef = GetComponent<VideoPlayer>();
        VideoAudioSrcRef = GetComponent<AudioSource>();

        // Checagem de segurança para saber se os componentes foram achados.
        this.Assert(VideoPlayerRef != null, $"Não pode encontrar o componente VideoPlayer.");
        this.Assert(VideoAudioSrcRef != null, $"Não pode encontrar o componente AudioSource.");
        this.Assert(VideoToPlay != null, $"VideoToPlay está nulo.");

        if (VideoToPlay == null || VideoPlayerRef == null || VideoAudioSrcRef == null) return;

        // Configura os parâmetros necessários no VideoPlayer
        VideoPlayerRef.clip = VideoToPlay;
        VideoPlayerRef.SetTargetAudioSource(0, VideoAudioSrcRef);
        VideoPlayerRef.targetCamera = Camera.main;
        // The video must only start from PlaySequence, when the sequencer reaches it in order.
        VideoPlayerRef.playOnAwake = false;
        // loopPointReached fires when the clip reaches its end, which ends this sequence.
        VideoPlayerRef.loopPointReached += LoopPointEndEvent;
    }

    /// <summary>
    /// Método de evento do VideoPlayer que ao ser chamado para a execução e termina a sequência.
    /// </summary>
    /// <param name="vp">O VideoPlayer em questão (não será usado).</param>
    public void LoopPointEndEvent(VideoPlayer vp)
    {
        // Finaliza o VideoPlayer e termina a sequência.
        VideoPlayerRef.Stop();
        EndSequence();
    }

    public override void PlaySequence()
    {
        // Ao dar play na sequência, liga o VideoPlayer para play o vídeo.
        base.PlaySequence();
        // The clip was assigned in Start, so PlaySequence has to come after Start.
        VideoPlayerRef.Play();
    }
}
