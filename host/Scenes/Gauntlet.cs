// The gauntlet part: the Gauntlet view (level cards, preset, resources, on to the loadout), the gauntlet's level data,
// waves and difficulty (GauntletManager), the game-over fade's material, the score text, the pickups and their powerups, the popups.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void MenuGauntlet(GameObject view)
	{
		GameObject cards = Build.Obj("Cards", view);
		cards.AddComponent<RectTransform>();
		List<RectTransform> levelCards = new List<RectTransform>();
		for (int i = 0; i < 5; i++)
		{
			GameObject card = Build.Obj("Card " + (GameLevel)i, cards);
			card.AddComponent<Image>();
			card.AddComponent<Animator>();
			RectTransform rect = card.AddComponent<RectTransform>();
			rect.localPosition = new Vector3(300 * i, 0, 0);
			levelCards.Add(rect);
		}
		GameObject layout = Build.Obj("LevelCards", view);
		layout.AddComponent<RectTransform>().localPosition = new Vector3(0, 200, 0);
		layout.AddComponent<Selectable>();
		CardLayout cardLayout = layout.AddComponent<CardLayout>();
		Build.Set(cardLayout, "Cards", levelCards, "centerer", Build.Add<CenterToTargetTransform>(cards), "LevelNameLabel", Build.Label(layout, "LevelName"),
			"DirectionIndicators", new[] { Build.Button(layout, "Level Previous", cardLayout, "Previous", null, "<").gameObject, Build.Button(layout, "Level Next", cardLayout, "Next", null, ">").gameObject });

		GameObject preset = Build.Obj("Preset", view);
		preset.AddComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
		preset.AddComponent<Selectable>();
		CustomizablePresetLabel presetLabel = preset.AddComponent<CustomizablePresetLabel>();
		Text presetText = Build.Label(preset, "Label");
		presetText.gameObject.AddComponent<TextAlphaPump>();
		Build.Set(presetLabel, "LabelObject", presetText, "LabelPrefix", "PRESET: ",
			"DirectionIndicators", new[] { Build.Button(preset, "Preset Previous", presetLabel, "Previous", null, "<").gameObject, Build.Button(preset, "Preset Next", presetLabel, "Next", null, ">").gameObject });

		GameObject resources = Build.Obj("Resources", view);
		resources.AddComponent<RectTransform>().localPosition = new Vector3(0, -100, 0);
		resources.AddComponent<Selectable>();
		Build.Add<GauntletResourceLabel>(resources, "LabelObject", Build.Label(resources, "Label"), "Labels", new[] { "STANDARD" }, "LabelPrefix", "RESOURCES: ", "DirectionIndicators", new GameObject[0]);

		GameObject loadout = view.transform.parent.FindChild(NewMenuManager.Menu.Loadout.ToString()).gameObject;
		Button start = Build.Button(view, "Start", view.transform.parent.GetComponent<NewMenuManager>(), "SwitchMenu", loadout, "START");
		start.transform.localPosition = new Vector3(0, -200, 0);
		view.GetComponent<MenuView>().FirstActive = layout;
	}

	static partial void BootGauntlet(GameObject managers)
	{
		GauntletLevel level = new GauntletLevel { Waves = new List<EnemyWave>() };
		Build.Set(level, "briefing", new[] { new DialogueLine { line = "Hold the line, pilots. They come in waves - and they don't stop coming.", masterAudioGroupName = string.Empty, duration = 3 } });
		WavePattern pattern = Build.Set(new WavePattern(), "waves", new[] { WaveType.None, WaveType.None, WaveType.None }, "wrapAround", true);
		Build.Set(managers.GetComponentInChildren<GauntletManager>(), "loadAllWavesOnAwake", true, "GauntletPattern", pattern, "GauntletLevel", level);

		managers.GetComponentInChildren<GameManager>().GameOverVFX.MyRenderer.sharedMaterial = new Material();

		ScoreManager score = managers.GetComponentInChildren<ScoreManager>();
		Text scoreText = Build.Label(score.gameObject, "Score", "0");
		scoreText.gameObject.SetActive(false);
		Build.Set(score, "scoreText", scoreText);

		GameObject collectible = Engine.Prefab("Collectible");
		collectible.AddComponent<PoolObject>();
		Build.Add<Collectible>(collectible, "meshFilter", Shape(Build.Obj("Mesh", collectible)), "glowMeshFilter", Shape(Build.Obj("Glow", collectible)));
		Build.Set(managers.GetComponentInChildren<CollectibleManager>(), "collectiblePrefab", collectible,
			"powerupMeshes", Meshes(System.Enum.GetValues(typeof(Powerup.MeshType)).Length), "powerupGlowMeshes", Meshes(System.Enum.GetValues(typeof(Powerup.GlowType)).Length));
		Build.Set(managers.GetComponentInChildren<ItemManager>(), "powerups", new[] {
			Booster("Overdrive", PowerupEffect.PowerupCategory.StatBonus, MechStat.AttackSpeed, WeaponProperty.Type.Empty, 5, Powerup.MeshType.Capsule, Powerup.GlowType.Round, new Color(1f, 0.6f, 0.1f)),
			Booster("Firepower", PowerupEffect.PowerupCategory.StatBonus, MechStat.Damage, WeaponProperty.Type.Empty, 5, Powerup.MeshType.Crate, Powerup.GlowType.Triangle, new Color(1f, 0.2f, 0.2f)),
			Booster("Homing", PowerupEffect.PowerupCategory.WeaponProperty, MechStat.None, WeaponProperty.Type.Homing, 1, Powerup.MeshType.Sphere, Powerup.GlowType.Hex, new Color(0.3f, 0.8f, 1f)) });

		Pools(managers).Add(new PoolManager.Pool { name = "Popup", prefab = PopupPrefab(), amount = 8 });
	}

	// A stage banner or a powerup's name: text with an outline and a graphic, played by its animation.
	static GameObject PopupPrefab()
	{
		GameObject popup = Engine.Prefab("Popup");
		popup.AddComponent<RectTransform>();
		popup.AddComponent<PoolObject>();
		Text text = Build.Label(popup, "Text");
		text.gameObject.AddComponent<Shadow>();
		Build.Add<Image>(Build.Obj("Graphic", popup));
		Build.Clips(popup, 2f, PopupAnimation.PopupGrowAndFadeOut.ToString());
		popup.AddComponent<Popup>();
		return popup;
	}

	static Powerup Booster(string name, PowerupEffect.PowerupCategory category, MechStat stat, WeaponProperty.Type property, float value, Powerup.MeshType mesh, Powerup.GlowType glow, Color colour)
	{
		return new Powerup { name = name, collectibleType = CollectibleType.Booster, duration = 8f, mainColor = colour, secondaryColor = Color.white, meshType = mesh, glowType = glow, rotationAxis = Vector3.up,
			effects = new[] { new PowerupEffect { category = category, stat = stat, weaponProperty = property, value = value } } };
	}

	static MeshFilter Shape(GameObject go)
	{
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<MeshFilter>();
	}

	// Placeholder pickup shapes: a triangle each, with vertex colours (the code tints them).
	static Mesh[] Meshes(int count)
	{
		Mesh[] meshes = new Mesh[count];
		for (int i = 0; i < count; i++)
			meshes[i] = new Mesh { vertices = new[] { Vector3.up, Vector3.left, Vector3.right }, colors = new[] { Color.white, Color.black, Color.white }, uv = new Vector2[3], triangles = new[] { 0, 1, 2 } };
		return meshes;
	}
}
