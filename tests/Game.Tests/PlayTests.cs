using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Play: level start, controls, weapons and projectiles, melee, special melee, supers, pause;
	// and the cooldown, crit and hit rules these rest on.
	public class PlayTests
	{
		// From the title through the lobby: steps to the right on the mech, primary and secondary lists, ready, deploy.
		static void ToLevel(int mech = 0, int primary = 0, int secondary = 0)
		{
			Play.Start();
			Play.Type("wait 2", "press Return", "wait 2", "press Return", "wait 1", "click Start", "wait 1");
			for (int i = 0; i < mech; i++)
				Play.Type("press RightArrow");
			Play.Type("press Return", "wait 1.5");
			for (int i = 0; i < primary; i++)
				Play.Type("press RightArrow");
			Play.Type("press Return");
			for (int i = 0; i < secondary; i++)
				Play.Type("press RightArrow");
			Play.Type("press Return", "wait 7");
		}

		// Deployed, briefing dismissed, in control.
		static PlayerManager Deploy(int mech = 0, int primary = 0, int secondary = 0)
		{
			ToLevel(mech, primary, secondary);
			Play.Type("press Return", "wait 2");
			Assert.Equal(GameState.InGame, GameManager.Instance.CurrentGameState);
			return GameManager.Instance.Players[0].InGamePlayer;
		}

		// A still target with a HealthManager, on the enemies' layer.
		static EnemyHealthManager Target(float x, float y, int health = 100000)
		{
			GameObject target = new GameObject("Target");
			target.SetActive(false);
			target.tag = "Enemy";
			target.layer = LayerMask.NameToLayer("Enemies");
			target.transform.position = new Vector3(x, y, 0f);
			Rigidbody2D body = target.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.isKinematic = true;
			target.AddComponent<CircleCollider2D>().radius = 4f;
			target.AddComponent<PoolObject>();
			target.AddComponent<EnemyMovementManager>();
			EnemyHealthManager healthManager = target.AddComponent<EnemyHealthManager>();
			healthManager.maxHealth = health;
			typeof(HealthManager).GetField("damageMultiplierDefinitions", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(healthManager, new DamageTypeMplDefinition[0]);
			target.SetActive(true);
			ActiveObjectManager.Instance.AddObject(target.transform);
			return healthManager;
		}

		static float Lost(EnemyHealthManager target)
		{
			return target.AdjustedMaxHealth - target.CurrentHealth;
		}

		// Shots while fire is held: one at once, then one each cooldown of fixed-step time after the first step.
		static int Shots(float held, float cooldown)
		{
			return 1 + Mathf.FloorToInt((held - Time.fixedDeltaTime) / cooldown);
		}

		static void Place(PlayerManager player, float x, float y)
		{
			player.transform.position = new Vector3(x, y, 0f);
		}

		[Fact]
		public void PlayersSwoopInFromTheLeftAndGetControlWhenTheBriefingEnds()
		{
			Play.Start();
			Play.Type("wait 2", "press Return", "wait 2", "press Return", "wait 1", "click Start", "wait 1", "press Return", "wait 1.5", "press Return", "press Return", "wait 6");
			Player player = GameManager.Instance.Players[0];
			for (int i = 0; i < 60 && player.InGamePlayer == null; i++)
				Play.Type("wait 0.02");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<AtmosphereManager>());
			float left = CameraManager.CameraBounds.left;
			Assert.True(player.InGamePlayer.transform.position.x < left);
			string screen = Play.Type("hold D", "wait 1");
			Assert.Contains("Managers/DialogueManager/DialogueBox/Line: Hold the line", screen);
			Assert.Equal(GameState.PreGame, GameManager.Instance.CurrentGameState);
			Vector3 arrived = player.InGamePlayer.transform.position;
			Assert.InRange(arrived.x, left + 12f, left + 20f);
			Play.Type("wait 0.5");
			Assert.Equal(arrived, player.InGamePlayer.transform.position);
			Play.Type("release D", "press Return", "wait 0.5", "hold D", "wait 0.5", "release D");
			Assert.Equal(GameState.InGame, GameManager.Instance.CurrentGameState);
			Assert.True(player.InGamePlayer.transform.position.x > arrived.x + 20f);
		}

		// Move to the screen's edges, swing the melee combo, pause with the in-game options and resume.
		[Fact]
		public void MoveSwingAndPause()
		{
			PlayerManager player = Deploy();
			Place(player, 0f, 0f);
			Play.Type("hold D", "wait 0.5", "release D");
			Assert.InRange(player.transform.position.x, 20f, 30f);
			Vector2 edge = CameraManager.ZeroPlane;
			Play.Type("hold D", "hold W", "wait 4", "release D", "release W");
			Assert.Equal(new Vector2(edge.x - 6f, edge.y - 2.5f), (Vector2)player.transform.position);
			Play.Type("hold A", "hold S", "wait 7", "release A", "release S");
			Assert.Equal(new Vector2(-edge.x + 6f, -edge.y + 4.5f), (Vector2)player.transform.position);

			Place(player, -8f, 0f);
			EnemyHealthManager target = Target(0f, 0f);
			Animator animator = player.rigManager.ConnectedAnimator;
			Play.Type("wait 0.1", "press Space", "wait 0.25");
			Assert.True(player.GetComponentInChildren<PlayerMeleeManager>().IsInMeleeState);
			float first = Lost(target);
			Play.Type("press Space", "wait 0.25", "press Space", "wait 1");
			Assert.InRange(first, 500f, 1000f);
			Assert.InRange(Lost(target), 1500f, 3000f);
			Assert.Equal(2f, animator.GetFloat("meleeindex"));
			Assert.True(player.inputManager.IsAnimatorInMovementState);

			string screen = Play.Type("press Escape", "wait 0.5");
			Assert.Equal(GameState.Paused, GameManager.Instance.CurrentGameState);
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains("Managers/GameManager/PauseMenu/Title: PAUSED", screen);
			Vector3 position = player.transform.position;
			Play.Type("hold D", "wait 0.5", "release D");
			Assert.Equal(position, player.transform.position);
			screen = Play.Type("click Pause Options", "wait 0.5");
			Assert.Equal(GameState.InGameOptions, GameManager.Instance.CurrentGameState);
			Assert.Contains("Managers/OptionsManager/InGameOptions/", screen);
			screen = Play.Type("press Escape", "wait 1");
			Assert.Equal(GameState.Paused, GameManager.Instance.CurrentGameState);
			Assert.DoesNotContain("Managers/OptionsManager/InGameOptions/", screen);
			screen = Play.Type("press Escape", "wait 0.5");
			Assert.Equal(GameState.InGame, GameManager.Instance.CurrentGameState);
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain("PauseMenu", screen);
		}

		// Each WeaponType fired at a target in front (a torpedo's below its lane, before the waves come in; a flame's close by).
		[Fact]
		public void EveryWeaponTypeFliesAndHitsByItsOwnRule()
		{
			PlayerManager player = Deploy();
			WaveManager.Instance.StopAllCoroutines();
			WeaponManager weapons = player.GetComponent<WeaponManager>();
			List<WeaponType> types = new List<WeaponType>((WeaponType[])Enum.GetValues(typeof(WeaponType)));
			types.RemoveAll(t => t == WeaponType.Medium || t == WeaponType.Gatling || t == WeaponType.Secondary_TorpedoLauncher);
			types.Insert(0, WeaponType.Secondary_TorpedoLauncher);
			foreach (WeaponType type in types)
			{
				bool primary = type < WeaponType.Medium;
				WeaponData data = new WeaponData(PlayerType.Player1, type);
				weapons.Setup(primary ? new[] { data, player.MyPlayer.SecondaryWeapon } : new[] { player.MyPlayer.PrimaryWeapon, data });
				Place(player, type == WeaponType.Primary_Flamethrower ? -12f : -30f, type == WeaponType.Secondary_TorpedoLauncher ? 10f : 0f);
				EnemyHealthManager target = Target(0f, 0f);
				string key = primary ? "Mouse0" : "Mouse1";
				Play.Type("hold " + key, "wait 0.6", "release " + key, "wait 1.2");
				Assert.True(Lost(target) > 0f, type + " did not hit");
				ActiveObjectManager.Instance.RemoveObject(target.transform);
				UnityEngine.Object.Destroy(target.gameObject);
				Play.Type("wait 0.1");
			}
		}

		// The special melee button runs that mech's special melee; the super button fires its super once the meter is full
		// (keyboard aiming follows the mouse, which rests at the screen's bottom left corner; Silver Wolf's dash aims at the top left).
		[Theory]
		[InlineData(MechClass.SilverWolf)]
		[InlineData(MechClass.BlueFalcon)]
		[InlineData(MechClass.RedTiger)]
		[InlineData(MechClass.BlackBear)]
		public void SpecialMeleeAndSuperOfEachMech(MechClass mech)
		{
			PlayerManager player = Deploy((int)mech);
			Assert.Equal(mech, player.MyPlayer.SelectedMech.MechClass);
			Place(player, 0f, 0f);
			Animator animator = player.rigManager.ConnectedAnimator;
			EnemyHealthManager target;
			if (mech == MechClass.SilverWolf)
			{
				target = Target(-20f, 11.25f);
				Play.Type("mouse 0 1080", "press LeftControl", "wait 0.5");
				Assert.True(player.transform.position.x < -20f && player.transform.position.y > 11f);
				Assert.InRange(Lost(target), 1000f, 2000f);
			}
			else if (mech == MechClass.BlueFalcon)
			{
				target = Target(40f, 22.5f);
				Play.Type("hold LeftControl", "wait 0.5");
				Assert.True(player.rigManager.SpearEnabled);
				Play.Type("release LeftControl", "wait 0.5");
				Assert.InRange(Lost(target), 500f, 1000f);
				Assert.True(HealthManager.HasEffect(target.GetComponent<Rigidbody2D>(), BlueFalconAnimationManager.targetingEffectName));
			}
			else if (mech == MechClass.RedTiger)
			{
				target = Target(20f, 0f);
				Play.Type("hold LeftControl", "wait 0.3");
				Assert.True(player.transform.position.x > 5f);
				Play.Type("release LeftControl", "wait 0.5");
				Assert.True(Lost(target) >= 1000f);
				Assert.True(player.inputManager.IsAnimatorInMovementState);
			}
			else
			{
				target = Target(20f, 0f);
				Play.Type("hold LeftControl", "wait 0.3");
				Assert.True(animator.GetBool("blackbear_toggle") && player.healthManager.BlackBearSpecialMelee);
				Play.Type("release LeftControl", "wait 0.5");
				Assert.False(animator.GetBool("blackbear_toggle"));
			}

			Place(player, -20f, 0f);
			SpecialAbility super = player.MyPlayer.SelectedMech.specialAbility;
			Play.Type("press LeftShift", "wait 0.2");
			Assert.False(super.IsActive);
			HealthManager.DealDamage(target.GetComponent<Rigidbody2D>(), new Damage(super.DamageRequirement, PlayerType.Player1, DamageType.General, false, target.transform.position));
			Assert.Equal(1f, super.NormalizedDamage);
			float before = Lost(target);
			Play.Type("press LeftShift", "wait 0.5");
			Assert.Equal(0f, super.NormalizedDamage);
			if (mech == MechClass.SilverWolf)
				Assert.True(Lost(target) > before);
			else if (mech == MechClass.BlueFalcon)
			{
				Play.Type("wait 2");
				Assert.True(Lost(target) > before);
			}
			else if (mech == MechClass.RedTiger)
			{
				Play.Type("wait 1");
				Assert.Equal(0.5f, Time.timeScale, 2);
			}
			else
			{
				float health = player.healthManager.CurrentHealth;
				HealthManager.DealDamage(player.GetComponent<Rigidbody2D>(), new Damage(300f, PlayerType.Enemy, DamageType.General, false, player.transform.position));
				Assert.Equal(health, player.healthManager.CurrentHealth);
			}
		}

		// Cooldown: held fire shoots at once, then every cooldown (the weapon's, times the mech's cooldown multiplier).
		[Fact]
		public void HeldFireShootsOnceThenEveryCooldownScaledByTheMech()
		{
			PlayerManager player = Deploy();
			Place(player, -40f, 0f);
			WeaponSystem system = player.GetComponent<WeaponManager>().weaponSystems[0];
			float shot = system.weapon.GetDamage(system.weaponData).Amount;
			for (int upgrades = 0; upgrades <= 5; upgrades += 5)
			{
				for (int i = 0; i < upgrades; i++)
					player.MyPlayer.SelectedMech.Stats[4].AddUpgrade();
				float cooldown = system.Cooldown * player.MyPlayer.WeaponCooldownMultiplier;
				EnemyHealthManager target = Target(0f, 0f);
				Play.Type("hold Mouse0", "wait 1.5", "release Mouse0", "wait 1");
				Assert.Equal(Shots(1.5f, cooldown), Mathf.RoundToInt(Lost(target) / shot));
				ActiveObjectManager.Instance.RemoveObject(target.transform);
				UnityEngine.Object.Destroy(target.gameObject);
			}
			Assert.True(player.MyPlayer.WeaponCooldownMultiplier < 1f);
		}

		// Crits: a melee crits at its base chance plus the mech's crit bonus, always while time is slowed, and doubles the hit.
		[Fact]
		public void MeleeCritChanceGrowsWithTheStatAndIsCertainInTimeSlow()
		{
			Play.Start();
			RedTigerTimeSlow.timeSlowEnabled = false;
			Mech mech = new Mech(MechClass.SilverWolf);
			int crits = 0;
			for (int i = 0; i < 2000; i++)
				crits += mech.GetIsMeleeCrit(0.1f) ? 1 : 0;
			Assert.InRange(crits, 100, 300);
			RedTigerTimeSlow.timeSlowEnabled = true;
			try
			{
				Assert.True(mech.GetIsMeleeCrit(0f));
			}
			finally
			{
				RedTigerTimeSlow.timeSlowEnabled = false;
			}
		}

		// Hits: damage is refused where the camera can't see, a projectile never hits the body that fired it, and a kill ends in the enemy leaving.
		[Fact]
		public void DamageOffScreenIsRefusedShotsPassTheirShooterAndAPivotlessEnemyDiesOut()
		{
			PlayerManager player = Deploy();
			EnemyHealthManager target = Target(0f, 0f);
			Assert.False(HealthManager.DealDamage(target.GetComponent<Rigidbody2D>(), new Damage(100f, PlayerType.Player1, DamageType.General, false, new Vector3(500f, 0f, 0f))));
			Assert.Equal(0f, Lost(target));
			Place(player, 0f, 0f);
			float health = player.healthManager.CurrentHealth;
			Play.Type("hold Mouse0", "wait 0.5", "release Mouse0", "wait 0.5");
			Assert.True(Lost(target) > 0f);
			Assert.Equal(health, player.healthManager.CurrentHealth);

			// A kill with a death animation on an enemy without a model pivot: the death plays out and the enemy leaves.
			target.deathAnimationDuration = 1f;
			HealthManager.DealDamage(target.GetComponent<Rigidbody2D>(), new Damage(1000000f, PlayerType.Player1, DamageType.General, false, target.transform.position));
			Play.Type("wait 2");
			Assert.True(target == null);
		}
	}
}
