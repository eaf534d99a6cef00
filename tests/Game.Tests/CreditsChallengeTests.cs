using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The credits from the menu, and a challenge from the challenge grid.
	public class CreditsChallengeTests
	{
		// A fresh run in the menu.
		static void ToMenu()
		{
			Play.Start();
			Play.Type("wait 2", "press Return", "wait 2");
		}

		[Fact]
		public void CreditsScrollFasterWhileAction1IsHeldAndAction2ReturnsToTheMenu()
		{
			ToMenu();
			string screen = Play.Type("click Credits", "wait 2");
			Assert.Contains("scene 4 (Credits), state Credits", screen);
			Assert.Contains("Canvas/Credits/Body: CREDITS", screen);
			RectTransform credits = UnityEngine.Object.FindObjectOfType<CreditsManager>().creditsContainer;
			float y = credits.anchoredPosition.y;
			Play.Type("wait 1");
			Assert.InRange(credits.anchoredPosition.y - y, 49f, 51f);
			y = credits.anchoredPosition.y;
			Play.Type("hold Space", "wait 1", "release Space");
			Assert.InRange(credits.anchoredPosition.y - y, 147f, 153f);
			Assert.Contains("scene 2 (Menu), state InMenu", Play.Type("press Escape", "wait 2"));
			Assert.Equal(GameMode.None, GameManager.CurrentGameMode);
		}

		[Fact]
		public void LockedChallengeDoesNothingAnAvailableOneFightsItsBossWithItsRulesetAndLeavingGivesThePresetsBack()
		{
			ToMenu();
			string screen = Play.Type("click Challenges", "wait 1");
			Assert.Contains("Menu/ChallengeMenu/Grid/ChallengeGridElement(Clone)/Text: Lone Wolf", screen);
			Assert.Contains("Menu/ChallengeMenu/Grid/ChallengeGridElement(Clone)/Text: Steel Brawl", screen);
			Assert.Contains("Menu/ChallengeMenu/Grid/ChallengeGridElement(Clone)/Text: locked", screen);

			Assert.Contains("scene 2 (Menu), state InMenu", Play.Type("press RightArrow", "press RightArrow", "press Return", "wait 2"));
			Assert.Equal(GameMode.None, GameManager.CurrentGameMode);

			screen = Play.Type("press LeftArrow", "press LeftArrow", "press Return", "wait 4");
			Assert.Contains("scene 5 (Challenge), state InGame", screen);
			Assert.Equal(GameMode.Challenge, GameManager.CurrentGameMode);
			Assert.Equal(1, GameManager.Instance.Info.MaxPlayerAmount);
			Assert.Equal(GameLevel.AsteroidField, GameManager.Instance.Info.CurrentLevel);
			Assert.NotNull(GameObject.Find("Challenge Lone Wolf(Clone)"));
			Assert.Equal(0.5f, OptionsManager.Instance.CurrentCustomOptions.ArmorMultiplier);
			Assert.Equal(250f, GameManager.Instance.Players[0].InGamePlayer.healthManager.CurrentHealth);

			// The challenge's boss comes, its minions with it; once it is dead they stop coming and the screen clears.
			screen = Play.Type("wait 8");
			CenterPieceBehaviour boss = UnityEngine.Object.FindObjectOfType<CenterPieceBehaviour>();
			Assert.Equal("Bigass Asteroid(Clone)", boss.name);
			Assert.Contains("HUD/BossHealthBar/Name: BIGASS ASTEROID", screen);
			Assert.True(WaveManager.Instance.EnemiesOnScreen > 1);
			HealthManager.DealDamage(boss.healthManager, new Damage(100000f, PlayerType.Player1));
			Play.Type("wait 45");
			Assert.Null(UnityEngine.Object.FindObjectOfType<CenterPieceBehaviour>());
			Assert.Equal(0, WaveManager.Instance.EnemiesOnScreen);

			screen = Play.Type("press Escape", "wait 0.5", "click Exit To Menu", "wait 3", "press Escape", "wait 1", "click Options", "wait 1");
			Assert.Equal(GameMode.None, GameManager.CurrentGameMode);
			Assert.Contains("Rows/Preset/Value: easy", screen);
			Assert.Contains("Rows/ArmorAmount/Value: 150 %", screen);
		}
	}
}
