// Scene 1 (Bootstrapper): the persistent managers (children of "Managers", each named after its class) and the title prompt.
// The other parts complete the managers in their Boot hooks (managers.GetComponentInChildren<T>(true)).
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	static void Bootstrapper()
	{
		GameObject managers = Build.Obj("Managers");
		managers.AddComponent<DontDestroyOnLoad>();

		GameObject audio = Build.Obj("AudioManager", managers);
		Build.Add<AudioManager>(audio, "audioMixer", new AudioMixer(),
			"musicController", Build.Add<PlaylistController>(Build.Obj("Music", audio)),
			"ambientController", Build.Add<PlaylistController>(Build.Obj("Ambience", audio)));

		DisplayOptions[] display = new DisplayOptions[6];
		for (int i = 0; i < display.Length; i++)
		{
			DisplayOptions.Preset preset = (DisplayOptions.Preset)i;
			display[i] = new DisplayOptions { Name = preset.ToString(), GraphicsPreset = preset, ShadowQuality = Mathf.Min(i, 2), AntiAliasing = (DisplayOptions.AntiAliasingLevel)(i < 2 ? 0 : 1 << Mathf.Min(i - 1, 3)), AnisotropicFiltering = i > 1, LightShafts = i > 1, Creasing = i > 0, Bloom = i > 0, TextureQuality = (DisplayOptions.TextureQualityLevel)Mathf.Max(0, 2 - i) };
		}
		OptionsManager options = Build.Add<OptionsManager>(Build.Obj("OptionsManager", managers), "AudioOptions", new AudioOptions(), "GlobalPreferences", new GlobalPrefs(),
			"DisplayOptionsList", new List<DisplayOptions>(display));

		GameObject game = Build.Obj("GameManager", managers);
		GameObject loading = Build.Obj("LoadingScreen", game);
		loading.SetActive(false);
		Build.Add<LoadingScreen>(loading, "LoadingScreenImages", new[] { new Sprite(), new Sprite() }, "Splash", Build.Add<Image>(Build.Obj("Splash", loading)),
			"LoadingText", Build.Label(loading, "LoadingText", "LOADING"), "Spinner", Build.Add<Image>(Build.Obj("Spinner", loading)),
			"LoadingBar", Build.Add<Image>(Build.Obj("LoadingBar", loading)), "MyCanvasGroup", loading.AddComponent<CanvasGroup>(), "MyAnimation", Build.Clips(loading, 0.25f, "menu_FadeIn", "menu_FadeOut"));
		GameObject pause = Build.Obj("PauseMenu", game);
		pause.SetActive(false);
		Build.Label(pause, "Title", "PAUSED");
		GameManager gm = Build.Add<GameManager>(game, "Info", new GameInfo { Name = "Game", Version = "1.0.0", MaxPlayerAmount = 4, BostonDemo = false },
			"levelNames", new[] { "Asteroid Field", "Water World", "Robot Factory", "Unstable Sun", "Hyperspace" });
		GameObject gameOver = Build.Obj("GameOverVFX", game);
		gameOver.SetActive(false);
		gameOver.AddComponent<MeshFilter>();
		Build.Set(gm, "LoadingScreen", loading.GetComponent<LoadingScreen>(), "PauseMenu", pause, "PlayerContainer", Build.Obj("Players", game).transform,
			"GameOverVFX", Build.Add<GameOverEffect>(gameOver, "MyRenderer", gameOver.AddComponent<MeshRenderer>(), "EffectCurve", Build.Curve(0, 0, 1, 1)));
		Build.Button(pause, "Resume", gm, "TogglePauseMenu", null, "RESUME");
		Build.Button(pause, "Pause Options", options, "ToggleInGameOptions", null, "OPTIONS");
		Build.Button(pause, "Restart", gm, "PlayAgainButtonWithConfirmation", null, "RESTART");
		Build.Button(pause, "Exit To Menu", gm, "ExitToMenuButton", null, "EXIT TO MENU");

		GameObject highScores = Build.Obj("HighScoreManager", managers);
		GameObject display1 = Build.Obj("HighScoreDisplay", highScores);
		display1.SetActive(false);
		HighScoreTable(display1);
		Build.Add<HighScoreManager>(highScores, "Comments", new[] { "Unbeatable!", "Magnificent!", "Superb!", "Excellent!", "Great!", "Very good!", "Good!", "Nice!", "Not bad!", "Made it!" });

		Build.Add<ScoreManager>(Build.Obj("ScoreManager", managers));
		Build.Add<PoolManager>(Build.Obj("PoolManager", managers));
		BuildMessageBox(Build.Obj("MessageBox", managers));
		// After the box, whose Update takes the device press the master-device box waits for before a submit can press its Ok.
		Build.Add<EventSystem>(Build.Obj("EventSystem", managers));
		Build.Add<DialogueManager>(Build.Obj("DialogueManager", managers));
		HelpPrompts(Build.Obj("HelpPromptManager", managers));
		GameObject fade = Build.Obj("FadeManager", managers);
		Build.Add<FadeManager>(fade, "fgOverlay", Overlay(fade, "Foreground"), "bgOverlay", Overlay(fade, "Background"));
		Build.Add<ItemManager>(Build.Obj("ItemManager", managers), "mechIcons", new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() });
		Build.Add<CampaignManager>(Build.Obj("CampaignManager", managers));
		Build.Add<CardUpgradeManager>(Build.Obj("CardUpgradeManager", managers));
		Build.Add<ChallengeManager>(Build.Obj("ChallengeManager", managers));
		Build.Add<GauntletManager>(Build.Obj("GauntletManager", managers));
		Build.Add<CollectibleManager>(Build.Obj("CollectibleManager", managers));
		GameObject visual = Build.Obj("VisualManager", managers);
		Build.Add<VisualManager>(visual);
		Build.Add<Curves>(visual);
		Build.Add<ActiveObjectManager>(Build.Obj("ActiveObjectManager", managers));
		Build.Add<LocalizationManager>(Build.Obj("LocalizationManager", managers));
		Build.Add<PopupManager>(Build.Obj("PopupManager", managers), "popupCanvas", Build.Obj("PopupCanvas", managers).AddComponent<RectTransform>(), "popupFont", new Font());

		BootOptions(managers);
		BootPlay(managers);
		BootCampaign(managers);
		BootChallenges(managers);

		GameObject title = Build.Obj("Title");
		Text prompt = Build.Label(title, "StartPrompt");
		prompt.enabled = false;
		Build.Add<BootstrapperBehaviour>(title, "startPrompt", prompt);
	}

	// The high-score table: praise, score, settings and the new-high-score note.
	static void HighScoreTable(GameObject display)
	{
		GameObject note = Build.Obj("HighScoreNotification", display);
		Build.Label(note, "Text", "NEW HIGH SCORE!");
		Build.Add<UpdateHighScoreUI>(display, "praise", Build.Label(display, "Praise"), "score", Build.Label(display, "Score"),
			"highScoreNotification", note, "settings", Build.Label(display, "Settings"));
	}

	// The table's rows (score, stage, four mech icons) under "Entries" in parent (else in the spawner). One spawner a scene, where its
	// table is shown (the Menu's High Scores view, the InGame scene's game over), so that Singleton<SpawnHighScoreTableUI> finds that one.
	static void HighScoreRows(GameObject spawner, GameObject parent = null)
	{
		GameObject row = Engine.Prefab("HighScoreEntry");
		row.AddComponent<RectTransform>();
		Build.Label(row, "Score");
		Build.Label(row, "Stage");
		GameObject mechs = Build.Obj("Mechs", row);
		for (int i = 0; i < 4; i++)
			Build.Add<Image>(Build.Obj("Mech " + (i + 1), mechs));
		Build.Add<SpawnHighScoreTableUI>(spawner, "highScoreElementPrefab", row.GetComponent<RectTransform>(),
			"highScoreEntryContainer", Build.Obj("Entries", parent ?? spawner).AddComponent<RectTransform>());
	}

	static void BuildMessageBox(GameObject box)
	{
		MessageBox mb = box.AddComponent<MessageBox>();
		CanvasGroup group = box.AddComponent<CanvasGroup>();
		group.alpha = 0;
		group.interactable = false;
		group.blocksRaycasts = false;
		Build.Set(mb, "Title", Build.Label(box, "Title"), "Content", Build.Label(box, "Content"),
			"Confirm", Build.Button(box, "Confirm", mb, "Answer", true, "YES"), "Cancel", Build.Button(box, "Cancel", mb, "Answer", false, "NO"),
			"Ok", Build.Button(box, "Ok", mb, "Hide", null, "OK"), "myCanvasGroup", group, "myAnimation", Build.Clips(box, 0.25f, "menu_FadeIn", "menu_FadeOut"));
		mb.Confirm.transform.localPosition = new Vector3(-100f, -450f, 0f);
		mb.Cancel.transform.localPosition = new Vector3(100f, -450f, 0f);
		mb.Confirm.gameObject.SetActive(false);
		mb.Cancel.gameObject.SetActive(false);
		mb.Ok.gameObject.SetActive(false);
	}

	// The bottom help bar's prompts: child 0 pad icon, child 1 key text, child 2 label; menu prompts go under the Menu scene's "HelpBar".
	static void HelpPrompts(GameObject go)
	{
		GameObject prefab = Engine.Prefab("Prompt");
		prefab.AddComponent<RectTransform>();
		Build.Add<Image>(Build.Obj("Icon", prefab));
		Build.Label(prefab, "Key");
		Build.Label(prefab, "Label");
		NewMenuManager.Menu[] views = { NewMenuManager.Menu.Options, NewMenuManager.Menu.Campaign, NewMenuManager.Menu.Gauntlet, NewMenuManager.Menu.Briefing, NewMenuManager.Menu.HighScores, NewMenuManager.Menu.Loadout };
		GameObject inGameBar = Build.Obj("InGameHelpBar", go);
		inGameBar.SetActive(false);
		Build.Add<HelpPromptManager>(go, "PromptPrefab", prefab, "InGameBottomHelpBar", inGameBar.AddComponent<RectTransform>(),
			"InMenuBottomBarPrompts", new List<HelpPromptManager.Prompt> {
				Prompt("Select", "Enter", GameState.InMenu, views), Prompt("Back", "Esc", GameState.InMenu, views) },
			"InGameBottomBarPrompts", new List<HelpPromptManager.Prompt> {
				Prompt("Pause", "Esc", GameState.InGame), Prompt("Move: WASD, fire: mouse buttons - controls", "WASD", GameState.InGame) });
	}

	static HelpPromptManager.Prompt Prompt(string name, string key, GameState state, params NewMenuManager.Menu[] menus)
	{
		return new HelpPromptManager.Prompt { Name = name, Keyboard1Character = key, XboxGraphic = new Sprite(), MyGameState = state, MyMenus = new List<NewMenuManager.Menu>(menus) };
	}

	static Renderer Overlay(GameObject parent, string name)
	{
		GameObject go = Build.Obj(name, parent);
		go.AddComponent<MeshFilter>();
		return go.AddComponent<MeshRenderer>();
	}
}
