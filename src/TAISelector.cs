/*
 * Chooses the computer-controlled input provider for player two when the match is not player
 * versus player or training mode is on, and gives player two back its own bindings when this
 * object is destroyed.
 */
using UnityEngine;

public class TAISelector : TSingleton<TAISelector>
{
    void Start()
    {
        UpdateProviders();
    }

    void OnDestroy()
    {
        DestroySingleton();
        if (TInput.Instance != null)
        {
            TInput.Instance.playerTwoProvider = TInput.Instance.playerTwoBindings;
        }
    }

    public static void UpdateProviders()
    {
        // In player-versus-player matches outside training nothing is changed, so player two keeps
        // its current provider.
        if (!StartupScreenManager.isVersusPlayer || BraveryHUD.Instance.trainingMode) {
            if (BraveryHUD.Instance.trainingMode) {
                if (BraveryHUD.Instance.TrainingDummyStateOption == 5) {
                    TInput.Instance.ChangeKeysProvider(false, new TKokiri(TBehaviour.PlayerRemote));
                }
                else {
                    TInput.Instance.ChangeKeysProvider(false, new TMimickingAI(TBehaviour.PlayerRemote));
                }
            }
            else {
                TInput.Instance.ChangeKeysProvider(false, new TKokiri(TBehaviour.PlayerRemote));
            }
        }
    }
}
