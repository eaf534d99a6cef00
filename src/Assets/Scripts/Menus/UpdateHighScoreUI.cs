/*
 * Fills in the end-of-game score screen each time it is enabled. It shows the current score, the
 * options preset and the player count, sets the praise line, and shows the new-high-score notice
 * only for a high score. A coroutine walks HighScoreManager.HighScores in order, resets the
 * matching rows of SpawnHighScoreTableUI and shows only entries recorded with the current preset.
 * When this run set a high score, it then highlights the newest entry. GameManager.AllowInput
 * stays off while the table is rebuilt and comes back on when it finishes or when a scene starts
 * loading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UpdateHighScoreUI : Singleton<UpdateHighScoreUI>
{
    [SerializeField] private Text praise;
    [SerializeField] private Text score;
    [SerializeField] private GameObject highScoreNotification;
	[SerializeField] private Text settings;

	/// <summary>
	/// Static, so TextAlphaPump can fall back to it without a reference to this component.
	/// </summary>
	public static Color HighScoreEntryColor = new Color (0.2f, 0.5f, 0.8f);
    public Color RegularEntryColor = Color.white;
    public int RegularFontSize = 14;
	public int HighScoreEntryNameTagSize = 15;
	public int HighScoreEntryScoreSize = 20;

	void OnDisable()
	{
        GameManager.GameStateChanged -= HandleGameStateChanged;
	}

	void OnEnable()
	{
		// Computed once and passed to both the coroutine and the notification, so the two agree.
		bool isHighScore = Singleton<HighScoreManager>.Instance.IsHighScore();

		praise.gameObject.SetActive(true);
		score.gameObject.SetActive(true);
        // Turned on here; ShowHighScoreNotifications sets its real state a few lines later.
        highScoreNotification.SetActive(true);

        ShowCurrentScoreAndSettings();
        StartCoroutine(UpdateHighScoreTexts(isHighScore));
        ShowHighScoreNotifications(isHighScore);

		// It doesn't really make sense to have no high score comment, but... (sigh)
		praise.text = isHighScore ? Singleton<HighScoreManager>.Instance.HighScoreComment : "TRY AGAIN?";

        GameManager.GameStateChanged += HandleGameStateChanged;
	}

    void HandleGameStateChanged (GameState newState, GameState oldState)
    {
        if (newState == GameState.LoadingScene)
        {
            // The table coroutine turns input off, so stopping it part-way would leave input off
            // without this line.
            StopAllCoroutines ();

            GameManager.AllowInput = true;
        }
    }

    void ShowCurrentScoreAndSettings ()
    {
        score.text = Singleton<ScoreManager>.Instance.CurrentScore.ToString ();
        // For example, a preset labelled Normal with 2 players reads "Normal - 2 players".
        settings.text = Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label + " - " + Singleton<GameManager>.Instance.Info.CurrentPlayerAmount.ToString () + " players";
    }

    void ShowHighScoreNotifications (bool isHighScore)
    {
        highScoreNotification.SetActive(isHighScore);
    }

    void ShowHighScoreEntryTextChanges ()
    {
        // NewestEntryIndex is used to index the row elements, so rows must stay in the same order
        // as HighScores.
        Text name = Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements [Singleton<HighScoreManager>.Instance.NewestEntryIndex].Stage;
        Text score = Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements [Singleton<HighScoreManager>.Instance.NewestEntryIndex].Score;

        name.color = HighScoreEntryColor;
        score.color = HighScoreEntryColor;

        name.fontSize = HighScoreEntryNameTagSize;
        score.fontSize = HighScoreEntryScoreSize;
    }

    private IEnumerator UpdateHighScoreTexts (bool isHighScore)
    {
        // This ugly mess is caused by trying to make this work with a scrollable list, as such
        // I can't just use LayoutUtility or make use of the ContentSizeFitter since the list moves
        // them all apart
        GameManager.AllowInput = false;

        // Hiding every row first means that rows for filtered-out entries, and rows past the end
        // of HighScores, stay hidden.
        foreach (HighScoreElement element in Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements)
        {
            element.Hide();
        }

        for (int i = 0; i < Singleton<HighScoreManager>.Instance.HighScores.Count; i++)
        {
            Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Stage.text = null;
            Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Stage.fontSize = RegularFontSize;
            Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Stage.color = RegularEntryColor;
            Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Score.text = null;
            Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Score.fontSize = RegularFontSize;
            Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Score.color = RegularEntryColor;

            // One frame is waited per entry, so the table fills over as many frames as there are
            // high scores.
            yield return new WaitForEndOfFrame();

            // Only show those entries, who are of the right difficulty.
            // Note that the other elements not showing is not the same as them being hidden
            if (Singleton<HighScoreManager>.Instance.HighScores[i].OptionPreset == Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label)
                Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Show();
            else
                continue;

            // Each row has four mech icon slots. With two mechs used, slots 0 and 1 get those
            // mechs' icons and slots 2 and 3 are hidden.
            for (int j = 0; j < 4; j++)
            {
                bool show = Singleton<HighScoreManager>.Instance.HighScores[i].MechsUsed.Length > j;
                Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].PlayerMechIcons[j].gameObject.SetActive(show);
                if (show)
                {
                    MechClass mech = Singleton<HighScoreManager>.Instance.HighScores[i].MechsUsed[j];
                    // The MechClass value is used directly as the index into
                    // ItemManager.MechIcons.
                    Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].PlayerMechIcons[j].sprite = Singleton<ItemManager>.Instance.MechIcons[(int)mech];
                }
            }

            Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Stage.text = "Stage " + Singleton<HighScoreManager>.Instance.HighScores[i].Stage.ToString();

            string suffix = string.Empty;

            // The ordinal comes from the entry's overall position i, not from its rank among the
            // shown rows. So i = 2 gives "3rd" even if earlier rows were filtered out, and i = 10
            // gives "11th".
            switch (i)
            {
                case 0:
                    suffix = "st";
                    break;

                case 1:
                    suffix = "nd";
                    break;

                case 2:
                    suffix = "rd";
                    break;

                default:
                    suffix = "th";
                    break;
            }

            // With i = 0 and a score of 1500 this reads "1st   -   1500".
            Singleton<SpawnHighScoreTableUI>.Instance.HighScoreElements[i].Score.text = (i + 1) + suffix + "   -   " + Singleton<HighScoreManager>.Instance.HighScores[i].Score.ToString();
        }

        // Highlighting runs after every row is filled, so the loop's reset of colours and sizes
        // cannot overwrite it.
        if (isHighScore)
            ShowHighScoreEntryTextChanges ();

        GameManager.AllowInput = true;
    }
}
