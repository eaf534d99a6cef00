/*
 * Runs the campaign side of the game: holds the campaign being played and the list of saved
 * campaigns, and moves play forward as game, menu and wave events arrive. When the wave manager
 * says a spawning routine has ended, the current campaign advances part by part, then stage by
 * stage, then level by level, and each step raises one of the static events. Game-state changes
 * start stages, show or hide the failed and completed screens, and add a new campaign to the saved
 * list the first time it goes in-game. Saved campaigns are written to one file with
 * BinaryFormatter, and the index of the current campaign is kept in PlayerPrefs.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class CampaignManager : Singleton<CampaignManager> {
		/// <summary>
		/// Each of these events starts with a handler already attached, so the code raises them
		/// without a null check.
		/// </summary>
		public static event Action<Campaign> CampaignLoaded = (Campaign a) => { Debug.Log("CampaignManager.CampaignChanged"); };
		public static event Action<Campaign> CampaignEnded = (Campaign a) => { Debug.Log("CampaignManager.CampaignEnded"); };
		public static event Action<Campaign> CampaignDeleted = (Campaign a) => { Debug.Log("CampaignManager.CampaignDeleted"); };
		public static event Action<Level> NextLevel = (Level a) => { Debug.Log("CampaignManager.NextLevel");  };
		public static event Action<Stage> NextStage = (Stage a) => { Debug.Log("CampaignManager.NextStage"); };
		public static event Action<StagePart> NextStagePart = (StagePart a) => { Debug.Log("CampaignManager.NextStagePart"); };

		public static event Action<Campaign> CampaignLevelFailed = (Campaign a) => { };
		public static event Action<Campaign> CampaignLevelCleared = (Campaign a) => { };

		/// <summary>
		/// This one starts with no handler and stays null until something subscribes.
		/// </summary>
		public static event Action<CampaignManager> CampaignsSaved;

		public static string CampaignFileName = "campaigns.sav";
		/// <summary>
		/// Holds the current campaign's position in savedCampaigns at save time, which is -1 when
		/// it is not in the list (for example after a delete).
		/// </summary>
		public static string LastCampaignIndexKey = "LastPlayedCampaign";

    	public List<Level> CampaignLevelData = new List<Level>();
		[SerializeField] GameObject campaignLevelFailedScreen;
		[SerializeField] GameObject campaignLevelCompletedScreen;
		[SerializeField] Animator campaignStateMachine;
		
		/// <summary>
		/// currentCampaign is the one being played; savedCampaigns is the persisted list, with the
		/// newest first because of Insert(0); selectedCampaign is set from the UI and read only by
		/// DeleteCampaign.
		/// </summary>
		Campaign currentCampaign;
		List<Campaign> savedCampaigns;
		Campaign selectedCampaign;
		
		public Campaign CurrentCampaign { get { return this.currentCampaign; } }
        public Level CurrentLevel { get { return this.currentCampaign == null ? null : this.currentCampaign.CurrentLevel; } }
        public Level PreviousLevel { get { return this.currentCampaign == null ? null : this.currentCampaign.PreviousLevel; } }
        /// <summary>
        /// Unlike the two getters above, this has no null guard, so it needs a current campaign and
        /// in-range stage and part indices.
        /// </summary>
        public Stage CurrentStage { get { return this.currentCampaign.CurrentLevel.Stages[this.currentCampaign.CurrentStageIndex]; } }
        public StagePart CurrentStagePart { get { return this.CurrentStage.Parts[this.currentCampaign.CurrentPartIndex]; } }
		public List<Campaign> SavedCampaigns { get { return this.savedCampaigns; } }
		public Campaign SelectedCampaign { get { return this.selectedCampaign; } set { this.selectedCampaign = value; } }
		
        /// <summary>
        /// If loading fails for any reason, or the BostonDemo flag is set, play starts with an
        /// empty saved list instead.
        /// </summary>
        void Start() {
			if (LoadSavedCampaigns() && !GameManager.Instance.Info.BostonDemo) {
				foreach (Campaign c in this.savedCampaigns) {
					c.SetAfterLoading(false);
				}
			} else {
				this.savedCampaigns = new List<Campaign>();
			}
		}

		/// <summary>
		/// Each handler is removed here and added in OnEnable, so a disabled manager gets no events
		/// and re-enabling does not subscribe twice.
		/// </summary>
		void OnDisable () {
			GameManager.SceneLoadEnded -= HandleSceneLoadEnded;
			NewMenuManager.OnPlayerQuit -= HandleOnPlayerQuit;
			GameManager.SceneLoadStarted -= HandleSceneLoadStarted;
			WaveManager.SpawningRoutineEnded -= HandleSpawningRoutineEnded;
			NewMenuManager.OnPlayerJoined -= HandlePlayerJoined;
			GameManager.GameStateChanged -= HandleGameStateChanged;
			NewMenuManager.MenuChanged -= HandleMenuChanged;
			Campaign.CampaignLevelRestarted -= HandleCampaignLevelRestarted;
		}

		void OnEnable () {
			GameManager.SceneLoadEnded += HandleSceneLoadEnded;
			NewMenuManager.OnPlayerQuit += HandleOnPlayerQuit;
			GameManager.SceneLoadStarted += HandleSceneLoadStarted;
			WaveManager.SpawningRoutineEnded += HandleSpawningRoutineEnded;
			NewMenuManager.OnPlayerJoined += HandlePlayerJoined;
			GameManager.GameStateChanged += HandleGameStateChanged;
			NewMenuManager.MenuChanged += HandleMenuChanged;
			Campaign.CampaignLevelRestarted += HandleCampaignLevelRestarted;
		}

        /// <summary>
        /// Back in the menu scene after a level that was neither failed nor the last one, the
        /// player goes straight to the briefing for the next level. This needs currentCampaign to
        /// be non-null.
        /// </summary>
        void HandleSceneLoadEnded(GameManager gameManager, Scene scene) {
            if (GameManager.CurrentGameMode == GameMode.Campaign && scene == Scene.Menu &&
				!gameManager.LevelFailed && !currentCampaign.IsFinished)
            {
				NewMenuManager.Instance.SwitchMenu(NewMenuManager.Menu.Briefing);
            }
        }

        void HandleOnPlayerQuit(NewMenuManager menuManager, Player player, int index) {
            if (GameManager.CurrentGameMode != GameMode.Campaign)
                return;
            // Player can never quit a campaign, only the gameOver screen if he dies
        }

        /// <summary>
        /// Makes sure a default campaign exists before a campaign scene loads, because later
        /// handlers dereference currentCampaign.
        /// </summary>
        private void HandleSceneLoadStarted(GameManager gm, Scene scene) {
			if (GameManager.CurrentGameMode != GameMode.Campaign)
				return;
			
			if (currentCampaign == null) {
				currentCampaign = new Campaign();
                currentCampaign.Initialize();
			}
		}

		/// <summary>
		/// Works out where the finished spawning routine leaves the campaign. If this is not the
		/// last part, it moves to the next part. On the last part of a stage that is not the last,
		/// it moves to the next stage. On the last stage of a level that is not the last, it moves
		/// to the next level. At the end of the last level, the campaign finishes.
		/// </summary>
		void HandleSpawningRoutineEnded() {
			if (GameManager.CurrentGameMode != GameMode.Campaign ||
                GameManager.Instance.CurrentGameState != GameState.InGame ||
                currentCampaign == null) {
				return;
			}

			if (currentCampaign.IsInLastPart) {
				if (currentCampaign.IsInLastStage) {
					if (currentCampaign.IsInLastLevel) {
						// The debrief dialogue's answer calls EndCampaignLevel, which sees
						// IsFinished and raises CampaignEnded.
						currentCampaign.IsFinished = true;
						Singleton<DialogueManager>.Instance.CreateDialogue(CurrentLevel.Debrief,
                            new DialogueManager.DialogueAnswer(CampaignManager.Instance.EndCampaignLevel), true);
                        WaveManager.Instance.StopSpawning();
                        GameManager.Instance.CurrentGameState = GameState.CampaignLevelCleared;
					} else {
						for (int p = 0; p < GameManager.PlayerCount; p++) {
							// Scores are stored under the level that was just played, before
							// Advance moves the campaign on, and stage upgrades are made permanent
							// for each player.
							currentCampaign.PlayerInfo[p].SetLevelScore(GameManager.Instance.Info.CurrentLevel,
                                ScoreManager.Instance.GetIndividualScore(p));
							foreach (Stat stat in currentCampaign.PlayerInfo[p].mechStats) {
								stat.KeepStageUpgrades();
							}
						}
						CampaignLevelCleared(currentCampaign);
						currentCampaign.Advance();
						NextLevel(currentCampaign.CurrentLevel);
                    }
				} else {
					// Starting at the number of recorded players adds only players who joined
					// since then. For example, with 1 recorded and 3 playing, indexes 1 and 2 are
					// added.
					for (int p = currentCampaign.PlayerInfo.Count; p < GameManager.PlayerCount; p++) {
						currentCampaign.AddPlayer(GameManager.Instance.Players[p]);
                    }
					
					// In Hyperspace levels the stage is not advanced from here.
					if (CurrentLevel.GameLevel != GameLevel.Hyperspace) {
						currentCampaign.Advance();
						NextStage(CurrentStage);
					}
                }
			} else {
				currentCampaign.Advance();
				NextStagePart(CurrentStagePart);
			}
		}

		/// <summary>
		/// Undoes the upgrades gained during the restarted level; this is the counterpart of
		/// KeepStageUpgrades when a level is cleared.
		/// </summary>
		void HandleCampaignLevelRestarted(Campaign campaign) {
			foreach (Campaign.PlayerCampaignInfo info in campaign.PlayerInfo) {
				foreach (Stat stat in info.mechStats) {
					stat.ResetStageUpgrades();
				}
			}
		}

		void HandlePlayerJoined(NewMenuManager menuManager, Player player, int playerIndex) {
			if (GameManager.CurrentGameMode != GameMode.Campaign || GameManager.PlayerCount <= currentCampaign.PlayerInfo.Count)
				return;
		}

		void HandleGameStateChanged (GameState newState, GameState oldState) {
			if (GameManager.CurrentGameMode != GameMode.Campaign)
				return;

            // Coming back to PreGame from between stages or from play starts whichever stage is
            // current.
            if (newState == GameState.PreGame) {
                if (oldState == GameState.BetweenStages || oldState == GameState.InGame) {
                    CurrentStage.Start();
                }
            }

			if (newState == GameState.GameOver && GameManager.Instance.LevelFailed) {
				campaignLevelFailedScreen.SetActive(true);
				// Puts the first button of the failed screen under the event system's selection,
				// so it has focus right away.
				GameManager.GlobalEventSystem.SetSelectedGameObject(campaignLevelFailedScreen.GetComponentInChildren<Button>().gameObject);
			}

            // Only a new campaign that has not been saved yet, going from PreGame into play at its
            // start, gets its players recorded, goes to the front of the saved list and is written
            // to disk. The Contains check keeps it from being inserted twice.
            if (newState == GameState.InGame && oldState == GameState.PreGame && currentCampaign.IsInBeginning && !savedCampaigns.Contains(this.currentCampaign)
				&& !GameManager.Instance.Info.BostonDemo) {
                for (int p = currentCampaign.PlayerInfo.Count; p < GameManager.PlayerCount; p++) {
                    currentCampaign.AddPlayer(GameManager.Instance.Players[p]);
                }

				savedCampaigns.Insert(0, this.currentCampaign);
				SaveCampaigns();
            } 

			// Runs on every start of play; when the block above has just run, no players are left
			// to add.
			if (newState == GameState.InGame && oldState == GameState.PreGame) {
				for (int p = currentCampaign.PlayerInfo.Count; p < GameManager.PlayerCount; p++) {
					currentCampaign.AddPlayer (GameManager.Instance.Players[p]);
				}
			}

			if (newState == GameState.LoadingScene || newState == GameState.PreGame || newState == GameState.CardShop) {
				campaignLevelFailedScreen.SetActive(false);
				campaignLevelCompletedScreen.SetActive(false);
			}
        }

		/// <summary>
		/// Callback for the debrief dialogue; the answer value is not used.
		/// </summary>
		public void EndCampaignLevel (bool answer) {
			if (currentCampaign.IsFinished) {
				CampaignEnded(currentCampaign);
            } else {
				campaignLevelCompletedScreen.SetActive(true);
			}
        }

		void HandleMenuChanged (NewMenuManager.Menu from, NewMenuManager.Menu to) {
			if (to == NewMenuManager.Menu.Campaign) {
				// With no saved campaigns, opening the campaign menu sets up a fresh campaign to
				// play.
				if (this.savedCampaigns.Count == 0) {
					Debug.Log("Campaign in the master profile was null, creating a new one");
					this.currentCampaign = new Campaign();
			        this.currentCampaign.Initialize();
		        }
            }
			else if (to == NewMenuManager.Menu.Loadout) {
				if (GameManager.Instance.Info.BostonDemo) {
					StartNewCampaign();
				}
			}
		}

        // Update is called once per frame
        void Update () {
		}

		/// <summary>
		/// Advances and raises NextStage without the part and stage checks used in
		/// HandleSpawningRoutineEnded.
		/// </summary>
		public void ForceStageAdvance() {
			currentCampaign.Advance();
			NextStage(CurrentStage);
        }

		bool LoadSavedCampaigns() {
			try {
				BinaryFormatter bf = new BinaryFormatter();
				// Hands SaveFileBinder the type names that make up the saved data.
				bf.Binder = new SaveFileBinder("campaign", "System.Collections.Generic.List`1", "Campaign", "Campaign+PlayerCampaignInfo", "Stat", "MechStat", "MechClass", "WeaponType");
				FileStream file = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + CampaignFileName, FileMode.Open);
				this.savedCampaigns = (List<Campaign>) bf.Deserialize(file);
				file.Close();
				Debug.Log("Loaded saved campaigns.");
				return true;
            }
            catch (Exception ex) {
                Debug.LogWarning(ex.Message);
				return false;
            }
        }
		
		public void SaveCampaigns() {
			if (GameManager.Instance.Info.BostonDemo)
				return;
			try {
				// Once a campaign is past its beginning and the custom options allow mech changes,
				// every player is marked as having a mech selected.
				if (this.currentCampaign != null && !this.currentCampaign.IsInBeginning &&
					Singleton<OptionsManager>.Instance.CurrentCustomOptions.CampaignMechChangeAllowed) {
					this.currentCampaign.PlayerInfo.ForEach( (info) => { info.mechSelected = true; return; });
				}

				if (this.currentCampaign != null && savedCampaigns.Count > 0) {
                    // Copies each present player's current state into the PlayerInfo entry with
                    // the same index.
                    for (int s = 0; s < GameManager.Instance.Players.Length; s++) {
                        if (GameManager.Instance.Players[s] == null)
                            continue;

                        this.currentCampaign.PlayerInfo[s].SetPlayerInfo(GameManager.Instance.Players[s]);
                    }
				}
					
				BinaryFormatter bf = new BinaryFormatter();
				// FileMode.Create rewrites the whole file with the full list each time.
				FileStream file = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + CampaignFileName, FileMode.Create);
				bf.Serialize(file, this.savedCampaigns);
				PlayerPrefs.SetInt(LastCampaignIndexKey, this.savedCampaigns.IndexOf(this.currentCampaign));
				file.Close();
				Debug.Log("Campaigns saved.");
				CampaignsSaved(this);
			} catch (SerializationException ex) {
                Debug.LogError(ex.Message);
            }
		}
		
		/// <summary>
		/// Builds a campaign that starts at the given level index, switches to campaign mode and
		/// starts the game at once.
		/// </summary>
		void PlayCampaignLevel(int levelIndex) {
			Singleton<OptionsManager>.Instance.SetCustomizablePreset(2);  // Default to customizable
			this.currentCampaign = new Campaign();
			this.currentCampaign.Initialize(levelIndex);
			GameManager.Instance.SetCurrentGameMode(GameMode.Campaign);
			GameManager.Instance.StartGameButton(false);
		}

		public void StartNewCampaignFromUI() {
			Singleton<CampaignManager>.Instance.StartNewCampaign();
        }

		/// <summary>
		/// With the BostonDemo flag set, it stops after resetting the players, so selected mechs
		/// are kept and the menu stays where it is.
		/// </summary>
		void StartNewCampaign() {
			this.currentCampaign = new Campaign();
			this.currentCampaign.Initialize();
			GameManager.Instance.ResetAllPlayers();
			if (GameManager.Instance.Info.BostonDemo) {
				return;
            }
			GameManager.Instance.SelectedMechs.Clear();
			NewMenuManager.Instance.SwitchMenu(NewMenuManager.Menu.Briefing);
		}
		
    	#region UI Calls
		public void LoadCampaign(int index) {
			// Set the currently used campaign
			if (savedCampaigns.Count <= index || index < 0) {
				Debug.LogWarning("Saved campaign index was out of bounds");
				return;
            }
			GameManager.Instance.SelectedMechs.Clear();
			this.currentCampaign = savedCampaigns[index];
			// Called with the default argument, while Start calls it with false for every campaign
			// it loads.
			this.currentCampaign.SetAfterLoading();
			CampaignLoaded(this.currentCampaign);
        }

		public void LoadCampaign(Campaign campaign) {
			GameManager.Instance.SelectedMechs.Clear(); // Cleared whenever a campaign is selected
            this.currentCampaign = campaign;
			this.currentCampaign.SetAfterLoading();
			CampaignLoaded(this.currentCampaign);
        }

		/// <summary>
		/// The answer comes from a confirmation prompt, and false changes nothing. Clearing
		/// currentCampaign first means the save below skips the player updates and stores -1 as the
		/// last index.
		/// </summary>
		public void DeleteCampaign(bool answer) {
			if (!answer)
				return;

			GameManager.Instance.SelectedMechs.Clear();
			this.savedCampaigns.Remove(this.selectedCampaign);
			CampaignDeleted(this.selectedCampaign);

			this.selectedCampaign = null;
			this.currentCampaign = null;
			SaveCampaigns();
		}

        public void ShowStageText() {
			// Hyperspace levels get no stage banner.
			if (CurrentLevel.GameLevel == GameLevel.Hyperspace)
				return;

			string text = "Stage " + (CurrentCampaign.CurrentStageIndex + 1);
			string sound = "announcer_stage";
			// The stage index is zero-based. Only stages 1 to 3 get a number suffix on the sound,
			// so later stages play the bare "announcer_stage" name.
			switch (CurrentCampaign.CurrentStageIndex + 1) {
				case 1:
					sound += "one";
					break;
				case 2:
					sound += "two";
					break;
				case 3:
					sound += "three";
					break;
			}
			Utility.PlaySound(sound);
			PopupManager.CreateTextPopup(text, Vector3.zero, Vector3.one / 15f, 2f, Color.white, Color.white / 2, 96, PopupAnimation.PopupGrowAndFadeOut);
        }
		#endregion
}
