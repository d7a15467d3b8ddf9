using System;
using UnityEngine;

/// <summary>
/// The stages of the "Combat" scene. On Awake the stage named by TVersusLoader.DefaultScenario
/// becomes the current one and every other stage is hidden; each new round then shows the
/// current stage's layout for that round.
/// </summary>
public class Stages : MonoBehaviour
{
    #region stage

    /// <summary>
    /// A stage and its layouts, one per round. A stage with fewer layouts than rounds keeps its
    /// last layout for the later rounds.
    /// </summary>
    [Serializable]
    public class Stage
    {
        [Tooltip("Nome do cenário, como em TVersusLoader.DefaultScenario (Nuno, Sebastian, Training).")]
        public string Name;

        public StageParameters[] Rounds;

        private int currentRoundIndex;

        public StageParameters CurrentRound => Rounds[currentRoundIndex];

        /// <summary>
        /// Shows the layout of the HUD's round. When it is another layout than the one shown, the
        /// fighters' shadows are rebuilt from the new layout's lights.
        /// </summary>
        public void ChangeRound()
        {
            int roundIndex = Mathf.Min(TSingleton<BraveryHUD>.Instance.CurrentRound, Rounds.Length - 1);

            if (roundIndex != currentRoundIndex)
            {
                ShowRound(roundIndex);
                TBehaviour.PlayerLocal.UseShadows(true);
                TBehaviour.PlayerRemote.UseShadows(true);
            }
        }

        /// <summary>
        /// Activates the given layout only. Given -1, it hides the whole stage.
        /// </summary>
        public void ShowRound(int roundIndex)
        {
            for (int i = 0; i < Rounds.Length; i++)
            {
                Rounds[i].gameObject.SetActive(i == roundIndex);
            }

            currentRoundIndex = Mathf.Max(roundIndex, 0);
        }
    }

    #endregion

    public Stage[] stages;

    public Stage CurrentStage { get; private set; }

    void Awake()
    {
        foreach (Stage stage in stages)
        {
            if (stage.Name == TVersusLoader.DefaultScenario)
            {
                CurrentStage = stage;
                stage.ShowRound(0);
            }
            else
            {
                stage.ShowRound(-1);
            }
        }
    }
}
