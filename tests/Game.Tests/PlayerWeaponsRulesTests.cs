using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Rules of the player/weapon/damage classes: damage and its multipliers, weapon cooldowns and firing states, card purchases.
	public class PlayerWeaponsRulesTests
	{
		// Each test starts on an empty world, as a new scene would.
		public PlayerWeaponsRulesTests()
		{
			Engine.Reset();
		}

		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		static Weapon MakeWeapon(params WeaponProperty[] specialProperties)
		{
			Weapon weapon = new GameObject("Weapon").AddComponent<Weapon>();
			typeof(Weapon).GetField("specialProperties", Private).SetValue(weapon, specialProperties);
			return weapon;
		}

		static CardUpgrade MakeCard(CardUpgrade.UpgradeCategory category, int cost, int id)
		{
			CardUpgrade card = new CardUpgrade();
			typeof(CardUpgrade).GetField("category", Private).SetValue(card, category);
			typeof(CardUpgrade).GetField("rarity", Private).SetValue(card, CardUpgrade.Rarity.Rare);
			typeof(CardUpgrade).GetField("mechStatsToBoost", Private).SetValue(card, new[] { new StatBonus(MechStat.Damage, 0) });
			typeof(CardUpgrade).GetField("cost", Private).SetValue(card, cost);
			card.Id = id;
			return card;
		}

		static Player MakePlayer(int credits)
		{
			Stat[] stats = new Stat[9];
			for (int i = 0; i < stats.Length; i++)
				stats[i] = new Stat((MechStat)i);
			Player player = new Player("Player 1", 0);
			player.SelectedMech = new Mech { Stats = stats };
			player.cardUpgrades = new List<int>();
			player.CurrentResources = credits;
			return player;
		}

		[Fact]
		public void DamageKeepsItsOriginTypeAndMultipliersAndEachCopyIsItsOwn()
		{
			Damage damage = new Damage(100f, PlayerType.Player2, DamageType.Melee, true, new Vector3(1f, 2f, 0f));
			Assert.True(damage.IsPlayerDamage);
			Assert.True(damage.ShowDamageNumber);
			Assert.Equal(1f, damage.ShieldMultiplier);
			Assert.Equal(1f, damage.ArmorMultiplier);

			Damage copy = damage;
			copy.Multiply(1.5f);
			Assert.Equal(150f, copy.Amount);
			Assert.Equal(100f, damage.Amount);

			Damage moved = new Damage(copy, new Vector3(5f, 0f, 0f));
			Assert.Equal(150f, moved.Amount);
			Assert.Equal(PlayerType.Player2, moved.Origin);
			Assert.Equal(DamageType.Melee, moved.Type);
			Assert.True(moved.IsCrit);
			Assert.Equal(5f, moved.Position.x);

			Damage heal = new Damage(20f, PlayerType.Enemy, DamageType.Healing, false, 0.5f, 2f);
			Assert.False(heal.IsPlayerDamage);
			Assert.Equal(0.5f, heal.ShieldMultiplier);
			Assert.Equal(2f, heal.ArmorMultiplier);
			Assert.Equal(DamageType.General, new Damage(10f, PlayerType.Enemy).Type);
		}

		[Fact]
		public void WeaponDamageFollowsItsDataAndSpecialProperties()
		{
			Weapon weapon = MakeWeapon(new WeaponProperty(WeaponProperty.Type.ArmorMultiplier, 3f));
			WeaponData data = new WeaponData(PlayerType.Player3, WeaponType.Primary_Cannon);
			data.SetProperty("DamageMultiplier", 1.5f);
			data.SetProperty("DamageBonus", 20f);

			Damage damage = weapon.GetDamage(data);
			Assert.Equal(180f, damage.Amount, 3);
			Assert.Equal(PlayerType.Player3, damage.Origin);
			Assert.Equal(3f, damage.ArmorMultiplier);
			Assert.Equal(1f, damage.ShieldMultiplier);
			Assert.False(damage.IsCrit);
			Assert.Equal(PlayerType.Enemy, weapon.GetDamage(new WeaponData(PlayerType.Enemy, WeaponType.Primary_Cannon)).Origin);
		}

		[Fact]
		public void CooldownIsTheInverseOfTheModifiedFireRateAndTemporaryPropertiesExpire()
		{
			Weapon weapon = MakeWeapon();
			WeaponData data = new WeaponData(PlayerType.Enemy, WeaponType.Primary_Cannon);
			Assert.Equal(0.2f, weapon.GetCooldown(data), 4);

			GameObject body = new GameObject("Body");
			body.AddComponent<Rigidbody2D>();
			WeaponManager manager = body.AddComponent<WeaponManager>();
			manager.weaponSystems = new[] { new WeaponSystem { weapon = weapon, weaponData = data, manager = manager } };

			WeaponManager.ApplyTemporaryWeaponProperty(body.GetComponent<Rigidbody2D>(), "FireRateMultiplier", 2f, 0.5f);
			Assert.Equal(0.1f, manager.weaponSystems[0].Cooldown, 4);
			for (int i = 0; i < 40; i++)
				Engine.Step();
			Assert.Equal(0.2f, manager.weaponSystems[0].Cooldown, 4);

			WeaponManager.ApplyTemporaryWeaponProperty(body.GetComponent<Rigidbody2D>(), WeaponProperty.Type.Homing, 1f, 10f);
			Assert.True(data.HasProperty(WeaponProperty.Type.Homing));
			WeaponManager.ResetTemporaryWeaponProperties(body.GetComponent<Rigidbody2D>());
			Assert.False(data.HasProperty(WeaponProperty.Type.Homing));

			Object.Destroy(body);
			Engine.Step();
		}

		[Fact]
		public void WeaponSystemsReportOnlyStateChangesInTheirOwnersForm()
		{
			List<WeaponSystem.WeaponSystemState> seen = new List<WeaponSystem.WeaponSystemState>();
			WeaponSystem player = new WeaponSystem { weaponData = new WeaponData(PlayerType.Player1, WeaponType.Primary_Cannon) };
			WeaponSystem enemy = new WeaponSystem { weaponData = new WeaponData(PlayerType.Enemy, WeaponType.Primary_Cannon) };
			player.OnStateChange += (system, state) => seen.Add(state);
			enemy.OnStateChange += (system, state) => seen.Add(state);

			player.StartFiring();
			player.StartFiring();
			Assert.True(player.IsFiring);
			player.FireSingle();
			player.StopFiring();
			player.StopFiring();
			Assert.False(player.IsFiring);
			enemy.StartFiring();

			Assert.Equal(new[] {
				WeaponSystem.WeaponSystemState.Firing,
				WeaponSystem.WeaponSystemState.SingleFire,
				WeaponSystem.WeaponSystemState.Off,
				WeaponSystem.WeaponSystemState.MultiFire }, seen);
		}

		[Fact]
		public void CardsAreBoughtOnlyWithEnoughCreditsAndOnlyOnce()
		{
			CardUpgrade statCard = MakeCard(CardUpgrade.UpgradeCategory.MechStatBoost, 500, 1);

			Player poor = MakePlayer(400);
			Assert.False(poor.TryToBuyCard(statCard));
			Assert.Equal(400, poor.CurrentResources);
			Assert.False(poor.SelectedMech.Stats[(int)MechStat.Damage].SpecialOwned);

			Player rich = MakePlayer(600);
			Player changed = null;
			System.Action<Player> handler = p => changed = p;
			Player.ResourceAmountChanged += handler;
			Assert.True(rich.TryToBuyCard(statCard));
			Player.ResourceAmountChanged -= handler;
			Assert.Equal(100, rich.CurrentResources);
			Assert.Same(rich, changed);
			Assert.True(rich.SelectedMech.Stats[(int)MechStat.Damage].SpecialOwned);

			CardUpgrade passive = MakeCard(CardUpgrade.UpgradeCategory.PassiveBehaviour, 100, 7);
			rich.cardUpgrades.Add(7);
			Assert.True(rich.HasCard(7));
			Assert.False(rich.TryToBuyCard(passive));
			Assert.Equal(100, rich.CurrentResources);
		}
	}
}
