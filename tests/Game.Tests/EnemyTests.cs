using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

		// Runs frames until the boss's attack pattern comes to its last phase with no exception logged on the way (what the engine
		// logs goes to the console); false if it does not within the seconds given.
		static bool ReachesLastPhase(CenterPieceBehaviour boss, float seconds)
		{
			System.Array phases = (System.Array)typeof(CenterPieceBehaviour).GetField("attackPatterns", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(boss);
			PropertyInfo index = typeof(CenterPieceBehaviour).GetProperty("CurrentPatternIndex", BindingFlags.Instance | BindingFlags.NonPublic);
			System.IO.TextWriter console = System.Console.Out;
			System.IO.StringWriter log = new System.IO.StringWriter();
			System.Console.SetOut(log);
			try
			{
				for (int frame = 0; frame < seconds * 60; frame++, UnityPlayer.Wait(UnityPlayer.FrameTime))
					if (phases == null || (int)index.GetValue(boss) == phases.Length - 1)
						return !log.ToString().Contains("Exception");
				return false;
			}
			finally
			{
				System.Console.SetOut(console);
			}
		}

		[Theory]
		[InlineData("Drones", "Drone", true)]
		[InlineData("Fighters", "Fighter", true)]
		[InlineData("Interceptor Loop", "Interceptor Drone", true)]
		[InlineData("Asteroids", "Asteroid Large", false)]
		[InlineData("Old Mola", "Old Mola", true)]
		[InlineData("Anchor Class", "Anchor Class", true)]
		[InlineData("Orthoceras Escort", "Orthoceras", true)]
		[InlineData("Kobolds", "Kobold", true)]
		[InlineData("Ice Meteors", "Ice Meteor", false)]
		[InlineData("Turret Asteroids", "Turret Asteroid", true)]
		[InlineData("Beamers", "Beamer", true)]
		[InlineData("Discs", "Disc", true)]
		[InlineData("Mechanical Pulsers", "Mechanical Pulser", true)]
		[InlineData("Crab Beetles", "Organic Crab Beetle", true)]
		[InlineData("Cyst Clumps", "Organic Cyst Clump", false)]
		[InlineData("Spores", "Organic Spore", false)]
		[InlineData("Hephaestus", "Hephaestus", true)]
		[InlineData("Energy Wall", "Energy Wall", false)]
		[InlineData("Beam Wall", "Beam Wall", true)]
		[InlineData("Phalanx Formation", "Phalanx Formation", false)]
		[InlineData("Proioxis", "Proioxis", true)]
		[InlineData("Organic Wave Spawner", "Organic Wave Spawner", false)]
		[InlineData("Spore Host", "Spore Host", true)]
		public void EachKindSpawnsOffTheRightEdgeWarpsInMovesOnScreenFiresAndDiesForItsScore(string wave, string kind, bool fires)
		{
			InGame();
			Scenes.EnemyWaves[wave].Activate(WaveManager.Instance);
			Play.Type("wait 0.05");
			EnemyBehaviour enemy = Enemies(kind).First();
			Assert.True(enemy.transform.position.x > CameraManager.CameraBounds.right * 0.9f);
			Assert.False(enemy.isActive);
			Play.Type("wait 0.5");
			Vector3 warpedIn = enemy.transform.position;
			bool fired = false;
			foreach (EnemyWeaponMount mount in Enemies().Where(e => e.name.StartsWith(kind)).SelectMany(e => e.GetComponentsInChildren<EnemyWeaponMount>()))
				mount.OnFire += m => fired = true;
			Play.Type("wait 1");
			Vector3 cameIn = enemy.transform.position;
			Play.Type("wait 1");
			Assert.True(enemy.isActive);
			Assert.NotEqual(warpedIn, cameIn);
			Assert.True(Vector3.Distance(cameIn, enemy.transform.position) > 0.5f);
			Assert.True(CameraManager.IsPointInCameraView(enemy.transform.position));
			Assert.True(fired || !fires);
			int score = ScoreManager.Instance.GetIndividualScore(0);
			float health = enemy.healthManager.CurrentHealth;
			bool died = false, despawned = false;
			enemy.healthManager.OnDeath += (sender, killer) => died = killer == PlayerType.Player1;
			enemy.GetComponent<PoolObject>().ObjectDespawned += pool => despawned = true;
			Hit(enemy, health / 2f);
			Assert.True(enemy.healthManager.CurrentHealth < health && !died);
			Hit(enemy, enemy.healthManager.CurrentHealth);
			Play.Type("wait 0.5");
			Assert.True(despawned || CameraManager.IsPointInCameraView(enemy.transform.position));
			Play.Type("wait 2");
			Assert.True(died && despawned);
			Assert.Equal(score + enemy.GetComponent<EnemyScoreManager>().ScoreAmount, ScoreManager.Instance.GetIndividualScore(0));
		}

		// A trigger that touches a live clump (here the player's powerup collector) makes it burst and leave, with no score; it does not burst again.
		[Fact]
		public void ACystClumpTouchedByATriggerBurstsOnceAndLeavesWithoutScore()
		{
			InGame();
			Scenes.EnemyWaves["Cyst Clumps"].Activate(WaveManager.Instance);
			Play.Type("wait 2.5");
			EnemyBehaviour clump = Enemies("Organic Cyst Clump").First();
			int despawns = 0, score = ScoreManager.Instance.GetIndividualScore(0);
			clump.GetComponent<PoolObject>().ObjectDespawned += pool => despawns++;
			clump.transform.position = Object.FindObjectOfType<PlayerManager>().PowerupCollector.transform.position;
			Play.Type("wait 2");
			Assert.Equal(1, despawns);
			Assert.False(clump.gameObject.activeSelf);
			Assert.Equal(score, ScoreManager.Instance.GetIndividualScore(0));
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
		public void EachBossShowsItsBarRunsItsSpawnerEnragesCyclesItsPhasesAndDies(string boss, string title, DamageType enrageBy)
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
			Assert.True((bool)typeof(CenterPieceBehaviour).GetField("enraged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(centerPiece), centerPiece.healthManager.HealthPercentage + " " + centerPiece.healthManager.CurrentHealth);
			Assert.True(ReachesLastPhase(centerPiece, 40));
			int score = ScoreManager.Instance.GetIndividualScore(0);
			// Some phases take no hits (Caridea's closed hatch).
			for (int i = 0; i < 30 && !centerPiece.healthManager.IsDeadOrDying; i++, Play.Type("wait 0.5"))
				Hit(centerPiece, centerPiece.healthManager.CurrentHealth);
			Play.Type("wait 0.5");
			Assert.True(CameraManager.IsPointInCameraView(centerPiece.transform.position));
			Play.Type("wait 3");
			Assert.False(centerPiece.gameObject.activeSelf);
			Assert.True(ScoreManager.Instance.GetIndividualScore(0) >= score + centerPiece.GetComponent<EnemyScoreManager>().ScoreAmount);
			Assert.False(CenterPieceBehaviour.BossFightActive);
		}

		[Fact]
		public void TheFinalBossFadesInShowsItsBarCyclesItsPhasesAndDiesOnlyByItsTimer()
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
			Assert.True(ReachesLastPhase(boss, 70));
			int score = ScoreManager.Instance.GetIndividualScore(0);
			for (int i = 0; i < 70 && boss.gameObject.activeSelf; i++)
				Play.Type("wait 1");
			Assert.False(boss.gameObject.activeSelf);
			Assert.Equal(score + boss.GetComponent<EnemyScoreManager>().ScoreAmount, ScoreManager.Instance.GetIndividualScore(0));
		}

		[Fact]
		public void TheGauntletsThirdStageIsABossWhoseDeathEndsTheStage()
		{
			InGame(true);
			GauntletManager.Instance.Advance();
			GauntletManager.Instance.Advance();
			Assert.DoesNotContain(GauntletManager.Instance.GauntletLevel.Waves, w => w.GetComponent<SpawnPoint>().enemyPrefab.GetComponent<FinalBossBehaviour>() != null);
			foreach (EnemyBehaviour enemy in Enemies())
				PoolManager.Instance.Despawn(enemy.gameObject);
			// Left alone, path fliers fly off and are despawned: the boss wave waits for an empty screen.
			Scenes.EnemyWaves["Interceptor Loop"].Activate(WaveManager.Instance);
			Play.Type("wait 14");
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
