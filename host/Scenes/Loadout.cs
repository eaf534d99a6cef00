// The Loadout view (four player boxes: mech model and camera, loadout list, details panel; the deploy countdown),
// the mechs' MechInfo prefabs (Resources "MechVisuals/<MechClass>") and the weapon prefabs of ItemManager's table.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// ItemManager's weapon table (its "weapons" field), in WeaponType order.
	static WeaponDefinition[] loadoutWeapons;

	static partial void LoadoutAssets()
	{
		Mech<SilverWolfSuperBomb>(MechClass.SilverWolf, "Silver Wolf", "assault", "Fast all-rounder_that cuts through the swarm", new Color(0.75f, 0.78f, 0.8f),
			"Dash strike", "Teleports ahead, slashing every enemy on the way.", "Super bomb", "Wipes out enemy bullets and hits everything around.");
		Mech<BlueFalconBarrage>(MechClass.BlueFalcon, "Blue Falcon", "sniper", "Long-range striker_that marks its targets", new Color(0.2f, 0.5f, 1f),
			"Lance", "Hold to aim, release to throw a lance that marks what it hits.", "Missile barrage", "Fires a fan of homing missiles.");
		Mech<RedTigerTimeSlow>(MechClass.RedTiger, "Red Tiger", "berserker", "Close-range brawler_healed by critical hits", new Color(1f, 0.25f, 0.2f),
			"Claw dash", "Charges forward, clawing everything in its path.", "Time slow", "Slows down time around the battle.");
		Mech<BlackBearShield>(MechClass.BlackBear, "Black Bear", "tank", "Heavy armour_that turns fire back on the enemy", new Color(0.35f, 0.35f, 0.4f),
			"Reflect shield", "Holds up its shield to reflect enemy bullets.", "Bubble shield", "Makes the Black Bear invulnerable for a while.");

		loadoutWeapons = new WeaponDefinition[]
		{
			Gun<BurstCannon>(WeaponType.Primary_Cannon, "Cannon", "kinetic", 100f, 6f, 100f, "Steady damage at any range.", "Keep firing and keep moving."),
			Gun<Chaingun>(WeaponType.Primary_Chaingun, "Chaingun", "kinetic", 40f, 15f, 120f, "A hail of bullets, each one weak.", "Sweep the screen.", WeaponProperty.Type.Deviation, 4f),
			Gun<Weapon>(WeaponType.Primary_Shotgun, "Shotgun", "kinetic", 40f, 2.5f, 90f, "Huge damage up close, little from afar.", "Get close to big targets.", WeaponProperty.Type.Multishot, 6f, WeaponProperty.Type.Deviation, 12f),
			Gun<Weapon>(WeaponType.Primary_Flamethrower, "Flamethrower", "thermal", 15f, 20f, 40f, "Burns through crowds at short range.", "Stay in the thick of it."),
			Gun<PulseRifle>(WeaponType.Primary_PulseRifle, "Pulse Rifle", "energy", 250f, 2f, 100f, "Hits instantly, slow to recharge.", "Line up your shots."),
			Gun<Weapon>(WeaponType.Primary_PulseEmitter, "Pulse Emitter", "energy", 60f, 3f, 30f, "Waves that hit everything they pass.", "Hold the centre of the screen."),
			Gun<RailGun>(WeaponType.Primary_Railgun, "Railgun", "kinetic", 600f, 0.8f, 100f, "Pierces every enemy in a line.", "Wait for enemies to line up."),
			Gun<BeamWeapon>(WeaponType.Secondary_Beam, "Beam", "energy", 30f, 10f, 100f, "Continuous damage to the first target.", "Melt the biggest enemy."),
			Gun<GrenadeLauncher>(WeaponType.Secondary_GrenadeLauncher, "Grenade Launcher", "explosive", 300f, 1.5f, 50f, "Area damage after a short delay.", "Lob into groups.", WeaponProperty.Type.AreaOfEffect, 6f),
			Gun<Weapon>(WeaponType.Secondary_FlareLauncher, "Flare Launcher", "thermal", 60f, 4f, 50f, "Wobbling flares that seek their targets.", "Fire and forget.", WeaponProperty.Type.Homing, 90f),
			Gun<MissileLauncher>(WeaponType.Secondary_RocketLauncher, "Rocket Launcher", "explosive", 250f, 1.5f, 70f, "Heavy blasts, slow to fire.", "Aim at clusters.", WeaponProperty.Type.AreaOfEffect, 4f),
			Gun<MissileLauncher>(WeaponType.Secondary_MissileLauncher, "Missile Launcher", "explosive", 120f, 3f, 60f, "Homing missiles, small blasts.", "Let them find the targets.", WeaponProperty.Type.Homing, 180f, WeaponProperty.Type.AreaOfEffect, 2f),
			Gun<Weapon>(WeaponType.Secondary_Needler, "Needler", "kinetic", 20f, 12f, 120f, "Fast needles that bend toward targets.", "Keep it on all the time.", WeaponProperty.Type.Homing, 60f),
			Gun<Weapon>(WeaponType.Secondary_TorpedoLauncher, "Torpedo Launcher", "explosive", 400f, 1f, 50f, "Drops and waits for a target in its lane.", "Fire below or above your targets.", WeaponProperty.Type.AreaOfEffect, 5f),
		};
	}

	static void Mech<T>(MechClass mechClass, string uiName, string classDescription, string description, Color colour,
		string special, string specialDescription, string distortion, string distortionDescription) where T : MechSpecialAbility
	{
		GameObject prefab = Engine.Prefab(mechClass.ToString());
		Build.Add<MechInfo>(prefab, "mechClass", mechClass, "uiName", uiName, "classDescription", classDescription, "description", description,
			"specialMeleeName", special, "specialMeleeDescription", specialDescription, "distortionTechName", distortion, "distortionTechDescription", distortionDescription,
			"announcerSoundBank", "announcer_" + mechClass.ToString().ToLower(), "uiGraphic", new Sprite(), "mesh", new Mesh { name = uiName },
			"inGameMaterial", new Material(), "menuMaterial", new Material(), "primaryColour", colour, "secondaryColour", Color.white, "uiColour", colour);
		Build.Add<T>(prefab, "abilityMode", SpecialAbility.AbilityMode.DealDamage, "damageRequirement", 20000f);
		Resources.Register(ItemManager.MechInfoPath + mechClass, prefab);
	}

	static WeaponDefinition Gun<T>(WeaponType type, string name, string weaponClass, float damage, float fireRate, float speed, string strengths, string playStyle,
		params object[] properties) where T : Weapon
	{
		WeaponProperty[] special = new WeaponProperty[properties.Length / 2];
		for (int i = 0; i < special.Length; i++)
			special[i] = new WeaponProperty((WeaponProperty.Type)properties[2 * i], (float)properties[2 * i + 1]);
		T weapon = Build.Add<T>(Engine.Prefab(name), "weaponType", type, "weaponClass", weaponClass, "description", strengths, "strengthWeaknessDesc", strengths,
			"playStyleDesc", playStyle, "damage", damage, "fireRate", fireRate, "projectileSpeed", speed, "specialProperties", special,
			"GunTipMesh", new Mesh { name = name }, "GunTipMaterial", new Material(), "GunTipMenuMaterial", new Material());
		return new WeaponDefinition { weaponType = type, weapon = weapon };
	}

	static partial void MenuLoadout(GameObject view)
	{
		GameObject countdown = Build.Obj("Countdown", view);
		Build.Set(view.GetComponent<LoadoutMenu>(), "title", Build.Label(view, "Title"),
			"deployCountdown", Build.Add<Countdown>(countdown, "countdown", Build.Add<Text>(countdown), "format", Countdown.CounterFormat.s, "prefix", "DEPLOYING IN ",
				"enableAndDisableThisGameObject", true, "updateSoundBankName", "ui_countdown", "finishSoundBankName", "ui_countdown_end"));
		countdown.SetActive(false);
		foreach (PlayerBox box in view.GetComponentsInChildren<PlayerBox>(true))
			LoadoutBox(box);
	}

	static void LoadoutBox(PlayerBox playerBox)
	{
		GameObject box = playerBox.gameObject;

		// The mech on its stand (in the world, beside the menu's canvas), the camera that orbits it and the points it looks at.
		GameObject model = Build.Obj("PlayerModel" + box.name.Substring("PlayerBox".Length), GameObject.Find("PlayerStands"));
		GameObject mech = Build.Obj("Mech", model);
		Build.Add<SkinnedMeshRenderer>(mech);
		Animator mechAnimator = Build.Add<Animator>(mech, "runtimeAnimatorController", MechSelectionController());
		GameObject gun = Build.Obj("Gun", mech);
		MeshFilter primary = LoadoutGunTip(gun, "PrimaryWeapon");
		MeshFilter secondary = LoadoutGunTip(gun, "SecondaryWeapon");
		gun.SetActive(false);
		GameObject camera = Build.Obj("Camera", model);
		camera.transform.localPosition = new Vector3(0f, 3f, -12f);
		Build.Add<Camera>(camera);
		camera.SetActive(false);
		Transform mechTarget = Build.Obj("LookAtMech", model).transform;
		mechTarget.localPosition = new Vector3(0f, 3f, 0f);
		primary.transform.localPosition = new Vector3(1.5f, 2.5f, 1f);
		secondary.transform.localPosition = new Vector3(-1.5f, 3f, 1f);

		// The box's canvas: the loadout list and the details panel.
		GameObject canvas = Build.Obj("Canvas", box);
		Build.Add<LoadoutPlayerController>(model, "camera", camera.GetComponent<Camera>(), "actualLookAtTarget", Build.Obj("LookAt", model).transform,
			"lookAtTargets", new Transform[] { mechTarget, primary.transform, secondary.transform }, "rotationXLimits", new Range(-60f, 60f),
			"rotationYLimits", new Range(-10f, 30f), "canvasAnimator", Build.Add<Animator>(canvas), "index", playerBox.zeroBasedIndex);

		GameObject list = Build.Obj("LoadoutList", canvas);
		Build.Add<VerticalLayoutGroup>(list);
		List<ListRow> rows = new List<ListRow>();
		LoadoutList loadoutList = Build.Add<LoadoutList>(list, "rows", rows, "rowContainer", list.AddComponent<RectTransform>(), "MyBox", playerBox,
			"RowDirection", SwitchableLabel.SwitchDirection.Horizontal, "Navigation", ListView.NavigationMode.None);
		rows.Add(LoadoutRow(loadoutList, "Mech", LoadoutLabel.LabelMode.MechClass));
		rows.Add(LoadoutRow(loadoutList, "Primary", LoadoutLabel.LabelMode.PrimaryWeapon));
		rows.Add(LoadoutRow(loadoutList, "Secondary", LoadoutLabel.LabelMode.SecondaryWeapon));

		Build.Set(playerBox, "alreadySelected", Build.Add<Animator>(Build.Obj("AlreadySelected", canvas)), "PlayerModel", model, "MechAnimator", mechAnimator,
			"Gun", gun, "PrimaryWeapon", primary, "SecondaryWeapon", secondary, "detailsPanel", LoadoutDetails(canvas), "MyLoadoutList", loadoutList);
	}

	static MeshFilter LoadoutGunTip(GameObject gun, string name)
	{
		GameObject tip = Build.Obj(name, gun);
		Build.Add<MeshRenderer>(tip);
		return Build.Add<MeshFilter>(tip);
	}

	// The mech's selection animation: confirming the mech plays it (input waits), then the gun is shown.
	static RuntimeAnimatorController MechSelectionController()
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		AnimatorState idle = new AnimatorState("Idle", "", 1f, true), selected = new AnimatorState("Selected", "", 1f), armed = new AnimatorState("Armed", "", 1f, true);
		idle.behaviours.Add(new MechSelectorState());
		selected.behaviours.Add(new MechSelectedState());
		idle.transitions.Add(new AnimatorTransition("Selected", -1f, 0f, new AnimatorCondition("int_selectionState", AnimatorConditionMode.Equals, 1f)));
		selected.transitions.Add(new AnimatorTransition("Armed", 1f, 0f));
		armed.transitions.Add(new AnimatorTransition("Idle", -1f, 0f, new AnimatorCondition("int_selectionState", AnimatorConditionMode.Equals, 0f)));
		controller.states.AddRange(new[] { idle, selected, armed });
		return controller;
	}

	static ListRow LoadoutRow(LoadoutList list, string name, LoadoutLabel.LabelMode mode)
	{
		GameObject row = Build.Obj(name, list.gameObject);
		row.AddComponent<RectTransform>();
		Build.Add<CanvasGroup>(row);
		Build.Add<Image>(row);
		ListRow listRow = Build.Add<ListRow>(row);
		Build.Add<LoadoutLabel>(row, "Mode", mode, "MyList", list, "LabelObject", Build.Label(row, "Label"), "classText", Build.Label(row, "Class"),
			"descriptionText", Build.Label(row, "Description"), "DirectionIndicators", new GameObject[0]);
		row.SetActive(false);
		return listRow;
	}

	static DetailsPanel LoadoutDetails(GameObject canvas)
	{
		GameObject panel = Build.Obj("DetailsPanel", canvas);
		GameObject weaponStats = Build.Obj("WeaponStats", panel), mechStats = Build.Obj("MechStats", panel);
		GameObject descOne = Build.Obj("DescOne", panel), descTwo = Build.Obj("DescTwo", panel);
		Build.Add<Image>(weaponStats);
		Build.Add<Image>(mechStats);
		for (MechStat stat = MechStat.Damage; stat < MechStat.None; stat++)
		{
			GameObject bar = Build.Obj(stat.ToString(), mechStats);
			Build.Add<HorizontalLayoutGroup>(bar);
			Build.Label(bar, "Name", stat.ToString().ToUpper());
			for (int pip = 1; pip <= Stat.MaxUpgradeCount + 1; pip++)
			{
				GameObject slot = Build.Obj(pip > Stat.MaxUpgradeCount ? "Store" : "Pip" + pip, bar);
				Build.Add<Image>(slot);
				Build.Add<Image>(Build.Obj("Fill", slot));
			}
			bar.SetActive(false);
		}
		mechStats.SetActive(false);
		return Build.Add<DetailsPanel>(panel, "animator", Build.Add<Animator>(panel), "mechStats", mechStats, "weaponStats", weaponStats,
			"credits", Build.Label(panel, "Credits"), "weaponName", Build.Label(weaponStats, "Name"), "weaponClass", Build.Label(weaponStats, "Class"),
			"descOneTitle", Build.Label(descOne, "Title"), "descOneContent", Build.Label(descOne, "Content"), "descOneImage", Build.Add<Image>(descOne),
			"descTwoTitle", Build.Label(descTwo, "Title"), "descTwoContent", Build.Label(descTwo, "Content"), "descTwoImage", Build.Add<Image>(descTwo));
	}
}
