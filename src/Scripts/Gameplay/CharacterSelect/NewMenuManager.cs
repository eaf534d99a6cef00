/*
 * Drives the main menu and character-select screens: it maps input devices to player slots, keeps
 * track of which device is the master, and animates switches between menu views. Each frame,
 * Update polls the active InControl device. An Action1 release on the loadout view goes to
 * PlayerJoined and an Action2 press goes to WaitForPlayerToQuit, and both paths edit GameManager's
 * PlayerDevices list, Players array and player count together. Handlers subscribed in OnEnable
 * react to player resets, cap changes, preset renaming, device loss and ready-state changes. Once
 * every occupied PlayerBox is ready, a coroutine starts the deploy and then the game.
 */
using UnityEngine;
using System.Collections;
using InControl;
using UnityEngine.EventSystems;

public class NewMenuManager : Singleton<NewMenuManager> {
    public static bool AllowMouse;

    /// <summary>
    /// Menu values double as indices into MenuViews and MainMenuButtons, so both arrays must be
    /// laid out in this enum's order; None is also used as the "in transition" marker.
    /// </summary>
    public enum Menu { Main, Options, Campaign, Gauntlet, Briefing, HighScores, Loadout, None, All }
    public UnityEngine.UI.Image OverlayGradient;
    public RectTransform Bottombar;
	public Transform PlayerStands;
    /// <summary>
    /// OpenMenu sets this to None for the length of a transition, which makes SwitchMenu ignore
    /// further requests until the new view is in place.
    /// </summary>
    public Menu CurrentMenuView;
	/// <summary>
	/// Indexed by Menu; each entry needs a MenuView component, and entry 0's FirstActive is the
	/// control selected at start and when a master device first joins.
	/// </summary>
	public GameObject[] MenuViews;
    /// <summary>
    /// Indexed by the Menu being left: when returning to Main, the button at that index is selected
    /// again; null entries leave the selection alone.
    /// </summary>
    public GameObject[] MainMenuButtons;
	/// <summary>
	/// Box i mirrors GameManager.Players[i]; the join, quit and ready checks all rely on that index
	/// pairing.
	/// </summary>
	public PlayerBox[] PlayerBoxes;
    /// <summary>
    /// Events start with an empty delegate so they can be raised without a null check even when
    /// nobody is subscribed.
    /// </summary>
    public static event System.Action<Menu, Menu> MenuChanged = delegate {};
    public static event System.Action<NewMenuManager, Player, int> OnPlayerJoined = delegate { };
    public static event System.Action<NewMenuManager, Player, int> OnPlayerQuit = delegate { };
    /// <summary>
    /// Index into PlayerBoxes of the master device's slot; SwitchMenu asks that box whether menu
    /// switching is currently allowed.
    /// </summary>
    private int masterPlayerBox = 0;
    public int MasterPlayerBox { get { return masterPlayerBox; } }

    /// <summary>
    /// True while a preset is being renamed or created; SwitchMenu refuses to change views until an
    /// end event clears it.
    /// </summary>
    private bool changingPresetName = false;
    /// <summary>
    /// Set once every occupied box is ready; while true, new joins are refused, and
    /// EnableGameStarting only starts the game if it is still true after its delay.
    /// </summary>
    private bool readyToStartTheGame = false;

    private GameObject restoreControlHereAfterPresetNameEdit;
    /// <summary>
    /// Handle to the running start countdown so OnReadyStateChanged can stop it when someone
    /// becomes unready.
    /// </summary>
    Coroutine gameStartRoutine;

    /// <summary>
    /// Mirrors every subscription made in OnEnable; the events are static, so without this they
    /// would keep calling a disabled manager.
    /// </summary>
    void OnDisable() {
        GameManager.PlayersReset                       -= HandlePlayersReset;
        GameManager.MaxPlayerAmountChanged             -= OnMaxPlayerAmountChanged;
        OptionsManager.CustomizablePresetRenamed       -= HandleCustomizablePresetRenamed;
        OptionsManager.CustomOptionsRenameOrCreateStarted      -= OnCustomOptionsRenameOrCreateStarted;
        OptionsManager.CustomOptionsPresetCreated              -= OnCustomOptionsPresetCreationEnded;
        OptionsManager.CustomOptionsPresetCreationCanceled     -= OnCustomOptionsPresetCreationEnded;
        MenuChanged                                    -= HandleMenuChanged;
        PlayerBox.ReadyStateChanged                    -= OnReadyStateChanged;
        InputManager.OnDeviceDetached                  -= OnDeviceDetached;
    }

    /// <summary>
    /// Selects the first control of view 0, then either refreshes the boxes from players already in
    /// GameManager (e.g. returning to this scene) or joins the master device as player one.
    /// </summary>
    void Start() {
        GameManager.GlobalEventSystem.SetSelectedGameObject(MenuViews[0].GetComponent<MenuView>().FirstActive);
        if (PlayersAlreadyJoined()) {
            return;
        }
        masterPlayerBox = 0;
        PlayerJoined(InputManager.MasterDevice);
    }

    /// <summary>
    /// Copies every existing GameManager player into the box with the same index and reports
    /// whether any slot was occupied.
    /// </summary>
    bool PlayersAlreadyJoined() {
        bool foundAtLeastOne = false;
        for (int i = 0; i < GameManager.PlayerCount; i++) {
            if (Singleton<GameManager>.Instance.Players[i] != null) {
                PlayerBoxes[i].UpdatePlayerStatus(Singleton<GameManager>.Instance.Players[i]);
                foundAtLeastOne = true;
            }
        }
        return foundAtLeastOne;
    }

    /// <summary>
    /// Besides subscribing, brings every optimized bloom effect in the scene in line with the saved
    /// display option.
    /// </summary>
    void OnEnable() {
        GameManager.PlayersReset                     += HandlePlayersReset;
        GameManager.MaxPlayerAmountChanged           += OnMaxPlayerAmountChanged;
        OptionsManager.CustomizablePresetRenamed     += HandleCustomizablePresetRenamed;
        OptionsManager.CustomOptionsRenameOrCreateStarted       += OnCustomOptionsRenameOrCreateStarted;
        OptionsManager.CustomOptionsPresetCreated               += OnCustomOptionsPresetCreationEnded;
        OptionsManager.CustomOptionsPresetCreationCanceled      += OnCustomOptionsPresetCreationEnded;
        MenuChanged                                             += HandleMenuChanged;
        PlayerBox.ReadyStateChanged                  += OnReadyStateChanged;
        InputManager.OnDeviceDetached                += OnDeviceDetached;

        foreach(var bloom in FindObjectsOfType<UnityStandardAssets.ImageEffects.BloomOptimized>()) {
            bloom.enabled = Singleton<OptionsManager>.Instance.CurrentDisplayOptions.Bloom;
        }

    }

    /// <summary>
    /// Empties every box and re-joins the master device, so after a reset there is always a player
    /// one.
    /// </summary>
    void HandlePlayersReset() {
        foreach (PlayerBox box in PlayerBoxes) {
            box.Player = null;
        }
        PlayerJoined(InputManager.MasterDevice);
    }

    /// <summary>
    /// Removes players whose slot lies at or above the new cap: lowering the cap from 4 to 2 makes
    /// the players in slots 2 and 3 quit through their controllers.
    /// </summary>
    void OnMaxPlayerAmountChanged(GameManager gm, int newPlayerCap) {
        for (int i = newPlayerCap; i < gm.Players.Length; i++) {
            if (gm.Players[i] != null) {
                PlayerQuit(gm.Players[i].PlayerInputSettings.Controller);
            }
        }
    }

    /// <summary>
    /// Rename finished: UI navigation comes back and menu switching is unblocked.
    /// </summary>
    void HandleCustomizablePresetRenamed(OptionsManager arg1, CustomizableOptions arg2, string oldName) {
        changingPresetName = false;
        GameManager.GlobalEventSystem.enabled = true;

    }

    /// <summary>
    /// While a preset name is being typed, the global event system is off and SwitchMenu is
    /// blocked.
    /// </summary>
    void OnCustomOptionsRenameOrCreateStarted(OptionsManager om) {
        changingPresetName = true;
        GameManager.GlobalEventSystem.enabled = false;
    }

    /// <summary>
    /// Shared by both the "created" and "canceled" events, since either one ends the name entry.
    /// </summary>
    void OnCustomOptionsPresetCreationEnded(OptionsManager om, CustomizableOptions isAlwaysNull) {
        changingPresetName = false;
        GameManager.GlobalEventSystem.enabled = true;
    }

    /// <summary>
    /// The gradient shows on every view except Loadout. On arriving at Main, focus returns to the
    /// button of the menu just left; coming from Options (index 1), MainMenuButtons[1] is selected.
    /// </summary>
    void HandleMenuChanged(Menu from, Menu to) {
        OverlayGradient.enabled = to != Menu.Loadout;
        if (to != Menu.Main) {
            return;
        }
        GameObject returnToThis = MainMenuButtons[(int)from];
        if (returnToThis != null) {
            GameManager.GlobalEventSystem.SetSelectedGameObject(returnToThis);
        }
    }

    /// <summary>
    /// Any box that has a player but is not ready clears the flag and cancels a pending start; only
    /// when the scan finds none does the countdown begin.
    /// </summary>
    void OnReadyStateChanged(PlayerBox box, bool newState) {
        for (int i = 0; i < PlayerBoxes.Length; i++) {
            if (PlayerBoxes[i].HasPlayer && !PlayerBoxes[i].IsReadyToGo) {
                readyToStartTheGame = false;
                if (gameStartRoutine != null) {
                    StopCoroutine(gameStartRoutine);
                    gameStartRoutine = null;
                }
                return;
            }
        }
        gameStartRoutine = StartCoroutine(EnableGameStarting());
    }

    /// <summary>
    /// Waits for the end of the frame, locks out joins, starts the loadout deploy, then after five
    /// seconds starts the game. A join, or an unready player, in the meantime clears the flag and
    /// suppresses the start.
    /// </summary>
    IEnumerator EnableGameStarting() {
        yield return new WaitForEndOfFrame();
        readyToStartTheGame = true;
        MenuViews[(int)Menu.Loadout].GetComponent<LoadoutMenu>().StartDeploy();
        yield return new WaitForSeconds(5f);
        if (readyToStartTheGame) {
            Singleton<GameManager>.Instance.StartGameButton(true);
        }
    }

    /// <summary>
    /// A disconnected controller is handled exactly like that player choosing to quit.
    /// </summary>
    void OnDeviceDetached(InputDevice device) {
        PlayerQuit(device);
    }

    /// <summary>
    /// Input is ignored while a message box blocks input or the loading screen is up; joining is
    /// checked before quitting each frame.
    /// </summary>
    void Update() {
        if ((MessageBox.AllowInput == false) || (Singleton<GameManager>.Instance.LoadingScreen.gameObject.activeInHierarchy)) {
            return;
        }
        InputDevice activeDevice = InputManager.ActiveDevice;
        WaitForPlayerToJoin(activeDevice);
        WaitForPlayerToQuit(activeDevice);

        // switch to custom options if select is pressed while at campaign or gauntlet menu and master controller has joined
        if ((InputManager.MasterDevice != null) && InputManager.MasterDevice.Action4.WasReleased) {
            CustomizeFromGameMode();
        }

    }

    /// <summary>
    /// Only the Gauntlet and Briefing views react; from any other view the button press does
    /// nothing.
    /// </summary>
    void CustomizeFromGameMode() {
        if (CurrentMenuView == Menu.Gauntlet || CurrentMenuView == Menu.Briefing) {
            SwitchMenu(MenuViews[(int)Menu.Options]);
            Utility.PlaySound("ui_ok1");
        }
    }


    /// <summary>
    /// Joins only on an Action1 release, only on the loadout view, and only before the start
    /// countdown has locked joins. The device must be new, and the last slot allowed by
    /// MaxPlayerAmount must be free: with a cap of 4, Players[3] is checked.
    /// </summary>
    void WaitForPlayerToJoin(InputDevice inputDevice) {
        if (!inputDevice.Action1.WasReleased || CurrentMenuView != Menu.Loadout || readyToStartTheGame) {
            return;
        }
        if (!Singleton<GameManager>.Instance.PlayerDevices.Contains(inputDevice)) {
            Debug.Log("Player Join initiated");
            if (Singleton<GameManager>.Instance.Players[Singleton<GameManager>.Instance.Info.MaxPlayerAmount - 1] != null) {
                return;
            }
            PlayerJoined(inputDevice);
        }
    }

    // device used to join, returns whether the player was sucessfully created or not
    bool PlayerJoined(InputDevice inputDevice) {
        if (Singleton<GameManager>.Instance.PlayerDevices.Contains(null)) {	// first we check null values
            int indexToPlaceAt = Singleton<GameManager>.Instance.PlayerDevices.FindIndex(x => x == null);
            Singleton<GameManager>.Instance.PlayerDevices.Insert(indexToPlaceAt, inputDevice);
        }
        else if (!Singleton<GameManager>.Instance.PlayerDevices.Contains(inputDevice)) {	// then we check for equality with existing controllers
            Singleton<GameManager>.Instance.PlayerDevices.Add(inputDevice);
        }
        else {
            return false;		// bail if controller is already in there
        }

        Debug.Log("Player joined! Device used: " + inputDevice.Name);		// new player was created, do the custom stuff here
        if (InputManager.MasterDevice == null) {				// initialize master controller to the first joinee
            InputManager.MasterDevice = inputDevice;
            GameManager.GlobalEventSystem.SetSelectedGameObject(MenuViews[0].GetComponent<MenuView>().FirstActive);
            masterPlayerBox = 0;
        }
        // The slot taken is the first Players entry that is null, or occupied but whose box shows
        // no player.
        for (int i = 0; i < Singleton<GameManager>.Instance.Players.Length; i++) {
            // try to find a free slot for the player ( null value or PlayerBox that doesn't have a player
            if (Singleton<GameManager>.Instance.Players[i] == null || (Singleton<GameManager>.Instance.Players[i] != null && !PlayerBoxes[i].HasPlayer)) {
                Player p;
                // Mid-campaign, a slot that has saved player info is rebuilt from it. Slot 1, for
                // example, needs PlayerInfo.Count of at least 2; otherwise a fresh player is
                // created.
                if (GameManager.CurrentGameMode == GameMode.Campaign &&
                        Singleton<CampaignManager>.Instance.CurrentCampaign != null &&
                        !Singleton<CampaignManager>.Instance.CurrentCampaign.IsInBeginning &&
                        Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo.Count >= i + 1) {

                    p = new Player("Player " + (i + 1), i, Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo[i]);
                    p.Initialize();
                }
                else {
                    p = new Player("Player " + (i + 1), i);
                    p.Initialize();
                }

                p.PlayerInputSettings = new Player.InputSettings(inputDevice);

                Singleton<GameManager>.Instance.Info.CurrentPlayerAmount++;

                // The same Player object is stored in both GameManager and the box, keeping index
                // i paired.
                Singleton<GameManager>.Instance.Players[i] = PlayerBoxes[i].Player = p;

                OnPlayerJoined(this, p, i);				// let everyone else know we joined
                // update master player box if needed
                if (i == 0 && !p.PlayerInputSettings.Controller.IsMaster) {
                    InputManager.MasterDevice = inputDevice;
                    masterPlayerBox = i;
                }
                // Any new player cancels a pending start until everyone reports ready again.
                readyToStartTheGame = false;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Skips boxes without a player or controller; logs a warning and returns null when no box uses
    /// this controller.
    /// </summary>
    private PlayerBox GetPlayerBoxForController(InputDevice controller) {
        for (int i = 0; i < PlayerBoxes.Length; i++) {
            if ((PlayerBoxes[i].Player == null) || (PlayerBoxes[i].Player.PlayerInputSettings.Controller == null)) {
                continue;
            }
            if (PlayerBoxes[i].Player.PlayerInputSettings.Controller == controller) {
                return PlayerBoxes[i];
            }
        }
        Debug.LogWarning("Couldn't find the player box for given controller: " + controller.Name + "!");
        return null;
    }

    /// <summary>
    /// An Action2 press from a joined device quits that player only if its box allows quitting; the
    /// master device cannot leave this way.
    /// </summary>
    void WaitForPlayerToQuit(InputDevice inputDevice) {
        if (inputDevice.Action2.WasPressed && Singleton<GameManager>.Instance.PlayerDevices.Contains(inputDevice)) {
            PlayerBox box = GetPlayerBoxForController(inputDevice);
            if (box == null) {
                return;
            }
            int index = box.zeroBasedIndex;
            if (PlayerBoxes[index].CanQuit() && !inputDevice.IsMaster) {
                PlayerQuit(inputDevice);
            }
        }
    }

    /// <summary>
    /// The device's master status is read once, up front, and decides whether the master role is
    /// reassigned after the slot is cleared.
    /// </summary>
    void PlayerQuit(InputDevice inputDevice) {
        // do master dude's stuff first
        bool masterDevice = inputDevice.IsMaster;

        for (int i = 0; i < Singleton<GameManager>.Instance.Players.Length; i++) {
            // OnPlayerQuit is raised before the controller is cleared and the player destroyed, so
            // handlers still see the complete Player.
            if ((Singleton<GameManager>.Instance.Players[i] != null) && (Singleton<GameManager>.Instance.Players[i].PlayerInputSettings.Controller == inputDevice)) {
                Debug.Log("Player quit");
                Singleton<GameManager>.Instance.Info.CurrentPlayerAmount--;
                Singleton<GameManager>.Instance.PlayerDevices.Remove(inputDevice);
                OnPlayerQuit(this, Singleton<GameManager>.Instance.Players[i], i);
                Singleton<GameManager>.Instance.Players[i].PlayerInputSettings.SetController(null);
                Singleton<GameManager>.Instance.Players[i].Destroy();
                Singleton<GameManager>.Instance.Players[i] = null;
                // Recomputes readiness for those who remain: true only if every occupied box is
                // ready. It does not start the countdown itself.
                readyToStartTheGame = true;
                for (int j = 0; j < PlayerBoxes.Length; j++) {
                    if (PlayerBoxes[j].HasPlayer && !PlayerBoxes[j].IsReadyToGo) {
                        Debug.Log("player " + (j+1) + " is not null and is not ready to go");
                        readyToStartTheGame = false;
                        break;
                    }
                }
                break;
            }
        }

        // The master role passes to the lowest occupied slot below MaxPlayerAmount. If the master
        // in slot 0 quits while slots 1 and 2 are filled, slot 1's device becomes master and
        // masterPlayerBox becomes 1. With no players left, the first connected device is joined
        // and becomes master through PlayerJoined.
        if (masterDevice) {
            InputManager.MasterDevice = null;
            for (int i = 0; i < Singleton<GameManager>.Instance.Info.MaxPlayerAmount; i++) {
                if (Singleton<GameManager>.Instance.Players[i] != null) {
                    InputManager.MasterDevice = Singleton<GameManager>.Instance.Players[i].PlayerInputSettings.Controller;
                    masterPlayerBox = i;
                    return;
                }
            }
            if (InputManager.Devices.Count > 0) {
                PlayerJoined(InputManager.Devices[0]);
                masterPlayerBox = 0;
            }
        }
    }

    /// <summary>
    /// Returns the controller of the lowest occupied slot, or null when no player exists.
    /// </summary>
    InputDevice GetNextAvailableController() {
        for (int i = 0; i < Singleton<GameManager>.Instance.Players.Length; i++) {
            if (Singleton<GameManager>.Instance.Players[i] != null) {
                Debug.Log("Next available controller is " + Singleton<GameManager>.Instance.Players[i].PlayerInputSettings.Controller.Name + " at slot " + i);
                return Singleton<GameManager>.Instance.Players[i].PlayerInputSettings.Controller;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first box whose player's controller is the master, or null; any box holding a
    /// player is expected to have a controller set.
    /// </summary>
    public PlayerBox GetMasterProfileBox() {
        for (int i = 0; i < PlayerBoxes.Length; i++) {
            if (PlayerBoxes[i].Player != null && PlayerBoxes[i].Player.PlayerInputSettings.Controller.IsMaster) {
                return PlayerBoxes[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Shows an informational popup and passes along the currently selected control.
    /// </summary>
    public void ShowComingSoonMessage() {
        MessageBox.Create("coming soon", "This feature is still under development. Stay tuned for updates!", MessageBox.BoxType.Informational, GameManager.GlobalEventSystem.currentSelectedGameObject, null, 5f, false);
    }

    /// <summary>
    /// Looks up the view object for the enum value and defers to the GameObject overload.
    /// </summary>
    public void SwitchMenu(Menu menu) {
        SwitchMenu(MenuViews[(int)menu]);
    }

    /// <summary>
    /// Refused during a transition (None), during preset naming, or when the master's box disallows
    /// it. The target view remembers the source as its back route, and the back sound plays when
    /// moving to a lower Order. Close and open run side by side, and MenuChanged fires at once,
    /// before the new view is focused.
    /// </summary>
    public void SwitchMenu(GameObject switchTo) {
        if ((CurrentMenuView == Menu.None) || (changingPresetName) || (!PlayerBoxes[masterPlayerBox].AllowMenuSwitch)) {
            return;
        }

        GameObject switchFrom = MenuViews[(int)CurrentMenuView];
        Menu from = switchFrom.GetComponent<MenuView>().MyMenu;
        Menu to = switchTo.GetComponent<MenuView>().MyMenu;
        switchTo.GetComponent<MenuView>().BackButtonRoute = switchFrom;

        if (switchFrom.GetComponent<MenuView>().Order > switchTo.GetComponent<MenuView>().Order) {
            Utility.PlaySound("ui_back");
        }
        else {
            Utility.PlaySound("ui_ok1");
        }

        StartCoroutine(CloseMenu(switchFrom));
        StartCoroutine(OpenMenu(switchTo));
        MenuChanged(from, to);
    }

    /// <summary>
    /// For 0.25 s, input is off and CurrentMenuView is None, so nothing can be clicked or switched
    /// mid-transition. Afterwards the first control is selected, except on Loadout and Options,
    /// where the selection is left untouched.
    /// </summary>
    IEnumerator OpenMenu(GameObject menuToOpen) {
        Menu to = menuToOpen.GetComponent<MenuView>().MyMenu;
        GameManager.GlobalEventSystem.enabled = false;
        CurrentMenuView = Menu.None;
        menuToOpen.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        GameManager.GlobalEventSystem.enabled = true;
        if ((to != Menu.Loadout) && (to != Menu.Options)) {
            GameManager.GlobalEventSystem.SetSelectedGameObject(menuToOpen.GetComponent<MenuView>().FirstActive);
        }
        CurrentMenuView = menuToOpen.GetComponent<MenuView>().MyMenu;
    }

    /// <summary>
    /// Uses the same 0.25 s delay as OpenMenu, so the old view stays visible until the new one
    /// takes over.
    /// </summary>
    IEnumerator CloseMenu(GameObject menuToClose) {
        yield return new WaitForSeconds(0.25f);
         menuToClose.SetActive(false);
    }
}
