using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// O gerenciador de sequências de Splash.
/// </summary>
public class TSplashScreenSequencer : MonoBehaviour
{
    /// <summary>
    /// Lista contendo as sequências que serão reproduzidas.
    /// </summary>
    [Header("SplashScreenSequencer Settings")] public List<TSplashSequence> SplashesToPlay;

    private int SplashPlayingIndex; // Index da sequência atual.

    private void Start()
    {
        // Configura e toca a primeira Sequência.
        ConfigureSplashSequence();
        // The first sequence starts straight away; later ones start from NextSplash when the
        // previous one ends.
        SplashesToPlay[SplashPlayingIndex].PlaySequence();

        // Se o email estiver cadastrado, vai para a cena de idiomas. se não, vai para a cena de cadastro do email.
        if (PlayerPrefs.GetInt("EmailSet") == 1) SceneToCallOnEnd = "Idiomas";
        else SceneToCallOnEnd = "EmailScreen";
        
    }

    /// <summary>
    /// Configura a lista de SplashesToPlay e adiciona um delegate que chama função NextSplash no OnSplashEnd.
    /// </summary>
    /// <remarks>
    /// Graças ao sistema de check de referência nulas das Coroutines, essa lógica não pode ser aplicado direto no Start().
    /// </remarks>
    private void ConfigureSplashSequence()
    {
        // The list is rebuilt from direct children in hierarchy order, replacing any list set in
        // the Inspector.
        SplashesToPlay = new List<TSplashSequence>();
        // Para cada filho do gameobject dessa classe, verifica se eles contém um TSplashSequence
        foreach (Transform splashSeqTransform in transform)
        {
            TSplashSequence splashInstance = splashSeqTransform.GetComponent<TSplashSequence>();
            // Children without a TSplashSequence are skipped and do not use an index.
            if (splashInstance == null) continue; // Se não tem, vai para o próximo loop.

            // Se tem, adiciona o delegate para tocar a próxima sequência quando essa acabar e adiciona na lista.
            splashInstance.OnSplashEnd += NextSplash;
            SplashesToPlay.Add(splashInstance);
        }
    }

    /// <summary>
    /// Toca a próxima sequência quando a atual termina.
    /// </summary>
    public void NextSplash()
    {
        // After the last sequence the index goes past the list and the scene load starts.
        SplashPlayingIndex++;
        if (SplashPlayingIndex < SplashesToPlay.Count)
        {
            SplashesToPlay[SplashPlayingIndex].PlaySequence();
        }
        else
        {
            StartCoroutine(WaitLoad());
        }
    }

    private string SceneToCallOnEnd = "Idiomas";

    private IEnumerator WaitLoad()
    {
        // Waits a single frame at most when the changelog is not yet available, then loads
        // regardless.
        if (TAssets.GetTChangelog() == null)
        {
            yield return null;
        }
        SceneManager.LoadScene(SceneToCallOnEnd);
    }
}
