using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The campaign: save slots, briefing and level start, card picks between stages, the cleared level's debrief, mission
	// complete screen and card shop, the failed level, the campaign's end; and the progression and save rules under them.
	public class CampaignTests
	{
		const string Saves = "Menu/Campaign/SaveGames/", Briefing = "Menu/Briefing/", Selection = "Managers/CardUpgradeManager/CardSelection/",
			Shop = "Managers/CardUpgradeManager/CardShop/", Complete = "Managers/CampaignManager/CampaignLevelCompleted/", Failed = "Managers/CampaignManager/CampaignLevelFailed/";

		static CampaignManager Campaigns { get { return CampaignManager.Instance; } }

		// From the title to the Campaign view.
		static string ToCampaignView(string folder = null)
		{
			Play.Start(folder);
			Play.Type("wait 2", "press Return", "wait 2");
			if (Application.loadedLevel != (int)Scene.Menu)
				Play.Type("press Return", "wait 2");
			return Play.Type("click Campaign", "wait 1");
		}

		// A new campaign, its briefing, the loadout (each pad joins, takes the next mech and readies too) and the deploy: the level's first stage in PreGame.
		static string NewCampaignDeployed(params int[] pads)
		{
			ToCampaignView();
			Play.Type("press Return", "wait 1", "press Return", "wait 1");
			foreach (int pad in pads)
				Play.Type("pad " + pad + " press Action1", "wait 0.5", "pad " + pad + " press DPadRight", "pad " + pad + " press Action1", "wait 1.5", "pad " + pad + " press Action1", "pad " + pad + " press Action1", "wait 0.5");
			return Play.Type("press Return", "wait 1.5", "press Return", "press Return", "wait 8");
		}

		// The stage dialogue dismissed line by line: control is given.
		static string Dismiss(int lines)
		{
			for (int i = 0; i < lines; i++)
				Play.Type("press Return", "wait 1");
			return Play.Type("wait 0.5");
		}

		// A new campaign's first level played to its end: the mission complete screen.
		static string FirstLevelCleared(System.Action inDebrief = null)
		{
			NewCampaignDeployed();
			return FirstLevelPlayed(inDebrief);
		}

		// The first level played from its start: stage one, its card pick, stage two and the debrief (in which what is given happens): the mission complete screen.
		static string FirstLevelPlayed(System.Action inDebrief = null)
		{
			Dismiss(2);
			Play.Type("wait 16", "press Return", "wait 3", "press Return", "wait 4");
			inDebrief?.Invoke();
			return Play.Type("press Return", "wait 8");
		}

		// From the next level's briefing in the menu: its loadout and deploy.
		static void NextLevelDeployed()
		{
			Play.Type("press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 8");
		}

		// Bumps from the right, as an enemy's collision knocks a mech back (PlayerHealthManager.Knockback): out of play nothing holds it on screen.
		static void KnockedPastTheLeftEdge()
		{
			PlayerHealthManager mech = GameManager.Instance.Players[0].InGamePlayer.healthManager;
			for (int i = 0; i < 3; i++)
			{
				mech.Knockback(mech.transform.position + Vector3.right);
				Play.Type("wait 0.3");
			}
			Assert.True(mech.transform.position.x < -CameraManager.ZeroPlane.x - 10f, mech.transform.position + " " + GameManager.Instance.CurrentGameState);
		}

		// Every player's mech takes a blow no shield holds.
		static void AllDown()
		{
			foreach (Player player in GameManager.Instance.Players.Where(p => p != null))
				HealthManager.DealDamage(player.InGamePlayer.healthManager, new Damage(100000f, PlayerType.Enemy));
		}

		// Each stat's upgrades.
		static int[] Upgrades()
		{
			return GameManager.Instance.Players[0].SelectedMech.Stats.Select(s => s.UpgradeCount).ToArray();
		}

		[Fact]
		public void NewCampaignIsSavedWhenItsLevelStartsThenListedLoadedAndDeleted()
		{
			string screen = ToCampaignView();
			string folder = Application.dataPath;
			Assert.Contains(Saves + "New Campaign/Text: NEW CAMPAIGN", screen);
			Assert.DoesNotContain("SaveGameLabel", screen);
			Play.Type("press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 1.5", "press Return", "press Return", "wait 8");
			Assert.False(File.Exists(Path.Combine(GameManager.SaveLocation, "campaigns.sav")));
			Dismiss(2);
			Assert.True(File.Exists(Path.Combine(GameManager.SaveLocation, "campaigns.sav")));

			screen = ToCampaignView(folder);
			Assert.Contains(Saves + "SaveGameLabel(Clone)/Text: Operation First Light - Asteroid Field / ", screen);
			Assert.Contains(" / 1 player", screen);
			screen = Play.Type("press DownArrow", "press Return", "wait 1");
			Assert.Equal(NewMenuManager.Menu.Briefing, NewMenuManager.Instance.CurrentMenuView);
			Assert.Contains(Briefing + "Title: FIRST LIGHT", screen);
			Assert.Same(Campaigns.SavedCampaigns[0], Campaigns.CurrentCampaign);

			ToCampaignView(folder);
			Play.Type("press DownArrow", "press E", "wait 0.5");
			Assert.True(MessageBox.IsVisible);
			Assert.Equal("CONFIRM DELETE", MessageBox.Instance.Title.text);
			screen = Play.Type("click Confirm", "wait 1");
			Assert.DoesNotContain("SaveGameLabel", screen);
			Assert.Empty(Campaigns.SavedCampaigns);
			Assert.DoesNotContain("SaveGameLabel", ToCampaignView(folder));
		}

		[Fact]
		public void BriefingLoadoutAndDeployStartTheLevelWithDialogueThenControlThenWaves()
		{
			ToCampaignView();
			string screen = Play.Type("press Return", "wait 1");
			Assert.Contains(Briefing + "Title: FIRST LIGHT", screen);
			Assert.Contains(Briefing + "Location: Kepler belt", screen);
			screen = Play.Type("press Return", "wait 1");
			Assert.Equal(NewMenuManager.Menu.Loadout, NewMenuManager.Instance.CurrentMenuView);
			screen = Play.Type("press Return", "wait 1.5", "press Return", "press Return", "wait 8");
			Assert.Equal((int)Scene.InGame, Application.loadedLevel);
			Assert.Equal(GameState.PreGame, GameManager.Instance.CurrentGameState);
			Assert.Contains("DialogueBox/Line: Pilots, this is Command. Clear the belt and report back.", screen);
			screen = Play.Type("press Return", "wait 1");
			Assert.Contains("DialogueBox/Line: Asteroids ahead. Weapons free.", screen);
			Assert.Equal(GameState.PreGame, GameManager.Instance.CurrentGameState);
			screen = Play.Type("press Return", "wait 1");
			Assert.Equal(GameState.InGame, GameManager.Instance.CurrentGameState);
			Assert.Contains("Popup(Clone)/Text: Stage 1", screen);
			Assert.NotNull(GameManager.Instance.Players[0].InGamePlayer);
			Play.Type("wait 1.5");
			Assert.True(WaveManager.Instance.EnemiesOnScreen > 0);
		}

		[Fact]
		public void ClearedStageLetsEachPlayerPickACardWithHisOwnDevice()
		{
			NewCampaignDeployed(1);
			Dismiss(2);
			string screen = Play.Type("wait 15");
			Assert.Equal(GameState.BetweenStages, GameManager.Instance.CurrentGameState);
			Assert.Contains(Selection + "Player 1/Name: Silver Wolf", screen);
			Assert.Contains(Selection + "Player 2/Score: Stage score", screen);
			Assert.Contains(Selection + "Player 3/Name: Offline", screen);
			Player[] players = GameManager.Instance.Players;
			int[] before = players.Take(2).Select(p => p.SelectedMech.Stats.Sum(s => s.UpgradeCount)).ToArray();
			Play.Type("press RightArrow", "press Return", "wait 1");
			Assert.Equal(before[0] + 1, players[0].SelectedMech.Stats.Sum(s => s.UpgradeCount));
			Assert.Equal(GameState.BetweenStages, GameManager.Instance.CurrentGameState);
			Play.Type("pad 1 press Action1", "wait 2");
			Assert.Equal(before[1] + 1, players[1].SelectedMech.Stats.Sum(s => s.UpgradeCount));
			Assert.Equal(GameState.PreGame, GameManager.Instance.CurrentGameState);
			Assert.Equal(1, Campaigns.CurrentCampaign.CurrentStageIndex);
			screen = Dismiss(1);
			Assert.Equal(GameState.InGame, GameManager.Instance.CurrentGameState);
			Assert.Contains("Popup(Clone)/Text: Stage 2", screen);
			Assert.False(GameManager.SupersAvailable);

			// In the shop, the keyboard player is ready and presses buy while the pad player still chooses: nothing throws.
			Play.Type("wait 4", "press Return", "wait 14", "press Return", "wait 2", "press Escape", "wait 0.5");
			Assert.Equal(GameState.CardShop, GameManager.Instance.CurrentGameState);
			TextWriter console = System.Console.Out;
			StringWriter log = new StringWriter();
			System.Console.SetOut(log);
			Play.Type("press Return", "wait 0.5");
			System.Console.SetOut(console);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		[Fact]
		public void ClearedLevelDebriefsCreditsTheRewardShopsSavesAndBriefsTheNextWhoseRestartKeepsItsCards()
		{
			string screen = FirstLevelCleared(KnockedPastTheLeftEdge);
			Player player = GameManager.Instance.Players[0];
			int bonus = ScoreManager.Instance.GetIndividualScore(0) / 10, balance = 10000 + bonus;
			Assert.Equal(GameState.CampaignLevelCleared, GameManager.Instance.CurrentGameState);
			Assert.Contains(Complete + "Mission: MISSION", screen);
			Assert.Contains(Complete + "Complete: COMPLETE", screen);
			Assert.Contains(Complete + "Panel 1/MechName: SILVER WOLF", screen);
			Assert.Contains(Complete + "Panel 1/MissionReward: 10000 Cr", screen);
			Assert.Contains(Complete + "Panel 1/PerformanceBonus: " + bonus + " Cr", screen);
			Assert.Contains(Complete + "Panel 1/NickName: \"", screen);
			screen = Play.Type("wait 6");
			Assert.Equal(GameState.CardShop, GameManager.Instance.CurrentGameState);
			Assert.Contains("DialogueBox/Line: Hello, pilots! Spend your credits here, I have the best cards.", screen);
			screen = Play.Type("press Return", "wait 2", "press UpArrow", "wait 0.5");
			Assert.Contains(Shop + "Stats 1/Balance: " + balance + " Cr", screen);
			Assert.Contains(Shop + "Reset/Name: Reset shop /  / 1000", screen);
			// Each card the shop can deal takes effect at a level start (CardUpgrade.Use, PlayerManager.InitializePlayer).
			foreach (CardUpgrade card in Enumerable.Range(0, 16).Select(CardUpgradeManager.Instance.GetCardUpgrade).Where(c => c != null))
				card.Use(player.InGamePlayer);
			// The reset (right of card 3) deals new cards; then cards 1 to 3 in turn: each is bought if the balance covers it, else refused; the balance never covers all three.
			CardShopSelector[] slots = Object.FindObjectsOfType<CardShopSelector>().Where(c => !c.IsStartingSlot && !c.IsResetSlot).OrderBy(c => c.name).ToArray();
			CardUpgrade[] offered = slots.Select(c => c.Card).ToArray();
			Play.Type("press RightArrow", "press RightArrow", "press RightArrow", "press Return", "wait 0.5", "press LeftArrow", "press LeftArrow", "press LeftArrow");
			Assert.NotEqual(offered, slots.Select(c => c.Card).ToArray());
			balance -= 1000;
			Assert.Equal(balance, player.CurrentResources);
			bool refused = false;
			for (int i = 0; i < 3; i++)
			{
				int cost = slots[i].Card.AdjustedCost(player);
				screen = Play.Type("press Return", "wait 0.5", "press RightArrow");
				Assert.Equal(cost <= balance, screen.Contains(Shop + "Card " + (i + 1) + "/Sold: SOLD"));
				refused |= cost > balance;
				balance -= cost <= balance ? cost : 0;
				Assert.Contains(Shop + "Stats 1/Balance: " + balance + " Cr", screen);
			}
			Assert.True(refused && balance < 9000 + bonus);
			screen = Play.Type("press Escape", "wait 4");
			Assert.Equal((int)Scene.Menu, Application.loadedLevel);
			Assert.Contains(Briefing + "Title: DEEP CURRENT", screen);
			// A restart of the next level keeps the cards of the one cleared.
			int[] cleared = Upgrades();
			Play.Type("press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 5");
			Play.Type("press Escape", "wait 0.5", "click Restart", "wait 0.5", "click Confirm", "wait 3");
			Assert.Equal(0, Campaigns.CurrentCampaign.CurrentStageIndex);
			Assert.Equal(cleared, Upgrades());
			ToCampaignView(Application.dataPath);
			Assert.Contains("Operation Deep Current - Water World", Play.Type("screen"));
			Assert.Equal(balance, Campaigns.SavedCampaigns[0].PlayerInfo[0].resources);
			Assert.Equal(10000 + bonus, Campaigns.SavedCampaigns[0].PlayerInfo[0].totalResources);
		}

		[Fact]
		public void FailedLevelOffersRestartOrExitAndRestartFromPauseAsksFirstAndDropsTheLevelsCards()
		{
			NewCampaignDeployed();
			Dismiss(2);
			int[] start = Upgrades();
			Play.Type("wait 16", "press Return", "wait 3");
			Dismiss(1);
			Assert.Equal(start.Sum() + 1, Upgrades().Sum());
			Play.Type("press Escape", "wait 0.5", "click Restart", "wait 0.5");
			Assert.True(MessageBox.IsVisible);
			Assert.Equal("RESTART LEVEL?", MessageBox.Instance.Title.text);
			Play.Type("click Confirm", "wait 3");
			Assert.Equal(GameState.PreGame, GameManager.Instance.CurrentGameState);
			Assert.Equal(0, Campaigns.CurrentCampaign.CurrentStageIndex);
			Assert.Equal(start, Upgrades());
			// Level 1 cleared, then Deep Current played by a pilot who never fires: its boss, the Mola, downs him.
			FirstLevelPlayed();
			Play.Type("wait 6", "press Return", "wait 2", "press Escape", "wait 4");
			NextLevelDeployed();
			Assert.Equal(GameLevel.WaterWorld, Campaigns.CurrentLevel.GameLevel);
			for (int i = 0; i < 120 && GameManager.Instance.CurrentGameState != GameState.GameOver; i++)
				Play.Type("wait 1");
			string screen = Play.Type("wait 1");
			Assert.Equal(GameState.GameOver, GameManager.Instance.CurrentGameState);
			Assert.Contains(Failed + "Title: MISSION FAILED", screen);
			Assert.Contains("BossHealthBar/Name: MOLA", screen);
			screen = Play.Type("click Restart Level", "wait 3");
			Assert.NotEqual(GameState.GameOver, GameManager.Instance.CurrentGameState);
			Assert.Equal(GameLevel.WaterWorld, Campaigns.CurrentLevel.GameLevel);
			Assert.Equal(0, Campaigns.CurrentCampaign.CurrentStageIndex);
			Assert.DoesNotContain(Failed, screen);
			AllDown();
			Play.Type("wait 4", "click Exit Campaign", "wait 3");
			Assert.Equal((int)Scene.Menu, Application.loadedLevel);
			Assert.Equal(NewMenuManager.Menu.Main, NewMenuManager.Instance.CurrentMenuView);
		}

		[Fact]
		public void LastLevelClearedEndsTheCampaignAndRunsTheCredits()
		{
			FirstLevelCleared();
			Play.Type("wait 6", "press Return", "wait 2", "press Escape", "wait 4");
			for (int level = 1; level < Campaigns.CampaignLevelData.Count; level++)
			{
				NextLevelDeployed();
				Dismiss(3);
				foreach (PlayerHealthManager player in Object.FindObjectsOfType<PlayerHealthManager>())
					player.IsInvulnerable = true;
				// Deep Current brings the Mola: the pilot fires on it till it dies and the level is cleared. The last level brings the Final Boss: its 120 s timer ends it.
				if (Campaigns.CurrentLevel.GameLevel == GameLevel.WaterWorld)
				{
					Play.Type("hold DownArrow", "wait 0.6", "release DownArrow", "hold Mouse0", "hold Mouse1");
					for (int i = 0; i < 90 && GameManager.Instance.CurrentGameState == GameState.InGame; i++)
						Play.Type("wait 1");
					Play.Type("release Mouse0", "release Mouse1");
				}
				if (level == Campaigns.CampaignLevelData.Count - 1)
					Play.Type("wait 125");
				Play.Type("wait 6", "press Return", "wait 3");
				if (level < Campaigns.CampaignLevelData.Count - 1)
					Play.Type("wait 11", "press Return", "wait 2", "press Escape", "wait 4");
			}
			Assert.True(Campaigns.CurrentCampaign.IsFinished);
			string screen = Play.Type("wait 0.5");
			Assert.Equal((int)Scene.Credits, Application.loadedLevel);
			Assert.Equal(GameState.Credits, GameManager.Instance.CurrentGameState);
			Assert.Contains("Canvas/Credits/Body: CREDITS", screen);
		}

		[Fact]
		public void CampaignGoesPartByPartThenStageByStageAndEndsLevelsOnlyInCampaignMode()
		{
			ToCampaignView();
			GameManager.CurrentGameMode = GameMode.None;
			Campaign campaign = new Campaign();
			campaign.Initialize();
			Assert.True(campaign.IsInBeginning && campaign.IsInFirstStage && !campaign.IsInLastPart);
			campaign.Advance();
			Assert.Equal(1, campaign.CurrentPartIndex);
			Assert.True(campaign.IsInLastPart && !campaign.IsInLastStage);
			campaign.Advance();
			Assert.Equal(1, campaign.CurrentStageIndex);
			Assert.Equal(0, campaign.CurrentPartIndex);
			Assert.True(campaign.IsInLastStage);
			campaign.Advance();
			Assert.Equal(1, campaign.CurrentStageIndex);
			Assert.Same(Campaigns.CampaignLevelData[0], campaign.CurrentLevel);
			Assert.False(campaign.IsInLastLevel);
		}

		[Fact]
		public void LoadedCampaignRestartsItsLevelAtTheFirstStageAndRestartAsksNothingOfTheSave()
		{
			ToCampaignView();
			Campaign campaign = new Campaign();
			campaign.Initialize(Campaigns.CampaignLevelData.Count - 1);
			Assert.True(campaign.IsInLastLevel && !campaign.IsInBeginning);
			Assert.Equal(GameLevel.Hyperspace, campaign.CurrentLevel.GameLevel);
			campaign.Initialize();
			campaign.Advance();
			campaign.Advance();
			campaign.SetAfterLoading();
			Assert.Equal(0, campaign.CurrentStageIndex);
			Assert.Equal(0, campaign.CurrentPartIndex);
			campaign.Advance();
			campaign.RestartCurrentLevel();
			Assert.Equal(0, campaign.CurrentPartIndex);
			Assert.Same(Campaigns.CampaignLevelData[0], campaign.CurrentLevel);
		}
	}
}
