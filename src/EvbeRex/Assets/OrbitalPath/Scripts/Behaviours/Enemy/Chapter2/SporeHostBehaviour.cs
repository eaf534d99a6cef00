/*
 * Enemy that wobbles across the screen and fires its main weapon while releasing bursts of spores.
 * A loop started in setup alternates waiting, tilting and spawning spore bursts. Once the host has
 * crossed x = 0, it finishes the current burst and then swaps its main weapon for the spin rocket.
 */
using System.Collections;
using UnityEngine;

public partial class SporeHostBehaviour : EnemyBehaviour
{
	#region Variables
	bool overHalfWay;

	OrganicSporeBehaviour spawnedSpore;

	[SerializeField]
	GameObject[] sporePrefabs = null;

	[SerializeField]
	Transform sporeSpawnLocation = null;

	[SerializeField]
	float spawnInterval = 2.0f;
	[SerializeField]
	int spawnAmount = 6;

	[SerializeField]
	AnimationCurve tiltCurve = null;
	[SerializeField]
	AnimationCurve wobbleCurve = null;
	#endregion Variables


	#region Functions
	protected override void OnSpawn()
	{
		base.OnSpawn();

		// This flag is reset on each spawn, so a pooled host runs its spawn loop again.
		overHalfWay = false;
	}

	protected override void OnSetup()
	{
		base.OnSetup();

		weaponManager.StartWeaponSystem((int)WeaponSystem.AllWeaponSystems.Main);

		StartCoroutine(CheckHalfWayAndSpawn());
	}

	void OnDisable()
	{
	}

	void Update()
	{
		if (!isActive || movementManager.UsePathToMove || healthManager.IsDeadOrDying)
		{
			return;
		}

		// Dividing time by 10 slows how fast the curves are sampled. The wobble is negated for
		// vertical movement, and the tilt is scaled to at most 20 times the curve's value in roll.
		movementManager.Move(1.0f, -wobbleCurve.Evaluate(Time.time / 10));
		Pivot.Roll = tiltCurve.Evaluate(Time.time / 10) * 20;
	}

	IEnumerator SpawnSpores(float interval)
	{
		for (int i = 0; i < spawnAmount; ++i)
		{
			VisualManager.DoDirectionalVFX(sporeSpawnLocation.position, sporeSpawnLocation.forward, 1, Color.white, VisualManager.ID.TriStreak);

			spawnedSpore = Singleton<PoolManager>.Instance.Spawn(sporePrefabs[Random.Range(0, sporePrefabs.Length)], sporeSpawnLocation.position).GetComponent<OrganicSporeBehaviour>();
			// A local copy is captured because the callback runs after the move ends. By then the
			// shared field may already point to a later spore.
			OrganicSporeBehaviour spore = spawnedSpore;
			spawnedSpore.isActive = true;

			spawnedSpore.movementManager.MoveToAndRotate(sporeSpawnLocation.position + sporeSpawnLocation.forward * Random.Range(10.0f, 20.0f), 720, 1, Curves.Instance.distanceFalloffCurve, true, () =>
			{
				spore.Spawn(sporeSpawnLocation.forward, false);
			});

			yield return new WaitForSeconds(interval);
		}

		Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, 0.0f, 1.0f);
	}

	IEnumerator CheckHalfWayAndSpawn()
	{
		while (!overHalfWay && !healthManager.IsDeadOrDying)
		{
			// The host waits one second less than the interval so that the 1 s tilt ends on
			// schedule. With the defaults, it waits 1 s, tilts for 1 s, then spawns 6 spores 1 s
			// apart.
			yield return new WaitForSeconds(spawnInterval - 1.0f);

			Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, -15, 1);

			yield return new WaitForSeconds(1);

			// The check is made before the burst. A host that has just crossed still releases one
			// full burst before the loop exits.
			if (myTrans.position.x < 0)
			{
				overHalfWay = true;
			}

			yield return StartCoroutine(SpawnSpores(spawnInterval * 0.5f));
		}

		weaponManager.StopWeaponSystem((int)WeaponSystem.AllWeaponSystems.Main);
		weaponManager.StartWeaponSystem((int)AllWeaponSystems.SpinRocket);
	}
	#endregion Functions
}
