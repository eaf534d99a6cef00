/*
 * Defines the serializable campaign data. A Level holds authored operation text, its Stages and
 * dialogue. Each Stage holds StageParts that configure wave spawning. Campaign tracks one
 * playthrough's position as level, stage and part indices, plus a record for each player. Campaign
 * looks up its levels by index in CampaignManager.Instance.CampaignLevelData, so that list must be
 * filled before Initialize, SetAfterLoading or Advance run. Advance moves the part, then the
 * stage, then the level forward, and when a level's last stage ends it plays the debrief or calls
 * EndCampaignLevel directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

[System.Serializable]
public class Level {
	[SerializeField] GameLevel gameLevel;
	public Texture operationImage;
	public string operationName = "Operation Wet Pants";
	public string operationDate = "21.10.2015";
	public string operationTime = "13:37";
	public string operationTimeStandard = "GMT +3";
	public string operationLocation = "The Location";
	public string operationDescription = "Operation description";
	/// <summary>
	/// Starts with three empty slots; Campaign.IsInLastStage uses Stages.Length, so the array size
	/// decides how many stages a level has.
	/// </summary>
	[SerializeField] Stage[] stages = new Stage[3];
	[SerializeField] DialogueLine[] debrief;
	[SerializeField] DialogueLine[] storeNpcDialogue;
	public int missionReward = 10000;
	public GameLevel GameLevel { get { return this.gameLevel; } }
	public Stage[] Stages { get { return this.stages; } }
	public DialogueLine[] Debrief { get { return this.debrief; } }
	public DialogueLine[] StoreNpcDialogue { get { return this.storeNpcDialogue; } }
}

[System.Serializable]
public class Stage {
	[SerializeField] StagePart[] parts;
	[SerializeField] bool restrictWeapons;
	[SerializeField] bool restrictMelee;
	[SerializeField] bool restrictSupers;
	[SerializeField] DialogueLine[] dialogue;
	public StagePart[] Parts { get { return this.parts; } }
	public bool WeaponsAvailable { get { return !restrictWeapons; } }
	public bool MeleeAvailable { get { return !restrictMelee; } }
	public bool SupersAvailable { get { return !restrictSupers; } }

	/// <summary>
	/// Rewinds the campaign to this stage's first part, then runs the stage's opening dialogue;
	/// when the dialogue ends, the callback shows the stage banner and passes the answer on to
	/// EnablePlayerControl.
	/// </summary>
	public void Start() {
        Singleton<CampaignManager>.Instance.CurrentCampaign.CurrentPartIndex = 0;

		// With no dialogue, player control is re-enabled on a delay; CreateDialogue below is still
		// called with the same null or empty array.
		if (dialogue == null || dialogue.Length == 0)
			Singleton<GameManager>.Instance.DelayedPlayerControl();

		Singleton<DialogueManager>.Instance.CreateDialogue(dialogue,
           (bool answer) => {
				Singleton<CampaignManager>.Instance.ShowStageText();
            	Singleton<GameManager>.Instance.EnablePlayerControl(answer);
            }, true);
	}
}

[System.Serializable]
public class StagePart {
    [SerializeField]
    [Tooltip("The waves in this part.")]
    private List<EnemyWave> _waves;

    [SerializeField, Tooltip("Wave difficulty patters. The next pattern is randomized.")]
    private WavePattern[] _waveTypePatterns;

    [SerializeField, Tooltip("Waves in waves list will be spawned in sequence. When enabled, patterns have no influence.")]
    private bool _spawnWavesInSequence = false;

    [SerializeField, Tooltip("When enabled the next part can only start once the screen has been cleared.")]
    private bool _advanceOnlyWhenScreenIsCleared = true;

    [SerializeField, Tooltip("When enabled waves can spawn using the spawn interval even when another wave is still spawning.")]
    private bool _allowSimultaneousSpawning = true;

    [SerializeField, Tooltip("When enabled next wave will immediately spawn when the current one is cleared.")]
    private bool _spawnNextWaveWhenCurrentIsCleared = false;

    [SerializeField, Tooltip ("The duration of the part.")]
    private float _duration = 0f;

    /// <summary>
    /// Range only limits the inspector slider to 0 to 30 seconds; values set any other way are not
    /// clamped.
    /// </summary>
    [SerializeField, Tooltip("The next wave is spawned after this interval."), Range(0f, 30f)]
    private float _spawnInterval = 0f;

    public List<EnemyWave> waves {
        get { return this._waves; }
    }

    public WavePattern[] waveTypePatterns {
        get { return this._waveTypePatterns; }
    }

    public bool spawnWavesInSequence {
        get { return this._spawnWavesInSequence; }
    }

    public bool advanceOnlyWhenScreenIsCleared {
        get { return this._advanceOnlyWhenScreenIsCleared; }
    }

    public bool allowSimultaneousSpawning {
        get { return this._allowSimultaneousSpawning; }
    }

    public bool spawnNextWaveWhenCurrentIsCleared {
        get { return this._spawnNextWaveWhenCurrentIsCleared; }
    }

    public float duration {
        get { return this._duration; }
    }

    public float spawnInterval {
        get { return this._spawnInterval; }
    }
}


[System.Serializable]
public class Campaign {
	[System.Serializable]
	public class PlayerCampaignInfo {
        [NonSerialized]
        public Player player;

		public bool mechSelected { get; set; }
		public Stat[] mechStats { get; private set; }
		/// <summary>
		/// OptionalField lets saved data that lacks this field still deserialize without an error.
		/// </summary>
		[OptionalField] public int totalResources;
		public MechClass mechClass { get; private set; }
		
		public WeaponType primaryWeaponInUse { get; private set; }
		public WeaponType secondaryWeaponInUse { get; private set; }
		public int resources { get; set; }
		public int[] levelScores { get; private set; }

		public List<int> upgradeCards { get; set; }
        
        /// <summary>
        /// Level scores get ten slots, indexed by the GameLevel value in SetLevelScore; TotalScore
        /// sums the same ten.
        /// </summary>
        public PlayerCampaignInfo(Player playerToGetInfoFrom) {
            Debug.Log("Creating a new PlayerCampaignInfo. " + 10 + " levels");
            this.levelScores = new int[10];
            SetPlayerInfo(playerToGetInfoFrom);
        }

        /// <summary>
        /// The formatter calls this before the object's stored fields are filled in, so any value
        /// the stream carries for totalResources overwrites what is set here.
        /// </summary>
        [OnDeserializing]
        public void SetTotalResourcesDefault(StreamingContext sc) {
            this.totalResources = this.resources;
        }

		/// <summary>
		/// Used when a player joins mid-campaign: the averaged amount replaces the saved resource
		/// counts and the live Player's current and total resources, so player must already be set.
		/// </summary>
		public void SetAverageResources(int averageResources) {
			this.totalResources = this.resources = averageResources;
			Player p = this.player;
			p.TotalResources = p.CurrentResources = averageResources;
		}

		/// <summary>
		/// Linear search over the card id list that SetPlayerInfo took from the player's
		/// cardUpgrades.
		/// </summary>
		public bool HasCard(int cardId) {
			return this.upgradeCards.Contains(cardId);
		}

		/// <summary>
		/// Called by the constructor and again by CampaignManager.SaveCampaigns, so the snapshot
		/// matches the player's mech, weapons, resources and cards just before writing.
		/// </summary>
		public void SetPlayerInfo(Player playerToGetInfoFrom) {
            this.player = playerToGetInfoFrom;
            this.mechStats = playerToGetInfoFrom.SelectedMech.Stats;
			this.mechClass = playerToGetInfoFrom.SelectedMech.MechClass;
			this.primaryWeaponInUse = playerToGetInfoFrom.PrimaryWeaponType;
			this.secondaryWeaponInUse = playerToGetInfoFrom.SecondaryWeaponType;
			this.resources = playerToGetInfoFrom.CurrentResources;
			this.upgradeCards = playerToGetInfoFrom.cardUpgrades;
            this.totalResources = playerToGetInfoFrom.TotalResources;
        }

		/// <summary>
		/// The GameLevel enum value is used as the array index, so it must be below the ten slots
		/// made in the constructor; a null array is only logged.
		/// </summary>
		public void SetLevelScore(GameLevel level, int score) {
            if(this.levelScores == null) {
                Debug.Log("levelScores was null");
                return;
            }
			this.levelScores[(int) level] = score;
		}
	}

	[NonSerialized]
	Level currentLevel;
	/// <summary>
	/// Set by Initialize and refreshed on every call to Advance.
	/// </summary>
	DateTime timeStamp;
	int currentLevelIndex;
	int currentStageIndex;
	int currentPartIndex;
	List<PlayerCampaignInfo> playerInfo;
	bool[] tutorialsShown; // Tutorial status
	string customOptionName;
	bool isFinished = false;
	
	public DateTime TimeStamp { get { return timeStamp; } }
	public Level PreviousLevel { get { return CampaignManager.Instance.CampaignLevelData[currentLevelIndex - 1]; } }
	public Level CurrentLevel { get { return this.currentLevel; } }
	public Stage CurrenStage { get { return this.currentLevel.Stages[this.currentStageIndex]; } }
	public StagePart CurrentPart { get { return this.currentLevel.Stages[this.currentStageIndex].Parts[this.currentPartIndex]; } }
	public int CurrentStageIndex { get { return this.currentStageIndex; } }
	public int CurrentPartIndex { get { return this.currentPartIndex; } set { this.currentPartIndex = value; } }
	public List<PlayerCampaignInfo> PlayerInfo { get { return this.playerInfo; } }
	/// <summary>
	/// Compares with the number of authored levels; for example, with five levels, index 4 is the
	/// last.
	/// </summary>
	public bool IsInLastLevel { get { return this.currentLevelIndex == (CampaignManager.Instance.CampaignLevelData.Count - 1); } }
	public bool IsFinished { get { return this.isFinished; } set { this.isFinished = value; } }
	public bool IsInBeginning { get { return this.currentLevelIndex == 0; } }
	public bool IsInFirstStage { get { return this.currentStageIndex == 0; } }
	/// <summary>
	/// For example, with three stages, a stage index of 2 or more counts as the last stage.
	/// </summary>
	public bool IsInLastStage { get { return this.currentStageIndex >= (this.currentLevel.Stages.Length - 1); } }
	public bool IsInLastPart { get { return this.currentPartIndex >= (this.currentLevel.Stages[this.currentStageIndex].Parts.Length - 1); } }
	/// <summary>
	/// Mech changes are always allowed on the first level; on later levels only when the current
	/// custom options permit them.
	/// </summary>
	public bool MechChangeIsAllowed { get { return (Singleton<OptionsManager>.Instance.CurrentCustomOptions.CampaignMechChangeAllowed || IsInBeginning); } }
	public bool[] TutorialsShown { get { return this.tutorialsShown; } set { this.tutorialsShown = value; } }
	public string CustomOptionName { get { return this.customOptionName; } set { this.customOptionName = value; } }

	/// <summary>
	/// Adds up all ten levelScores entries for every player; each record needs its ten-slot array.
	/// </summary>
	public int TotalScore {
		get {
			int totalScore = 0;
			for (int l = 0; l < 10; l++) {
				for (int p = 0; p < playerInfo.Count; p++) {
					totalScore += playerInfo[p].levelScores[l];
				}
			}
			return totalScore;
		}
	}

	/// <summary>
	/// Starts with an empty delegate so it can be raised without a null check; CampaignManager
	/// subscribes to reset stage upgrades.
	/// </summary>
	public static event Action<Campaign> CampaignLevelRestarted = delegate { };

	/// <summary>
	/// Starts a fresh playthrough at levelIndex with an empty player list (capacity four) and seven
	/// tutorial flags; levelIndex must be a valid index into CampaignLevelData.
	/// </summary>
	public void Initialize(int levelIndex = 0) {
		Debug.Log("A campaign was initialized");
		this.currentLevelIndex = levelIndex;
		this.timeStamp = DateTime.Now;
		this.currentLevel = CampaignManager.Instance.CampaignLevelData[currentLevelIndex];
		this.currentStageIndex = 0;
		this.currentPartIndex = 0;
		this.playerInfo = new List<PlayerCampaignInfo>(4);
		this.tutorialsShown = new bool[7];
	}

	/// <summary>
	/// Rebuilds the non-serialized currentLevel from the saved index and rewinds to stage 0, part
	/// 0, so a loaded campaign resumes at the start of its level.
	/// </summary>
	public void SetAfterLoading(bool initializePlayers = true) {
		this.currentLevel = CampaignManager.Instance.CampaignLevelData[currentLevelIndex];
		this.currentStageIndex = 0;
		this.currentPartIndex = 0;
        // CampaignManager.Start passes false when it loads the whole save list, which leaves
        // player resources untouched; LoadCampaign uses the default of true.
        if (!initializePlayers) return;

		foreach (PlayerCampaignInfo info in this.playerInfo) {
			if (info == null)
				continue;

			// On the first level, resources are zeroed so a resumed first level starts from
			// nothing.
			if (IsInBeginning)
				info.resources = 0;
		}
	}

	/// <summary>
	/// Rewinds to the first stage and part without changing the level, then raises
	/// CampaignLevelRestarted so listeners can undo stage upgrades.
	/// </summary>
	public void RestartCurrentLevel() {
		this.currentStageIndex = 0;
		this.currentPartIndex = 0;

        CampaignLevelRestarted(this);
	}

	/// <summary>
	/// Moves forward one part; from the last part, or when forced, it goes to part 0 of the next
	/// stage; from the last stage it ends the level and moves to the next one. For example, at part
	/// 2 of parts 0 to 2 in stage 1 of stages 0 to 2, it sets part 0 and stage 2.
	/// </summary>
	public void Advance(bool forceNextStage = false) {
		if (IsInLastPart || forceNextStage) {
			if (IsInLastStage) {	
				// Outside Campaign mode, the last stage returns here without moving, so the
				// timestamp is not refreshed either.
				if (GameManager.CurrentGameMode != GameMode.Campaign)
					return;

				for (int p = 0; p < playerInfo.Count; p++) {
					int levelScore = ScoreManager.Instance.GetIndividualScore(p);
				}
				GameManager.Instance.CurrentGameState = GameState.CampaignLevelCleared;
				// With a debrief, EndCampaignLevel runs as the dialogue's answer callback; without
				// one, it is called right away with true.
				if(CurrentLevel.Debrief != null && CurrentLevel.Debrief.Length > 0) {
					Singleton<DialogueManager>.Instance.CreateDialogue(CurrentLevel.Debrief, 
						new DialogueManager.DialogueAnswer(CampaignManager.Instance.EndCampaignLevel), true);
            	} else {
					CampaignManager.Instance.EndCampaignLevel(true);
				}

				// CampaignManager calls Advance on a last stage only when this is not the last
				// level, so the next level index exists in CampaignLevelData.
				this.currentStageIndex = this.currentPartIndex = 0;
				this.currentLevelIndex++;
				this.currentLevel = CampaignManager.Instance.CampaignLevelData[currentLevelIndex];
			} else {
				this.currentPartIndex = 0;
				this.currentStageIndex++;
			}
		} else {
			this.currentPartIndex++;
		}

		this.timeStamp = DateTime.Now;
	}

	/// <summary>
	/// Adds a record for the player. Past the first level, a joining player gets the integer
	/// average of the existing players' totalResources: 300 and 450 give 375, while 100, 100 and
	/// 101 give 100 after truncation.
	/// </summary>
	public void AddPlayer(Player player) {
		Debug.Log("Added a new player for campaign: " + player.NameTag);
		PlayerCampaignInfo info = new PlayerCampaignInfo(player);
		if (!IsInBeginning && this.playerInfo.Count > 0) {
			int resources = 0;
			for (int i = 0; i < playerInfo.Count; i++) {
				resources += playerInfo[i].totalResources;
            }
            resources /= this.playerInfo.Count;
			info.SetAverageResources(resources);
        }
		this.playerInfo.Add(info);
	}
}
