using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Play in the gauntlet: the Gauntlet view, waves and stages, damage and score, collectibles, down and revive, game over and high scores.
	public class GauntletTests
	{
		// From the title: the Gauntlet view, the loadout (a second player on pad 1 picks the next mech), deploy, briefing dismissed.
		static GameManager Deploy(bool twoPlayers = false, string folder = null)
		{
			Play.Start(folder);
			Play.Type("wait 2", "press Return", "wait 2", "press Return", "wait 1", "click Start", "wait 1");
			if (twoPlayers)
				Play.Type("pad 1 press Action1", "wait 0.5");
			Play.Type("press Return", "wait 1.5", "press Return", "press Return");
			if (twoPlayers)
				Play.Type("pad 1 press DPadRight", "pad 1 press Action1", "wait 1.5", "pad 1 press Action1", "pad 1 press Action1");
			Play.Type("wait 7", "press Return", "wait 1.5");
			Assert.Equal(GameState.InGame, GameManager.Instance.CurrentGameState);
			return GameManager.Instance;
		}

		// A hit as a projectile or a collision deals it, where the target is.
		static bool Hit(HealthManager target, float amount, PlayerType origin)
		{
			return HealthManager.DealDamage(target, new Damage(amount, origin, DamageType.General, false, target.transform.position));
		}

		// A wave's enemy that has warped in and is on screen.
		static EnemyHealthManager WaveEnemy()
		{
			for (int i = 0; i < 40; i++)
			{
				EnemyHealthManager enemy = UnityEngine.Object.FindObjectsOfType<EnemyHealthManager>().FirstOrDefault(e => e.CurrentHealth > 0 && e.GetComponent<EnemyScoreManager>() != null
					&& e.GetComponent<EnemyBehaviour>() != null && e.GetComponent<EnemyBehaviour>().isActive && CameraManager.IsPointInCameraView(e.transform.position));
				if (enemy != null)
					return enemy;
				Play.Type("wait 0.5");
			}
			throw new InvalidOperationException("no enemy on screen");
		}

		[Fact]
		public void GauntletViewPicksLevelAndPresetAndDeployStartsStagedWaves()
		{
			Play.Start();
			string screen = Play.Type("wait 2", "press Return", "wait 2", "press Return", "wait 1");
			Assert.Contains("Menu/Gauntlet/LevelCards/LevelName: ASTEROID FIELD", screen);
			Assert.Contains("Menu/Gauntlet/Preset/Label: PRESET: easy", screen);
			screen = Play.Type("press RightArrow", "click Preset Next", "wait 0.5");
			Assert.Contains("Menu/Gauntlet/LevelCards/LevelName: WATER WORLD", screen);
			Assert.Contains("Menu/Gauntlet/Preset/Label: PRESET: normal", screen);
			Assert.Equal(GameLevel.WaterWorld, GameManager.Instance.Info.CurrentLevel);
			Assert.Equal("Normal", OptionsManager.Instance.CurrentCustomOptions.Label);

			Play.Type("click Start", "wait 1", "press Return", "wait 1.5", "press Return", "press Return", "wait 7");
			Assert.Contains("DialogueBox/Line: Hold the line", Play.Type("wait 0.1"));
			Assert.Equal(GameState.PreGame, GameManager.Instance.CurrentGameState);
			screen = Play.Type("press Return", "wait 1.5");
			Assert.Contains("Managers/PopupCanvas/Popup(Clone)/Text: Stage 1", screen);
			Play.Type("wait 3");
			Assert.True(WaveManager.Instance.EnemiesOnScreen > 0);
			Assert.Equal(WaveType.None, WaveManager.Instance.CurrentWave.waveType);

			GauntletManager.Instance.Advance();
			Assert.Contains("Text: Stage 2", Play.Type("wait 0.5"));
			GauntletManager.Instance.Advance();
			for (int i = 0; i < 30 && WaveManager.Instance.CurrentWave.waveType != WaveType.Boss; i++)
				Play.Type("wait 1");
			Assert.Equal(WaveType.Boss, WaveManager.Instance.CurrentWave.waveType);
		}

		[Fact]
		public void HitsLowerEnemyHealthWithNumbersAndEnemyHitsTakeShieldsThenHealth()
		{
			GameManager gm = Deploy();
			EnemyHealthManager enemy = WaveEnemy();
			float health = enemy.CurrentHealth;
			Assert.True(Hit(enemy, 40, PlayerType.Player1));
			Assert.Equal(health - 40 * gm.Players[0].SelectedMech.DamageMultiplier, enemy.CurrentHealth, 1);
			Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<DamageNumberManager>());

			PlayerHealthManager player = gm.Players[0].InGamePlayer.healthManager;
			float defense = gm.Players[0].SelectedMech.DefenseMultiplier;
			Hit(player, 300 / defense, PlayerType.Enemy);
			Assert.Equal(450, player.CurrentShields, 0);
			Assert.Equal(750, player.CurrentHealth);
			Hit(player, 550 / defense, PlayerType.Enemy);
			Assert.Equal(0, player.CurrentShields);
			Assert.Equal(650, player.CurrentHealth);
			Play.Type("wait 0.5");
			Assert.Equal(0, player.CurrentShields);
			player.IsInvulnerable = true;
			Play.Type("wait 16");
			Assert.Equal(player.MaxShields, player.CurrentShields);
			Assert.Equal(650, player.CurrentHealth);
		}

		[Fact]
		public void KilledEnemyAddsItsScoreToTheKillerOnTheHud()
		{
			Deploy();
			EnemyHealthManager enemy = WaveEnemy();
			int score = enemy.GetComponent<EnemyScoreManager>().ScoreAmount;
			Assert.True(score > 0);
			Hit(enemy, enemy.AdjustedMaxHealth * 10, PlayerType.Player1);
			string screen = Play.Type("wait 3");
			Assert.Equal(score, ScoreManager.Instance.GetIndividualScore(0));
			Assert.Contains("Managers/ScoreManager/Score: " + ScoreManager.Instance.CurrentScore, screen);
		}

		[Fact]
		public void DamageDealtDropsABoosterWhosePowerupRunsItsTimeOnTheHud()
		{
			GameManager gm = Deploy();
			Collectible drop = null;
			for (int i = 0; i < 200 && drop == null; i++)
			{
				Hit(WaveEnemy(), 1, PlayerType.Player1);
				drop = UnityEngine.Object.FindObjectOfType<Collectible>();
			}
			Assert.NotNull(drop);
			PlayerManager player = gm.Players[0].InGamePlayer;
			drop.transform.position = player.transform.position;
			Play.Type("wait 0.1");
			Assert.False(drop.gameObject.activeSelf);
			Assert.Contains(drop.MyPowerup, player.ActivePowerups);
			Image bar = (Image)typeof(PlayerHUD).GetField("powerupBar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player.GetComponentInChildren<PlayerHUD>());
			Assert.True(bar.fillAmount > 0.9f);
			Play.Type("wait 4");
			Assert.InRange(bar.fillAmount, 0.3f, 0.7f);
			Play.Type("wait 5");
			Assert.Equal(0f, bar.fillAmount);
		}

		[Fact]
		public void DownedPlayerIsRevivedByATeammateAndAllDownEndsInTheHighScoreTable()
		{
			string folder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"), "Program_Data");
			GameManager gm = Deploy(true, folder);
			PlayerHealthManager first = gm.Players[0].InGamePlayer.healthManager, second = gm.Players[1].InGamePlayer.healthManager;
			Hit(second, 5000, PlayerType.Enemy);
			Assert.True(second.IsIncapacitated);
			Assert.Equal(PlayerHealthManager.GauntletDeathPenalty, ScoreManager.Instance.GetIndividualScore(1));

			Play.Type("hold S", "wait 0.5", "release S");
			Assert.True(Vector3.Distance(first.transform.position, second.transform.position) < 16);
			for (int i = 0; i < 20 && second.IsIncapacitated; i++)
				Play.Type("press E");
			Assert.False(second.IsIncapacitated);
			Assert.True(ScoreManager.Instance.GetIndividualScore(0) >= 20 * 10);

			Play.Type("wait 3.5");
			Hit(first, 5000, PlayerType.Enemy);
			Hit(second, 5000, PlayerType.Enemy);
			Assert.Equal(GameState.GameOverEffect, gm.CurrentGameState);
			string screen = Play.Type("wait 3");
			Assert.Equal(GameState.GameOver, gm.CurrentGameState);
			int total = ScoreManager.Instance.CurrentScore;
			Assert.Contains("HighScoreDisplay/Score: " + total, screen);
			Assert.Contains("HighScoreDisplay/Settings: Easy - 2 players", screen);
			Assert.Contains("1st   -   " + total, screen);
			Assert.True(File.Exists(Path.Combine(folder, "..", "SavesDir", HighScoreManager.HighScoresFileName)));

			Play.Type("press Return", "wait 3");
			Assert.Equal(GameState.PreGame, gm.CurrentGameState);
			Assert.Equal(0, ScoreManager.Instance.CurrentScore);
			Assert.DoesNotContain("HighScoreDisplay", Play.Type("press Return", "wait 2"));
			Hit(gm.Players[0].InGamePlayer.healthManager, 5000, PlayerType.Enemy);
			Hit(gm.Players[1].InGamePlayer.healthManager, 5000, PlayerType.Enemy);
			screen = Play.Type("wait 3");
			int again = ScoreManager.Instance.CurrentScore;
			Assert.True(again > total);
			Assert.Contains("1st   -   " + again, screen);
			Assert.Contains("2nd   -   " + total, screen);
			Play.Type("press LeftShift", "wait 3");
			Assert.Equal((int)Scene.Menu, Application.loadedLevel);
			// Back in the menu with one player: the menu's view lists that table's rows.
			HighScoreManager.Instance.HighScores.Add(new HighScoreManager.HighScoreEntry(again, 2, new string[4], "Easy", new[] { MechClass.RedTiger }));
			Assert.Contains("Menu/HighScores/Entries/HighScoreEntry(Clone)/Score: 1st   -   " + again, Play.Type("press Escape", "wait 1", "click High Scores", "wait 1"));

			Play.Start(folder);
			Play.Type("wait 2");
			Assert.Equal(new[] { again, total }, HighScoreManager.Instance.AllHighScores["Easy2"].Select(e => e.Score));
		}

		[Fact]
		public void StagesRaiseEnemyDamageAndFireRateAndShowTheirBanner()
		{
			Play.Start();
			Play.Type("wait 2", "press Return", "wait 2");
			GauntletManager gauntlet = GauntletManager.Instance;
			Assert.Equal(1, gauntlet.CurrentStage);
			Assert.Equal(1f, GauntletManager.DifficultyEnemyDamageMultiplier);

			gauntlet.Advance();
			gauntlet.Advance();
			Assert.Equal(3, gauntlet.CurrentStage);
			Assert.Equal(1.04f, GauntletManager.DifficultyEnemyDamageMultiplier, 4);
			Assert.Equal(1.03f, GauntletManager.DifficultyFireRateMultiplier, 4);
			Assert.Contains("Text: Stage 3", Play.Type("wait 0.5"));
		}

		[Fact]
		public void WavePatternEndsAfterItsLastWaveAndWrapsAround()
		{
			WavePattern pattern = new WavePattern { Waves = new[] { WaveType.None, WaveType.None, WaveType.Boss } };
			typeof(WavePattern).GetField("wrapAround", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pattern, true);
			Assert.Equal(WaveType.None, pattern.GetNextWaveInPattern());
			Assert.Equal(WaveType.None, pattern.GetNextWaveInPattern());
			Assert.False(pattern.IsInTheEnd);
			Assert.Equal(WaveType.Boss, pattern.GetNextWaveInPattern());
			Assert.True(pattern.IsInTheEnd);
			Assert.Equal(WaveType.None, pattern.GetNextWaveInPattern());
			Assert.True(pattern.InBeginning);
		}

		[Fact]
		public void HighScoresAreRankedAndTrimmedToMaxEntries()
		{
			string folder = Play.Start();
			Play.Type("wait 2");
			HighScoreManager highScores = HighScoreManager.Instance;
			ScoreManager score = ScoreManager.Instance;
			for (int i = 1; i <= highScores.MaxEntries + 2; i++)
			{
				score.ResetScores();
				score.AddScore(0, i * 100, RoundStats.ScoreOrigin.Death);
				Assert.True(highScores.IsHighScore());
				highScores.SaveNewEntry();
				Assert.Equal(0, highScores.NewestEntryIndex);
			}
			score.ResetScores();
			score.AddScore(0, 550, RoundStats.ScoreOrigin.Death);
			highScores.SaveNewEntry();
			Assert.Equal(7, highScores.NewestEntryIndex);
			score.ResetScores();
			score.AddScore(0, 250, RoundStats.ScoreOrigin.Death);
			Assert.False(highScores.IsHighScore());

			Assert.Equal(highScores.MaxEntries, highScores.HighScores.Count);
			Assert.Equal(1200, highScores.HighScores[0].Score);
			Assert.Equal(400, highScores.HighScores[highScores.MaxEntries - 1].Score);
			Assert.True(File.Exists(Path.Combine(folder, "..", "SavesDir", HighScoreManager.HighScoresFileName)));
		}
	}
}
