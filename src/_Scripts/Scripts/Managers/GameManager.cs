/*
 * Acts as the game's central controller: it holds the current game mode and game state, the player
 * slots and their input devices, and drives scene loading, pausing, spawning and game over. Most
 * behaviour runs through the CurrentGameState setter, which reacts to each new state and is fed by
 * handlers that OnEnable subscribes to menu, campaign, gauntlet, card, health, options and device
 * events. Scene changes go through the LoadScene coroutine, and OnLevelWasLoaded then either
 * enters the menu state or calls StartGame, which spawns players and later hands them control.
 * Update reads the master input device each frame and dispatches on the current state for pause,
 * options and game-over input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DarkTonic.MasterAudio;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using UnityEngine.UI;

/// <summary>
/// Reached through Singleton&lt;GameManager&gt;.Instance; many members, including instance methods,
/// go through that instance rather than this object.
/// </summary>
public class GameManager : Singleton<GameManager> {
    /// <summary>
    /// Static copy of the mode for quick global checks; SetCurrentGameMode and HandleMenuChanged
    /// keep it in step with the serialized _currentGameMode, but OnEnable sets only this field.
    /// </summary>
    public static GameMode CurrentGameMode = GameMode.None;
    /// <summary>
    /// Global input gate checked at the top of Update; DisableInput clears it for a time, and
    /// entering the InGame state sets it again.
    /// </summary>
    public static bool AllowInput = true;
    public static bool BetaExpired = false;
    /// <summary>
    /// Set in Start from EventSystem.current and toggled by the state setter so UI navigation is
    /// off while in game.
    /// </summary>
    public static EventSystem GlobalEventSystem;

    [SerializeField] private bool debugModeEnabled = true;

    public GameInfo Info;
    public GameStats Stats;
    public LoadingScreen LoadingScreen;
    public GameObject PauseMenu;
    public Transform PlayerContainer;
    public GameOverEffect GameOverVFX;

    //Device-dependant Variables for online Boston-only demo version
    public bool useBetaTimer = false;
    public string[] levelNames;
    private DateTime betaLimitDateTime;
    public int betaYear = 2015;
    public int betaMonth = 10;
    public int betaDay = 15;
    public string betaLink = "www.betalink.com";

    public static event Action<GameState, GameState> GameStateChanged = (a, b) => { };
    public static event Action<GameManager, Scene> SceneLoadStarted = (a, b) => { };
    public static event Action<GameManager, Scene> SceneLoadEnded = (a, b) => { Resources.UnloadUnusedAssets(); };
    public static event Action<GameManager, int> MaxPlayerAmountChanged = (a, b) => { };
    public static event Action PlayersReset;

    /// <summary>
    /// One slot per possible player, sized in Start from Info.MaxPlayerAmount; empty slots stay
    /// null and every loop over it skips them.
    /// </summary>
    private Player[] players = null;
    /// <summary>
    /// Devices assigned to players, matched back by name and Meta when a device is reattached.
    /// </summary>
    public List<InputDevice> PlayerDevices = new List<InputDevice>();

    public int GauntletResources = 0;

    public float WaitBeforeControl = 1.0f; //how long the core is on screen in PreGame state. duration of the stage prep wait
    public bool additiveVibration = true;

    /// <summary>
    /// Builds a folder named SavesDir next to the game: on a macOS player the data path sits inside
    /// the app bundle, so it climbs two levels; on Windows, Linux and the editors one level;
    /// elsewhere it is relative to the working directory.
    /// </summary>
    public static string SaveLocation {
        get {
            switch (Application.platform) {
                case RuntimePlatform.OSXPlayer:
                return Application.dataPath + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar + "SavesDir";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.LinuxPlayer:
                    return Application.dataPath + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar + "SavesDir";
                default:
                return ".." + Path.DirectorySeparatorChar + "SavesDir";
            }
        }
    }

    /// <summary>
    /// Sums the current health of every spawned player, skipping empty slots and players not in the
    /// scene.
    /// </summary>
    public static float CurrentCombinedPlayerHealth {
        get {
            int health = 0;
            foreach (var player in Singleton<GameManager>.Instance.Players) {
                if (player == null || player.InGamePlayer == null) continue;
                // Each value is cast to int before adding, so fractions are dropped per player:
                // two players at 33.7 give 66, not 67.
                health += (int) player.InGamePlayer.healthManager.CurrentHealth;
            }
            return health;
        }
    }

    /// <summary>
    /// Maximum team health: base health times the armor multiplier times the player count, rounded.
    /// With a base of 100, a multiplier of 1.5 and 3 players this is 450.
    /// </summary>
    public static int CombinedMaxPlayerHealth {
        get { return Mathf.RoundToInt(PlayerHealthManager.baseHealth * Singleton<OptionsManager>.Instance.CurrentCustomOptions.ArmorMultiplier * Singleton<GameManager>.Instance.Info.CurrentPlayerAmount); }
    }

    public static float CurrentPlayerHealthFraction {
        // Float divided by int gives a float fraction, for example 225 of 450 gives 0.5.
        get { return (CurrentCombinedPlayerHealth) / CombinedMaxPlayerHealth; }
    }

    /// <summary>
    /// Outside the campaign weapons are always allowed; in the campaign the current stage decides.
    /// MeleeAvailable and SupersAvailable below follow the same rule.
    /// </summary>
    public static bool WeaponsAvailable {
        get {
            return CurrentGameMode != GameMode.Campaign || Singleton<CampaignManager>.Instance.CurrentStage.WeaponsAvailable;
        }
    }

    public static bool MeleeAvailable {
        get { return CurrentGameMode != GameMode.Campaign || Singleton<CampaignManager>.Instance.CurrentStage.MeleeAvailable; }
    }

    public static bool SupersAvailable {
        get {
            return CurrentGameMode != GameMode.Campaign || Singleton<CampaignManager>.Instance.CurrentStage.SupersAvailable;
        }
    }

    public bool DebugModeEnabled {
        get { return debugModeEnabled; }
    }

    public Player[] Players {
        get { return players; }
    }

    /// <summary>
    /// Sets both the static mode and the serialized field so checks on either agree.
    /// </summary>
    public void SetCurrentGameMode(GameMode gameMode) {
        CurrentGameMode = _currentGameMode = gameMode;
    }

    /// <summary>
    /// Lets the first arrival in the menu keep the music already started by the bootstrapper scene.
    /// </summary>
    private bool firstLoad = true;

    [SerializeField]
    private GameMode _currentGameMode = GameMode.None;
    private Scene currentScene = Scene.Bootstrapper;

    /// <summary>
    /// Set when all players are down or on exit to menu, cleared on entering InGame; the GameOver
    /// state uses it to tell a failed campaign level from a finished one.
    /// </summary>
    private bool levelFailed = false;
    public Scene CurrentScene { get { return currentScene; } }
    public bool LevelFailed { get { return levelFailed; } }

    /// <summary>
    /// Mech classes already taken, used to keep two players from choosing the same mech.
    /// </summary>
    private List<MechClass> selectedMechs = new List<MechClass>();

    public List<MechClass> SelectedMechs {
        get { return selectedMechs; }
        set { selectedMechs = value; }
    }

    [SerializeField]
    private GameState currentGameState;

    private GameState pauseHelperGamestate;
    /// <summary>
    /// Assigning a state runs all side effects for that state before the new value is stored.
    /// </summary>
    public GameState CurrentGameState {
        get {
            return currentGameState;
        }
        set {
            // Leaving the pause state closes the pause menu, except when opening in-game options,
            // which sits on top of it.
            if (currentGameState == GameState.Paused && value != GameState.InGameOptions) {
                PauseMenu.SetActive(false);
            }
            // Time runs normally in every state except Paused and InGameOptions, so options opened
            // from the pause menu keep the game frozen. This also means the wait inside LoadScene
            // runs even when loading starts from a paused game.
            if (value != GameState.Paused && value != GameState.InGameOptions) {
                Time.timeScale = 1;
            }

            GlobalEventSystem.enabled = !(value == GameState.InGame);
            // The cursor shows only in game and only if one of the player devices has "Key" in its
            // name.
            Cursor.visible = (value == GameState.InGame) && PlayerDevices.Find(pd => pd.Name.Contains("Key")) != null;

            // Raised with the new state first and the old second; while handlers run,
            // CurrentGameState still returns the old state.
            GameStateChanged(value, currentGameState);
            switch (value) {
                case GameState.InMenu:
                if (Info.BostonDemo)
                    Singleton<ScoreManager>.Instance.ResetScores();
                QualitySettings.shadowCascades = 2;
                // Entering the menu runs the same logic as switching from no menu to the main
                // menu, which caps players at four.
                HandleMenuChanged(NewMenuManager.Menu.None, NewMenuManager.Menu.Main);
                break;

                case GameState.LoadingScene:
                Singleton<ScoreManager>.Instance.ToggleScoreDisplay(false);
                Debug.Log("Loading scene!");
                break;

                case GameState.InGame:
                levelFailed = false;
                AllowInput = true;
                Debug.Log("In game!");
                Time.timeScale = 1;
                // Shadow cascades drop to 1 in game and go back to 2 in the menu.
                QualitySettings.shadowCascades = 1;
                Singleton<ScoreManager>.Instance.ToggleScoreDisplay(true);
                break;

                case GameState.Paused:
                Debug.Log("Game paused!");
                // Buttons are made interactable again because the InGameOptions state disables
                // them.
                foreach (Button button in PauseMenu.GetComponentsInChildren<Button>()) {
                    button.interactable = true;
                }
                pauseHelperGamestate = currentGameState;
                PauseMenu.SetActive(true);
                // Gives the first pause button focus so a controller can navigate the menu at
                // once.
                GlobalEventSystem.SetSelectedGameObject(PauseMenu.GetComponentInChildren<Button>().gameObject);
                Singleton<ScoreManager>.Instance.ToggleScoreDisplay(false);
                break;

                case GameState.GameOver:
                // In gauntlet mode the game-over screen stays up; Update then reads play-again or
                // exit input for it.
                if (_currentGameMode == GameMode.None) {
                    Debug.Log("Game over!");
                    Singleton<ScoreManager>.Instance.ToggleScoreDisplay(false);
                    AllowInput = false;
                } else if (_currentGameMode == GameMode.Campaign) {
                    // A failed campaign level stays on the game-over screen; a cleared one saves
                    // campaigns, clears active objects and returns to the menu.
                    if (levelFailed) {
                        Debug.Log("Campaign level failed!");
                        Singleton<ScoreManager>.Instance.ToggleScoreDisplay(false);
                    } else {
                        Singleton<CampaignManager>.Instance.SaveCampaigns();
                        Singleton<ActiveObjectManager>.Instance.DespawnAllActiveObjects();
                        StartCoroutine(LoadScene(Scene.Menu));
                    }
                }
                break;

                case GameState.CardShop:
                Debug.Log("Campaign level cleared! Shopping cards.");
                Singleton<WaveManager>.Instance.SpawnShopNPC(true);
                Singleton<ScoreManager>.Instance.ToggleScoreDisplay(false);
                break;

                case GameState.GameOverEffect:
                break;

                case GameState.EditingPresetName:
                Debug.Log("Preset name editing started.");
                break;

                case GameState.PreGame:
                // Coming from the card selection between stages, music fades back to full volume
                // over one second.
                if (currentGameState == GameState.BetweenStages) {
                    Singleton<AudioManager>.Instance.FadeMusicPlaylist(Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume, 1);
                }
                Time.timeScale = 1;
                Singleton<ScoreManager>.Instance.ToggleScoreDisplay(true);
                break;

                case GameState.BetweenStages:
                // In a Hyperspace campaign level the between-stages steps are skipped.
                if (CurrentGameMode == GameMode.Campaign && Singleton<CampaignManager>.Instance.CurrentLevel.GameLevel == GameLevel.Hyperspace) {
                    return;
                }
                // With revive at stage end, missing players are spawned again, 0.025 seconds
                // apart, whenever fewer are available than joined.
                if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.Revive == ReviveMode.StageEnd && AvailablePlayerCount != Info.CurrentPlayerAmount) {
                    StartCoroutine(SpawnPlayers(0.025f));
                }
                Singleton<ScoreManager>.Instance.ToggleScoreDisplay(false);
                // Music fades to half volume and input is blocked for three seconds while the card
                // selection opens.
                Singleton<AudioManager>.Instance.FadeMusicPlaylist(Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume * 0.5f, 1);
                StartCoroutine(DisableInput(3f));
                Singleton<CardUpgradeManager>.Instance.ShowCardSelection();
                break;

                case GameState.InGameOptions:
                foreach (Button button in PauseMenu.GetComponentsInChildren<Button>()) {
                    button.interactable = false;
                }
                break;

                case GameState.CampaignLevelCleared:
                if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.Revive == ReviveMode.StageEnd && AvailablePlayerCount != Info.CurrentPlayerAmount) {
                    StartCoroutine(SpawnPlayers(0.025f));
                }
                break;
            }

            currentGameState = value;
        }
    }

    /// <summary>
    /// Picks one non-null player at random; at least one slot must hold a player, or indexing the
    /// empty list throws.
    /// </summary>
    public Player RandomPlayer {
        get {
            List<Player> connectedPlayers = new List<Player>();
            foreach (var player in players) {
                if (player != null)
                    connectedPlayers.Add(player);
            }
            return connectedPlayers[Random.Range(0, connectedPlayers.Count)];
        }
    }

    /// <summary>
    /// Counts players that are spawned and currently available; players must already be allocated
    /// by Start.
    /// </summary>
    public static int AvailablePlayerCount {
        get {
            int amount = 0;
            for (int i = 0; i < Singleton<GameManager>.Instance.Players.Length; i++) {
                Player player = Singleton<GameManager>.Instance.Players[i];
                if (player != null && player.InGamePlayer != null) {
                    if (player.InGamePlayer.IsAvailable) {
                        amount++;
                    }
                }
            }
            return amount;
        }
    }

    public static int PlayerCount {
        get { return Singleton<GameManager>.Instance.Info.CurrentPlayerAmount; }
    }

    /// <summary>
    /// Unsubscribes every handler that OnEnable adds, so a disabled manager receives no events.
    /// </summary>
    private void OnDisable() {
        NewMenuManager.OnPlayerQuit -= HandleOnPlayerQuit;
        GauntletManager.NextGauntletStage -= HandleNextGauntletStage;
        PlayerBox.MechSelectionChanged -= HandleMechSelectionChanged;
        CampaignManager.CampaignEnded -= HandleCampaignEnded;
        CardUpgrade.CardSelected -= HandleCardSelected;
        PlayerHealthManager.PlayerIncapacitated -= HandlePlayerDiedOrIncapacitated;
        PlayerHealthManager.PlayerDied -= HandlePlayerDiedOrIncapacitated;
        CampaignManager.NextStage -= HandleNextStage;
        CampaignManager.CampaignLoaded -= HandleCampaignLoaded;
        NewMenuManager.MenuChanged -= HandleMenuChanged;

        OptionsManager.CustomOptionsPresetCreationCanceled -= HandleCustomOptionsPresetCreated;
        OptionsManager.CustomOptionsPresetCreated -= HandleCustomOptionsPresetCreated;
        OptionsManager.CustomizablePresetRenamed -= HandleCustomizablePresetRenamed;
        OptionsManager.CustomizablePresetDeleted -= HandleCustomizablePresetDeleted;
        OptionsManager.CustomOptionsRenameOrCreateStarted -= HandleCustomOptionsRenameOrCreateStarted;

        InputManager.OnDeviceAttached -= OnDeviceAttached;
        InputManager.OnDeviceDetached -= OnDeviceDetached;
    }

    private void OnEnable() {
        NewMenuManager.OnPlayerQuit += HandleOnPlayerQuit;
        GauntletManager.NextGauntletStage += HandleNextGauntletStage;
        PlayerBox.MechSelectionChanged += HandleMechSelectionChanged;
        CampaignManager.CampaignEnded += HandleCampaignEnded;
        CardUpgrade.CardSelected += HandleCardSelected;
        PlayerHealthManager.PlayerIncapacitated += HandlePlayerDiedOrIncapacitated;
        PlayerHealthManager.PlayerDied += HandlePlayerDiedOrIncapacitated;
        CampaignManager.NextStage += HandleNextStage;
        CampaignManager.CampaignLoaded += HandleCampaignLoaded;
        NewMenuManager.MenuChanged += HandleMenuChanged;

        // Both a created and a canceled preset return the game to the menu state.
        OptionsManager.CustomOptionsPresetCreationCanceled += HandleCustomOptionsPresetCreated;
        OptionsManager.CustomOptionsPresetCreated += HandleCustomOptionsPresetCreated;
        OptionsManager.CustomizablePresetRenamed += HandleCustomizablePresetRenamed;
        OptionsManager.CustomizablePresetDeleted += HandleCustomizablePresetDeleted;
        OptionsManager.CustomOptionsRenameOrCreateStarted += HandleCustomOptionsRenameOrCreateStarted;

        InputManager.OnDeviceAttached += OnDeviceAttached;
        InputManager.OnDeviceDetached += OnDeviceDetached;

        // In this demo setup the game always starts in campaign mode.
        if (Info.BostonDemo)
            CurrentGameMode = GameMode.Campaign;
    }

    private void HandleOnPlayerQuit(NewMenuManager nmm, Player player, int playerIndex) {
        // Frees the quitting player's mech so another player can pick it.
        selectedMechs.Remove(player.SelectedMech.MechClass);
    }

    private void HandleNextGauntletStage() {
        if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.Revive == ReviveMode.StageEnd && AvailablePlayerCount != Info.CurrentPlayerAmount) {
            //  Respawn dead players at the end of gauntlet stage
            StartCoroutine(SpawnPlayers(0.025f));
        }
    }

    private void HandleMechSelectionChanged(PlayerBox pb, bool mechSelected) {
        if (mechSelected) {
            // Selecting a mech that is already listed does nothing, so each class appears once.
            if (selectedMechs.Contains(pb.Player.SelectedMech.MechClass))
                return;
            selectedMechs.Add(pb.Player.SelectedMech.MechClass);
        } else if (CurrentGameMode == GameMode.None || (CurrentGameMode == GameMode.Campaign && !Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo.Exists(pi => pi.mechSelected && pi.mechClass == pb.Player.SelectedMech.MechClass))) {
            selectedMechs.Remove(pb.Player.SelectedMech.MechClass);
        }
    }

    /// <summary>
    /// Waits 1.5 seconds, clears active objects and loads the credits scene.
    /// </summary>
    public IEnumerator CampaignEndHelper(bool answer) {
        yield return new WaitForSeconds(1.5f);
        Singleton<ActiveObjectManager>.Instance.DespawnAllActiveObjects();
        LoadToScene(Scene.Credits);
    }

    public void LoadCredits() {
        Singleton<GameManager>.Instance.LoadToScene(Scene.Credits);
    }

    private void HandleCampaignEnded(Campaign campaign) {
        // The CampaignEnd state has no case in the setter, so only the event and the stored state
        // change.
        CurrentGameState = GameState.CampaignEnd;
        StartCoroutine(CampaignEndHelper(true));

        if (Info.BostonDemo)
            Singleton<HighScoreManager>.Instance.SaveNewEntry();
    }

    private void HandleCardSelected(CardUpgrade card) {
        TryToCloseCardSelection();
    }

    public void TryToCloseCardSelection() {
        // Hides the cards only between stages and only once every player has picked one.
        if (CurrentGameState == GameState.BetweenStages && Singleton<CardUpgradeManager>.Instance.AllPlayersHaveSelectedCards)
            Singleton<CardUpgradeManager>.Instance.HideCardSelection();
    }

    private void HandlePlayerDiedOrIncapacitated(PlayerHealthManager healthManager) {
        // Each death or incapacitation checks the whole team; game over starts only when none is
        // still available.
        if (!AllPlayersDeadOrInCapacitated)
            return;
        levelFailed = true;
        GameOver();
    }

    private void HandleNextStage(Stage stage) {
        // A new stage opens the between-stages card selection through the state setter.
        CurrentGameState = GameState.BetweenStages;
    }

    /// <summary>
    /// Rebuilds each existing player from the loaded campaign's player info while keeping the same
    /// controller.
    /// </summary>
    private void HandleCampaignLoaded(Campaign loadedCampaign) {
        for (int i = 0; i < loadedCampaign.PlayerInfo.Count; i++) {
            InputDevice inputDevice = null;
            if (players[i] == null) {
                continue;
            }
            players[i].Destroy();
            // The controller is read before the slot is replaced so the new player keeps it.
            inputDevice = players[i].PlayerInputSettings.Controller;

            players[i] = new Player("Player " + (i + 1), i, Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo[i]);
            players[i].PlayerInputSettings = new Player.InputSettings(inputDevice);

            players[i].Initialize();
            // Temporary stat bonuses are cleared so a loaded campaign starts from its saved stats.
            players[i].SelectedMech.ResetAllTemporaryStatBonuses();
        }
    }

    private void HandleMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to) {
        // Entering the gauntlet menu from the main menu switches to gauntlet mode and drops all
        // joined players.
        if (to == NewMenuManager.Menu.Gauntlet && from == NewMenuManager.Menu.Main) {
            CurrentGameMode = _currentGameMode = GameMode.None;
            ResetAllPlayers();
        } else if (to == NewMenuManager.Menu.Campaign || to == NewMenuManager.Menu.Briefing) {
            CurrentGameMode = _currentGameMode = GameMode.Campaign;
        } else if (to == NewMenuManager.Menu.Main) {
            LimitPlayersTo(4);
        } else if (to == NewMenuManager.Menu.Loadout && Info.BostonDemo) {
            //no briefing available, campaign started.
            CurrentGameMode = _currentGameMode = GameMode.Campaign;
        }

        if (to == NewMenuManager.Menu.Loadout) {
            // The mech list starts empty each time loadout opens.
            selectedMechs.Clear();
            // When continuing a campaign already in progress and mech changes are off, the
            // previous mechs are listed as taken so players keep them.
            if (from == NewMenuManager.Menu.Briefing && !Singleton<CampaignManager>.Instance.CurrentCampaign.IsInBeginning) {
                if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.CampaignMechChangeAllowed) {
                    return;
                }
                //Ensure all players selected the same mechs as they had before when continuing a level
                for (int i = 0; i < Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo.Count; i++) {
                    selectedMechs.Add(Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo[i].mechClass);
                }
            }
        }
    }

    /// <summary>
    /// Handles both creation and cancelation, since OnEnable subscribes it to both events.
    /// </summary>
    private void HandleCustomOptionsPresetCreated(OptionsManager arg1, CustomizableOptions arg2) {
        Singleton<GameManager>.Instance.CurrentGameState = GameState.InMenu;
    }

    private void HandleCustomizablePresetRenamed(OptionsManager arg1, CustomizableOptions arg2, string arg3) {
        Singleton<GameManager>.Instance.CurrentGameState = GameState.InMenu;
    }

    private void HandleCustomizablePresetDeleted(OptionsManager arg1, string arg2) {
        Singleton<GameManager>.Instance.CurrentGameState = GameState.InMenu;
    }

    /// <summary>
    /// Editing a preset name gets its own state so menu input can treat it apart.
    /// </summary>
    private void HandleCustomOptionsRenameOrCreateStarted(OptionsManager obj) {
        Singleton<GameManager>.Instance.CurrentGameState = GameState.EditingPresetName;
    }

    /// <summary>
    /// Finds an inactive stored device with the same name and Meta and puts the new device in that
    /// slot, so a player gets their controller back after reconnecting.
    /// </summary>
    private void OnDeviceAttached(InputDevice device) {
        Debug.Log("Attached: " + device.Name);
        List<InputDevice> managerDevices = Singleton<GameManager>.Instance.PlayerDevices;
        for (int i = 0; i < managerDevices.Count; ++i) {
            InputDevice managerDevice = managerDevices[i];
            if (managerDevice.Active == false && managerDevice.Name == device.Name && managerDevice.Meta == device.Meta) {
                Debug.Log("Found a match for " + device.Name + ". Adding to PlayerDevices[" + i + "].");
                Singleton<GameManager>.Instance.PlayerDevices[i] = device;
                managerDevice.Active = true;
                return;
            }
        }
        // With no match, the device is not added to any player.
        Debug.Log("Couldn't find a match for " + device.Name);
    }

    /// <summary>
    /// Marks the matching stored device inactive so OnDeviceAttached can later match a replacement
    /// to its slot.
    /// </summary>
    private void OnDeviceDetached(InputDevice device) {
        Debug.Log("Detached: " + device.Name);
        List<InputDevice> managerDevices = Singleton<GameManager>.Instance.PlayerDevices;
        for (int i = 0; i < managerDevices.Count; ++i) {
            if (managerDevices[i] == device) {
                managerDevices[i].Active = false;
                break;
            }
        }
    }

    public void ChangeMasterDeviceOnButtonPress() {
        // Shows a message box whose confirm callback calls ChangeMasterDevice.
        MessageBox.Create("change master device", "Press any button on the device you want to assign as the master device", MessageBox.BoxType.Informational, GlobalEventSystem.currentSelectedGameObject, Singleton<GameManager>.Instance.ChangeMasterDevice, 5, true);
    }

    /// <summary>
    /// Clears the master device, then takes the first device with any button pressed, held or just
    /// released.
    /// </summary>
    public void ChangeMasterDevice(bool answer) {
        if (!answer) return;

        InputManager.MasterDevice = null;

        // If no device shows button activity, the master stays null and Update returns early until
        // one is set.
        foreach (InputDevice inputDevice in InputManager.Devices) {
            if ((inputDevice.AnyButton.WasPressed) || (inputDevice.AnyButton.IsPressed) || (inputDevice.AnyButton.WasReleased)) {
                InputManager.MasterDevice = inputDevice;
                break;
            }
        }
    }

    private void Start() {
        GlobalEventSystem = EventSystem.current;
        // Players exists only after Start; properties that loop over it need it to have run.
        players = new Player[Info.MaxPlayerAmount];
    }

    /// <summary>
    /// Does nothing without a master device or while input is blocked; otherwise routes input by
    /// the current state.
    /// </summary>
    private void Update() {
        if (InputManager.MasterDevice == null)
            return;
        if (AllowInput == false)
            return;

        if (CurrentGameState == GameState.InMenu && Singleton<NewMenuManager>.Instance.CurrentMenuView == NewMenuManager.Menu.Main) {
            // Escape on the main menu asks to exit, unless a message box is already open.
            if (Input.GetKeyDown(KeyCode.Escape) && !MessageBox.IsVisible) {
                InitiateExitGameConfirmation();
            }
        } else if (CurrentGameState == GameState.InGame) {
            UpdateInGameState();
        } else if (CurrentGameState == GameState.Paused) {
            UpdatePauseState();
        } else if (CurrentGameState == GameState.InGameOptions) {
            UpdateInGameOptionsState();
        } else if (CurrentGameState == GameState.GameOver && CurrentGameMode == GameMode.None) {
            UpdateGameOverState();
        }
    }

    private void UpdateInGameState() {
        // Pause is ignored while a dialogue box is open.
        if (!DialogueBox.IsVisible) {
            if (InputManager.MasterDevice.MenuWasPressed || Input.GetKeyDown(KeyCode.Escape)) {
                TogglePauseMenu();
            }
        }
    }

    private void UpdatePauseState() {
        if (MessageBox.IsVisible) return;
        // The back button, the menu button or Escape all close the pause menu.
        if (InputManager.MasterDevice.Action2.WasPressed || InputManager.MasterDevice.MenuWasPressed || Input.GetKeyDown(KeyCode.Escape)) {
            TogglePauseMenu();
        }
    }

    private void UpdateInGameOptionsState() {
        if (InputManager.MasterDevice.Action3.WasPressed || InputManager.MasterDevice.Action2.WasPressed || Input.GetKeyDown(KeyCode.Escape)) {
            Singleton<OptionsManager>.Instance.ToggleInGameOptions();
        }
    }

    private void UpdateGameOverState() {
        // Releasing the first action button restarts; releasing the second goes back to the menu.
        if (InputManager.MasterDevice.Action1.WasReleased) {
            PlayAgainButton(true);
        } else if (InputManager.MasterDevice.Action2.WasReleased) {
            ExitToMenuButton();
        }
    }

    /// <summary>
    /// Checks only the first CurrentPlayerAmount slots; empty or unspawned slots are skipped, so
    /// with none spawned this is true.
    /// </summary>
    public bool AllPlayersDeadOrInCapacitated {
        get {
            for (int i = 0; i < Info.CurrentPlayerAmount; i++) {
                if (players[i] == null || players[i].InGamePlayer == null) continue;
                if (players[i].InGamePlayer.IsAvailable) return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Only changes the stored cap and informs listeners; the players array keeps the size set in
    /// Start.
    /// </summary>
    public void LimitPlayersTo(int newPlayerCap) {
        Info.MaxPlayerAmount = newPlayerCap;
        MaxPlayerAmountChanged(this, newPlayerCap);
    }

    /// <summary>
    /// Flips between Paused and InGame through the state setter, then sets time scale and plays a
    /// sound.
    /// </summary>
    public void TogglePauseMenu() {
        Singleton<GameManager>.Instance.CurrentGameState = (Singleton<GameManager>.Instance.CurrentGameState == GameState.Paused) ? GameState.InGame : GameState.Paused;

        if (Singleton<GameManager>.Instance.CurrentGameState != GameState.Paused) {
            Time.timeScale = 1f;
            Utility.PlaySound("ui_pause_off");
            // In a Hyperspace campaign level the music playlist is resumed on unpause and paused
            // on pause.
            if (CurrentGameMode == GameMode.Campaign && Singleton<CampaignManager>.Instance.CurrentLevel.GameLevel == GameLevel.Hyperspace) {
                Singleton<AudioManager>.Instance.MusicController.ResumePlaylist();
            }
        } else {
            if (CurrentGameMode == GameMode.Campaign && Singleton<CampaignManager>.Instance.CurrentLevel.GameLevel == GameLevel.Hyperspace) {
                Singleton<AudioManager>.Instance.MusicController.PausePlaylist();
            }
            // Set after the state change because the setter leaves time scale alone for Paused.
            Time.timeScale = 0f;
            Utility.PlaySound("ui_pause_on");
        }
    }

    public void InitiateExitGameConfirmation() {
        Utility.PlaySound("ui_ok1");
        // QuitGameButton gets the box's answer, so only a confirmed answer quits.
        MessageBox.ConfirmAnswer answer = Singleton<GameManager>.Instance.QuitGameButton;
        MessageBox.Create("Exit game?", "Do you wish to exit the game?", MessageBox.BoxType.Confirmation, GlobalEventSystem.currentSelectedGameObject, answer, 5f, false);
    }

    /// <summary>
    /// Destroys and empties every player slot, clears assigned devices and sets the player count to
    /// zero.
    /// </summary>
    public void ResetAllPlayers() {
        for (int i = 0; i < players.Length; ++i) {
            if (players[i] != null) {
                players[i].Destroy();
                players[i] = null;
            }
        }
        PlayerDevices.Clear();
        Info.CurrentPlayerAmount = 0;
        // PlayersReset has no default handler, unlike the other events, so it is checked for null.
        if (PlayersReset != null)
            PlayersReset();
    }

    /// <summary>
    /// Returns the first player whose controller is the master device, or null with a warning if
    /// none is.
    /// </summary>
    public Player GetMasterPlayer() {
        for (int i = 0; i < Players.Length; i++) {
            if (Players[i] != null) {
                if (Players[i].PlayerInputSettings.Controller.IsMaster) {
                    return Players[i];
                }
            }
        }
        Debug.LogWarning("There should ALWAYS be a master player");
        return null;
    }

    public void SetCurrentLevel(int levelIndex) {
        // The index is cast straight to GameLevel, so it must match that enum's values.
        Singleton<GameManager>.Instance.Info.CurrentLevel = (GameLevel) levelIndex;
    }

    public void StartGameButton(bool silent = false) {
        // Ignored while the loading screen is shown or a scene is already loading, so repeated
        // presses start one load.
        if (Singleton<GameManager>.Instance.LoadingScreen.gameObject.activeInHierarchy)
            return;
        if (Singleton<GameManager>.Instance.CurrentGameState == GameState.LoadingScene) {
            return;
        }
        if (!silent) {
            Utility.PlaySound("ui_ok1");
        }

        // Gauntlet and campaign both use the InGame scene; challenge mode has its own scene.
        if (CurrentGameMode == GameMode.None) {
            Singleton<GameManager>.Instance.StartCoroutine(Singleton<GameManager>.Instance.LoadScene(Scene.InGame));
        } else if (CurrentGameMode == GameMode.Challenge) {
            Singleton<GameManager>.Instance.StartCoroutine(Singleton<GameManager>.Instance.LoadScene(Scene.Challenge));
        } else if (CurrentGameMode == GameMode.Campaign) {
            Singleton<GameManager>.Instance.StartCoroutine(Singleton<GameManager>.Instance.LoadScene(Scene.InGame));
        }
    }

    /// <summary>
    /// Blocks input for the given time; entering InGame sets AllowInput again, and with overlapping
    /// calls the first to finish re-enables input.
    /// </summary>
    private IEnumerator DisableInput(float duration) {
        AllowInput = false;
        yield return new WaitForSeconds(duration);
        AllowInput = true;
    }

    public void LoadToScene(Scene scene) {
        StartCoroutine(LoadScene(scene));
    }

    /// <summary>
    /// Shows the loading screen, waits one second, then loads the scene by its enum value, which
    /// must equal the build index.
    /// </summary>
    private IEnumerator LoadScene(Scene scene) {
        SceneLoadStarted(this, scene);
        float timeStampAtLoadStart = Time.time;
        // Entering LoadingScene also resets time scale to 1, so the one-second wait below runs in
        // real time.
        CurrentGameState = GameState.LoadingScene;

        LoadingScreen.gameObject.SetActive(true);
        LoadingScreen.Show();
        yield return new WaitForSeconds(1);

        currentScene = scene;

        // The game-over effect may still be parented to the camera; moving it back under this
        // object keeps it with the manager rather than the old scene.
        GameOverVFX.transform.parent = transform;
        GameOverVFX.gameObject.SetActive(false);

        AsyncOperation levelLoad = Application.LoadLevelAsync((int)scene);

        yield return levelLoad;

        // The default handler on SceneLoadEnded unloads unused assets after every load.
        SceneLoadEnded(this, scene);
        float timeItTookToLoad = Time.time - timeStampAtLoadStart;
        Debug.Log(scene + " was loaded in " + timeItTookToLoad + " seconds.");
        LoadingScreen.Hide();
    }

    /// <summary>
    /// Runs after each scene load; the scene number is cast back to Scene, so enum order must match
    /// the build order.
    /// </summary>
    private void OnLevelWasLoaded(int sceneNumber) {
        Scene scene = (Scene) sceneNumber;
        Debug.Log("Loaded level " + scene + ".");
        if (scene == Scene.Bootstrapper) {
            AudioManager.ChangeMusic("Menu");
        } else if (scene == Scene.Menu) {
            Singleton<AudioManager>.Instance.ResetLowPass();
            // The first menu load keeps the bootstrapper's music; later loads switch to the main
            // menu track.
            if (!firstLoad)
                AudioManager.ChangeMusic("Main Menu");
            else
                firstLoad = false;
            Singleton<GameManager>.Instance.CurrentGameState = GameState.InMenu;
        } else if (scene == Scene.InGame || scene == Scene.Challenge) {
            Singleton<AudioManager>.Instance.ResetLowPass();
            // Both game scenes start play with the configured delay before control.
            Singleton<GameManager>.Instance.StartGame(WaitBeforeControl);
        }
    }

    /// <summary>
    /// Enters PreGame, then starts the mode-specific intro: a campaign stage, a gauntlet briefing
    /// that grants control when answered, or a timed wait in challenge mode.
    /// </summary>
    private void StartGame(float timeAfterPlayerControlIsEnabled = 0) {
        CurrentGameState = GameState.PreGame;

        if (CurrentGameMode == GameMode.Campaign) {
            Level level = Singleton<CampaignManager>.Instance.CurrentCampaign.CurrentLevel;
            Info.CurrentLevel = level.GameLevel;
            Singleton<CampaignManager>.Instance.CurrentStage.Start();
        } else if (CurrentGameMode != GameMode.Challenge) {
            // Gauntlet control is granted by the dialogue callback rather than by a timer.
            Singleton<DialogueManager>.Instance.CreateDialogue(Singleton<GauntletManager>.Instance.GauntletLevel.Briefing, answer => Singleton<GameManager>.Instance.EnablePlayerControl(answer), true);
        } else {
            DelayedPlayerControl();
        }
        // Players are spawned half a second apart after the atmosphere is set up.
        ChooseAtmosphere();
        StartCoroutine(SpawnPlayers(0.5f));

        Singleton<ItemManager>.Instance.Setup();
        Singleton<CollectibleManager>.Instance.ResetCollectibleChances();
    }

    /// <summary>
    /// Grants control after WaitBeforeControl seconds.
    /// </summary>
    public void DelayedPlayerControl() {
        StartCoroutine(EnablePlayerControlRoutine());
    }

    private IEnumerator EnablePlayerControlRoutine() {
        yield return new WaitForSeconds(WaitBeforeControl);
        EnablePlayerControl(true);
    }

    /// <summary>
    /// The answer is ignored; any dialogue result moves the game to InGame.
    /// </summary>
    public void EnablePlayerControl(bool answer) {
        CurrentGameState = GameState.InGame;
    }

    private void ChooseAtmosphere() {
        // Debug mode skips loading the atmosphere prefab.
        if (DebugModeEnabled)
            return;
        // Loads a prefab named after the level enum from Atmospheres in Resources.
        Instantiate(Resources.Load<GameObject>("Atmospheres/" + Info.CurrentLevel.ToString()));
    }

    /// <summary>
    /// Spawns each player that has a slot, is not already in the scene, has picked a mech and has a
    /// controller, waiting the delay after every slot, empty or not.
    /// </summary>
    private IEnumerator SpawnPlayers(float delayBetweenPlayers) {
        for (int i = 0; i < Players.Length; ++i) {
            if (Players[i] != null && (Players[i].InGamePlayer == null) && Players[i].SelectedMech.MechClass != MechClass.None && Players[i].PlayerInputSettings.Controller != null) {
                SpawnPlayer(Players[i]);
            }
            yield return new WaitForSeconds(delayBetweenPlayers);
        }
    }

    public void SpawnPlayer(Player playerToSpawn) {
        PlayerManager pm;
        // Players start 20 units left of the view; height drops with player index: with four
        // slots, index 0 starts four fifths up the view and index 3 one fifth.
        Vector3 startPos = new Vector3(CameraManager.CameraBounds.left - 20, CameraManager.CameraBounds.bottom + CameraManager.CameraBounds.height / 5 * (Players.Length - playerToSpawn.PlayerIndex));
        // Target x is chosen randomly 12 to 20 units inside the left edge at the same height.
        Vector3 targetPos = new Vector3(CameraManager.CameraBounds.left + Random.Range(12f, 20f), startPos.y);
        // The pulse moves the player from start to target in 0.5 time units along the falloff
        // curve.
        MovementPulse jumpInPulse = new MovementPulse(startPos, targetPos, 0.5f, Singleton<VisualManager>.Instance.GetComponent<Curves>().distanceFalloffCurve);
        // Spawned from the object pool and then bound to the player data before the entrance.
        GameObject go = Singleton<PoolManager>.Instance.Spawn("Player", startPos);
        pm = go.GetComponent<PlayerManager>();
        pm.InitializePlayer(playerToSpawn);

        go.GetComponent<PlayerInputManager>().SwooshIntoView(jumpInPulse);
    }

    /// <summary>
    /// Ignores repeated calls while the game-over effect or screen is already active.
    /// </summary>
    public void GameOver() {
        if (currentGameState == GameState.GameOver || currentGameState == GameState.GameOverEffect) {
            return;
        }
        CurrentGameState = GameState.GameOverEffect;
        // After a two-second fade the routine switches to the GameOver state.
        StartCoroutine(GameOverEffectRoutine(2f));
    }

    private IEnumerator GameOverEffectRoutine(float fadeDuration) {
        GameOverVFX.gameObject.SetActive(true);
        // Puts the effect just in front of the main camera and stretches it to cover the view.
        GameOverVFX.transform.parent = Camera.main.transform;
        GameOverVFX.transform.localPosition = new Vector3(0, 0, Camera.main.nearClipPlane + 1);
        Utility.StretchMeshToFillView(GameOverVFX.transform);
        GameOverVFX.Fade(fadeDuration);
        yield return new WaitForSeconds(fadeDuration);
        // Only gauntlet mode records a high score, and only when the score qualifies.
        if (_currentGameMode == GameMode.None && Singleton<HighScoreManager>.Instance.IsHighScore())
            Singleton<HighScoreManager>.Instance.SaveNewEntry();
        CurrentGameState = GameState.GameOver;
    }

    public void PlayAgainButtonWithConfirmation() {
        // In the campaign a restart asks first, since level progress is lost; other modes restart
        // at once.
        if (CurrentGameMode == GameMode.Campaign) {
            MessageBox.Create("Restart level?", "All progress from the level start will be lost. Are you sure you want to restart the level?", MessageBox.BoxType.Confirmation, GlobalEventSystem.currentSelectedGameObject, Singleton<GameManager>.Instance.PlayAgainButton, 5, false);
        } else {
            PlayAgainButton(true);
        }
    }
    public void PlayAgainButton(bool answer) {
        if (!answer)
            return;
        // Restarting a campaign level from the pause menu first resets the campaign's level
        // progress.
        if (CurrentGameMode == GameMode.Campaign && CurrentGameState == GameState.Paused) {
            Singleton<CampaignManager>.Instance.CurrentCampaign.RestartCurrentLevel();
        }

        Singleton<ActiveObjectManager>.Instance.DespawnAllActiveObjects();
        Singleton<HighScoreManager>.Instance.HideHighScores();
        MasterAudio.StopMixer();
        if (CurrentGameMode == GameMode.None) {
            Singleton<ScoreManager>.Instance.ResetScores();
        }
        // Reloads the scene currently loaded in Unity, cast to Scene.
        StartCoroutine(LoadScene((Scene) Application.loadedLevel));
    }

    public void ExitToMenuButton() {
        // Marks the level failed so the campaign game-over path does not save and reload on its
        // own.
        levelFailed = true;
        Singleton<ActiveObjectManager>.Instance.DespawnAllActiveObjects();
        Singleton<HighScoreManager>.Instance.HideHighScores();
        Singleton<ScoreManager>.Instance.ResetScores();
        Singleton<ScoreManager>.Instance.ToggleScoreDisplay(false);
        // Campaign exit drops all players; challenge exit switches back to gauntlet mode.
        if (CurrentGameMode == GameMode.Campaign) {
            ResetAllPlayers();
        } else if (CurrentGameMode == GameMode.Challenge) {
            SetCurrentGameMode(GameMode.None);
        }
        MasterAudio.StopEverything();
        Utility.PlaySound("ui_back");
        StartCoroutine(LoadScene(Scene.Menu));
    }

    /// <summary>
    /// Used as a message box callback: a false answer only plays the back sound, a true one quits.
    /// </summary>
    public void QuitGameButton(bool confirmationAnswer = false) {
        if (!confirmationAnswer) {
            Utility.PlaySound("ui_back");
            return;
        }
        Utility.PlaySound("ui_ok1");
        Application.Quit();
    }
}
