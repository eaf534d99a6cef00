/*
 * Awards score when its EnemyHealthManager raises OnDeath, either a fixed amount or, when the
 * static scoreByHealth is set, an amount derived from base maxHealth. The score goes to the killer
 * or to all players.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyHealthManager))]
public class EnemyScoreManager : MonoBehaviour
{
    [SerializeField]
    private RoundStats.ScoreOrigin scoreType;
    [SerializeField]
    private int scoreAmount;
    [SerializeField]
    private bool giveScoreToAllPlayers;

    /// <summary>
    /// Static, so switching it changes scoring for every enemy at once.
    /// </summary>
    public static bool scoreByHealth = false;

    private EnemyHealthManager myHealthManager;
    public int ScoreAmount
    {
        get
        {
            return scoreAmount;
        }
    }

    private void Awake()
    {
        myHealthManager = GetComponent<EnemyHealthManager>();
        if (myHealthManager != null)
        {
            myHealthManager.OnDeath += GiveScore;
        }
    }

    /// <summary>
    /// Example: maxHealth 1260 gives 12.6, rounded to 13 points.
    /// </summary>
    private int GetScoreByHealth(float maxHealth)
    {
        return Mathf.RoundToInt(maxHealth / 100f);
    }

    public void GiveScore(EnemyHealthManager sender, PlayerType killer)
    {
        // Kills credited to enemies give no score.
        if (killer == PlayerType.Enemy)
        {
            return;
        }
        // Uses the unscaled maxHealth, not the player- or durability-adjusted value.
        int score = scoreByHealth ? GetScoreByHealth(sender.maxHealth) : scoreAmount;
        if (giveScoreToAllPlayers)
        {
            Singleton<ScoreManager>.Instance.AddScoreToAllPlayers(score, scoreType);
        }
        else
        {
            // The killer's enum value minus one is used as the player index.
            Singleton<ScoreManager>.Instance.AddScore((int)(killer - 1), score, scoreType);
        }
    }
}
