/*
 * Keeps the list of challenge prefabs and the index the UI picked. StartChallenge applies that
 * challenge's mode, player limit and level to GameManager, and later, when play begins in
 * Challenge mode, the selected prefab is instantiated.
 */
using UnityEngine;

public class ChallengeManager : Singleton<ChallengeManager> {
    [Tooltip("Prefab must contain Challenge script")]
    public System.Collections.Generic.List<ChallengeFrame> Challenges = new System.Collections.Generic.List<ChallengeFrame>();
    /// <summary>
    /// Defaults to 0 and is not range-checked; SelectedChallenge and the spawn use it directly as a
    /// list index.
    /// </summary>
    private int selectedChallengeIndex;

    public Challenge SelectedChallenge {
        get { return Challenges[selectedChallengeIndex].ChallengeSettings; }
    }

    #region MonoBehaviour methods
    void OnDisable () {
        GameManager.GameStateChanged -= HandleGameStateChanged;
    }

    void OnEnable () {
        GameManager.GameStateChanged += HandleGameStateChanged;
    }

    /// <summary>
    /// Instantiates a copy of the selected prefab on the PreGame to InGame transition in Challenge
    /// mode.
    /// </summary>
    void HandleGameStateChanged (GameState newState, GameState oldState) {
        if (newState == GameState.InGame && oldState == GameState.PreGame && GameManager.CurrentGameMode == GameMode.Challenge) {
            Debug.Log("Challenge object instantiated");
            Instantiate(Challenges[selectedChallengeIndex].gameObject);
        }
    }
    #endregion

    #region UI Calls
    public void SelectChallenge(int index) {
        selectedChallengeIndex = index;
    }

    /// <summary>
    /// Challenges not marked available are ignored; otherwise the settings are applied before
    /// opening either the Loadout menu or an immediate start.
    /// </summary>
    public void StartChallenge() {
        if (!SelectedChallenge.IsAvailable)
            return;

        GameManager.Instance.SetCurrentGameMode(GameMode.Challenge);
        GameManager.Instance.LimitPlayersTo(SelectedChallenge.MaxPlayers);
        GameManager.Instance.Info.CurrentLevel = SelectedChallenge.Level;
        if (SelectedChallenge.AllowLoadout) {
            NewMenuManager.Instance.SwitchMenu(NewMenuManager.Menu.Loadout);
        } else {
            GameManager.Instance.StartGameButton(false);
        }
    }
    #endregion
}
