// Scene 3 (InGame) and what play hands out: the level's managers (camera, projectiles, waves, boss HUD, screen despawner),
// the Player prefab with its rig and state machine, the projectile, the pools and the atmospheres; in scene 1, the pools,
// the weapon table (Loadout's weapon prefabs), the visual manager's effects, the curves, the colours and the dialogue box.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static GameObject playerPrefab, projectilePrefab;
	static readonly List<PoolManager.Pool> playPools = new List<PoolManager.Pool>();
	static readonly Dictionary<string, GameObject> vfxPrefabs = new Dictionary<string, GameObject>();

	static partial void PlayAssets()
	{
		playPools.Clear();
		vfxPrefabs.Clear();
		playerPrefab = PlayerPrefab();
		projectilePrefab = ProjectilePrefab();
		Pool("Player", playerPrefab, 4);
		Pool("Melee Arc", Arc(), 8);
		Pool("Damage Number", DamageNumberPrefab(), 16);
		Pool("Grenade Visual", GrenadeVisualPrefab(), 8);
		Pool("Rocket Visual", MissileVisualPrefab("Rocket Visual", false), 8);
		Pool("Missile Visual", MissileVisualPrefab("Missile Visual", false), 8);
		Pool("Torpedo Visual", MissileVisualPrefab("Torpedo Visual", true), 8);
		Pool("Flamethrower Flame", FlamePrefab(), 16);
		Pool("Wave Collider", WaveColliderPrefab(), 8);
		Pool("Slash VFX", Streak<SlashVFX>("Slash VFX"), 4);
		Pool("Beam VFX", Streak<BeamVFX>("Beam VFX"), 4);
		Pool(null, projectilePrefab, 64);
		VfxPrefabs();
		foreach (GameObject prefab in vfxPrefabs.Values)
			Serialized(prefab);
		// The scene's GameManager runs with debug mode off, so the level's atmosphere is loaded.
		foreach (GameLevel level in System.Enum.GetValues(typeof(GameLevel)))
		{
			GameObject atmosphere = AtmospherePrefab(level);
			Serialized(atmosphere);
			Resources.Register("Atmospheres/" + level, atmosphere);
		}
	}

	// Scene 1: the pools, the weapon table, the visual manager's effects and prefabs, the shared curves and colours.
	static partial void BootPlay(GameObject managers)
	{
		Pools(managers).AddRange(playPools);
		Build.Set(managers.GetComponentInChildren<ItemManager>(), "weapons", loadoutWeapons, "waypointPrefab", WaypointPrefab);
		Build.Set(managers.GetComponentInChildren<GameManager>(), "debugModeEnabled", false);
		Build.Set(managers.GetComponentInChildren<ActiveObjectManager>(), "objectCategories", new[] { new ActiveObjectManager.ObjectCategory { categoryTagName = "Player" },
				new ActiveObjectManager.ObjectCategory { categoryTagName = "Enemy" }, new ActiveObjectManager.ObjectCategory { categoryTagName = "Neutral" } });
		VisualManager visuals = managers.GetComponentInChildren<VisualManager>();
		VisualManagerOn(visuals);
		CurvesOn(visuals.GetComponent<Curves>());
		Build.Add<Colours>(visuals.gameObject, "shieldColour", new Color(0.3f, 0.7f, 1f), "shieldCritColour", new Color(0.6f, 0.9f, 1f), "healingColour", new Color(0.3f, 1f, 0.4f),
			"critColour", new Color(1f, 0.8f, 0.1f), "damageNumberColour", Color.white, "paleRed", new Color(1f, 0.5f, 0.5f));
		Serialized(visuals.gameObject);
		DialogueBoxOn(managers.GetComponentInChildren<DialogueManager>());
	}

	// PoolManager's pools list (scene 1), which the parts fill.
	static List<PoolManager.Pool> Pools(GameObject managers)
	{
		return (List<PoolManager.Pool>)typeof(PoolManager).GetField("pools", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(managers.GetComponentInChildren<PoolManager>());
	}

	// The dialogue box (briefings): line, speaker, portrait and the dismiss prompt; one speaker, the mission's command.
	static void DialogueBoxOn(DialogueManager dialogues)
	{
		GameObject box = Build.Obj("DialogueBox", dialogues.gameObject);
		box.AddComponent<Animator>();
		DialogueBox dialogueBox = Build.Add<DialogueBox>(box, "dialogueLine", Build.Label(box, "Line"), "characterName", Build.Label(box, "Name"),
			"characterPortrait", Build.Add<Image>(Build.Obj("Portrait", box)), "aPrompt", Build.Add<Image>(Build.Obj("APrompt", box)));
		box.SetActive(false);
		dialogues.gameObject.AddComponent<AudioSource>();
		Build.Set(dialogues, "dialogueBox", dialogueBox, "characters", new List<DialogueCharacterInfo> { new DialogueCharacterInfo { name = "Command", faces = new[] { new Sprite() } } });
	}

	static partial void BuildInGame()
	{
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerBullets"), LayerMask.NameToLayer("PlayerBullets"), true);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("EnemyBullets"), LayerMask.NameToLayer("EnemyBullets"), true);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerBullets"), LayerMask.NameToLayer("EnemyBullets"), true);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Players"), LayerMask.NameToLayer("Players"), true);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemies"), LayerMask.NameToLayer("Enemies"), true);
		// An intangible enemy (warping in, dying) passes through the others.
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("IntangibleEnemies"), LayerMask.NameToLayer("Enemies"), true);

		GameObject cameraRig = Build.Obj("CameraManager");
		CameraManager cameras = Build.Add<CameraManager>(cameraRig);
		GameObject main = Build.Obj("Main Camera", cameraRig);
		main.tag = "MainCamera";
		main.transform.position = new Vector3(0f, 0f, -100f);
		Build.Add<Camera>(main);
		cameras.BackgroundCamera = Build.Add<Camera>(Build.Obj("Background Camera", cameraRig));

		GameObject projectiles = Build.Obj("ProjectileManager");
		Build.Add<ProjectileManager>(projectiles, "projectilePrefab", projectilePrefab, "bulletGlowMeshes", new[] { Quad(4), Quad(4) },
			"muzzleFlashMeshes", new[] { Quad(22), Quad(22) }, "waveMesh", Quad(8));

		Build.Add<WaveManager>(Build.Obj("WaveManager"), "cardShopNpcWave", Resources.Load<EnemyWave>("Waves/Card Shop NPC"));

		// The screen edge: what leaves this box is despawned. The camera sees 205 x 115 on the zero plane; the code counts what is 10 past
		// an edge as gone (Collectible.Update, BeamWallBehaviour.MoveRoutine) and brings enemies in from there (GalaxyInvadersBehaviour.InvaderSpawnRoutine).
		GameObject despawner = Build.Obj("Despawner");
		despawner.layer = LayerMask.NameToLayer("Despawner");
		Build.Add<Rigidbody2D>(despawner, "isKinematic", true, "gravityScale", 0f);
		Build.Add<BoxCollider2D>(despawner, "isTrigger", true, "size", new Vector2(225f, 135f));
		Build.Add<DespawnManager>(despawner);

		GameObject hud = Build.Obj("HUD");
		Build.Add<Canvas>(hud);
		GameObject bossBar = Build.Obj("BossHealthBar", hud);
		Build.Add<HUDManager>(hud, "healthBar", Build.Add<Animator>(bossBar), "centerPieceName", Build.Label(bossBar, "Name"),
			"centerPieceHealthFill", Build.Add<Image>(Build.Obj("Fill", bossBar)), "centerPieceDealtDamageFill", Build.Add<Image>(Build.Obj("DealtDamage", bossBar)),
			"healthBarColor", Color.red, "healthFlashColor", Color.white, "damageBarColor", Color.yellow, "damageFlashColor", Color.white);
		foreach (GameObject root in new[] { cameraRig, projectiles, despawner, hud })
			Serialized(root);
	}

	static void Pool(string name, GameObject prefab, int amount)
	{
		Serialized(prefab);
		playPools.Add(new PoolManager.Pool { name = name, prefab = prefab, amount = amount });
	}

	// As Unity's loader does: serialized arrays, lists and strings left unset are empty, not null.
	static void Serialized(GameObject root)
	{
		foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>())
			for (System.Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (field.GetValue(component) != null || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
						continue;
					if (field.FieldType.IsArray)
						field.SetValue(component, System.Array.CreateInstance(field.FieldType.GetElementType(), 0));
					else if (field.FieldType == typeof(string))
						field.SetValue(component, string.Empty);
					else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
						field.SetValue(component, System.Activator.CreateInstance(field.FieldType));
				}
	}

	// A mesh of n vertices (placeholder art that the code reads: vertices, colours, uvs, triangles).
	static Mesh Quad(int n)
	{
		Vector3[] vertices = new Vector3[n];
		Color[] colours = new Color[n];
		Vector2[] uvs = new Vector2[n];
		for (int i = 0; i < n; i++)
		{
			float a = i * Mathf.PI * 2f / n;
			vertices[i] = new Vector3(0f, Mathf.Cos(a), Mathf.Sin(a));
			colours[i] = Color.white;
			uvs[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
		}
		int[] triangles = new int[(n - 2) * 3];
		for (int i = 0; i < n - 2; i++)
		{
			triangles[3 * i] = 0;
			triangles[3 * i + 1] = i + 1;
			triangles[3 * i + 2] = i + 2;
		}
		return new Mesh { vertices = vertices, colors = colours, uv = uvs, triangles = triangles };
	}

	static GameObject Art(string name, GameObject parent, int vertices = 4)
	{
		GameObject go = Build.Obj(name, parent);
		go.AddComponent<MeshFilter>().mesh = Quad(vertices);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		return go;
	}

	static GameObject Body(GameObject go, string layer, float radius, bool trigger = false)
	{
		go.layer = LayerMask.NameToLayer(layer);
		Build.Add<Rigidbody2D>(go, "gravityScale", 0f, "isKinematic", true);
		Build.Add<CircleCollider2D>(go, "radius", radius, "isTrigger", trigger);
		return go;
	}

	// Player ------------------------------------------------------------------------------------------------

	static GameObject PlayerPrefab()
	{
		GameObject player = Engine.Prefab("Player");
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Players");

		GameObject rig = Build.Obj("Rig", player);
		GameObject chest = Build.Obj("Chest", rig);
		GameObject leftFoot = Build.Obj("LeftFoot", rig);
		GameObject rightFoot = Build.Obj("RightFoot", rig);
		Art("Glow", leftFoot);
		Art("Glow", rightFoot);
		leftFoot.transform.localPosition = new Vector3(-1f, -3f, 0f);
		rightFoot.transform.localPosition = new Vector3(1f, -3f, 0f);
		GameObject center = Build.Obj("CenterPoint", rig);
		GameObject gun = Build.Obj("Gun", rig);
		gun.transform.localPosition = new Vector3(3f, 0f, 0f);
		Art("GunModel", gun);
		GameObject primary = Build.Obj("PrimaryMount", gun);
		GameObject secondary = Build.Obj("SecondaryMount", gun);
		primary.transform.localRotation = secondary.transform.localRotation = Quaternion.LookRotation(Vector3.right);
		GameObject sword = Art("Sword", rig);
		GameObject spear = Art("Spear", rig);
		GameObject handles = Build.Obj("WeaponHandles", rig);
		Build.Obj("Body", rig).AddComponent<SkinnedMeshRenderer>();
		Transform[] arcs = new Transform[6];
		for (int i = 0; i < arcs.Length; i++)
		{
			arcs[i] = Build.Obj("Arc" + i, rig).transform;
			arcs[i].localPosition = new Vector3(5f, 0f, 0f);
		}
		Animator animator = rig.AddComponent<Animator>();
		animator.runtimeAnimatorController = PlayerController();
		Build.Add<PlayerRigManager>(rig, "headTransform", Build.Obj("Head", rig).transform, "chestTransform", chest.transform,
			"rightHandTransform", Build.Obj("RightHand", rig).transform, "leftHandTransform", Build.Obj("LeftHand", rig).transform,
			"rightArmTransform", Build.Obj("RightArm", rig).transform, "leftArmTransform", Build.Obj("LeftArm", rig).transform,
			"rightFootTransform", rightFoot.transform, "leftFootTransform", leftFoot.transform, "centerPointTransform", center.transform,
			"gun", gun, "swordRenderer", sword.GetComponent<Renderer>(), "spearRenderer", spear.GetComponent<Renderer>(), "weaponHandles", handles,
			"rightHandHandle", Build.Obj("RightHandHandle", handles).transform, "leftHandHandle", Build.Obj("LeftHandHandle", handles).transform);
		Build.Add<PlayerWeaponMount>(primary, "weaponSystemNumber", 0);
		Build.Add<PlayerWeaponMount>(secondary, "weaponSystemNumber", 1);

		// The melee range: a trigger that collects what the sword can reach.
		GameObject melee = Build.Obj("Melee", player);
		melee.layer = LayerMask.NameToLayer("PlayerBullets");
		melee.transform.localPosition = new Vector3(4f, 0f, 0f);
		Build.Add<CircleCollider2D>(melee, "radius", 8f, "isTrigger", true);
		Build.Add<PlayerMeleeManager>(melee, "arcPositions", arcs, "redTigerClaws", new Renderer[0]);

		GameObject canvas = Build.Obj("Canvas", player);
		Build.Add<Canvas>(canvas);
		GameObject indicator = Build.Obj("DirectionIndicator", canvas);
		Build.Add<Animator>(indicator);
		Build.Add<ModelPivot>(indicator);
		GameObject revive = Build.Obj("Revive", canvas);
		GameObject bPrompt = Build.Obj("BPrompt", canvas);
		Build.Clips(bPrompt, 0.5f, "prompt");
		Build.Add<PlayerHUD>(canvas, "reviveText", Build.Label(revive, "ReviveText"), "reviveArea", Build.Add<Image>(revive),
			"reviveAreaIndicator", Build.Add<Image>(Build.Obj("Indicator", revive)), "yPrompt", Build.Clips(Build.Obj("YPrompt", canvas), 0.5f, "prompt"),
			"aPrompt", Build.Clips(Build.Obj("APrompt", canvas), 0.5f, "prompt"), "bPrompt", bPrompt,
			"healthBar", Build.Add<Image>(Build.Obj("HealthBar", canvas)), "shieldBar", Build.Add<Image>(Build.Obj("ShieldBar", canvas)),
			"specialBar", Build.Add<Image>(Build.Obj("SpecialBar", canvas)), "powerupBar", Build.Add<Image>(Build.Obj("PowerupBar", canvas)),
			"canvasGroup", Build.Add<CanvasGroup>(canvas));

		GameObject collector = Build.Obj("PowerupCollector", player);
		Build.Add<CircleCollider2D>(collector, "radius", 4f, "isTrigger", true);
		GameObject invulnerability = Build.Obj("InvulnerabilityShield", player);
		Build.Add<CircleCollider2D>(invulnerability, "radius", 4f, "isTrigger", true, "enabled", false);
		Art("Bubble", invulnerability);
		GameObject reflector = Build.Obj("BlackBearShield", player);
		reflector.layer = LayerMask.NameToLayer("Players");
		reflector.transform.localPosition = new Vector3(3f, 0f, 0f);
		Build.Add<CircleCollider2D>(reflector, "radius", 4f);
		Art("Shield", reflector);
		GameObject leech = Build.Obj("LeechAttachment", player);
		GameObject thrusters = Build.Obj("Thrusters", player);
		ParticleSystem thrust = thrusters.AddComponent<ParticleSystem>();

		Build.Add<Rigidbody2D>(player, "gravityScale", 0f, "isKinematic", true);
		Build.Add<CircleCollider2D>(player, "radius", 2f);
		Build.Add<PoolObject>(player, "ignoreOutsideScreenDespawn", true);
		Build.Add<WeaponManager>(player);
		Build.Add<PlayerMovementManager>(player, "speed", 50f, "myAnim", animator, "thrusterSystem", thrust);
		Build.Add<PlayerHealthManager>(player, "shieldRegenerationRate", 50f, "invulnerabilityShield", invulnerability.GetComponent<Collider2D>(), "leechAttachmentTransform", leech.transform,
			"blackBearMeleeShield", reflector.GetComponent<Collider2D>());
		Build.Add<PlayerManager>(player, "powerupCollector", collector.GetComponent<CircleCollider2D>());
		Build.Add<PlayerInputManager>(player);
		return player;
	}

	// The mech's state machine: the states and tags the code reads, with their StateMachineBehaviours.
	static RuntimeAnimatorController PlayerController()
	{
		RuntimeAnimatorController c = new RuntimeAnimatorController();
		AnimatorState movement = State(c, "Movement", "movement", 1f, true, new PlayerMovementState());
		AnimatorState meleeStart = State(c, "MeleeStart", "melee", 0.05f, false, new MobileMeleeState());
		for (int i = 0; i < 4; i++)
		{
			AnimatorState swing = State(c, "Melee" + i, "melee", 0.45f, false, Build.Set(new MeleeVisualHandler(), "animationIndex", i));
			meleeStart.transitions.Add(new AnimatorTransition(swing.name, -1f, 0f, new AnimatorCondition("meleeindex", AnimatorConditionMode.Equals, i)));
			swing.transitions.Add(new AnimatorTransition("MeleeStart", -1f, 0f, new AnimatorCondition("trigger_melee", AnimatorConditionMode.If)));
			swing.transitions.Add(new AnimatorTransition("Movement", -1f, 0.05f, new AnimatorCondition("trigger_idle", AnimatorConditionMode.If)));
			swing.transitions.Add(new AnimatorTransition("Movement", 1f, 0.1f));
		}
		movement.transitions.Add(new AnimatorTransition("MeleeStart", -1f, 0f, new AnimatorCondition("trigger_melee", AnimatorConditionMode.If)));

		AnimatorState wolf = State(c, "SilverWolfDash", "melee", 0.35f, false, new SilverWolfDash());
		wolf.transitions.Add(new AnimatorTransition("Movement", 1f, 0.05f));

		AnimatorState tiger = State(c, "RedTigerSlash", "melee", 0.4f, false, new RedTigerSlash());
		tiger.curves["dash"] = Build.Curve(0f, 0f, 0.05f, 1f, 0.35f, 1f, 0.4f, 0f);
		tiger.events.Add(new KeyValuePair<float, string>(0f, "Slash"));
		tiger.eventParameters["Slash"] = 4;
		tiger.transitions.Add(new AnimatorTransition("RedTigerSlash", 1f, 0f, new AnimatorCondition("specialheld", AnimatorConditionMode.If)));
		tiger.transitions.Add(new AnimatorTransition("Movement", 1f, 0.05f));

		AnimatorState aim = State(c, "BlueFalconAim", "melee", 1f, true, new HideGunOnEnter(), new BlueFalconAim());
		aim.transitions.Add(new AnimatorTransition("BlueFalconLance", -1f, 0f, new AnimatorCondition("specialheld", AnimatorConditionMode.IfNot)));
		AnimatorState lance = State(c, "BlueFalconLance", "melee", 0.4f, false, new BlueFalconLance());
		lance.transitions.Add(new AnimatorTransition("Movement", 1f, 0.05f));

		AnimatorState bear = State(c, "BlackBearShield", "melee", 1f, true);
		bear.transitions.Add(new AnimatorTransition("Movement", -1f, 0.05f, new AnimatorCondition("blackbear_toggle", AnimatorConditionMode.IfNot)));

		AnimatorState super = State(c, "SpecialAbility", "", 1f, false, new SpecialAbilityState());
		super.transitions.Add(new AnimatorTransition("Movement", 1f, 0.1f));

		AnimatorState down = State(c, "Incapacitated", "", 1f, true);
		down.transitions.Add(new AnimatorTransition("Movement", -1f, 0.1f, new AnimatorCondition("isIncapacitated", AnimatorConditionMode.IfNot)));

		string[] specials = { wolf.name, aim.name, tiger.name, bear.name };
		for (int i = 0; i < specials.Length; i++)
			c.anyState.Add(new AnimatorTransition(specials[i], -1f, 0f, new AnimatorCondition("trigger_specialmelee", AnimatorConditionMode.If), new AnimatorCondition("mechnumber", AnimatorConditionMode.Equals, i)));
		c.anyState.Add(new AnimatorTransition(super.name, -1f, 0.05f, new AnimatorCondition("trigger_specialability", AnimatorConditionMode.If)));
		c.anyState.Add(new AnimatorTransition(down.name, -1f, 0.1f, new AnimatorCondition("isIncapacitated", AnimatorConditionMode.If)));
		c.defaults["redtigerspeedmultiplier"] = 1f;
		return c;
	}

	static AnimatorState State(RuntimeAnimatorController c, string name, string tag, float length, bool loop, params StateMachineBehaviour[] behaviours)
	{
		AnimatorState state = new AnimatorState(name, tag, length, loop);
		state.behaviours.AddRange(behaviours);
		c.states.Add(state);
		return state;
	}

	// Projectiles and what they spawn ----------------------------------------------------------------------------

	static GameObject ProjectilePrefab()
	{
		GameObject p = Engine.Prefab("Projectile");
		GameObject main = Art("Main", p);
		GameObject glow = Art("Glow", p);
		Body(p, "PlayerBullets", 1f);
		Build.Add<PoolObject>(p);
		Build.Add<Projectile>(p, "mainMeshFilter", main.GetComponent<MeshFilter>(), "glowMeshFilter", glow.GetComponent<MeshFilter>(),
			"overlayProjectileMaterial", new Material(), "zwriteProjectileMaterial", new Material(), "overlayGlowMaterial", new Material(), "zwriteGlowMaterial", new Material());
		return p;
	}

	static GameObject Arc()
	{
		GameObject arc = Engine.Prefab("Melee Arc");
		arc.AddComponent<MeshFilter>().mesh = Quad(8);
		arc.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		Build.Add<PoolObject>(arc);
		Build.Add<MeleeArc>(arc, "scaleCurve", Build.Curve(0f, 0.5f, 1f, 1f), "colourCurve", Build.Curve(0f, 1f, 1f, 0f));
		return arc;
	}

	static GameObject DamageNumberPrefab()
	{
		GameObject number = Engine.Prefab("Damage Number");
		for (int i = 0; i < 6; i++)
			Build.Add<DamageNumber>(Art("Digit" + i, number));
		Build.Add<PoolObject>(number);
		Build.Add<DamageNumberManager>(number, "numberMeshes", Digits(), "sizeCurve", Build.Curve(0f, 1f, 1f, 0.5f), "speedCurve", Build.Curve(0f, 1f, 1f, 0f));
		return number;
	}

	static Mesh[] Digits()
	{
		Mesh[] digits = new Mesh[10];
		for (int i = 0; i < 10; i++)
			digits[i] = Quad(4);
		return digits;
	}

	static GameObject GrenadeVisualPrefab()
	{
		GameObject grenade = Engine.Prefab("Grenade Visual");
		GameObject model = Art("Model", grenade);
		GameObject glow = Art("Glow", grenade);
		GameObject ray = Art("Ray", grenade);
		Build.Add<PoolObject>(grenade);
		Build.Add<GrenadeVisual>(grenade, "pulseCurve", Build.Curve(0f, 0f, 0.5f, 1f, 1f, 0f), "myModel", model.transform, "myGlow", glow.transform, "rayRenderer", ray.GetComponent<Renderer>());
		return grenade;
	}

	static GameObject MissileVisualPrefab(string name, bool torpedo)
	{
		GameObject missile = Engine.Prefab(name);
		GameObject model = Art("Model", missile);
		if (torpedo)
			Build.Add<BoxCollider2D>(Build.Obj("Collider", missile), "size", new Vector2(3f, 1.5f));
		Build.Add<PoolObject>(missile);
		Build.Add<MissileVisual>(missile, "myModel", model.transform);
		return missile;
	}

	static GameObject FlamePrefab()
	{
		GameObject flame = Engine.Prefab("Flamethrower Flame");
		Art("Flame", flame);
		Build.Add<CircleCollider2D>(flame, "radius", 1.5f);
		Build.Add<PoolObject>(flame);
		Build.Add<FlameThrowerFlame>(flame, "flameGradient", Fade(new Color(1f, 0.8f, 0.2f), Color.red), "smokeGradient", Fade(Color.gray, Color.black));
		return flame;
	}

	static Gradient Fade(Color from, Color to)
	{
		return new Gradient { colorKeys = new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) }, alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) } };
	}

	static GameObject WaveColliderPrefab()
	{
		GameObject wave = Engine.Prefab("Wave Collider");
		Build.Add<BoxCollider2D>(wave, "size", new Vector2(1f, 2f));
		Build.Add<PoolObject>(wave);
		return wave;
	}

	static GameObject Streak<T>(string name) where T : Component
	{
		GameObject streak = Engine.Prefab(name);
		Art("Streak", streak);
		Build.Add<PoolObject>(streak);
		Build.Add<T>(streak);
		return streak;
	}

	// VisualManager's prefabs: muzzle flashes, effect indicators, lines, hit flashes, dash trails, special effects.
	static void VfxPrefabs()
	{
		GameObject flash = Engine.Prefab("Muzzle Flash");
		flash.AddComponent<MeshFilter>().mesh = Quad(22);
		flash.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		GameObject halo = Art("Halo", flash);
		GameObject flashGlow = Art("Glow", flash, 22);
		Build.Add<MuzzleFlash>(flash, "lengthCurve", Build.Curve(0f, 1f, 1f, 0f), "widthCurve", Build.Curve(0f, 1f, 1f, 0f), "meshes", new Mesh[0],
			"halo", halo.transform, "glowMeshFilter", flashGlow.GetComponent<MeshFilter>());
		vfxPrefabs["muzzleFlashPrefab"] = flash;

		GameObject indicator = Engine.Prefab("Active Effect Indicator");
		Art("Ring", indicator);
		Build.Add<ActiveEffectIndicator>(indicator);
		vfxPrefabs["activeEffectIndicatorPrefab"] = indicator;

		GameObject line = Engine.Prefab("Line VFX");
		Art("Line", line);
		Build.Add<PoolObject>(line);
		Build.Add<LineVFX>(line);
		vfxPrefabs["lineVFXPrefab"] = line;

		GameObject hitFlash = Engine.Prefab("Hit Flash");
		Build.Add<Light>(hitFlash);
		Build.Add<PoolObject>(hitFlash);
		Build.Add<HitFlash>(hitFlash, "flashCurve", Build.Curve(0f, 1f, 1f, 0f));
		vfxPrefabs["hitFlashPrefab"] = hitFlash;

		GameObject dash = Engine.Prefab("Dash Trail");
		dash.AddComponent<MeshFilter>().mesh = Quad(8);
		dash.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		Art("Flash", dash);
		Build.Add<PoolObject>(dash);
		Build.Add<DashTrail>(dash, "flashCurve", Build.Curve(0f, 1f, 1f, 0f), "coneSizeCurve", Build.Curve(0f, 0f, 0.5f, 1f, 1f, 0f));
		vfxPrefabs["dashTrailPrefab"] = dash;

		GameObject slow = Engine.Prefab("Time Slow Effect");
		Art("Overlay", slow);
		Build.Add<SpecialEffect>(slow);
		vfxPrefabs["timeSlow"] = slow;

		GameObject debris = Engine.Prefab("Debris");
		Art("Piece", debris);
		Build.Add<Rigidbody2D>(debris, "gravityScale", 0f);
		Build.Add<PoolObject>(debris);
		Build.Add<Debris>(debris);
		vfxPrefabs["debrisPrefab"] = debris;

		GameObject charge = Engine.Prefab("Weapon Charge VFX");
		Art("Charge", charge);
		Build.Add<PoolObject>(charge);
		Build.Add<WeaponChargeVFX>(charge, "mainCurve", Build.Curve(0, 0, 1, 1), "sparkCurve", Build.Curve(0, 1, 1, 0));
		vfxPrefabs["weaponChargeVFXPrefab"] = charge;
	}

	static void VisualManagerOn(VisualManager visuals)
	{
		GameObject go = visuals.gameObject;
		DirectionalVFX[] directional = new DirectionalVFX[VisualManager.ID.TriStreak + 1];
		for (int i = 0; i < directional.Length; i++)
		{
			GameObject d = Build.Obj(i == VisualManager.ID.TriStreak ? "TriStreak" : ((VisualManager.DirectionalVFXType)i).ToString(), go);
			directional[i] = Build.Add<DirectionalVFX>(d, "particleBursts", new[] { new ParticleBurst { particleSystem = d.AddComponent<ParticleSystem>(), count = 8 } });
		}
		MobileVFX[] mobile = new MobileVFX[4];
		for (int i = 0; i < mobile.Length; i++)
		{
			GameObject m = Build.Obj("MobileVFX" + i, go);
			m.AddComponent<ParticleSystem>();
			mobile[i] = Build.Add<MobileVFX>(m);
		}
		GameObject explosion = Build.Obj("MobileExplosion", go);
		MobileExplosion boom = Build.Add<MobileExplosion>(explosion, "core", Build.Obj("Core", explosion).AddComponent<ParticleSystem>(),
			"debris", Build.Obj("Debris", explosion).AddComponent<ParticleSystem>(), "sparks", Build.Obj("Sparks", explosion).AddComponent<ParticleSystem>());
		Build.Set(visuals, "rainbowGradient", Fade(Color.red, new Color(0f, 0f, 1f)), "qualityGradient", Fade(Color.white, Color.yellow),
			"directionalVFXs", directional, "mobileVFXs", mobile, "specialEffects", new[] { vfxPrefabs["timeSlow"].GetComponent<SpecialEffect>() }, "mobileExplosion", boom,
			"dashTrailPrefab", vfxPrefabs["dashTrailPrefab"], "muzzleFlashPrefab", vfxPrefabs["muzzleFlashPrefab"], "weaponChargeVFXPrefab", vfxPrefabs["weaponChargeVFXPrefab"], "debrisPrefab", vfxPrefabs["debrisPrefab"],
			"lineVFXPrefab", vfxPrefabs["lineVFXPrefab"], "hitFlashPrefab", vfxPrefabs["hitFlashPrefab"], "activeEffectIndicatorPrefab", vfxPrefabs["activeEffectIndicatorPrefab"],
			"triangleEmitter", Build.Obj("Triangles", go).AddComponent<ParticleSystem>(), "smokeEmitter", Build.Obj("Smoke", go).AddComponent<ParticleSystem>(),
			"damageNumberMeshes", Digits(), "globalUIColor", Color.white, "upgradeStoreColor", new Color(0f, 1f, 1f));
	}

	// The shared curves, shaped as their names say.
	static void CurvesOn(Curves curves)
	{
		AnimationCurve rise = Build.Curve(0f, 0f, 1f, 1f), fall = Build.Curve(0f, 1f, 1f, 0f), hump = Build.Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
		Build.Set(curves, "attractionCurve", rise, "beamPulseCurve", Build.Curve(0f, 1f, 0.8f, 1f, 1f, 0f), "bounceCurve", hump, "bumpCurve", fall,
			"burstCurve", fall, "deathCurve", rise, "defaultPulseCurve", fall, "distanceFalloffCurve", Build.Curve(0f, 0f, 0.3f, 0.8f, 1f, 1f),
			"flameSizeCurve", Build.Curve(0f, 0.5f, 1f, 2f), "grenadeDecelerationCurve", fall, "hitFlashCurve", fall, "impulseCurve", fall,
			"itemQualityCurve", rise, "kickBackCurve", fall, "largeShakeCurve", fall, "linearFalloffCurve", fall, "linearTransitionCurve", rise,
			"playerTrailCurve", fall, "pulseRifleCurve", fall, "randomBlinkCurve", hump, "randomShakeCurve", Build.Curve(0f, 0f, 0.25f, 1f, 0.75f, -1f, 1f, 0f),
			"rocketAccelerationCurve", Build.Curve(0f, 0.1f, 1f, 1f), "roundFalloffCurve", fall, "screenRumbleCurve", fall, "screenShakeCurve", fall,
			"shortShakeCurve", fall, "smoothTransitionCurve", Build.Curve(0f, 0f, 0.5f, 0.5f, 1f, 1f), "steepFalloffCurve", Build.Curve(0f, 1f, 0.3f, 0.2f, 1f, 0f),
			"sunFlickerCurve", Build.Curve(0f, 1f, 1f, 1f), "warpInCurve", rise, "zeroSumCurve", Build.Curve(0f, 0f, 0.25f, 1f, 0.75f, -1f, 1f, 0f));
	}

	static GameObject AtmospherePrefab(GameLevel level)
	{
		GameObject atmosphere = Engine.Prefab(level.ToString());
		GameObject camera = Build.Obj("Background Camera", atmosphere);
		Build.Add<AtmosphereManager>(atmosphere, "backgroundCamera", Build.Add<Camera>(camera), "playlistName", level.ToString());
		Build.Add<Light>(Build.Obj("Sun", atmosphere));
		return atmosphere;
	}
}
