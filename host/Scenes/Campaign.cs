// The campaign part: CampaignManager's levels (stages, parts and their waves, dialogue, debrief, store dialogue, rewards),
// the mission failed and mission complete screens, CardUpgradeManager's cards, card selectors and card shop,
// the pool "SaveGameLabel", the Campaign view (save games, "new campaign") and the mission briefing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static GameObject s_SaveGameLabel;

	// Each upgradable stat's row in the shop's stat boxes: name, ten pips, the special.
	static readonly string[] s_UpgradableStats = { "Damage", "Defense", "Crit chance", "Shield regen", "Powerup", "Super" };

	static partial void CampaignAssets()
	{
		s_SaveGameLabel = Engine.Prefab("SaveGameLabel");
		s_SaveGameLabel.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 80f);
		Build.Add<Image>(s_SaveGameLabel);
		Build.Add<Button>(s_SaveGameLabel);
		s_SaveGameLabel.AddComponent<PoolObject>();
		Build.Add<SaveGameLabel>(s_SaveGameLabel, "saveText", Build.Label(s_SaveGameLabel, "Text"));
	}

	static partial void BootCampaign(GameObject managers)
	{
		Pools(managers).Add(new PoolManager.Pool { name = "SaveGameLabel", prefab = s_SaveGameLabel, amount = 4 });

		GameManager game = managers.GetComponentInChildren<GameManager>();
		CampaignManager campaign = managers.GetComponentInChildren<CampaignManager>();
		GameObject failed = Build.Obj("CampaignLevelFailed", campaign.gameObject);
		Build.Label(failed, "Title", "MISSION FAILED");
		Build.Button(failed, "Restart Level", game, "PlayAgainButton", true, "RESTART LEVEL");
		Build.Button(failed, "Exit Campaign", game, "ExitToMenuButton", null, "EXIT TO MENU");
		failed.SetActive(false);
		Build.Set(campaign, "CampaignLevelData", CampaignLevels(), "campaignLevelFailedScreen", failed, "campaignLevelCompletedScreen", MissionComplete(campaign.gameObject));

		// DialogueManager's default dialogues, in DefaultDialogues order (the card shop's NPC speaks CardStoreNPC).
		List<DialogueSequence> defaults = new List<DialogueSequence>();
		foreach (string line in new[] { "Mission successful.", "Continue the campaign?", "Welcome to my shop, pilots. Have a look at my cards.", "Mission failed.", "Survive as long as you can.", "Continue the gauntlet?" })
			defaults.Add(new DialogueSequence { lines = CampaignLines(line) });
		Build.Set(managers.GetComponentInChildren<DialogueManager>(), "defaultDialogues", defaults);

		CardUpgradeManager cards = managers.GetComponentInChildren<CardUpgradeManager>();
		GameObject selection = Build.Obj("CardSelection", cards.gameObject);
		CardUpgradeSelector[] selectors = new CardUpgradeSelector[4];
		for (int i = 0; i < selectors.Length; i++)
			selectors[i] = CardSelector(selection, i);
		Build.Set(cards, "selectionContainer", Build.Clips(selection, 0.5f, "cardselection_show", "cardselection_hide"), "shopContainer", ShopContainer(cards.gameObject),
			"selectors", selectors, "allCardsOwnedIcon", new Sprite(), "availableCards", UpgradeCards());
		selection.SetActive(false);
	}

	static partial void MenuCampaign(GameObject campaignView, GameObject briefingView)
	{
		CampaignManager campaign = Object.FindObjectOfType<CampaignManager>();
		GameObject saves = Build.Obj("SaveGames", campaignView);
		RectTransform container = saves.AddComponent<RectTransform>();
		Build.Add<VerticalLayoutGroup>(saves, "spacing", 10f);
		Button create = Build.Button(saves, "New Campaign", campaign, "StartNewCampaignFromUI", null, "NEW CAMPAIGN");
		create.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 80f);
		Build.Add<SaveGameLabel>(create.gameObject, "saveText", create.GetComponentInChildren<Text>(), "useAsDummy", true);
		Build.Label(campaignView, "Header", "CAMPAIGN");
		campaignView.AddComponent<CenterToTargetTransform>();
		Build.Set(campaignView.GetComponent<CampaignMenu>(), "saveGameContainer", container, "FirstActive", create.gameObject);

		Build.Set(briefingView.GetComponent<MissionBriefing>(), "missionTitle", Build.Label(briefingView, "Title"), "missionDate", Build.Label(briefingView, "Date"),
			"missionTime", Build.Label(briefingView, "Time"), "missionTimeStandard", Build.Label(briefingView, "TimeStandard"),
			"missionLocation", Build.Label(briefingView, "Location"), "missionDescription", Build.Label(briefingView, "Description"),
			"missionImage", Build.Add<RawImage>(Build.Obj("Image", briefingView)));
	}

	// The mission complete screen: "MISSION COMPLETE" and a panel per player (mech, reward, performance bonus, nickname).
	static GameObject MissionComplete(GameObject parent)
	{
		GameObject screen = Build.Obj("CampaignLevelCompleted", parent);
		CampaignMissionCompletePanel[] panels = new CampaignMissionCompletePanel[4];
		for (int i = 0; i < panels.Length; i++)
		{
			GameObject panel = Build.Obj("Panel " + (i + 1), screen);
			panels[i] = Build.Add<CampaignMissionCompletePanel>(panel, "bg", Build.Add<Image>(panel), "border", Build.Add<Image>(Build.Obj("Border", panel)),
				"mechIcon", Build.Add<Image>(Build.Obj("MechIcon", panel)), "mechName", Build.Label(panel, "MechName"), "missionReward", Build.Label(panel, "MissionReward"),
				"performanceBonus", Build.Label(panel, "PerformanceBonus"), "nickName", Build.Label(panel, "NickName"));
		}
		Build.Add<CampaignMissionCompleteManager>(screen, "panels", panels, "icon", Build.Add<Image>(Build.Obj("Icon", screen)), "animator", Build.Add<Animator>(screen),
			"mission", Build.Label(screen, "Mission", "MISSION"), "complete", Build.Label(screen, "Complete", "COMPLETE"));
		screen.SetActive(false);
		return screen;
	}

	// A player's card selection: his mech, stage score, three cards, the highlighted card's description and stat pips.
	static CardUpgradeSelector CardSelector(GameObject parent, int index)
	{
		GameObject go = Build.Obj("Player " + (index + 1), parent);
		Build.Add<Image>(go);
		Build.Add<Image>(Build.Obj("Header", go));
		List<CardUpgradeButton> buttons = new List<CardUpgradeButton>();
		for (int i = 0; i < 3; i++)
		{
			GameObject card = Build.Obj("Card " + (i + 1), go);
			buttons.Add(Build.Add<CardUpgradeButton>(card, "background", Build.Add<Image>(card), "icon", Build.Add<Image>(Build.Obj("Icon", card)),
				"selector", Build.Add<Image>(Build.Obj("Selector", card))));
		}
		GameObject stat = Build.Obj("Stat", go);
		Image[] pips = new Image[Stat.MaxUpgradeCount];
		for (int i = 0; i < pips.Length; i++)
		{
			GameObject pip = Build.Obj("Pip " + (i + 1), stat);
			Build.Add<Image>(pip);
			pips[i] = Build.Add<Image>(Build.Obj("Fill", pip));
		}
		return Build.Add<CardUpgradeSelector>(go, "mechPortrait", Build.Add<Image>(Build.Obj("Portrait", go)), "playerNameField", Build.Label(go, "Name"),
			"playerNicknameField", Build.Label(go, "Nickname"), "playerScoreField", Build.Label(go, "Score"), "selectedCardDescription", Build.Label(go, "Description"),
			"statIcon", Build.Add<Image>(Build.Obj("Icon", stat)), "statIndicators", pips, "specialIndicator", Build.Add<Image>(Build.Obj("Special", stat)), "buttons", buttons);
	}

	// The card shop: a starting slot per player (bottom row), six cards in two rows above and the reset slot; a stat box
	// and a position indicator per player. The slots are laid out so that the pads' directions find their neighbours.
	static GameObject ShopContainer(GameObject parent)
	{
		GameObject shop = Build.Obj("CardShop", parent);
		shop.AddComponent<RectTransform>();
		CardShopSelector[] starts = new CardShopSelector[4];
		PlayerStatBox[] boxes = new PlayerStatBox[4];
		Image[] indicators = new Image[4];
		for (int i = 0; i < 4; i++)
		{
			starts[i] = ShopSlot(shop, "Start " + (i + 1), new Vector3(-300f + 200f * i, -200f, 0f), true, false, i);
			boxes[i] = StatBox(shop, i);
			indicators[i] = Build.Add<Image>(Build.Obj("Indicator " + (i + 1), shop));
		}
		for (int i = 0; i < 6; i++)
			ShopSlot(shop, "Card " + (i + 1), new Vector3(-200f + 200f * (i % 3), i < 3 ? 0f : 200f, 0f), false, false, -1);
		ShopSlot(shop, "Reset", new Vector3(400f, 0f, 0f), false, true, -1);
		Build.Add<CardShop>(shop, "playerStatBoxes", boxes, "positionIndicators", indicators, "startingSlots", starts);
		shop.SetActive(false);
		return shop;
	}

	static CardShopSelector ShopSlot(GameObject shop, string name, Vector3 position, bool start, bool reset, int player)
	{
		GameObject slot = Build.Obj(name, shop);
		slot.AddComponent<RectTransform>().localPosition = position;
		return Build.Add<CardShopSelector>(slot, "isStartingSlot", start, "isResetSlot", reset, "myPlayerIndex", player, "background", Build.Add<Image>(slot),
			"mySelectable", Build.Add<Selectable>(slot), "icon", Build.Add<Image>(Build.Obj("Icon", slot)), "nameText", Build.Label(slot, "Name"), "soldText", Build.Label(slot, "Sold", "SOLD"));
	}

	// A player's stat box in the shop: mech, credits, the card under his indicator, and a row per upgradable stat.
	static PlayerStatBox StatBox(GameObject shop, int index)
	{
		GameObject box = Build.Obj("Stats " + (index + 1), shop);
		GameObject rows = Build.Obj("Rows", box);
		foreach (string name in s_UpgradableStats)
		{
			GameObject row = Build.Obj(name, rows);
			row.AddComponent<RectTransform>();
			row.AddComponent<CanvasGroup>();
			Build.Label(row, "Name", name);
			for (int i = 0; i < 10; i++)
				Build.Add<Image>(Build.Obj("Pip " + (i + 1), Build.Add<Image>(Build.Obj("Slot " + (i + 1), row)).gameObject));
			Build.Add<Image>(Build.Obj("Fill", Build.Add<Image>(Build.Obj("Special", row)).gameObject));
		}
		return Build.Add<PlayerStatBox>(box, "scanlines", Build.Add<Image>(box), "playerName", Build.Label(box, "Name"), "playerBalance", Build.Label(box, "Balance"),
			"selectedCardName", Build.Label(box, "CardName"), "selectedCardDesc", Build.Label(box, "CardDescription"), "statsContainer", rows.AddComponent<RectTransform>());
	}

	// The upgrade cards, priced against a cleared level's credits (its reward and bonus): a rare card costs three common ones
	// (Stat.RareUpgradeCostMultiplier). No passive card: no behaviour of theirs exists.
	static List<CardUpgrade> UpgradeCards()
	{
		return new List<CardUpgrade>
		{
			UpgradeCard("Heavy Rounds", MechStat.Damage, CardUpgrade.Rarity.Common, 5000, "Weapon damage up."),
			UpgradeCard("Armor Plating", MechStat.Defense, CardUpgrade.Rarity.Common, 5000, "Damage taken down."),
			UpgradeCard("Targeting Chip", MechStat.CritChance, CardUpgrade.Rarity.Common, 5000, "Critical hit chance up."),
			UpgradeCard("Shield Capacitor", MechStat.ShieldRegen, CardUpgrade.Rarity.Common, 5000, "Shield regeneration up."),
			UpgradeCard("Magnet Coil", MechStat.Powerup, CardUpgrade.Rarity.Common, 5000, "Powerups last longer."),
			UpgradeCard("Overcharger", MechStat.SuperAccumulation, CardUpgrade.Rarity.Common, 5000, "Super meter fills faster."),
			UpgradeCard("Titan Rounds", MechStat.Damage, CardUpgrade.Rarity.Rare, 15000, "Special: heavy damage bonus."),
			UpgradeCard("Aegis Core", MechStat.Defense, CardUpgrade.Rarity.Rare, 15000, "Special: heavy armor bonus."),
			Build.Set(UpgradeCard("Prototype", MechStat.Luck, CardUpgrade.Rarity.Common, 5000, "Not yet in service."), "available", false)
		};
	}

	static CardUpgrade UpgradeCard(string name, MechStat stat, CardUpgrade.Rarity rarity, int cost, string description)
	{
		return Build.Set(new CardUpgrade(), "name", name, "category", CardUpgrade.UpgradeCategory.MechStatBoost, "rarity", rarity, "mechStatsToBoost", new[] { new StatBonus(stat, 1) },
			"description", description, "uiGraphic", new Sprite(), "cost", cost, "available", true);
	}

	// The campaign: a level for each GameLevel, short stages of waves from Resources "Waves", the last one ending the campaign.
	// Hyperspace has one stage: a later stage of its would be reached only by a boss forcing the stage on (its stage ends don't).
	static List<Level> CampaignLevels()
	{
		return new List<Level>
		{
			CampaignLevel(GameLevel.AsteroidField, "First Light", "21.10.2015", "05:40", "Kepler belt", "Clear the asteroid field and open the route for the fleet.", 10000,
				CampaignLines("Good work out there. The fleet can move in."), CampaignLines("Hello, pilots! Spend your credits here, I have the best cards."),
				CampaignStage(CampaignLines("Pilots, this is Command. Clear the belt and report back.", "Asteroids ahead. Weapons free."), false, false, false,
					CampaignPart(CampaignWaves("Asteroids"), true, false, 0f, 2f), CampaignPart(CampaignWaves("Asteroids"), false, false, 3f, 1.5f)),
				CampaignStage(CampaignLines("Supers are offline for this stretch."), false, false, true, CampaignPart(CampaignWaves("Drones"), true, false, 0f, 2f))),
			CampaignLevel(GameLevel.WaterWorld, "Deep Current", "23.10.2015", "12:00", "Thalassa", "Break through the waterline defences.", 12000,
				CampaignLines("The waterline is ours."), new DialogueLine[0],
				CampaignStage(new DialogueLine[0], false, false, false, CampaignPart(CampaignWaves("Remoras", "Mola"), true, false, 0f, 2f))),
			CampaignLevel(GameLevel.RobotFactory, "Iron Hammer", "25.10.2015", "18:30", "Forge Moon", "Shut down the robot factory.", 14000,
				CampaignLines("Factory offline."), CampaignLines("Back again? The factory scrap buys good cards."),
				CampaignStage(CampaignLines("The factory field jams your melee systems."), false, true, false, CampaignPart(CampaignWaves("Drones"), true, false, 0f, 2f))),
			CampaignLevel(GameLevel.UnstableSun, "Solar Flare", "27.10.2015", "09:15", "Helios", "Hold the line at the unstable sun.", 16000,
				CampaignLines("We got out in time."), CampaignLines("Hot out there. The cards are cool, though."),
				CampaignStage(CampaignLines("The star is collapsing. Weapons are overheating: use your fists."), true, false, false, CampaignPart(CampaignWaves("Asteroids"), true, false, 0f, 2f))),
			CampaignLevel(GameLevel.Hyperspace, "Last Jump", "30.10.2015", "23:59", "Hyperspace", "Follow the enemy through hyperspace and end this.", 20000,
				CampaignLines("It is over. Welcome home, pilots."), CampaignLines("No time for shopping."),
				CampaignStage(CampaignLines("Jumping to hyperspace. Hold on."), false, false, false, CampaignPart(CampaignWaves("Asteroids", "Final Boss"), true, false, 0f, 2f)))
		};
	}

	static Level CampaignLevel(GameLevel level, string name, string date, string time, string location, string description, int reward,
		DialogueLine[] debrief, DialogueLine[] store, params Stage[] stages)
	{
		return Build.Set(new Level { operationName = name, operationDate = date, operationTime = time, operationTimeStandard = "GMT", operationLocation = location,
			operationDescription = description, missionReward = reward }, "gameLevel", level, "stages", stages, "debrief", debrief, "storeNpcDialogue", store);
	}

	static Stage CampaignStage(DialogueLine[] dialogue, bool restrictWeapons, bool restrictMelee, bool restrictSupers, params StagePart[] parts)
	{
		return Build.Set(new Stage(), "dialogue", dialogue, "parts", parts, "restrictWeapons", restrictWeapons, "restrictMelee", restrictMelee, "restrictSupers", restrictSupers);
	}

	// A part: its waves in sequence or at random (by a pattern), for a duration (0: each wave once), one wave each interval.
	static StagePart CampaignPart(List<EnemyWave> waves, bool sequence, bool clearScreen, float duration, float interval)
	{
		WavePattern[] patterns = sequence ? new WavePattern[0] : new[] { Build.Set(new WavePattern(), "waves", new[] { WaveType.None, WaveType.None }, "wrapAround", true) };
		return Build.Set(new StagePart(), "_waves", waves, "_waveTypePatterns", patterns, "_spawnWavesInSequence", sequence, "_advanceOnlyWhenScreenIsCleared", clearScreen,
			"_allowSimultaneousSpawning", true, "_spawnNextWaveWhenCurrentIsCleared", false, "_duration", duration, "_spawnInterval", interval);
	}

	static List<EnemyWave> CampaignWaves(params string[] names)
	{
		List<EnemyWave> waves = new List<EnemyWave>();
		foreach (string name in names)
			waves.Add(Resources.Load<GameObject>("Waves/" + name).GetComponent<EnemyWave>());
		return waves;
	}

	static DialogueLine[] CampaignLines(params string[] lines)
	{
		DialogueLine[] dialogue = new DialogueLine[lines.Length];
		for (int i = 0; i < lines.Length; i++)
			dialogue[i] = new DialogueLine { line = lines[i], masterAudioGroupName = string.Empty, duration = 3f };
		return dialogue;
	}
}
