using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The enemy roster and the bosses, spawned from their waves in the gauntlet's InGame scene and killed.
	public class EnemyTests
	{
		// The gauntlet from the start (keyboard player, briefing dismissed, the player invulnerable); the wave routine is stopped
		// unless asked for, so only the waves a test brings come.
		static void InGame(bool waveRoutine = false)
		{
			Play.Start();
			Play.Type("wait 2", "press Return", "wait 2");
			GameManager.CurrentGameMode = GameMode.Gauntlet;
			GameManager.Instance.StartGameButton(true);
			Play.Type("wait 4", "press Return", "wait 1");
			if (!waveRoutine)
				WaveManager.Instance.StopSpawning();
			foreach (PlayerHealthManager player in Object.FindObjectsOfType<PlayerHealthManager>())
				player.IsInvulnerable = true;
		}

		static List<EnemyBehaviour> Enemies(string kind = null)
		{
			return Object.FindObjectsOfType<EnemyBehaviour>().Where(e => kind == null || e.name == kind + "(Clone)").ToList();
		}

		static int Shots()
		{
			return Object.FindObjectsOfType<Projectile>().Count(p => p.gameObject.layer == LayerMask.NameToLayer("EnemyBullets"));
		}

		static void Hit(EnemyBehaviour enemy, float amount, DamageType type = DamageType.General)
		{
			HealthManager.DealDamage(enemy.healthManager, new Damage(amount, PlayerType.Player1, type, false, enemy.transform.position));
		}

		[Theory]
		[InlineData("Drones", "Drone", true)]
		[InlineData("Fighters", "Fighter", true)]
		[InlineData("Interceptor Loop", "Interceptor Drone", true)]
		[InlineData("Asteroids", "Asteroid Large", false)]
		[InlineData("Old Mola", "Old Mola", true)]
		[InlineData("Anchor Class", "Anchor Class", true)]
		[InlineData("Orthoceras Escort", "Orthoceras", false)]
		[InlineData("Kobolds", "Kobold", true)]
		[InlineData("Turret Asteroids", "Turret Asteroid", true)]
		[InlineData("Beamers", "Beamer", true)]
		[InlineData("Discs", "Disc", true)]
		[InlineData("Mechanical Pulsers", "Mechanical Pulser", true)]
		[InlineData("Crab Beetles", "Organic Crab Beetle", true)]
		[InlineData("Spores", "Organic Spore", false)]
		[InlineData("Hephaestus", "Hephaestus", true)]
		[InlineData("Energy Wall", "Energy Wall", true)]
		[InlineData("Phalanx Formation", "Phalanx Formation", false)]
		[InlineData("Proioxis", "Proioxis", true)]
		[InlineData("Organic Wave Spawner", "Organic Wave Spawner", false)]
		[InlineData("Spore Host", "Spore Host", true)]
		public void EachKindSpawnsOffTheRightEdgeWarpsInMovesFiresAndDiesForItsScore(string wave, string kind, bool fires)
		{
			InGame();
			Scenes.EnemyWaves[wave].Activate(WaveManager.Instance);
			Play.Type("wait 0.1");
			EnemyBehaviour enemy = Enemies(kind).First();
			Assert.True(enemy.transform.position.x > CameraManager.CameraBounds.right * 0.9f);
			Assert.False(enemy.isActive);
			Play.Type("wait 2.5");
			Assert.True(enemy.isActive);
			Assert.True(enemy.transform.position.x < CameraManager.CameraBounds.right);
			if (fires)
				Assert.True(Shots() > 0);
			int score = ScoreManager.Instance.GetIndividualScore(0);
			float health = enemy.healthManager.CurrentHealth;
			bool died = false, despawned = false;
			enemy.healthManager.OnDeath += (sender, killer) => died = killer == PlayerType.Player1;
			enemy.GetComponent<PoolObject>().ObjectDespawned += pool => despawned = true;
			Hit(enemy, health / 2f);
			Assert.True(enemy.healthManager.CurrentHealth < health && !died);
			Hit(enemy, enemy.healthManager.CurrentHealth);
			Play.Type("wait 2.5");
			Assert.True(died && despawned);
			Assert.Equal(score + enemy.GetComponent<EnemyScoreManager>().ScoreAmount, ScoreManager.Instance.GetIndividualScore(0));
		}

		[Theory]
		[InlineData("Mola", "MOLA", DamageType.General)]
		[InlineData("Bigass Asteroid", "BIGASS ASTEROID", DamageType.General)]
		[InlineData("Flatfish School", "FLATFISH SCHOOL", DamageType.General)]
		[InlineData("Manta", "MANTA", DamageType.Melee)]
		[InlineData("Galaxy Invaders", "GALAXY INVADERS", DamageType.General)]
		[InlineData("Scrapper", "SCRAPPER", DamageType.General)]
		[InlineData("Caridea", "CARIDEA", DamageType.General)]
		[InlineData("Battlecruiser", "BATTLECRUISER", DamageType.General)]
		[InlineData("Hive Queen", "HIVE QUEEN", DamageType.General)]
		[InlineData("Terminus", "TERMINUS", DamageType.General)]
		[InlineData("Skeld", "SKELD", DamageType.General)]
		[InlineData("Robot Factory Power Source", "ROBOT FACTORY POWER SOURCE", DamageType.General)]
		[InlineData("Achilles", "ACHILLES", DamageType.General)]
		public void EachBossShowsItsBarRunsItsSpawnerEnragesAndDies(string boss, string title, DamageType enrageBy)
		{
			InGame();
			EnemyWave wave = Scenes.EnemyWaves[boss];
			Assert.Equal(WaveType.Boss, wave.waveType);
			wave.Activate(WaveManager.Instance);
			string screen = Play.Type("wait 1");
			CenterPieceBehaviour centerPiece = (CenterPieceBehaviour)Enemies(boss).Single();
			Assert.True(centerPiece.isActive && CenterPieceBehaviour.BossFightActive);
			Assert.Contains("BossHealthBar/Name: " + title, screen);
			int minions = 0;
			for (int i = 0; i < 44 && minions == 0; i++, Play.Type("wait 0.5"))
				minions = Enemies().Count(e => e != centerPiece && e.transform.parent != centerPiece.transform && e.GetComponent<PhalanxBehaviour>() == null);
			Assert.True(minions > 0);

			Hit(centerPiece, centerPiece.healthManager.CurrentHealth * 0.75f, enrageBy);
			Assert.True((bool)typeof(CenterPieceBehaviour).GetField("enraged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(centerPiece), centerPiece.healthManager.HealthPercentage + " " + centerPiece.healthManager.CurrentHealth);
			int score = ScoreManager.Instance.GetIndividualScore(0);
			Play.Type("wait 0.5");
			Hit(centerPiece, centerPiece.healthManager.CurrentHealth);
			Play.Type("wait 4");
			Assert.False(centerPiece.gameObject.activeSelf);
			Assert.True(ScoreManager.Instance.GetIndividualScore(0) >= score + centerPiece.GetComponent<EnemyScoreManager>().ScoreAmount);
			Assert.False(CenterPieceBehaviour.BossFightActive);
		}

		[Fact]
		public void TheFinalBossFadesInShowsItsBarAndCannotBeKilledBeforeItsTimer()
		{
			InGame();
			Scenes.EnemyWaves["Final Boss"].Activate(WaveManager.Instance);
			Assert.DoesNotContain("BossHealthBar/Name", Play.Type("wait 2"));
			string screen = Play.Type("wait 8");
			FinalBossBehaviour boss = (FinalBossBehaviour)Enemies("Final Boss").Single();
			Assert.Contains("BossHealthBar/Name: FINAL BOSS", screen);
			Assert.True(boss.healthManager.IsUnkillable && !boss.healthManager.IsInvulnerable);
			Hit(boss, boss.healthManager.CurrentHealth * 2);
			Play.Type("wait 2");
			Assert.True(boss.gameObject.activeSelf && boss.healthManager.CurrentHealth > 0);
			Assert.True(Shots() > 0);
		}

		[Fact]
		public void TheGauntletsThirdStageIsABossWhoseDeathEndsTheStage()
		{
			InGame(true);
			GauntletManager.Instance.Advance();
			GauntletManager.Instance.Advance();
			foreach (EnemyBehaviour enemy in Enemies())
				PoolManager.Instance.Despawn(enemy.gameObject);
			Play.Type("wait 8");
			CenterPieceBehaviour boss = Enemies().OfType<CenterPieceBehaviour>().Single();
			Assert.Equal(3, GauntletManager.Instance.CurrentStage);
			Assert.True(boss.GetComponent<EnemyScoreManager>().ScoreAmount >= 3000);
			Hit(boss, boss.healthManager.CurrentHealth);
			for (int i = 0; i < 20 && GauntletManager.Instance.CurrentStage == 3; i++)
			{
				foreach (EnemyBehaviour enemy in Enemies().Where(e => e.healthManager.maxHealth > 0 && !e.healthManager.IsDeadOrDying))
					Hit(enemy, enemy.healthManager.CurrentHealth);
				Play.Type("wait 1");
			}
			Assert.Equal(4, GauntletManager.Instance.CurrentStage);
		}

		[Fact]
		public void TheProceduralBossBuilderMakesABossThatFightsAndDies()
		{
			InGame();
			Object.Instantiate(Scenes.EnemyPrefabs["Boss Manager"]);
			Play.Type("wait 0.1");
			GameObject hull = PoolManager.Instance.Spawn(Scenes.EnemyPrefabs["Procedural Boss"], new Vector3(120, 0, 0));
			BossManager.Instance.CreateBoss(hull.transform, 1f);
			EnemyBehaviour boss = hull.GetComponent<EnemyBehaviour>();
			boss.Spawn(new Vector3(50, 0, 0), true);
			Assert.True(hull.GetComponentsInChildren<BossPiece>().Length > 0);
			Assert.Equal(3, hull.GetComponentsInChildren<BossTurret>().Select(t => t.GetComponentInChildren<BossWeaponMount>().WeaponSystemNumber).Distinct().Count());
			Play.Type("wait 3");
			Assert.True(Shots() > 0);
			int score = ScoreManager.Instance.GetIndividualScore(0);
			Hit(boss, boss.healthManager.CurrentHealth);
			Play.Type("wait 1");
			Assert.False(hull.activeSelf);
			Assert.Equal(score + 5000, ScoreManager.Instance.GetIndividualScore(0));
		}
	}
}
