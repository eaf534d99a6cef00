// Scene 2 (Menu): NewMenuManager, its views (children named after their Menu member, in Menu order; each holds its
// MenuView kind: TabbedMenuView, CampaignMenu, MissionBriefing, LoadoutMenu, or MenuView), the main-menu Buttons,
// the four PlayerBoxes (in the Loadout view), the "HelpBar" and the high-score table. The view hooks fill the views.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void Menu()
	{
		GameObject root = Build.Obj("Menu");
		root.AddComponent<LoadBootstrapperFirst>();
		NewMenuManager manager = root.AddComponent<NewMenuManager>();
		GameObject camera = Build.Obj("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		GameObject[] views = new GameObject[(int)NewMenuManager.Menu.None];
		for (int i = 0; i < views.Length; i++)
		{
			NewMenuManager.Menu menu = (NewMenuManager.Menu)i;
			views[i] = Build.Obj(menu.ToString(), root);
			views[i].SetActive(i == 0);
			Build.Clips(views[i], 0.25f, "menu_FadeIn", "menu_FadeOut");
		}
		GameObject main = views[(int)NewMenuManager.Menu.Main];
		View<MenuView>(views, NewMenuManager.Menu.Main, 0, null, false);
		View<TabbedMenuView>(views, NewMenuManager.Menu.Options, 4, null, true);
		View<CampaignMenu>(views, NewMenuManager.Menu.Campaign, 1, main, false);
		View<MenuView>(views, NewMenuManager.Menu.Gauntlet, 1, main, false);
		View<MissionBriefing>(views, NewMenuManager.Menu.Briefing, 2, views[(int)NewMenuManager.Menu.Campaign], false);
		View<MenuView>(views, NewMenuManager.Menu.HighScores, 1, main, false);
		View<LoadoutMenu>(views, NewMenuManager.Menu.Loadout, 3, null, true);

		GameObject gauntlet = MenuButton(main, manager, views, NewMenuManager.Menu.Gauntlet, "Gauntlet");
		GameObject campaign = MenuButton(main, manager, views, NewMenuManager.Menu.Campaign, "Campaign");
		GameObject options = MenuButton(main, manager, views, NewMenuManager.Menu.Options, "Options");
		GameObject highScores = MenuButton(main, manager, views, NewMenuManager.Menu.HighScores, "High Scores");
		GameManager gm = Object.FindObjectOfType<GameManager>();
		Build.Button(main, "Change Controller", gm, "ChangeMasterDeviceOnButtonPress", null, "CHANGE CONTROLLER");
		Build.Button(main, "Credits", gm, "LoadCredits", null, "CREDITS");
		Build.Button(main, "Exit", gm, "InitiateExitGameConfirmation", null, "EXIT");
		main.GetComponent<MenuView>().FirstActive = gauntlet;

		GameObject table = views[(int)NewMenuManager.Menu.HighScores];
		Build.Label(table, "Header", "HIGH SCORES");
		HighScoreTable(table);
		HighScoreRows(Build.Obj("HighScoreTable", root), table);

		GameObject loadout = views[(int)NewMenuManager.Menu.Loadout];
		PlayerBox[] boxes = new PlayerBox[4];
		for (int i = 0; i < boxes.Length; i++)
			boxes[i] = Build.Add<PlayerBox>(Build.Obj("PlayerBox " + (i + 1), loadout), "zeroBasedIndex", i);

		Build.Set(manager, "OverlayGradient", Build.Add<Image>(Build.Obj("OverlayGradient", root)), "Bottombar", Build.Obj("Bottombar", root).AddComponent<RectTransform>(),
			"PlayerStands", Build.Obj("PlayerStands").transform, "CurrentMenuView", NewMenuManager.Menu.Main, "MenuViews", views,
			"MainMenuButtons", new[] { null, options, campaign, gauntlet, campaign, highScores, gauntlet }, "PlayerBoxes", boxes);
		Build.Obj("HelpBar", manager.Bottombar.gameObject).AddComponent<RectTransform>();

		MenuOptions(views[(int)NewMenuManager.Menu.Options]);
		MenuLoadout(loadout);
		MenuGauntlet(views[(int)NewMenuManager.Menu.Gauntlet]);
		MenuCampaign(views[(int)NewMenuManager.Menu.Campaign], views[(int)NewMenuManager.Menu.Briefing]);
		MenuChallenges(main);

		// The main menu's buttons in a column at the left, one under another.
		Button[] column = main.GetComponentsInChildren<Button>();
		for (int i = 0; i < column.Length; i++)
			column[i].transform.localPosition = new Vector3(-600f, -60f * i, 0f);
	}

	static void View<T>(GameObject[] views, NewMenuManager.Menu menu, int order, GameObject back, bool useRoute) where T : MenuView
	{
		Build.Add<T>(views[(int)menu], "MyMenu", menu, "Order", order, "GoHereOnBackPress", back, "UseBackButtonRoute", useRoute);
	}

	static GameObject MenuButton(GameObject main, NewMenuManager manager, GameObject[] views, NewMenuManager.Menu menu, string name)
	{
		return Build.Button(main, name, manager, "SwitchMenu", views[(int)menu], name.ToUpper()).gameObject;
	}
}
