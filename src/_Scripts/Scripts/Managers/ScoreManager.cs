using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : Singleton<ScoreManager> {
    [SerializeField] private Text scoreText;

    private int[] scores = new int[4];
    private List<int[]> stageScores = new List<int[]>();

    public int CurrentScore {
        get {
            int total = 0;
            foreach (int score in scores) {
                total += score;
            }
            return total;
        }
    }

    private void OnEnable() {
        GameManager.SceneLoadStarted += HandleSceneLoadStarted;
    }

    private void OnDisable() {
        GameManager.SceneLoadStarted -= HandleSceneLoadStarted;
    }

    private void HandleSceneLoadStarted(GameManager gm, Scene scene) {
        if (GameManager.CurrentGameMode == GameMode.Campaign) {
            ResetScores();
        }
    }

    public void AddScore(int player, int amount, RoundStats.ScoreOrigin origin) {
        int stage = GameManager.CurrentGameMode == GameMode.Campaign ? Singleton<CampaignManager>.Instance.CurrentCampaign.CurrentStageIndex : 0;
        while (stageScores.Count <= stage) {
            stageScores.Add(new int[scores.Length]);
        }
        scores[player] += amount;
        stageScores[stage][player] += amount;
        if (scoreText != null) {
            scoreText.text = CurrentScore.ToString();
        }
    }

    public void AddScoreToAllPlayers(int amount, RoundStats.ScoreOrigin origin) {
        for (int p = 0; p < GameManager.PlayerCount; p++) {
            AddScore(p, amount, origin);
        }
    }

    public int GetIndividualScore(int player) {
        return scores[player];
    }

    public int GetIndividualStageScore(int player, int stage) {
        return stage < stageScores.Count ? stageScores[stage][player] : 0;
    }

    public void ResetScores() {
        scores = new int[scores.Length];
        stageScores.Clear();
        if (scoreText != null) {
            scoreText.text = "0";
        }
    }

    public void ToggleScoreDisplay(bool show) {
        if (scoreText != null) {
            scoreText.gameObject.SetActive(show);
        }
    }
}
