// The Credits scene (CreditsManager and its texts), the Challenge scene, ChallengeManager's challenges
// and the Menu scene's ChallengeMenu.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	const float CreditsHeight = 1200f;

	static partial void BuildCredits()
	{
		GameObject canvas = Build.Obj("Canvas");
		Build.Add<Canvas>(canvas);
		GameObject container = Build.Obj("Credits", canvas);
		RectTransform rect = container.AddComponent<RectTransform>();
		rect.sizeDelta = new Vector2(1920f, CreditsHeight);
		rect.anchoredPosition = new Vector2(0f, -540f - CreditsHeight / 2f);
		Text body = Build.Label(container, "Body", "CREDITS\n\nThank you for playing!\n\nMade with Unity 5\nInput: InControl\nAudio: Master Audio\nTweens: iTween");
		Build.Add<CreditsManager>(Build.Obj("CreditsManager"), "creditsContainer", rect, "creditsBody", body,
			"creditsCongratulation", Build.Label(container, "Congratulation"), "creditsYourScore", Build.Label(container, "YourScore"),
			"creditsScores", Build.Label(container, "Scores"));
	}

	// Plays like InGame: the same objects; GameManager starts play and ChallengeManager adds the challenge.
	static partial void BuildChallenge()
	{
		BuildInGame();
	}

	static partial void BootChallenges(GameObject managers)
	{
		managers.GetComponentInChildren<ChallengeManager>().Challenges = new List<ChallengeFrame>
		{
			ChallengePrefab("Lone Wolf", true, GameLevel.AsteroidField, 1, 1, false, new CustomizableOptions("Lone Wolf", false, false, false) { ArmorMultiplier = 0.5f, PlayerDamageMultiplier = 2f }, "Bigass Asteroid"),
			ChallengePrefab("Steel Brawl", true, GameLevel.WaterWorld, 1, 4, true, new CustomizableOptions("Steel Brawl", false, false, false) { MeleeDamageMultiplier = 2f, ShieldMultiplier = 0.5f }, "Mola"),
			ChallengePrefab("Iron Man", false, GameLevel.RobotFactory, 1, 4, true, new CustomizableOptions("Iron Man", false, false, false) { IronManMode = true }, "Robot Factory Power Source")
		};
	}

	// A challenge: its settings, and for its play the spawner a boss carries (OverrideWaveManager, on the health manager it asks for,
	// its hitbox off, and a pool object), which brings the challenge's boss once (the boss's wave holds the screen for good). The boss
	// brings its minions by its own spawner; they stop when it dies.
	static ChallengeFrame ChallengePrefab(string name, bool available, GameLevel level, int minPlayers, int maxPlayers, bool loadout, CustomizableOptions ruleset, string boss)
	{
		GameObject go = Engine.Prefab("Challenge " + name);
		go.AddComponent<CircleCollider2D>().enabled = false;
		go.AddComponent<EnemyHealthManager>();
		go.AddComponent<PoolObject>();
		EnemyWave wave = Minions(name, boss, 0, 0.5f, "");
		wave.exclusivityDuration = float.PositiveInfinity;
		Build.Add<OverrideWaveManager>(go, "spawnCycleDuration", 4f, "waves", new[] { wave });
		Serialized(go);
		return Build.Add<ChallengeFrame>(go, "ChallengeSettings", new Challenge
		{
			IsAvailable = available, ChallengeName = name, Level = level, MinPlayers = minPlayers, MaxPlayers = maxPlayers,
			CustomOptionsRuleset = ruleset, AllowLoadout = loadout, AllowedMechs = new List<MechClass>()
		});
	}

	// The challenge view, beside the main view, reached by a main-menu Button.
	static partial void MenuChallenges(GameObject mainView)
	{
		NewMenuManager menuManager = mainView.transform.parent.GetComponent<NewMenuManager>();
		GameObject element = Engine.Prefab("ChallengeGridElement");
		element.AddComponent<RectTransform>().sizeDelta = new Vector2(300f, 200f);
		Build.Label(element, "Text");
		Build.Add<Image>(element);
		Build.Add<Button>(element);
		Build.Add<ChallengeGridElement>(element);
		GameObject view = Build.Obj("ChallengeMenu", mainView.transform.parent.gameObject);
		GameObject grid = Build.Obj("Grid", view);
		Build.Add<HorizontalLayoutGroup>(grid).spacing = 20f;
		Build.Clips(view, 0.25f, "menu_FadeIn", "menu_FadeOut");
		Build.Add<ChallengeMenu>(view, "MyMenu", NewMenuManager.Menu.All, "UseBackButtonRoute", true, "Order", 1, "ChallengeGridElementPrefab", element,
			"GridContainer", grid.transform, "AvailableBackgroundColor", Color.white, "AvailableTextColor", Color.black,
			"LockedBackgroundColor", Color.gray, "LockedTextColor", Color.gray);
		view.SetActive(false);
		Button button = Build.Button(mainView, "Challenges", menuManager, "SwitchMenu", view, "CHALLENGES");
		// The view sits outside the Menu enum, at index Menu.All of the views and of the main-menu buttons.
		List<GameObject> views = new List<GameObject>(menuManager.MenuViews);
		List<GameObject> buttons = new List<GameObject>(menuManager.MainMenuButtons);
		while (views.Count <= (int)NewMenuManager.Menu.All) views.Add(null);
		while (buttons.Count <= (int)NewMenuManager.Menu.All) buttons.Add(null);
		views[(int)NewMenuManager.Menu.All] = view;
		buttons[(int)NewMenuManager.Menu.All] = button.gameObject;
		menuManager.MenuViews = views.ToArray();
		menuManager.MainMenuButtons = buttons.ToArray();
	}
}
