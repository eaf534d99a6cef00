/*
 * Keeps bottom-bar button prompts for menus and for play. Each Prompt creates its own copy of
 * PromptPrefab on Setup and keeps it across scene loads. A prompt that lists no menus goes under
 * the in-game bar; one that does goes under the menu bar. It shows either a controller sprite or a
 * keyboard character, depending on the master device class. The manager responds to game-state,
 * menu, input-device, scene and gauntlet-stage events by toggling or rebuilding prompts. Before a
 * scene load it moves every prompt under itself. The prompt whose name contains "controls" is
 * forced on at the start of a campaign or at gauntlet stage 1, and hidden once a later stage is
 * reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using InControl;
using UnityEngine.UI;

public class HelpPromptManager : Singleton<HelpPromptManager> {

	/// <summary>
	/// The prefab needs at least three children: child 0 is the graphic, child 1 the keyboard text
	/// and child 2 the label.
	/// </summary>
	public GameObject PromptPrefab;


	[SerializeField]
	private TutorialPopup tutorialPopup;

	//bottom prompts
	public RectTransform InMenuBottomHelpBar;
	public RectTransform InGameBottomHelpBar;
	public List<Prompt> InMenuBottomBarPrompts = new List<Prompt>();

	public List<Prompt> InGameBottomBarPrompts = new List<Prompt>();

	[System.Serializable]
	public class Prompt {
		public string Name = "Prompt text";
		public Sprite XboxGraphic;
		public Color GraphicColor = Color.white;
		public List<NewMenuManager.Menu> MyMenus = new List<NewMenuManager.Menu>();
		public string Keyboard1Character;
		public GameState MyGameState;
		private GameObject myGameObject;
		private Text textObject;

		/// <summary>
		/// ShouldShow always returns false for such a prompt, so it only appears through ForceShow.
		/// </summary>
		public bool triggerOnly;

		/// <summary>
		/// Does nothing until Setup has created the object. Menu prompts get fixed-size text and
		/// in-game prompts best-fit text, which overrides the choice Setup made from MyGameState.
		/// </summary>
		public void Toggle(GameState gameState, NewMenuManager.Menu menu, bool forceToggle = false) {
			if (myGameObject == null) {
				return;
			}
			if (MyMenus.Count > 0) {
				textObject.resizeTextForBestFit = false;
			} else {
				textObject.resizeTextForBestFit = true;
			}
			if (ShouldShow(gameState, menu)) {
				myGameObject.SetActive(true);
				SetCorrectParent();
				Singleton<HelpPromptManager>.Instance.StartCoroutine(SetCorrectGraphicForInputType());
			} else {
				myGameObject.SetActive(false);
			}
		}

		public void ForceShow() {
			myGameObject.SetActive(true);
			SetCorrectParent();
			Singleton<HelpPromptManager>.Instance.StartCoroutine(SetCorrectGraphicForInputType());
		}

		public void ForceHide() {
			myGameObject.SetActive(false);
		}

		/// <summary>
		/// Result is true only when the state matches, and the checks below can only turn it false.
		/// For example, a prompt for InGame with no menus and Keyboard1Character "P" shows in
		/// InGame on keyboard; with an empty character it stays hidden.
		/// </summary>
		private bool ShouldShow(GameState gameState, NewMenuManager.Menu menu) {
			bool result = false;

			if (MyGameState == gameState) {
				result = true;
			}

			if (triggerOnly)
				return false;

			if (MyMenus.Count > 0) {
				if (!MyMenus.Contains(menu)) {
					return false;
				}
			}

			if (InputManager.MasterDeviceClass == InputManager.DeviceClass.Keyboard) {
				if (Keyboard1Character == string.Empty)
					return false;
			} else {
				if (XboxGraphic == null)
					return false;
			}

			return result;
		}

		/// <summary>
		/// If the object already exists, or there is no master device, this only refreshes the
		/// parent, graphic and visibility. Otherwise it builds the object first.
		/// </summary>
		public void Setup(HelpPromptManager manager) {
			if (myGameObject != null || InputManager.MasterDevice == null) {

				SetCorrectParent();

				Singleton<HelpPromptManager>.Instance.StartCoroutine(SetCorrectGraphicForInputType());

				// During play the menu is passed as None, so any prompt that lists menus fails the
				// menu check and hides.
				if (Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame) {
					Toggle(Singleton<GameManager>.Instance.CurrentGameState, NewMenuManager.Menu.None, false);
				} else {
					Toggle(Singleton<GameManager>.Instance.CurrentGameState, Singleton<NewMenuManager>.Instance.CurrentMenuView);
				}
				return;
			}
			// Marked to survive scene loads before it is parented under a help bar.
			myGameObject = MonoBehaviour.Instantiate<GameObject>(manager.PromptPrefab);
			MonoBehaviour.DontDestroyOnLoad(myGameObject);
			textObject = myGameObject.transform.GetChild(2).GetComponent<Text>();
			textObject.text = Name;

			SetCorrectParent();
			Singleton<HelpPromptManager>.Instance.StartCoroutine(SetCorrectGraphicForInputType());

			if (MyGameState == GameState.InGame) {
				textObject.resizeTextForBestFit = false;
			} else {
				textObject.resizeTextForBestFit = true;
			}

			if (Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame) {
				Toggle(Singleton<GameManager>.Instance.CurrentGameState, NewMenuManager.Menu.None, false);
			} else if (Singleton<NewMenuManager>.Instance != null) {
				Toggle(Singleton<GameManager>.Instance.CurrentGameState, Singleton<NewMenuManager>.Instance.CurrentMenuView, false);
			}

			
		}

		/// <summary>
		/// Waiting until the end of the frame lets activation and reparenting from this frame take
		/// effect first. Prompts that are still inactive are left unchanged.
		/// </summary>
		IEnumerator SetCorrectGraphicForInputType() {
			yield return new WaitForEndOfFrame();

			if (myGameObject.activeInHierarchy) {
				switch (InputManager.MasterDeviceClass) {
					case InputManager.DeviceClass.Controller:
						myGameObject.transform.GetChild(0).gameObject.SetActive(true);
						myGameObject.GetComponentInChildren<Image>().sprite = XboxGraphic;
						myGameObject.GetComponentInChildren<Image>().color = GraphicColor;
						myGameObject.transform.GetChild(1).gameObject.SetActive(false);
						break;

					// A keyboard prompt with no character falls back to the controller sprite.
					case InputManager.DeviceClass.Keyboard:
						if (Keyboard1Character == null || Keyboard1Character == string.Empty) {
							myGameObject.transform.GetChild(0).gameObject.SetActive(true);
							myGameObject.GetComponentInChildren<Image>().sprite = XboxGraphic;
							myGameObject.GetComponentInChildren<Image>().color = GraphicColor;
							myGameObject.transform.GetChild(1).gameObject.SetActive(false);
						} else {
							myGameObject.transform.GetChild(1).gameObject.SetActive(true);
							myGameObject.transform.GetChild(1).GetComponent<Text>().text = Keyboard1Character;
							myGameObject.transform.GetChild(0).gameObject.SetActive(false);
						}
						break;

					default:
						break;
				}

			}
		}

		public void SetParent(Transform newParent) {
			myGameObject.transform.SetParent(newParent, false);
		}

		/// <summary>
		/// A menu prompt is only moved when a menu bar is assigned; otherwise it stays where it is.
		/// </summary>
		private void SetCorrectParent() {
			if (MyMenus.Count == 0) {		//IN GAME
				myGameObject.transform.SetParent(Singleton<HelpPromptManager>.Instance.InGameBottomHelpBar, false);
			} else if (Singleton<HelpPromptManager>.Instance.InMenuBottomHelpBar != null) {		//MENU
				myGameObject.transform.SetParent(Singleton<HelpPromptManager>.Instance.InMenuBottomHelpBar, false);
			}
		}
	}

	void OnDisable() {
		GauntletManager.NextGauntletStage -= new System.Action(HandleNextGauntletStage);
		GameManager.SceneLoadStarted -= new System.Action<GameManager, Scene>(OnSceneLoadStarted);
		GameManager.GameStateChanged -= new System.Action<GameState, GameState>(HandleGameStateChanged);
		InputManager.OnMasterDeviceChanged -= new System.Action(OnMasterDeviceChanged);
		NewMenuManager.MenuChanged -= new System.Action<NewMenuManager.Menu, NewMenuManager.Menu>(OnMenuChanged);
	}

	void OnEnable() {
		GauntletManager.NextGauntletStage += new System.Action(HandleNextGauntletStage);
		GameManager.SceneLoadStarted += new System.Action<GameManager, Scene>(OnSceneLoadStarted);
		GameManager.GameStateChanged += new System.Action<GameState, GameState>(HandleGameStateChanged);
		InputManager.OnMasterDeviceChanged += new System.Action(OnMasterDeviceChanged);
		NewMenuManager.MenuChanged += new System.Action<NewMenuManager.Menu, NewMenuManager.Menu>(OnMenuChanged);
	}

	/// <summary>
	/// Runs after Advance has incremented, so from stage 2 onward the controls prompt is hidden. A
	/// prompt whose name contains "controls" must exist, because Find returns null otherwise.
	/// </summary>
	void HandleNextGauntletStage ()
	{
		if (Singleton<GauntletManager>.Instance.CurrentStage > 1)
			InGameBottomBarPrompts.Find(p => p.Name.Contains("controls")).ForceHide();
	}

	/// <summary>
	/// Parks every prompt under the manager's own transform, which takes them off the outgoing
	/// scene's help bars.
	/// </summary>
	void OnSceneLoadStarted (GameManager gm, Scene scene)
	{
		InMenuBottomBarPrompts.ForEach(delegate(HelpPromptManager.Prompt prompt) {	prompt.SetParent(transform); });
		InGameBottomBarPrompts.ForEach(delegate(HelpPromptManager.Prompt prompt) {	prompt.SetParent(transform); });
	}

	/// <summary>
	/// Nothing happens until a master device exists. Which prompt list is toggled depends on the
	/// current scene, not on the new state.
	/// </summary>
	void HandleGameStateChanged (GameState newState, GameState oldState)
	{
		if (InputManager.MasterDevice == null)
			return;


		if (Singleton<GameManager>.Instance.CurrentScene == Scene.InGame) {
			InGameBottomHelpBar.gameObject.SetActive(true);

				InGameBottomBarPrompts.ForEach(delegate(Prompt prompt) {	prompt.Toggle(newState, NewMenuManager.Menu.None); });

		} else if (Singleton<GameManager>.Instance.CurrentScene == Scene.Menu) {
			InGameBottomHelpBar.gameObject.SetActive(false);

				InMenuBottomBarPrompts.ForEach(delegate(Prompt prompt) {	prompt.Toggle(newState, Singleton<NewMenuManager>.Instance.CurrentMenuView); });

		}

		// Only the first entry into play from PreGame is handled here. ForceShow bypasses
		// ShouldShow, so the controls prompt appears whatever its own state and menu filters say.
		if (newState == GameState.InGame && oldState == GameState.PreGame) {
			switch (GameManager.CurrentGameMode) {
			case GameMode.Campaign:
				if (Singleton<CampaignManager>.Instance.CurrentCampaign.IsInBeginning) {
					InGameBottomBarPrompts.Find(p => p.Name.Contains("controls")).ForceShow();
				}
				break;

			case GameMode.Gauntlet:
				if (Singleton<GauntletManager>.Instance.CurrentStage == 1) {
					InGameBottomBarPrompts.Find(p => p.Name.Contains("controls")).ForceShow();
				}
				break;
			}

		}

	}

	/// <summary>
	/// Both lists are fully set up again so every prompt picks up the new device's graphic and
	/// visibility.
	/// </summary>
	void OnMasterDeviceChanged() {
		if (InputManager.MasterDevice == null || NewMenuManager.Instance == null)
			return;

			InMenuBottomBarPrompts.ForEach(delegate(Prompt prompt) {	prompt.Setup(this); });
			InGameBottomBarPrompts.ForEach(delegate(Prompt prompt) {	prompt.Setup(this); });
	}

	/// <summary>
	/// Only menu prompts are toggled, against the menu being opened. The menu bar is hidden on the
	/// Main menu.
	/// </summary>
	void OnMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to) {
			for (int i = 0; i < InMenuBottomBarPrompts.Count; i++) {
				InMenuBottomBarPrompts[i].Toggle(Singleton<GameManager>.Instance.CurrentGameState, to);
			}

			if (to == NewMenuManager.Menu.Main) {
				InMenuBottomHelpBar.gameObject.SetActive(false);
			} else {
				InMenuBottomHelpBar.gameObject.SetActive(true);
			}
	}


	/// <summary>
	/// Receives the build index of the loaded scene. Index 1 is skipped. On index 2 the scene must
	/// contain an active object named "HelpBar", because it becomes the new menu bar.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		if (InputManager.MasterDevice == null)
			return;

		if (level == 1)
			return;
		
		if (level == 2) {
			InMenuBottomHelpBar = (GameObject.Find("HelpBar").transform) as RectTransform;
			InMenuBottomBarPrompts.ForEach(delegate(Prompt prompt) {	prompt.Setup(this)	; });
			InGameBottomBarPrompts.ForEach(delegate(Prompt prompt) {	prompt.Setup(this)	; });
			
			// If prompts are still parked under the manager, the menu prompts are set up once
			// more, and then the bar starts hidden.
			if (transform.childCount > 0) {
				InMenuBottomBarPrompts.ForEach(delegate (Prompt x) { x.Setup(this); });
			}
			InMenuBottomHelpBar.gameObject.SetActive(false);
		}
	}

	void SetHelpPrompts(Prompt[] prompts) {
	}

	public void FindAndSetHelpPrompt(GameState state, string name) {
		List<Prompt> neededPrompts = new List<Prompt>();
	}

	/// <summary>
	/// Only in Campaign mode does this record the tutorial as shown, using its enum value as the
	/// index, and open the popup. In other modes it does nothing.
	/// </summary>
	public void ShowTutorial(Tutorials tutorial) {
		if (GameManager.CurrentGameMode == GameMode.Campaign) {
			Singleton<CampaignManager>.Instance.CurrentCampaign.TutorialsShown[(int)tutorial] = true;
			tutorialPopup.Setup();
		}
	}
}
