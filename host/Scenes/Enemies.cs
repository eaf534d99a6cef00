// The enemy roster and the bosses as prefabs in their plainest working form (blank art), the waves that bring
// them (Resources "Waves"), the paths they fly (Resources "MovementPaths") and the procedural boss parts ("Bosses/...").
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// ItemManager.waypointPrefab (scene 1): every enemy's movement manager instantiates it.
	public static Waypoint WaypointPrefab;
	// Every enemy and boss prefab by name, and the waves by name (the campaign's stage parts take them from here or from Resources "Waves/<name>").
	public static readonly Dictionary<string, GameObject> EnemyPrefabs = new Dictionary<string, GameObject>();
	public static readonly Dictionary<string, EnemyWave> EnemyWaves = new Dictionary<string, EnemyWave>();

	// The InGame scene's part for the enemies (hook to be called by the InGame builder): the paths' manager (Resources "MovementPaths").
	static void EnemiesInGame()
	{
		Build.Obj("MovementPathManager").AddComponent<MovementPathManager>();
	}

	static Mesh s_Box;
	static readonly Dictionary<string, Weapon> s_Guns = new Dictionary<string, Weapon>();

	static partial void EnemyAssets()
	{
		EnemyPrefabs.Clear();
		EnemyWaves.Clear();
		s_Guns.Clear();
		s_Box = new Mesh { vertices = new[] { new Vector3(-1, -1, -1), new Vector3(1, -1, -1), new Vector3(1, 1, -1), new Vector3(-1, 1, -1), new Vector3(-1, -1, 1), new Vector3(1, -1, 1), new Vector3(1, 1, 1), new Vector3(-1, 1, 1) } };
		s_Box.triangles = new[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
		WaypointPrefab = Engine.Prefab("Waypoint").AddComponent<Waypoint>();

		Gun("Cannon", WeaponType.Primary_Cannon, 25, 1.2f, 45);
		Gun("Chaingun", WeaponType.Primary_Chaingun, 10, 5, 60, WeaponProperty.Type.Deviation, 4);
		Gun("Spread", WeaponType.Primary_Shotgun, 15, 0.8f, 40, WeaponProperty.Type.Multishot, 4, WeaponProperty.Type.Deviation, 25);
		Gun("Missile", WeaponType.Secondary_MissileLauncher, 40, 0.5f, 30, WeaponProperty.Type.Homing, 1);
		Gun("Torpedo", WeaponType.Secondary_TorpedoLauncher, 50, 0.5f, 30);
		Gun("Beam", WeaponType.Secondary_Beam, 8, 10, 100);
		Gun("Melee", WeaponType.Primary_Flamethrower, 30, 4, 25, WeaponProperty.Type.DeathByDistance, 15);

		Paths();
		Fodder();
		Bosses();
		BossQuadrant[] quadrants = BossParts();
		Waves();
		List<GameObject> prefabs = new List<GameObject>(EnemyPrefabs.Values);
		foreach (Object part in Resources.LoadAll("Bosses"))
			prefabs.Add((GameObject)part);
		foreach (BossQuadrant quadrant in quadrants)
			prefabs.Add(quadrant.gameObject);
		foreach (GameObject prefab in prefabs)
		{
			Serialized(prefab);
			foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer>(true))
				renderer.sharedMaterial = new Material();
		}
		foreach (EnemyWave wave in EnemyWaves.Values)
			Serialized(wave.gameObject);
	}

	// An enemy weapon: a Weapon on a prefab, as the enemies' weapon systems name them.
	static void Gun(string name, WeaponType type, float damage, float rate, float speed, params object[] properties)
	{
		WeaponProperty[] special = new WeaponProperty[properties.Length / 2];
		for (int i = 0; i < special.Length; i++)
			special[i] = new WeaponProperty((WeaponProperty.Type)properties[2 * i], System.Convert.ToSingle(properties[2 * i + 1]));
		GameObject go = Engine.Prefab("Enemy " + name);
		s_Guns[name] = Build.Set(type == WeaponType.Secondary_Beam ? go.AddComponent<BeamWeapon>() : go.AddComponent<Weapon>(), "weaponType", type, "damage", damage, "fireRate", rate, "projectileSpeed", speed,
			"primaryColour", new Color(1f, 0.3f, 0.2f), "secondaryColour", new Color(1f, 0.7f, 0.2f), "specialProperties", special);
	}

	// The skeleton every enemy shares: facing left (local z), a collider on the Enemies layer, health, movement (bosses: BossMovementManager),
	// warp-in, score, a weapon system and a mount per gun ("Mount N"; gun "X@": a tracking mount, "X-": the caller mounts it), three engine trails, a ModelPivot holding a blank model
	// (mesh, renderer, 3D collider, rotator), a pool object and the behaviour with its fields.
	static GameObject Foe<T>(string name, int health, int score, float speed, float radius, string guns, params object[] fields) where T : EnemyBehaviour
	{
		GameObject go = Engine.Prefab(name);
		go.tag = "Enemy";
		go.layer = LayerMask.NameToLayer("Enemies");
		go.transform.rotation = Quaternion.Euler(new Vector3(0f, -90f, 0f));
		GameObject pivot = Build.Obj("ModelPivot", go);
		GameObject model = Build.Obj("Model", pivot);
		string[] gunNames = guns.Length == 0 ? new string[0] : guns.Split(',');
		WeaponSystem[] systems = new WeaponSystem[gunNames.Length];
		for (int i = 0; i < systems.Length; i++)
		{
			systems[i] = new WeaponSystem { weapon = s_Guns[gunNames[i].TrimEnd('@', '-')] };
			GameObject mount = Build.Obj("Mount " + i, go);
			if (gunNames[i].EndsWith("@"))
				Build.Add<TrackingWeaponMount>(mount, "weaponSystemNumber", i, "trackingSpeed", 90f, "trackingConeAngle", 120f);
			else if (!gunNames[i].EndsWith("-"))
				Build.Add<EnemyWeaponMount>(mount, "weaponSystemNumber", i);
		}
		for (int i = 0; i < 3; i++)
		{
			GameObject trail = Build.Obj("Trail " + i, go);
			trail.AddComponent<LineRenderer>();
			trail.AddComponent<EngineTrail>();
		}
		model.AddComponent<MeshFilter>().mesh = s_Box;
		model.AddComponent<MeshRenderer>();
		model.AddComponent<Collider>();
		Build.Add<Rotator>(model, "rotationSpeed", 0f);
		Build.Add<ModelPivot>(pivot, "modelObject", model);
		pivot.transform.localScale = Vector3.one * radius;

		// Mass for the death impulse (12000, 4000; EnemyHealthManager.DeathRoutine): a dying enemy is knocked back about 10 units and sinks on screen.
		Build.Add<Rigidbody2D>(go, "gravityScale", 0f, "mass", 1000f);
		Build.Add<CircleCollider2D>(go, "radius", radius);
		bool boss = typeof(CenterPieceBehaviour).IsAssignableFrom(typeof(T));
		EnemyHealthManager hm = typeof(T) == typeof(GalaxyInvaderBehaviour) ? go.AddComponent<RelayHealthManager>() : go.AddComponent<EnemyHealthManager>();
		Build.Set(hm, "maxHealth", health, "deathAnimationDuration", boss ? 2f : 0f, "deathSoundBank", boss ? "enemy_explosion_large" : "enemy_explosion_medium");
		Build.Set(boss ? go.AddComponent<BossMovementManager>() : go.AddComponent<EnemyMovementManager>(), "speed", speed);
		Build.Add<WeaponManager>(go, "weaponSystems", systems);
		if (boss)
			fields = Join(new object[] { "uiName", name.ToUpper(), "enrageHealthPercentage", 0.3f, "enrageTintGradient", Tint() }, fields);
		Build.Add<T>(go, fields);
		go.AddComponent<EnemyWarpManager>();
		Build.Add<EnemyScoreManager>(go, "scoreAmount", score);
		go.AddComponent<PoolObject>();
		EnemyPrefabs[name] = go;
		return go;
	}

	static object[] Join(object[] a, object[] b)
	{
		object[] all = new object[a.Length + b.Length];
		a.CopyTo(all, 0);
		b.CopyTo(all, a.Length);
		return all;
	}

	static Gradient Tint()
	{
		Gradient g = new Gradient();
		g.colorKeys = new[] { new GradientColorKey(Color.gray, 0f), new GradientColorKey(Color.red, 0.5f), new GradientColorKey(Color.gray, 1f) };
		g.alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		return g;
	}

	static Transform Part(GameObject go, string path)
	{
		return go.transform.FindChild(path);
	}

	// A child of the enemy: a point, or with a 2D collider (trigger or not) on a layer.
	static GameObject Child(GameObject parent, string name, Vector3 position, float trigger = 0f)
	{
		GameObject go = Build.Obj(name, parent);
		go.transform.localPosition = position;
		if (trigger > 0f)
			Build.Add<CircleCollider2D>(go, "radius", trigger, "isTrigger", true);
		return go;
	}

	// An Animator with an idle state (looping, optional curves param=curve) and a state per trigger "name[:event]" (trigger_name; "!name": the
	// trigger so named), played once and back to idle, or per bool "?name", held while the bool is on.
	static Animator Animate(GameObject go, string[] states, params object[] curves)
	{
		RuntimeAnimatorController c = new RuntimeAnimatorController();
		AnimatorState idle = new AnimatorState("idle", "", 1f, true);
		for (int i = 0; i < curves.Length; i += 2)
			idle.curves[(string)curves[i]] = (AnimationCurve)curves[i + 1];
		c.states.Add(idle);
		foreach (string spec in states)
		{
			bool held = spec.StartsWith("?");
			string[] p = spec.TrimStart('?', '!').Split(':');
			AnimatorState s = new AnimatorState(p[0], p[0], 0.5f, held);
			if (p.Length > 1)
				s.events.Add(new KeyValuePair<float, string>(0.5f, p[1]));
			if (held)
			{
				s.transitions.Add(new AnimatorTransition("idle", -1f, 0f, new AnimatorCondition(p[0], AnimatorConditionMode.IfNot)));
				c.anyState.Add(new AnimatorTransition(p[0], -1f, 0f, new AnimatorCondition(p[0], AnimatorConditionMode.If)));
			}
			else
			{
				s.transitions.Add(new AnimatorTransition("idle", 1f, 0f));
				c.anyState.Add(new AnimatorTransition(p[0], -1f, 0f, new AnimatorCondition(spec.StartsWith("!") ? p[0] : "trigger_" + p[0], AnimatorConditionMode.If)));
			}
			c.states.Add(s);
		}
		Animator animator = go.AddComponent<Animator>();
		animator.runtimeAnimatorController = c;
		return animator;
	}

	static AnimationCurve Sine(float amplitude = 1f)
	{
		return Build.Curve(0, 0, 0.25f, amplitude, 0.5f, 0, 0.75f, -amplitude, 1, 0);
	}

	// A named path (world positions on the zero plane, right to left) in Resources "MovementPaths".
	static void Path(string name, float duration, bool orient, params float[] xy)
	{
		GameObject go = Engine.Prefab(name);
		List<Vector3> nodes = new List<Vector3>();
		for (int i = 0; i < xy.Length; i += 2)
			nodes.Add(new Vector3(xy[i], xy[i + 1], 0f));
		Build.Add<MovementPath>(go, "pathName", name, "nodes", nodes, "duration", duration, "orientToPath", orient, "pathEasingType", "linear");
		Resources.Register("MovementPaths/" + name, go);
	}

	static void Paths()
	{
		Path("Dive Top", 9f, true, 110, 45, 50, 30, 0, -10, -50, -30, -125, -40);
		Path("Dive Bottom", 9f, true, 110, -45, 50, -30, 0, 10, -50, 30, -125, 40);
		Path("Loop", 10f, true, 110, 0, 40, 25, 0, 0, 40, -25, 70, 0, 0, 15, -125, 0);
		Path("Zigzag", 9f, true, 110, 35, 60, -35, 15, 35, -30, -35, -125, 35);
	}

	// A wave prefab in Resources "Waves": each spawn point is enemy, delay, viewport y (above 1 / below 0: off the top / bottom edge), path.
	static EnemyWave Wave(string name, int minStage, float duration, int repeat, params object[] points)
	{
		GameObject go = Engine.Prefab(name);
		EnemyWave wave = Build.Add<EnemyWave>(go, "waveType", WaveType.None, "yRange", new Range(0f, 1f), "duration", duration, "repeatCount", repeat, "_minStage", minStage,
			"exclusivityDuration", 0f);
		for (int i = 0; i < points.Length; i += 4)
		{
			GameObject enemy = points[i] as GameObject ?? EnemyPrefabs[(string)points[i]];
			float radius = enemy.GetComponent<CircleCollider2D>().radius;
			Build.Add<SpawnPoint>(go, "myWave", wave, "enemyPrefab", enemy, "spawnDelay", System.Convert.ToSingle(points[i + 1]), "yPosition", System.Convert.ToSingle(points[i + 2]),
				"pathName", points[i + 3], "xPosition", enemy.GetComponent<CenterPieceBehaviour>() != null ? 0.75f : 0.95f, "size", radius * 2f, "spawnPointIndex", i / 4);
		}
		Resources.Register("Waves/" + name, go);
		EnemyWaves[name] = wave;
		return wave;
	}

	// A boss wave: the boss alone, from the given gauntlet stage on.
	static void BossWave(string boss, int minStage)
	{
		Wave(boss, minStage, 2f, 0, boss, 0f, 0.5f, "").waveType = WaveType.Boss;
	}

	// A wave used only by a boss's own spawner (not in the gauntlet).
	static EnemyWave Minions(string name, params object[] points)
	{
		EnemyWave wave = Wave(name, 1, 2f, 0, points);
		Build.Set(wave, "_useInGauntlet", false);
		return wave;
	}

	// The fodder, from the plainest to the hardest (gauntlet stage each first comes in), and a wave or two of each.
	static void Fodder()
	{
		AnimationCurve sine = Sine(), bob = Sine(0.5f), ease = Build.Curve(0, 0, 1, 1), fade = Build.Curve(0, 1, 2, 0);

		Foe<HaltijaBehaviour>("Haltija", 300, 100, 12, 2, "");
		Foe<DroneInterceptorBehaviour>("Drone Interceptor", 300, 100, 14, 2, "Cannon", "movementFrequency", 2f, "movementCurve", sine);
		Foe<SimpleEnemyBehaviour>("Drone", 400, 100, 10, 2, "Cannon", "weaponSystemsToUse", new[] { 0 }, "movementValues", new Vector2(1, 0), "useMovementCurve", true,
			"movementCurve", bob, "movementCurveInterval", 2f, "useRotationCurve", true, "rotationCurve", sine, "curveRotations", new[] { ModelPivot.Rotation.Roll }, "rotationCurveInterval", 2f, "rotationAmount", 20f);
		GameObject fighter = Foe<FighterBehaviour>("Fighter", 500, 150, 18, 2.5f, "Cannon,Spread", "movementFrequency", 1f, "movementCurve", sine, "barrelRollInterval", 3f);
		Build.Set(fighter.GetComponent<FighterBehaviour>(), "evasionTrigger", Child(fighter, "Evasion", Vector3.zero, 8f).GetComponent<Collider2D>());
		GameObject small = Foe<AsteroidBehaviour>("Asteroid Small", 200, 50, 10, 2, "");
		Build.Set(small.GetComponent<EnemyHealthManager>(), "deathExplosionType", EnemyHealthManager.ExplosionType.Asteroid);
		GameObject large = Foe<AsteroidBehaviour>("Asteroid Large", 400, 150, 8, 4, "", "piecePrefab", small, "scaleByPieceCount", true);
		Build.Set(large.GetComponent<EnemyHealthManager>(), "deathExplosionType", EnemyHealthManager.ExplosionType.Asteroid);
		Foe<IceBallBehaviour>("Ice Ball", 400, 150, 14, 3, "", "accelerationCurve", ease, "piecePrefab", small, "scaleByPieceCount", true);
		Foe<RemoraBehaviour>("Remora", 400, 100, 12, 2, "Cannon");
		GameObject oldMola = Foe<OldMolaBehaviour>("Old Mola", 600, 150, 8, 3, "Torpedo", "molaChance", 0.3f);
		Animate(Part(oldMola, "ModelPivot").gameObject, new[] { "firing:Fire" });
		Part(oldMola, "ModelPivot").gameObject.AddComponent<OldMolaAnimationManager>();
		GameObject kobold = Foe<KoboldBehaviour>("Kobold", 400, 100, 14, 2, "Cannon", "movementFrequency", 2f, "movementCurve", sine, "rotationCurve", sine);
		kobold.AddComponent<FormationUnit>();

		Foe<BomberBehaviour>("Bomber", 800, 200, 10, 3, "Cannon,Missile");
		Foe<BomberBehaviour>("Mola Bomber", 800, 250, 10, 3, "Cannon,Torpedo", "carpetBombMola", true);
		GameObject anchor = Foe<AnchorClassBehaviour>("Anchor Class", 900, 200, 8, 3, "Chaingun", "movementCurve", sine, "movementFrequency", 3f, "amplitude", 1f);
		Animate(Part(anchor, "ModelPivot/Model").gameObject, new[] { "firing" });
		// Its "firing" animation fires weapon system 0 by an event to the behaviour (EnemyBehaviour.FireWeapon); it moves by xMovement in both states,
		// as the firing trigger comes as often as the state lasts.
		GameObject ortho = Foe<OrthocerasBehaviour>("Orthoceras", 1500, 300, 6, 4, "Spread");
		AnimationCurve orthoSway = Sine(2f);
		AnimatorState orthoFiring = Animate(ortho, new[] { "firing:FireWeapon" }, "xMovement", orthoSway).runtimeAnimatorController.states[1];
		orthoFiring.eventParameters["FireWeapon"] = 0;
		orthoFiring.curves["xMovement"] = orthoSway;
		Build.Add<GridFormation>(ortho, "rows", 2, "columns", 2, "FormationSpacing", new Vector2(6, 6), "FormationOffset", new Vector2(-8, 0));
		GameObject interceptor = Foe<InterceptorDroneBehaviour>("Interceptor Drone", 600, 150, 16, 2, "Chaingun", "rotationSpeed", 90f);
		interceptor.GetComponent<EnemyHealthManager>().deathAnimationDuration = 1f;
		Foe<MobileFortificationBehaviour>("Mobile Fortification", 2000, 400, 4, 5, "Cannon,Missile,Spread");
		Foe<RocketBehaviour>("Rocket", 150, 50, 20, 1.5f, "");
		GameObject flatfish = Foe<FlatfishBehaviour>("Flatfish", 500, 120, 12, 2.5f, "Cannon");
		flatfish.AddComponent<FormationUnit>();
		Foe<IceMeteorBehaviour>("Ice Meteor", 300, 100, 12, 2.5f, "", "damage", new Damage(150, PlayerType.Enemy, DamageType.AoE, false, Vector3.zero), "explosionSoundBank", "enemy_explosion_medium",
			"mainEffectColour", new Color(0.6f, 0.8f, 1f), "secondaryEffectColour", Color.white);
		GameObject turret = Foe<TurretAsteroidBehaviour>("Turret Asteroid", 800, 250, 6, 4, "Cannon,Missile");
		Build.Set(turret.GetComponent<TurretAsteroidBehaviour>(), "turrets", new List<Renderer> { Child(turret, "Turret", new Vector3(0, 3, 0)).AddComponent<MeshRenderer>() },
			"missilePod", Child(turret, "Missile Pod", new Vector3(0, -3, 0)).AddComponent<MeshRenderer>());
		GameObject invader = Foe<GalaxyInvaderBehaviour>("Galaxy Invader", 400, 100, 10, 2, "Cannon");
		invader.AddComponent<FormationUnit>();
		GameObject scrap = Foe<ScrapyardScrapBehaviour>("Scrapyard Scrap", 1, 0, 6, 3, "", "useMovementCurve", false, "movementValues", new Vector2(1, 0), "weaponSystemsToUse", new int[0],
			"rotationSpeedRange", new Range(30, 90));
		GameObject[] debris = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			debris[i] = Child(scrap, "Debris " + i, Vector3.zero);
			Build.Add<CircleCollider2D>(debris[i], "radius", 2f + i);
			debris[i].layer = LayerMask.NameToLayer("CollidingObjects");
			debris[i].SetActive(false);
		}
		Build.Set(scrap.GetComponent<ScrapyardScrapBehaviour>(), "debrisObjects", debris);

		GameObject beamer = Foe<BeamerBehaviour>("Beamer", 1200, 300, 8, 3, "Beam", "movementCurve", fade, "firingDuration", 3f, "cooldownDuration", 2f);
		Foe<DiscBehaviour>("Disc", 1500, 300, 8, 2.5f, "Cannon,Spread", "movementCurve", Build.Curve(0, 1, 3, 0), "amplitude", 4f);
		Foe<BeamRocketBehaviour>("Beam Rocket", 800, 200, 6, 2, "Beam", "warpPositionSequence", new[] { 0.8f, 0.2f, 0.5f });
		Foe<MechanicalPulserBehaviour>("Mechanical Pulser", 1200, 250, 6, 3, "Spread", "moveAndRotateCurve", ease);
		GameObject bomberA = Foe<AssaultBomberBehaviour>("Assault Bomber", 1500, 300, 8, 3.5f, "Cannon,Melee");
		Build.Add<EnemyMeleeDestroyer>(Child(bomberA, "Melee Zone", Vector3.zero, 10f));
		GameObject crab = Foe<OrganicCrabBeetleBehaviour>("Organic Crab Beetle", 1000, 250, 8, 3, "Spread", "dashCurve", ease);
		Child(crab, "Sight", Vector3.zero, 20f);
		crab.GetComponent<EnemyHealthManager>().deathExplosionSize = 1f;
		GameObject cyst = Foe<OrganicCystClumpBehaviour>("Organic Cyst Clump", 800, 200, 6, 3, "Spread", "weaponSystemsToUse", new int[0], "movementValues", new Vector2(1, 0),
			"burstCurve", Build.Curve(0, 1, 0.5f, 1.5f, 0.6f, 0.2f));
		Set<OrganicCystClumpBehaviour>(cyst, "spores", new List<ModelPivot> { Child(cyst, "Spore", new Vector3(0, 2, 0)).AddComponent<ModelPivot>() });
		Child(cyst, "Proximity", Vector3.zero, 4f);
		Spore("Organic Spore", false);
		Spore("Organic Leech", true);

		GameObject heph = Foe<HephaestusBehaviour>("Hephaestus", 3000, 600, 6, 5, "Cannon,Missile,Beam", "glowGradient", Tint());
		GameObject glow = Child(heph, "Glow", Vector3.zero), glow2 = Child(heph, "Glow 2", Vector3.zero);
		glow.AddComponent<MeshFilter>().mesh = s_Box;
		Set<HephaestusBehaviour>(heph, "glow", glow.GetComponent<MeshFilter>(), "secondaryGlow", glow2.AddComponent<MeshRenderer>());
		glow.AddComponent<MeshRenderer>().enabled = false;
		glow2.GetComponent<MeshRenderer>().enabled = false;
		Spawner(heph, false, 4f, Minions("Hephaestus Escort", "Drone", 0, 0.8f, "", "Drone", 0.3f, 0.2f, ""));
		GameObject berserker = Foe<BerserkerDroneBehaviour>("Berserker Drone", 300, 100, 25, 2, "", "damage", new Damage(120, PlayerType.Enemy, DamageType.AoE, false, Vector3.zero), "accelerationCurve", ease,
			"PushDirection", Vector3.left, "explosionSoundBank", "enemy_explosion_medium", "mainEffectColour", Color.red, "secondaryEffectColour", Color.yellow);
		Set<BerserkerDroneBehaviour>(berserker, "laserSightStart", Child(berserker, "Laser Start", Vector3.zero).transform, "laserSightEnd", Child(berserker, "Laser End", Vector3.forward).transform);
		EnergyWall();
		GameObject beamWall = Foe<BeamWallBehaviour>("Beam Wall", 2000, 400, 6, 3, "Chaingun", "movementInterval", 2f, "movementCount", 3, "mainEffectColour", Color.red, "secondaryEffectColour", Color.yellow);
		Set<BeamWallBehaviour>(beamWall, "topBeamPoint", Child(beamWall, "Top", Vector3.up).transform, "bottomBeamPoint", Child(beamWall, "Bottom", Vector3.down).transform);
		Phalanx();
		GameObject segment = Foe<ProioxisBehaviour>("Proioxis Segment", 500, 100, 12, 2, "Cannon", "hasWeapons", true, "waveMovementPeriod", 30f, "waveMovementAmplitude", 1f, "rollAmount", 30f);
		Foe<ProioxisBehaviour>("Proioxis", 1500, 300, 12, 3, "Cannon", "piecePrefab", segment, "waveMovementPeriod", 30f, "waveMovementAmplitude", 1f, "rollAmount", 30f);
		Foe<OrganicWaveSpawnerBehaviour>("Organic Wave Spawner", 2000, 400, 8, 4, "", "sporePrefabs", new[] { EnemyPrefabs["Organic Spore"], EnemyPrefabs["Organic Leech"] });
		GameObject host = Foe<SporeHostBehaviour>("Spore Host", 3000, 500, 6, 5, "Cannon,Missile", "sporePrefabs", new[] { EnemyPrefabs["Organic Spore"] }, "spawnInterval", 3f, "spawnAmount", 4, "tiltCurve", sine, "wobbleCurve", bob);
		Set<SporeHostBehaviour>(host, "sporeSpawnLocation", Child(host, "Spore Spawn", new Vector3(0, -4, 0)).transform);
	}

	static T Set<T>(GameObject go, params object[] fields) where T : Component
	{
		return Build.Set(go.GetComponent<T>(), fields);
	}

	// A boss's (or big enemy's) own wave spawner.
	static OverrideWaveManager Spawner(GameObject go, bool lockWaves, float cycle, params EnemyWave[] waves)
	{
		OverrideWaveManager spawner = Build.Add<OverrideWaveManager>(go, "lockWaveManager", lockWaves, "spawnCycleDuration", cycle, "waves", waves);
		spawner.enabled = go.GetComponent<HephaestusBehaviour>() == null && go.GetComponent<FlatfishSchoolBehaviour>() == null;
		return spawner;
	}

	// A spore: homes on a player and bursts (weapon 0) or leeches on touching one.
	static void Spore(string name, bool leech)
	{
		GameObject go = Foe<OrganicSporeBehaviour>(name, 150, 30, 10, 1.5f, "Spread", "damage", new Damage(10, PlayerType.Enemy, DamageType.General, false, Vector3.zero),
			"stickWithPlayerAndLeech", leech, "burstOrLeechCurve", Build.Curve(0, 1, 0.5f, 1.5f, 1f, 1f));
		go.AddComponent<FollowTransformWithoutParenting>().enabled = false;
		Set<OrganicSporeBehaviour>(go, "myCollider", go.GetComponent<Collider2D>(), "proximityTrigger", Child(go, "Proximity", Vector3.zero, 4f).GetComponent<CircleCollider2D>());
		go.GetComponent<EnemyHealthManager>().deathExplosionSize = 1f;
		Build.Set(go.GetComponent<EnemyHealthManager>(), "deathExplosionType", EnemyHealthManager.ExplosionType.Organic);
	}

	// The energy wall: an Indestructible wall (fading in and out by its Animation, a scrolling texture) between two corner pairs.
	static void EnergyWall()
	{
		GameObject go = Foe<EnergyWallBehaviour>("Energy Wall", 2500, 400, 4, 2, "Cannon", "wallStrength", 10000, "wallRechargeDuration", 10f, "hitSoundBank", "enemy_shield_hit");
		GameObject wall = Child(go, "Wall", Vector3.zero), box = Child(wall, "Barrier", Vector3.zero), scroll = Child(wall, "Surface", Vector3.zero);
		Build.Clips(wall, 0.5f, "energywall_fadein", "energywall_fadeout");
		box.layer = LayerMask.NameToLayer("CollidingObjects");
		Build.Add<BoxCollider2D>(box, "size", new Vector2(2, 30));
		Build.Add<Rigidbody2D>(box, "isKinematic", true, "gravityScale", 0f);
		box.AddComponent<Indestructible>();
		scroll.AddComponent<MeshRenderer>();
		scroll.AddComponent<UVScroll>();
		Set<EnergyWallBehaviour>(go, "weakpoint", Part(go, "ModelPivot"), "wall", wall.transform, "topCorners", Child(go, "Top Corners", new Vector3(0, 15, 0)).transform,
			"bottomCorners", Child(go, "Bottom Corners", new Vector3(0, -15, 0)).transform);
	}

	// The phalanx (opens to fire its beam, closing makes it invulnerable again) and the formation that brings eight of them to the screen's edges.
	static void Phalanx()
	{
		GameObject go = Foe<PhalanxBehaviour>("Phalanx", 1500, 300, 6, 3, "Beam", "beamBroadcastCurve", Build.Curve(0, 0, 1, 1));
		GameObject pivot = Part(go, "ModelPivot").gameObject;
		Animate(pivot, new[] { "open:Open", "fire:Close" }, "xMovement", Sine(0.5f));
		pivot.AddComponent<PhalanxAnimationManager>();
		go.AddComponent<IndestructabilityManager>();
		Set<PhalanxBehaviour>(go, "weaponMount", Part(go, "Mount 0"));
		Child(Part(go, "Mount 0").gameObject, "Beam End", Vector3.forward * 60f);
		GameObject formation = Foe<PhalanxFormationBehaviour>("Phalanx Formation", 3000, 500, 6, 4, "", "phalanxPrefab", go);
		Set<PhalanxFormationBehaviour>(formation, "lookAtTransform", Child(formation, "Center", Vector3.zero).transform);
	}

	// The centre-pieces and bosses, each with its own wave spawner (its minions), and their boss waves by gauntlet stage.
	static void Bosses()
	{
		AnimationCurve ease = Build.Curve(0, 0, 1, 1), bell = Build.Curve(0, 0, 0.5f, 1, 1, 0);

		GameObject mola = Foe<MolaBehaviour>("Mola", 20000, 5000, 10, 8, "Torpedo,Spread,Melee,Torpedo", "lungeCurve", bell, "rollCurve", ease, "rotationAngle", 30f, "rotationCurve", bell);
		Animate(Part(mola, "ModelPivot").gameObject, new[] { "torpedos:Fire" });
		Part(mola, "ModelPivot").gameObject.AddComponent<MolaAnimationManager>();
		Build.Add<EnemyMeleeDestroyer>(Child(mola, "Melee Zone", Vector3.zero, 14f));
		Spawner(mola, true, 6f, Minions("Mola Minions", "Old Mola", 0, 0.2f, "", "Remora", 1, 0.8f, ""));

		GameObject bigass = Foe<BigassAsteroidBehaviour>("Bigass Asteroid", 30000, 5000, 6, 12, "", "asteroidPrefab", EnemyPrefabs["Asteroid Small"], "asteroidSpawnHealthInterval", 5000f);
		Build.Set(bigass.GetComponent<EnemyHealthManager>(), "deathExplosionType", EnemyHealthManager.ExplosionType.Asteroid);
		Spawner(bigass, true, 6f, Minions("Asteroid Shower", "Asteroid Large", 0, 0.8f, "", "Asteroid Large", 1, 0.2f, ""));
		GameObject junior = Foe<BigassAsteroidBehaviour>("Bigass Asteroid Junior", 20000, 4000, 6, 10, "", "asteroidPrefab", EnemyPrefabs["Asteroid Small"], "isJunior", true);
		Spawner(junior, false, 5f, Minions("Junior Turret Asteroids", "Turret Asteroid", 0, 0.3f, "", "Turret Asteroid", 1, 0.7f, "")).enabled = false;

		GameObject school = Foe<FlatfishSchoolBehaviour>("Flatfish School", 12000, 3000, 10, 6, "Cannon");
		Build.Add<GridFormation>(Child(school, "Formation", Vector3.zero), "rows", 2, "columns", 3, "FormationSpacing", new Vector2(6, 6), "FormationOffset", new Vector2(-10, 0));
		Spawner(school, true, 3f, Minions("School", "Flatfish", 0, 0.3f, "", "Flatfish", 0.3f, 0.7f, "", "Flatfish", 0.6f, 0.5f, ""));

		GameObject manta = Foe<MantaBehaviour>("Manta", 25000, 6000, 8, 9, "Cannon,Cannon,Beam@", "flatfishPrefab", EnemyPrefabs["Flatfish"]);
		Build.Add<GridFormation>(manta, "rows", 2, "columns", 3, "FormationSpacing", new Vector2(6, 6), "FormationOffset", new Vector2(-14, 0));
		AnimatorState hatch = Animate(Part(manta, "ModelPivot").gameObject, new[] { "?hatch", "?tail_up" }).runtimeAnimatorController.states[1];
		hatch.behaviours.Add(new MantaSpawnsRemoras { remoraPrefab = EnemyPrefabs["Flatfish"] });
		for (int i = 0; i < 2; i++)
			Build.Add<BoneTurret>(Part(manta, "Mount " + i).gameObject, "weaponSystemNumber", i, "trackingCone", new Range(-60, 60));
		Set<MantaBehaviour>(manta, "tailMount", Part(manta, "Mount 2").GetComponent<TrackingWeaponMount>());
		Spawner(manta, true, 6f, Minions("Manta Minions", "Remora", 0, 0.2f, "", "Remora", 0.5f, 0.8f, ""));

		GameObject invaders = Foe<GalaxyInvadersBehaviour>("Galaxy Invaders", 1, 6000, 4, 4, "", "invaderPrefab", EnemyPrefabs["Galaxy Invader"].GetComponent<GalaxyInvaderBehaviour>(), "closingStep", 10f);
		Build.Add<GridFormation>(invaders, "rows", 3, "columns", 4, "FormationSpacing", new Vector2(6, 6), "FormationOffset", new Vector2(-4, 0));
		Spawner(invaders, true, 8f, Minions("Stray Invaders", "Galaxy Invader", 0, 0.9f, ""));

		GameObject scrapper = Foe<ScrapperBehaviour>("Scrapper", 25000, 6000, 6, 9, "Cannon,Spread,Melee,Missile");
		Swayer[] swayers = { Child(scrapper, "Arm Top", new Vector3(0, 5, 0)).AddComponent<Swayer>(), Child(scrapper, "Arm Bottom", new Vector3(0, -5, 0)).AddComponent<Swayer>() };
		Set<ScrapperBehaviour>(scrapper, "phase1Swayers", swayers);
		Spawner(scrapper, true, 5f, Minions("Scrap Field", "Scrapyard Scrap", 0, 0.2f, "", "Scrapyard Scrap", 1, 0.8f, ""));

		GameObject caridea = Foe<CarideaBehaviour>("Caridea", 30000, 7000, 10, 9, "Spread,Missile,Beam", "chargeCurve", bell, "pullCurve", ease,
			"clawDamage", new Damage(80, PlayerType.Enemy, DamageType.Melee, false, Vector3.zero), "suckingSystems", new ParticleSystem[0]);
		Animate(Part(caridea, "ModelPivot").gameObject, new[] { "?hatch", "?chargestate", "chargetailflap" });
		Build.Add<EnemyMeleeDestroyer>(Child(caridea, "Melee Zone", Vector3.zero, 14f));
		GameObject hatchBox = Child(caridea, "Hatch", new Vector3(0, 0, 2));
		hatchBox.layer = LayerMask.NameToLayer("Enemies");
		Build.Add<CircleCollider2D>(hatchBox, "radius", 3f);
		Build.Add<RelayHealthManager>(hatchBox, "relayTarget", caridea.GetComponent<EnemyHealthManager>(), "onlyRelayDamage", true, "maxHealth", 1000);
		Spawner(caridea, true, 6f, Minions("Caridea Minions", "Remora", 0, 0.3f, "", "Flatfish", 0.5f, 0.7f, ""));

		GameObject cruiser = Foe<BattlecruiserBehaviour>("Battlecruiser", 35000, 8000, 4, 10, "Cannon,Beam,Chaingun@,Chaingun@");
		List<TrackingWeaponMount>[] cannons = { new List<TrackingWeaponMount>(), new List<TrackingWeaponMount>() };
		for (int i = 2; i < 4; i++)
		{
			GameObject mount = Part(cruiser, "Mount " + i).gameObject;
			mount.transform.localPosition = new Vector3(0, i == 2 ? 6 : -6, 0);
			cannons[i - 2].Add(mount.GetComponent<TrackingWeaponMount>());
		}
		Set<BattlecruiserBehaviour>(cruiser, "topCannons", cannons[0], "bottomCannons", cannons[1]);
		Spawner(cruiser, true, 6f, Minions("Cruiser Escort", "Fighter", 0, 0.2f, "", "Fighter", 0.5f, 0.8f, ""));

		GameObject queen = Foe<HiveQueenBehaviour>("Hive Queen", 35000, 8000, 6, 10, "Spread,Melee,Beam,Missile@", "spawnInterval", 1f, "sporePrefabs", new[] { EnemyPrefabs["Organic Spore"], EnemyPrefabs["Organic Leech"] },
			"clawDamage", new Damage(80, PlayerType.Enemy, DamageType.Melee, false, Vector3.zero), "slashDamage", new Damage(120, PlayerType.Enemy, DamageType.Melee, false, Vector3.zero));
		Animate(Part(queen, "ModelPivot").gameObject, new[] { "!trigger_cancelHealing", "!death", "!laserFromBelow", "?healing", "?slashing" });
		Build.Add<EnemyMeleeDestroyer>(Child(queen, "Melee Zone", Vector3.zero, 14f));
		Set<HiveQueenBehaviour>(queen, "spawnLocations", new[] { Child(queen, "Spawn Top", new Vector3(0, 6, 0)).transform, Child(queen, "Spawn Bottom", new Vector3(0, -6, 0)).transform },
			"laserPivot", Child(queen, "Laser Pivot", Vector3.zero).AddComponent<ModelPivot>(), "healingVfxParent", Child(queen, "Healing", Vector3.zero).transform,
			"trackingMount", Part(queen, "Mount 3").GetComponent<TrackingWeaponMount>());
		Spawner(queen, true, 6f, Minions("Hive", "Organic Spore", 0, 0.2f, "", "Organic Spore", 0.4f, 0.8f, ""));

		GameObject terminus = Foe<TerminusBehaviour>("Terminus", 30000, 8000, 6, 8, "Beam-,Spread,Chaingun", "xSpeedCurve", bell, "shields", 5000f, "shieldRegenSpeed", 5f, "spawnCycleRange", new Range(2, 6));
		Shield(terminus);
		Build.Add<CircleFormation>(terminus);
		GameObject tower = Child(terminus, "Turret", Vector3.zero);
		Part(terminus, "Mount 0").SetParent(tower.transform, false);
		Build.Add<EnemyWeaponMount>(Part(tower, "Mount 0").gameObject, "weaponSystemNumber", 0);
		Build.Add<TerminusTurret>(tower, "weaponSystemNumber", 0);
		Spawner(terminus, true, 4f, Minions("Terminus Guard", "Kobold", 0, 0.2f, "", "Kobold", 0.3f, 0.8f, "", "Kobold", 0.6f, 0.5f, ""));

		GameObject skeld = Foe<SkeldBehaviour>("Skeld", 35000, 9000, 6, 10, "Cannon,Melee,Missile,Spread", "dronePrefab", EnemyPrefabs["Berserker Drone"],
			"fanCannonRotationCurve", Sine(), "fanCannonEnragedCurve", Sine());
		Animate(Part(skeld, "ModelPivot").gameObject, new[] { "?hatch" });
		Build.Add<EnemyMeleeDestroyer>(Child(skeld, "Melee Zone", Vector3.zero, 14f));
		GameObject fan = Child(skeld, "Fan Cannon", Vector3.zero);
		Part(skeld, "Mount 3").SetParent(fan.transform, false);
		Set<SkeldBehaviour>(skeld, "topSpawnLocation", Child(skeld, "Top Spawn", new Vector3(0, 8, 0)).transform, "topHatch", Child(skeld, "Top Hatch", new Vector3(0, 6, 0)).transform,
			"bottomSpawnLocation", Child(skeld, "Bottom Spawn", new Vector3(0, -8, 0)).transform, "bottomHatch", Child(skeld, "Bottom Hatch", new Vector3(0, -6, 0)).transform,
			"fanCannons", new List<ModelPivot> { fan.AddComponent<ModelPivot>() });
		Spawner(skeld, true, 6f, Minions("Skeld Drones", "Berserker Drone", 0, 0.3f, "", "Berserker Drone", 0.5f, 0.7f, ""));

		GameObject factory = Foe<RobotFactoryPowerSourceBehaviour>("Robot Factory Power Source", 40000, 10000, 0, 8, "Spread,Chaingun,Cannon,Beam", "shields", 8000f, "phalanxPrefab", EnemyPrefabs["Phalanx"]);
		Shield(factory);
		Build.Add<CircleFormation>(factory);
		Set<RobotFactoryPowerSourceBehaviour>(factory, "lookAtTransform", Child(factory, "Center", Vector3.zero).transform);
		Spawner(factory, true, 6f, Minions("Factory Line", "Mechanical Pulser", 0, 0.2f, "", "Mechanical Pulser", 1, 0.8f, ""));

		string guns = "Cannon,Missile,Spread";
		for (int i = 3; i < 10; i++)
			guns += ",Cannon";
		GameObject achilles = Foe<AchillesBehaviour>("Achilles", 40000, 10000, 10, 9, guns, "entryPhaseMovementCurve", ease, "entryPhaseRotationCurve", bell,
			"entryPhasePositions", new[] { new Vector2(30, 15), new Vector2(30, -15), new Vector2(20, 0), new Vector2(40, 0) }, "turretsPhaseRotationCurve", bell, "spinPhaseMoveForthCurve", ease,
			"spinPhaseMoveBackCurve", ease, "spinPhaseRotationCurve", ease, "spinPhasePosition", new Vector2(-10, 0), "missilePhaseMovementCurve", bell, "actionFlipCurve", ease,
			"stunFlipCurve", ease, "stunRecoveryCurve", ease, "lights", new Light[0]);
		Set<AchillesBehaviour>(achilles, "flippingCore", Child(achilles, "Core", Vector3.zero).transform);
		Spawner(achilles, true, 6f, Minions("Achilles Escort", "Interceptor Drone", 0, 0.2f, "", "Interceptor Drone", 0.5f, 0.8f, ""));

		GameObject final = Foe<FinalBossBehaviour>("Final Boss", 50000, 20000, 4, 12, "Cannon,Chaingun,Beam,Spread,Missile,Beam,Spread,Spread", "beamBroadcastCurve", ease, "decelerationCurve", bell,
			"accelerationCurve", ease, "playlistName", "Final Boss", "showHealthBar", false);
		GameObject bank = Child(final, "Weapon Bank", Vector3.zero);
		Build.Add<Rotator>(bank, "rotationSpeed", 0f, "rotationAxis", Vector3.forward);
		Animate(Child(final, "Rig", Vector3.zero), new[] { "!Phase2Start", "!Explode", "!Charge", "!Beam", "!Laugh", "!Idle", "?Ultimate" }).gameObject.AddComponent<FinalBossRigManager>();
		Transform[] beams = { Child(final, "Beam Top", new Vector3(0, 6, 0)).transform, Child(final, "Beam Bottom", new Vector3(0, -6, 0)).transform, Child(final, "Chest", Vector3.zero).transform };
		foreach (Transform beam in beams)
			Child(beam.gameObject, "Beam End", Vector3.forward * 60f);
		Set<FinalBossBehaviour>(final, "mainWeaponBank", bank.transform, "beamOrigins", new[] { beams[0], beams[1] }, "chestBeamOrigin", beams[2]);
		Spawner(final, true, 6f, Minions("Final Guard", "Drone", 0, 0.2f, "", "Drone", 0.5f, 0.8f, ""));

		GameObject npc = Foe<HaltijaNPCBehaviour>("Haltija NPC", 0, 0, 4, 3, "", "showHealthBar", false);
		npc.GetComponent<EnemyHealthManager>().IsUnkillable = true;
		Build.Set(Minions("Card Shop NPC", npc, 0, 0.5f, ""), "yRange", new Range(0, 1));
	}

	// The Terminus shield: an Indestructible (own body, CollidingObjects) soaking damage until it drops.
	static void Shield(GameObject boss)
	{
		GameObject shield = Child(boss, "Shield", Vector3.zero);
		shield.layer = LayerMask.NameToLayer("CollidingObjects");
		Build.Add<CircleCollider2D>(shield, "radius", boss.GetComponent<CircleCollider2D>().radius * 1.5f);
		Build.Add<Rigidbody2D>(shield, "isKinematic", true, "gravityScale", 0f);
		shield.AddComponent<Indestructible>();
		shield.AddComponent<TerminusShield>();
	}

	// The procedural boss builder's parts (Resources "Bosses/..."), the BossManager that puts them together (EnemyPrefabs["Boss Manager"]:
	// instantiate it to call BossManager.Instance.CreateBoss) and a hull to build on (EnemyPrefabs["Procedural Boss"]): its turrets fire
	// weapon systems 0 (basic), 1 (special) and 2 (fixed).
	static BossQuadrant[] BossParts()
	{
		GameObject manager = Engine.Prefab("Boss Manager");
		BossQuadrant[] quadrants = new BossQuadrant[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject quadrant = Engine.Prefab("Quadrant " + (BossPosition)i);
			quadrant.AddComponent<MeshFilter>().mesh = s_Box;
			quadrant.AddComponent<MeshRenderer>();
			quadrants[i] = Build.Add<BossQuadrant>(quadrant, "position", (BossPosition)i);
		}
		Mesh[] meshes = { s_Box };
		Build.Add<BossManager>(manager, "topWingMeshes", meshes, "bottomWingMeshes", meshes, "engineMeshes", meshes, "frontUpperMeshes", new[] { s_Box, s_Box },
			"rearUpperMeshes", new[] { s_Box, s_Box }, "frontLowerMeshes", new[] { s_Box, s_Box }, "rearLowerMeshes", new[] { s_Box, s_Box }, "bossShipTextures", new Texture[] { new Texture(), new Texture() },
			"bossShipQuadrants", quadrants);
		EnemyPrefabs["Boss Manager"] = manager;

		GameObject core = Engine.Prefab("Core");
		for (int i = 0; i < 4; i++)
			BossPoint<BossHardpoint>(core, "Hardpoint " + i, new Vector3(i < 2 ? 4 : -4, i % 2 == 0 ? 4 : -4, 0));
		for (int i = 0; i < 3; i++)
			BossPoint<BossTurretPoint>(core, "Turret Point " + i, new Vector3(4 - 4 * i, 0, 0));
		BossPoint<BossSidePoint>(core, "Engine", new Vector3(8, 0, 0));
		Build.Set(BossPoint<BossSidePoint>(core, "Side Gun", new Vector3(-8, 0, 0)), "type", BossSidePoint.Type.Gun);
		Build.Add<BossCore>(core, "hardpointCount", 4);
		Resources.Register("Bosses/Cores/Core", core);
		for (int i = 0; i < 2; i++)
		{
			GameObject piece = Engine.Prefab(i == 0 ? "Top Piece" : "Bottom Piece");
			BossPoint<BossTurretPoint>(piece, "Turret Point", new Vector3(0, i == 0 ? 3 : -3, 0));
			BossPoint<BossHardpoint>(piece, "Hardpoint", new Vector3(0, i == 0 ? 6 : -6, 0));
			Build.Add<BossDecoration>(BossPoint<MeshRenderer>(piece, "Decoration", Vector3.zero).gameObject, "meshes", meshes);
			piece.AddComponent<BossPiece>();
			Resources.Register(i == 0 ? "Bosses/Top Pieces/Top Piece" : "Bosses/Bottom Pieces/Bottom Piece", piece);
		}
		string[] kinds = { "Basic Turrets/Turret", "Special Turrets/Missile Turret", "Fixed Turrets/Fixed Gun" };
		for (int i = 0; i < 3; i++)
		{
			GameObject turret = Engine.Prefab(kinds[i].Split('/')[1]);
			GameObject barrel = Build.Obj("Barrel", turret);
			turret.AddComponent<BossTurret>();
			Build.Add<BossWeaponMount>(barrel, "weaponSystemNumber", i);
			Resources.Register("Bosses/" + kinds[i], turret);
		}

		GameObject hull = Foe<SimpleEnemyBehaviour>("Procedural Boss", 20000, 5000, 2, 8, "Cannon-,Missile-,Chaingun-", "weaponSystemsToUse", new[] { 0, 1, 2 }, "movementValues", Vector2.zero);
		hull.AddComponent<BossHull>();
		return quadrants;
	}

	// A blank part point: a mesh (a hardpoint's and a side point's renderer start hidden) and the point's component.
	static T BossPoint<T>(GameObject parent, string name, Vector3 position) where T : Component
	{
		GameObject go = Child(parent, name, position);
		go.AddComponent<MeshFilter>();
		if (typeof(T) != typeof(MeshRenderer))
			go.AddComponent<MeshRenderer>().enabled = typeof(T) == typeof(BossTurretPoint);
		return go.AddComponent<T>();
	}

	// The gauntlet's waves in the order of difficulty (the stage each first comes in), boss waves every third stage.
	static void Waves()
	{
		Wave("Haltija Trio", 1, 2f, 0, "Haltija", 0, 0.3f, "", "Haltija", 0.4f, 0.5f, "", "Haltija", 0.8f, 0.7f, "");
		Wave("Drone Interceptors", 1, 2f, 1, "Drone Interceptor", 0, 0.25f, "", "Drone Interceptor", 0.3f, 0.75f, "");
		Wave("Drones", 1, 2f, 0, "Drone", 0, 0.2f, "", "Drone", 0.5f, 0.5f, "", "Drone", 1, 0.8f, "");
		Wave("Fighters", 1, 2f, 0, "Fighter", 0, 0.3f, "", "Fighter", 0.5f, 0.7f, "", "Fighter", 1.5f, 0, "Dive Top");
		Wave("Asteroids", 1, 2f, 1, "Asteroid Large", 0, 0.3f, "", "Asteroid Small", 0.5f, 0.8f, "", "Asteroid Large", 1, 0.6f, "");
		Wave("Ice Balls", 1, 2f, 0, "Ice Ball", 0, 0.7f, "", "Ice Ball", 1, 0.3f, "");
		Wave("Remoras", 1, 2f, 0, "Remora", 0, 0.4f, "", "Remora", 0.3f, 0.6f, "", "Remora", 0.6f, 0, "Zigzag");
		Wave("Old Mola", 1, 2f, 0, "Old Mola", 0, 0.5f, "");
		Wave("Kobolds", 1, 2f, 0, "Kobold", 0, 0.35f, "", "Kobold", 0.3f, 0.65f, "", "Kobold", 0.6f, 0.5f, "");

		Wave("Bombers", 2, 2f, 0, "Bomber", 0, 0.3f, "", "Bomber", 1, 0.7f, "");
		Wave("Mola Bombers", 2, 2f, 0, "Mola Bomber", 0, 0.25f, "", "Mola Bomber", 0.5f, 0.35f, "");
		Wave("Anchor Class", 2, 2f, 0, "Anchor Class", 0, 0.3f, "", "Anchor Class", 0.5f, 0.7f, "");
		Wave("Orthoceras Escort", 2, 2f, 0, "Orthoceras", 0, 0.5f, "", "Kobold", 1, 0.2f, "", "Flatfish", 1.5f, 0.8f, "", "Galaxy Invader", 2, 0.5f, "");
		Wave("Interceptor Loop", 2, 2f, 0, "Interceptor Drone", 0, 0, "Loop", "Interceptor Drone", 0.6f, 0, "Loop", "Interceptor Drone", 1.2f, 0, "Loop");
		Wave("Mobile Fortification", 2, 2f, 0, "Mobile Fortification", 0, 0.5f, "");
		Wave("Rockets", 2, 2f, 0, "Rocket", 0, 0.2f, "", "Rocket", 0.2f, 0.5f, "", "Rocket", 0.4f, 0.8f, "");
		Wave("Flatfish", 2, 2f, 0, "Flatfish", 0, 0.3f, "", "Flatfish", 0.4f, 0.6f, "", "Flatfish", 0.8f, 0, "Dive Bottom");
		Wave("Ice Meteors", 2, 2f, 1, "Ice Meteor", 0, 0.8f, "Dive Top", "Ice Meteor", 0.5f, 0.2f, "Dive Bottom");
		Wave("Turret Asteroids", 2, 2f, 0, "Turret Asteroid", 0, 0.3f, "", "Turret Asteroid", 1, 0.7f, "");
		Wave("Galaxy Invader Scouts", 2, 2f, 0, "Galaxy Invader", 0, 0.4f, "", "Galaxy Invader", 0.5f, 0.6f, "");
		Wave("Scrapyard", 2, 2f, 0, "Scrapyard Scrap", 0, 0.3f, "", "Scrapyard Scrap", 0.7f, 0.75f, "", "Drone", 1, 0.5f, "");

		Wave("Beamers", 4, 2f, 0, "Beamer", 0, 0.8f, "", "Beamer", 0.5f, 0.2f, "");
		Wave("Discs", 4, 2f, 0, "Disc", 0, 0.75f, "", "Disc", 0.5f, 0.25f, "");
		Wave("Beam Rockets", 4, 2f, 0, "Beam Rocket", 0, 0.8f, "", "Beam Rocket", 0.3f, 0.2f, "");
		Wave("Mechanical Pulsers", 4, 2f, 0, "Mechanical Pulser", 0, 0.3f, "", "Mechanical Pulser", 0.5f, 0.7f, "");
		Wave("Assault Bombers", 4, 2f, 0, "Assault Bomber", 0, 0.5f, "");
		Wave("Crab Beetles", 4, 2f, 0, "Organic Crab Beetle", 0, 0.3f, "", "Organic Crab Beetle", 0.5f, 0.7f, "");
		Wave("Cyst Clumps", 4, 2f, 0, "Organic Cyst Clump", 0, 0.4f, "", "Organic Cyst Clump", 0.6f, 0.6f, "");
		Wave("Spores", 4, 2f, 0, "Organic Spore", 0, 0.3f, "", "Organic Leech", 0.5f, 0.7f, "", "Organic Spore", 1, 0.5f, "");

		Wave("Hephaestus", 5, 2f, 0, "Hephaestus", 0, 0.5f, "");
		Wave("Berserker Drones", 5, 2f, 0, "Berserker Drone", 0, 0.3f, "", "Berserker Drone", 0.4f, 0.7f, "", "Berserker Drone", 0.8f, 0.5f, "");
		Wave("Energy Wall", 5, 2f, 0, "Energy Wall", 0, 0.5f, "", "Drone", 1, 0.3f, "", "Drone", 1.3f, 0.7f, "");
		// The beam wall shuttles 30 to the right and back: it comes in far enough from the edge to stay on screen.
		Wave("Beam Wall", 5, 2f, 0, "Beam Wall", 0, 0.5f, "").GetComponent<SpawnPoint>().xPosition = 0.75f;
		Wave("Phalanx", 5, 2f, 0, "Phalanx", 0, 0.3f, "", "Phalanx", 0.5f, 0.7f, "");
		Wave("Phalanx Formation", 6, 2f, 0, "Phalanx Formation", 0, 0.5f, "");
		Wave("Proioxis", 5, 2f, 0, "Proioxis", 0, 0.6f, "");
		Wave("Organic Wave Spawner", 5, 2f, 0, "Organic Wave Spawner", 0, 0.9f, "");
		Wave("Spore Host", 5, 2f, 0, "Spore Host", 0, 0.5f, "");

		BossWave("Bigass Asteroid Junior", 6);
		BossWave("Scrapper", 6);
		BossWave("Bigass Asteroid", 3);
		BossWave("Flatfish School", 3);
		BossWave("Mola", 3);
		BossWave("Manta", 6);
		BossWave("Terminus", 12);
		BossWave("Battlecruiser", 9);
		BossWave("Robot Factory Power Source", 15);
		BossWave("Skeld", 12);
		BossWave("Caridea", 9);
		BossWave("Hive Queen", 12);
		BossWave("Galaxy Invaders", 6);
		BossWave("Achilles", 15);
		// The Final Boss's 120 s timer ends in a white-out and locked input (FinalBossBehaviour, BossPhaseBehaviour) that only the campaign
		// moves on from: it comes in the campaign's last level (Campaign.cs), not in the gauntlet.
		Build.Set(Wave("Final Boss", 1, 2f, 0, "Final Boss", 0f, 0.5f, ""), "_useInGauntlet", false).waveType = WaveType.Boss;
	}
}
