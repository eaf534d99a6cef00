/*
 * Keeps high-score tables for each option preset and player count, stored in AllHighScores under
 * the preset label followed by the player count. Awake loads the tables from a binary save file
 * before anything else runs. The HighScores property resolves the table for the current preset and
 * creates an empty one on a miss. SaveNewEntry inserts the finished game's result into that table
 * in descending order, trims it to MaxEntries and writes the file at once; the file is also
 * written on quit. Event handlers move or drop tables when a preset is renamed or deleted, and
 * show or hide the display as the game state changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using UnityEngine;
using System.Linq;

public class HighScoreManager : Singleton<HighScoreManager>
{

    public static string HighScoreRegistryKey = "HighScores";
    public static string HighScoresFileName = "highscores.sav";
    private GameObject highScoreDisplay;
    /// <summary>
    /// Key is preset label plus player count, so a preset labelled "X" played by two players is
    /// stored under "X2"; the lists are mutated in place through HighScores.
    /// </summary>
    public Dictionary<string, List<HighScoreEntry>> AllHighScores = new Dictionary<string, List<HighScoreEntry>>();
    public int MaxEntries = 10;
    /// <summary>
    /// Indexed by NewestEntryIndex, so it needs an element for every rank a new entry can land on.
    /// </summary>
    public string[] Comments;
    /// <summary>
    /// Set by SaveNewEntry to the position where the latest entry was inserted.
    /// </summary>
    public int NewestEntryIndex { get; set; }

    public string HighScoreComment
    {
        get
        {
            // Throws IndexOutOfRangeException if Comments has no element at NewestEntryIndex.
            return Comments[NewestEntryIndex].ToUpper();
        }
    }

    private List<HighScoreEntry> highScoresForCurrentPreset = new List<HighScoreEntry>();
    public List<HighScoreEntry> HighScores
    {
        get
        {
            // TryGetValue sets the out list to null when the key is missing, which the next check
            // relies on.
            AllHighScores.TryGetValue(Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label + GameManager.PlayerCount.ToString(), out highScoresForCurrentPreset);
            // On a miss an empty list is added and fetched back, so callers get a list that is
            // already stored in AllHighScores and can Add or Insert into it directly.
            if (highScoresForCurrentPreset == null)
            {
                Debug.Log("highScoresForCurrentPreset was null, adding a new highscore list.");

                AllHighScores.Add(Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label + GameManager.PlayerCount.ToString(), new List<HighScoreEntry>());
                AllHighScores.TryGetValue(Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label + GameManager.PlayerCount.ToString(), out highScoresForCurrentPreset);
            }
            return highScoresForCurrentPreset;
        }
    }

    [Serializable]
    public class HighScoreEntry
    {
        public int Score { get; set; }
        public string[] NameTags { get; set; }
        public int Stage;
        public string OptionPreset;
        public MechClass[] MechsUsed;
        public HighScoreEntry(int score, int stage, string[] nameTags, string optionPreset, MechClass[] mechsUsed)
        {
            Score = score;
            Stage = stage;
            NameTags = nameTags;
            OptionPreset = optionPreset;
            MechsUsed = mechsUsed;
        }
    }

    /// <summary>
    /// Limits BinaryFormatter to the type names listed below; any other name throws
    /// SerializationException, which LoadHighScores catches so the game starts with empty tables.
    /// </summary>
    private sealed class HighScoreBinder : SerializationBinder
    {
        private static readonly string[] AllowedTypes =
        {
            "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.List`1",
            "System.Collections.Generic.KeyValuePair`2",
            "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Collections.Generic.EqualityComparer`1+DefaultComparer",
            "System.String",
            "System.Int32",
            "HighScoreManager+HighScoreEntry",
            "MechClass"
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Drops the generic-argument part before comparing, so
            // "System.Collections.Generic.List`1[[...]]" is checked as
            // "System.Collections.Generic.List`1".
            string baseName = typeName.Split('[')[0];
            if (Array.IndexOf(AllowedTypes, baseName) < 0)
                throw new SerializationException("Unexpected type in high score file: " + typeName);
            // Resolves the full name, generic arguments included, against the assembly the stream
            // names.
            return Type.GetType(typeName + ", " + assemblyName);
        }
    }

	/// <summary>
	/// Mirrors OnEnable so the handlers only run while this component is enabled.
	/// </summary>
	private void OnDisable()
	{
		GameManager.GameStateChanged -= HandleGameStateChanged;
        OptionsManager.CustomizablePresetChanged -= HandleCustomizablePresetChanged;
        OptionsManager.CustomizablePresetRenamed -= HandleCustomizablePresetRenamed;
        OptionsManager.CustomizablePresetDeleted -= HandleCustomizablePresetDeleted;
	}
    private void OnEnable()
    {
        GameManager.GameStateChanged += HandleGameStateChanged;
        OptionsManager.CustomizablePresetChanged += HandleCustomizablePresetChanged;
        OptionsManager.CustomizablePresetRenamed += HandleCustomizablePresetRenamed;
        OptionsManager.CustomizablePresetDeleted += HandleCustomizablePresetDeleted;
    }

    private void HandleGameStateChanged(GameState newState, GameState oldState)
	{
        // The table is shown only when a Gauntlet game ends, and hidden again when the next game
        // returns to PreGame.
        if (newState == GameState.GameOver && GameManager.CurrentGameMode == GameMode.Gauntlet)
		{
			DisplayHighScores();
		}
        if (newState == GameState.PreGame)
        {
            HideHighScores();
        }
	}

    private void HandleCustomizablePresetChanged(OptionsManager om, CustomizableOptions newOptions)
    {
        // Makes sure the newly selected preset has a table for the current player count before the
        // cached list is pointed at it.
        if (!Singleton<HighScoreManager>.Instance.AllHighScores.ContainsKey(newOptions.Label + GameManager.PlayerCount.ToString()))
            Singleton<HighScoreManager>.Instance.AllHighScores.Add(newOptions.Label + GameManager.PlayerCount.ToString(), new List<HighScoreEntry>());
        
        Singleton<HighScoreManager>.Instance.AllHighScores.TryGetValue(newOptions.Label + GameManager.PlayerCount.ToString(), out Singleton<HighScoreManager>.Instance.highScoresForCurrentPreset);
    }

    private void HandleCustomizablePresetRenamed(OptionsManager om, CustomizableOptions renamed, string oldName)
    {
        // Nothing moves when the label is unchanged.
        if (renamed.Label == oldName) return;

        List<HighScoreEntry> highScoresForRenamed = new List<HighScoreEntry>();

        // Covers the keys with player-count suffixes 1 through 4; tables with other suffixes stay
        // under the old label.
        for (int i = 1; i <= 4; i++)
        {
            highScoresForRenamed = new List<HighScoreEntry>();
            Singleton<HighScoreManager>.Instance.AllHighScores.TryGetValue(oldName + i.ToString(), out highScoresForRenamed);

            if (highScoresForRenamed == null)
                continue;

            Debug.Log(highScoresForRenamed.Count + ", " + renamed.Label);

            for (int j = 0; j < highScoresForRenamed.Count; j++)
                highScoresForRenamed[j].OptionPreset = renamed.Label;

            Singleton<HighScoreManager>.Instance.AllHighScores.Remove(oldName + i.ToString());
            // The indexer replaces any table already stored under the new key instead of throwing
            // as Add would.
            Singleton<HighScoreManager>.Instance.AllHighScores[renamed.Label + i.ToString()] = highScoresForRenamed;
        }

        // Refreshes the cached list in case the renamed preset is the one in use.
        Singleton<HighScoreManager>.Instance.AllHighScores.TryGetValue(renamed.Label + GameManager.PlayerCount.ToString(), out highScoresForCurrentPreset);
    }

    void HandleCustomizablePresetDeleted(OptionsManager om, string deletedPresetLabel)
    {
        Debug.Log(deletedPresetLabel);
        for (int i = 1; i <= 4; i++)
        {
            // Removes the tables for player counts 1 through 4; Remove does nothing for keys that
            // are absent.
            Singleton<HighScoreManager>.Instance.AllHighScores.Remove(deletedPresetLabel + i.ToString());
        }
    }

    private void Awake()
    {
        // Loading comes first so that the one-time wipe below clears the loaded data rather than
        // an empty table.
        Singleton<HighScoreManager>.Instance.LoadHighScores();

        // PlayerPrefs.GetInt returns 0 for a missing key, so the wipe runs the first time only;
        // setting the flag to 1 stops it from running again. The file itself is overwritten on the
        // next save.
        if (Singleton<GameManager>.Instance.useBetaTimer && PlayerPrefs.GetInt("betaScoreWipe") <= 0)
        {
            AllHighScores.Clear();
            PlayerPrefs.SetInt("betaScoreWipe", 1);
        }

        // Throws in Awake if this object has no child named "HighScoreDisplay".
        highScoreDisplay = transform.FindChild("HighScoreDisplay").gameObject;
    }

	private void LoadHighScores()
    {
        try
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new HighScoreBinder();
            // FileMode.Open throws when no save file exists yet, which goes to the catch below.
            FileStream fileStream = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + HighScoresFileName, FileMode.Open);
            Singleton<HighScoreManager>.Instance.AllHighScores = (Dictionary<string, List<HighScoreEntry>>)binaryFormatter.Deserialize(fileStream);
            fileStream.Close();
            Debug.Log("Loaded highscores");
        }
        catch(Exception e)
        {
            // Any failure, whether the file is missing, its data is bad or a type is refused by
            // the binder, leaves empty tables.
            Singleton<HighScoreManager>.Instance.AllHighScores.Clear();
            highScoresForCurrentPreset.Clear();
            Debug.LogWarning(e.Message);
        }
    }

    public bool IsHighScore()
	{
        // While the table is not full, any score qualifies, zero included.
        if (HighScores.Count < MaxEntries)
            return true;

        // A full table needs an entry scoring strictly lower under the current preset label; equal
        // scores do not qualify.
        return HighScores.Exists(x => x.Score < Singleton<ScoreManager>.Instance.CurrentScore
                                          && x.OptionPreset == Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label);
	}

    public void SaveNewEntry()
    {
        // Sized by the maximum player count, with slots for absent players left null so names keep
        // their player positions.
        string[] names = new string[Singleton<GameManager>.Instance.Info.MaxPlayerAmount];

        for (var x = 0; x < Singleton<GameManager>.Instance.Players.Length; x++)
        {
            if (Singleton<GameManager>.Instance.Players[x] != null)
                names[x] = Singleton<GameManager>.Instance.Players[x].NameTag;
        }

        if (HighScores.Count == 0)
        {
            List<MechClass> mechsUsed = new List<MechClass>();
            foreach (Player p in Singleton<GameManager>.Instance.Players)
            {
                if (p != null)
                    mechsUsed.Add(p.SelectedMech.MechClass);
            }
            // An empty table has nothing to compare against, so the entry goes first.
            NewestEntryIndex = 0;
            HighScores.Add(new HighScoreEntry(Singleton<ScoreManager>.Instance.CurrentScore,
                                              Singleton<GauntletManager>.Instance.CurrentStage,
                                              names,
                                              Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label,
                                              mechsUsed.ToArray()));
        }
        else
        {
            List<MechClass> mechsUsed = new List<MechClass>();
            foreach (Player p in Singleton<GameManager>.Instance.Players)
            {
                if (p != null)
                    mechsUsed.Add(p.SelectedMech.MechClass);
            }

            // Inserts right after the last entry that scores strictly higher, keeping the table
            // descending. With scores 900, 500, 100 and a new 500, the last higher index is 0, so
            // the entry goes in at 1, above the existing 500. If nothing is higher, FindLastIndex
            // gives -1 and the entry goes first.
            NewestEntryIndex = HighScores.FindLastIndex(x => x.Score > Singleton<ScoreManager>.Instance.CurrentScore) + 1;
            HighScores.Insert(NewestEntryIndex, new HighScoreEntry(Singleton<ScoreManager>.Instance.CurrentScore,
                                                                   Singleton<GauntletManager>.Instance.CurrentStage,
                                                                   names,
                                                                   Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label,
                                                                   mechsUsed.ToArray()));
        }

        // Trims the list back to MaxEntries; an entry inserted at position MaxEntries is dropped
        // again here, and NewestEntryIndex then points past the end.
        if (HighScores.Count > MaxEntries)
            HighScores.RemoveRange(MaxEntries, HighScores.Count - MaxEntries);

        // Written straight away so the entry survives even if the game does not reach
        // OnApplicationQuit.
        SaveHighScores();
    }

    private void DisplayHighScores()
	{
		highScoreDisplay.SetActive(true);
    }

    public void HideHighScores()
    {
        highScoreDisplay.SetActive(false);
    }

    public void PrintHighScores()
    {
        Debug.Log("Printing the highscore table for " + AllHighScores.Count + " presets");

        if (HighScores == null)
        {
            Debug.Log("Highscores was null");
            return;
        }

        HighScores.ForEach(x =>
        {
            string s = string.Empty;

            // IndexOf plus one gives the 1-based rank shown in the log.
            s = s + (HighScores.IndexOf(x) + 1) + " - Players: ";
            foreach (var item in x.NameTags)
            {
                if (item != null)
                    s = s + item;
            }
            s = s + " - " + "Score: " + x.Score;
            s = s + " - " + x.OptionPreset;

            Debug.Log(s);
        });
    }

    private void SaveHighScores()
    {
        try
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            FileStream fileStream = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + HighScoresFileName, FileMode.OpenOrCreate);
            // The whole dictionary, every preset and player count, is written in one piece.
            binaryFormatter.Serialize(fileStream, Singleton<HighScoreManager>.Instance.AllHighScores);
            fileStream.Close();
            Debug.Log("High scores saved.");
        }
        catch (SerializationException e)
        {
            Debug.LogError(e.Message);
        }
    }

    private void OnApplicationQuit()
    {
        SaveHighScores();
    }
}
