// The scene builders: what each scene of the game holds, as Unity's scene files would, and the
// assets that Resources and the pools hand out. Each part of the game fills its own hooks.
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		PlayAssets();
		LoadoutAssets();
		EnemyAssets();
		CampaignAssets();
		Engine.RegisterScene((int)Scene.Bootstrapper, () => { Bootstrapper(); BootGauntlet(GameObject.Find("Managers")); });
		Engine.RegisterScene((int)Scene.Menu, Menu);
		Engine.RegisterScene((int)Scene.InGame, InGame);
		Engine.RegisterScene((int)Scene.Credits, Credits);
		Engine.RegisterScene((int)Scene.Challenge, Challenge);
	}

	// Resources and pool prefabs.
	static partial void PlayAssets();
	static partial void LoadoutAssets();
	static partial void EnemyAssets();
	static partial void CampaignAssets();

	// Scene 1's persistent managers, by part: each gets the managers' root object.
	static partial void BootOptions(GameObject managers);
	static partial void BootPlay(GameObject managers);
	static partial void BootCampaign(GameObject managers);
	static partial void BootChallenges(GameObject managers);
	static partial void BootGauntlet(GameObject managers);

	// The Menu scene's views, by part: each gets its view's object.
	static partial void MenuOptions(GameObject view);
	static partial void MenuLoadout(GameObject view);
	static partial void MenuGauntlet(GameObject view);
	static partial void MenuCampaign(GameObject campaignView, GameObject briefingView);
	static partial void MenuChallenges(GameObject mainView);

	static partial void BuildInGame();
	static partial void BuildCredits();
	static partial void BuildChallenge();

	static void InGame() { BuildInGame(); EnemiesInGame(); HighScoreRows(Build.Obj("HighScoreTable")); }
	static void Credits() { BuildCredits(); }
	static void Challenge() { BuildChallenge(); }
}
