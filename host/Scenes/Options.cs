// Options: OptionsManager's default gameplay presets and in-game options (scene 1), and the Menu scene's
// Options view: tabs for the gameplay presets, display, audio and global preferences, each a list of rows.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static GameObject optGameplay, optDisplay, optAudio, optGlobal, optTabButton;

	static partial void BootOptions(GameObject managers)
	{
		OptionsManager options = managers.GetComponentInChildren<OptionsManager>();
		options.DefaultCustomOptions = new List<GameObject> {
			OptPreset("Easy", "EnemyDurability", 0.7f, "EnemyFireRateMultiplier", 0.7f, "EnemyBulletSpeedMultiplier", 0.8f, "ShieldMultiplier", 1.5f, "ArmorMultiplier", 1.5f, "EnemyDropChance", 1.5f),
			OptPreset("Normal"),
			OptPreset("Hard", "EnemyDurability", 1.5f, "EnemyFireRateMultiplier", 1.3f, "EnemyBulletSpeedMultiplier", 1.2f, "ShieldMultiplier", 0.8f, "ArmorMultiplier", 0.8f, "EnemyDropChance", 0.7f) };

		optTabButton = Engine.Prefab("TabButton");
		Build.Add<Image>(optTabButton);
		optTabButton.AddComponent<Button>();
		optTabButton.AddComponent<TabButton>();
		Build.Label(optTabButton, "Text");
		optGameplay = OptGameplayTab(options);
		optDisplay = OptDisplayTab();
		optAudio = OptAudioTab(options);
		optGlobal = OptGlobalTab();

		GameObject inGame = Build.Obj("InGameOptions", options.gameObject);
		inGame.SetActive(false);
		OptTabs(inGame, NewMenuManager.Menu.None, optDisplay, optAudio, optGlobal);
		options.InGameOptions = inGame;
	}

	static partial void MenuOptions(GameObject view)
	{
		OptTabs(view, NewMenuManager.Menu.Options, optGameplay, optDisplay, optAudio, optGlobal);
	}

	// The view's TabbedMenuView (added if missing): a tab button per content prefab (named after the content, less " Options").
	static void OptTabs(GameObject view, NewMenuManager.Menu menu, params GameObject[] contents)
	{
		TabbedMenuView tabs = view.GetComponent<TabbedMenuView>();
		if (tabs == null)
		{
			tabs = Build.Add<TabbedMenuView>(view, "MyMenu", menu);
			Build.Clips(view, 0.25f, "menu_FadeIn", "menu_FadeOut");
		}
		view.AddComponent<Animator>();
		GameObject buttons = Build.Obj("Tabs", view);
		buttons.transform.localPosition = new Vector3(0f, 100f, 0f);
		List<Tab> list = new List<Tab>();
		foreach (GameObject content in contents)
			list.Add(new Tab { name = content.name.Replace(" Options", ""), contentPrefab = content });
		Build.Set(tabs, "buttonPrefab", optTabButton, "buttonsParent", buttons.transform, "contentParent", Build.Obj("Content", view).transform, "Tabs", list);
	}

	static GameObject OptPreset(string name, params object[] values)
	{
		GameObject prefab = Engine.Prefab(name);
		Build.Add<CustomOptionPreset>(prefab, "options", Build.Set(new CustomizableOptions(name, false, false, false), values));
		return prefab;
	}

	// Tab content: a list (the gameplay tab's an OptionsList) whose rows lie one under another in "Rows", below the tab buttons.
	static GameObject OptList(string name, out GameObject rows)
	{
		GameObject content = Engine.Prefab(name);
		rows = Build.Obj("Rows", content);
		rows.AddComponent<RectTransform>();
		rows.AddComponent<VerticalLayoutGroup>();
		Build.Set(name == "Custom Options" ? content.AddComponent<OptionsList>() : content.AddComponent<ListView>(), "rowContainer", rows.GetComponent<RectTransform>(), "RowHeight", 30, "SetFirstRowActiveOnEnable", false);
		return content;
	}

	static GameObject OptRow(GameObject rows, string name, bool alwaysActive, Type rowType)
	{
		GameObject row = Build.Obj(name, rows);
		row.AddComponent<RectTransform>();
		row.transform.localPosition = new Vector3(0f, -30f * (rows.transform.childCount - 1), 0f);
		Build.Add<Image>(row);
		row.AddComponent<CanvasGroup>();
		((ListRow)row.AddComponent(rowType)).AlwaysActive = alwaysActive;
		return row;
	}

	// A row switching between labels with the master device's left and right.
	static T OptSwitch<T>(GameObject rows, string name, string[] labels, bool alwaysActive = true, Type rowType = null) where T : SwitchableLabel
	{
		GameObject row = OptRow(rows, name, alwaysActive, rowType ?? typeof(ListRow));
		row.AddComponent<Selectable>();
		return Build.Add<T>(row, "LabelObject", Build.Label(row, "Value"), "Labels", labels, "DirectionIndicators", new GameObject[0]);
	}

	// A row whose Slider (wired to target's method) moves by step with the master device's left and right.
	static SliderRow OptSlider(GameObject rows, string name, UnityEngine.Object target, string method, float min, float max, bool alwaysActive, params object[] fields)
	{
		GameObject row = OptRow(rows, name, alwaysActive, typeof(SliderRow));
		row.AddComponent<Selectable>();
		Slider slider = Build.Add<Slider>(Build.Obj("Slider", row), "minValue", min, "maxValue", max);
		slider.navigation = new Navigation { mode = Navigation.Mode.None };
		slider.onValueChanged.AddPersistentListener(target, method);
		return Build.Set(Build.Set(row.GetComponent<SliderRow>(), "MySlider", slider, "SliderValueText", Build.Label(row, "Value")), fields);
	}

	static readonly string[] OptOffOn = { "Off", "On" };

	static GameObject OptGameplayTab(OptionsManager options)
	{
		GameObject rows;
		GameObject content = OptList("Custom Options", out rows);
		GameObject preset = OptSwitch<CustomizablePresetLabel>(rows, "Preset", new string[0]).gameObject;
		foreach (string action in new[] { "Save", "Delete" })
		{
			GameObject row = OptRow(rows, action, false, typeof(OptionsListRow));
			row.AddComponent<Button>().onClick.AddPersistentListener(options, action == "Save" ? "InitiatePresetSaveOrRename" : "InitiateCustomPresetDelete", preset);
			Build.Label(row, "Text", action + " preset");
		}
		Type[] enums = { typeof(PowerupMode), typeof(FriendlyFireMode), typeof(ReviveMode), typeof(WeaponRestrictionMode) };
		string[] enumOptions = { "PowerupMode", "FriendlyFire", "ReviveMode", "WeaponRestrictions" };
		for (int i = 0; i < enums.Length; i++)
			Build.Set(OptSwitch<CustomizableOptionLabel>(rows, enumOptions[i], Enum.GetNames(enums[i]), false, typeof(OptionsListRow)), "MyCustomOption", Enum.Parse(typeof(CustomizableOptions.Option), enumOptions[i]));
		Build.Set(OptSwitch<CustomizableOptionLabel>(rows, "BossSpawnFrequency", new[] { "0", "1", "2", "3", "4", "5" }, false, typeof(OptionsListRow)), "MyCustomOption", CustomizableOptions.Option.BossSpawnFrequency);
		foreach (string flag in new[] { "RandomEnemyWaves", "UpgradeStore", "EnemiesDropPowerUps", "EnemiesDropBoosts", "HardcoreMode", "IronManMode", "ScaleEnemyHealthByPlayerCount", "OnlySingleMechAllowed", "CampaignMechChangeAllowed", "NoMiss" })
			Build.Set(OptSwitch<CustomizableOptionLabel>(rows, flag, OptOffOn, false, typeof(OptionsListRow)), "MyCustomOption", Enum.Parse(typeof(CustomizableOptions.Option), flag));
		// option, CustomizableOptions field (its Range), OptionsManager setter
		string[] sliders = { "EnemyDurability", "EnemyDurability", "ChangeEnemyDurability", "EnemyDropChance", "EnemyDropChance", "ChangeEnemyDropChance",
			"ResourceMultiplier", "ResourceMultiplier", "ChangeResourceMultiplier", "EnemyFireRateMultiplier", "EnemyFireRateMultiplier", "ChangeEnemyFireRate",
			"PlayerFireRateMultiplier", "PlayerFireRateMultiplier", "ChangePlayerFireRate", "PlayerBulletSpeedMultiplier", "PlayerBulletSpeedMultiplier", "ChangePlayerBulletSpeedMultiplier",
			"EnemyBulletSpeedMultiplier", "EnemyBulletSpeedMultiplier", "ChangeEnemyBulletSpeedMultiplier", "ArmorAmount", "ArmorMultiplier", "ChangeArmorMultiplier",
			"ShieldAmount", "ShieldMultiplier", "ChangeShieldMultiplier", "HitboxSize", "HitboxRadius", "ChangeHitboxRadiusMultiplier" };
		for (int i = 0; i < sliders.Length; i += 3)
		{
			RangeAttribute range = typeof(CustomizableOptions).GetField(sliders[i + 1]).GetCustomAttribute<RangeAttribute>();
			OptSlider(rows, sliders[i], options, sliders[i + 2], range.min, range.max, false, "MyCustomOption", Enum.Parse(typeof(CustomizableOptions.Option), sliders[i]));
		}
		return content;
	}

	static GameObject OptDisplayTab()
	{
		GameObject rows;
		GameObject content = OptList("Display Options", out rows);
		OptSwitch<DisplayPresetLabel>(rows, "Preset", new string[0]);
		string[] quality = { "Low", "Medium", "High" };
		Build.Set(OptSwitch<DisplayOptionLabel>(rows, "ShadowQuality", new[] { "Off", "Low", "High" }), "MyOption", DisplayOptions.Option.ShadowQuality);
		Build.Set(OptSwitch<DisplayOptionLabel>(rows, "Antialiasing", new[] { "Off", "2x", "4x", "8x" }), "MyOption", DisplayOptions.Option.Antialiasing);
		Build.Set(OptSwitch<DisplayOptionLabel>(rows, "TextureQuality", quality), "MyOption", DisplayOptions.Option.TextureQuality);
		Build.Set(OptSwitch<DisplayOptionLabel>(rows, "WorldDetail", quality), "MyOption", DisplayOptions.Option.WorldDetail);
		foreach (DisplayOptions.Option option in new[] { DisplayOptions.Option.AnisotropicFiltering, DisplayOptions.Option.VSync, DisplayOptions.Option.FPSCounter,
			DisplayOptions.Option.LightShafts, DisplayOptions.Option.Creasing, DisplayOptions.Option.Bloom, DisplayOptions.Option.FullScreen })
			Build.Set(OptSwitch<DisplayOptionLabel>(rows, option.ToString(), OptOffOn), "MyOption", option);
		ResolutionLabel resolution = OptSwitch<ResolutionLabel>(rows, "Resolution", new string[0]);
		GameObject prompt = Build.Label(resolution.gameObject, "ConfirmPrompt", "Press ENTER to apply").gameObject;
		prompt.SetActive(false);
		Build.Set(resolution, "confirmPrompt", prompt);
		return content;
	}

	static GameObject OptAudioTab(OptionsManager options)
	{
		GameObject rows;
		GameObject content = OptList("Audio Options", out rows);
		foreach (AudioOptions.Option option in Enum.GetValues(typeof(AudioOptions.Option)))
			OptSlider(rows, option.ToString(), options, "Change" + option, 0f, 1f, true, "MyMenu", OptionsListRow.OptionMenu.AudioOptions, "MyAudioOption", option);
		return content;
	}

	static GameObject OptGlobalTab()
	{
		GameObject rows;
		GameObject content = OptList("General Options", out rows);
		Build.Set(OptSwitch<GlobalOptionLabel>(rows, "ControllerVibration", OptOffOn), "MyOption", GlobalPrefs.GlobalPrefOption.ControllerVibration);
		Build.Set(OptSwitch<GlobalOptionLabel>(rows, "DamageNumbers", Enum.GetNames(typeof(GlobalPrefs.DamageNumberType))), "MyOption", GlobalPrefs.GlobalPrefOption.DamageNumberType);
		return content;
	}
}
