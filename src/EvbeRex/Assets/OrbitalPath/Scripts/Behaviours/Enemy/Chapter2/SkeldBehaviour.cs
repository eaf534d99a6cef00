/*
 * Drives a centerpiece boss whose attack phases depend on whether it is enraged. When calm it
 * fires homing plasma and sweeps its fan cannons. When enraged it calls in waves and makes a wider
 * fan sweep with a body tilt. In either state it opens its hatches and releases drones from pooled
 * prefabs. Awake caches the animator, the melee destroyer and the hatch rest rotations. OnEnable
 * restores those rotations and switches the wave manager off. The enrage hooks apply a fire-rate
 * multiplier and later clear it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class SkeldBehaviour : CenterPieceBehaviour
{
	#region Variables
	[SerializeField]
	GameObject dronePrefab = null;

	[SerializeField]
	Transform topSpawnLocation = null;
	[SerializeField]
	Transform topHatch = null;

	[SerializeField]
	Transform bottomSpawnLocation = null;
	[SerializeField]
	Transform bottomHatch = null;

	[SerializeField]
	float enrageFireRateMultiplier = 1.5f;
	[SerializeField]
	float droneSpawnInterval = 1.0f;

	[SerializeField]
	List<ModelPivot> fanCannons = new List<ModelPivot>();
	[SerializeField]
	AnimationCurve fanCannonRotationCurve = null;
	[SerializeField]
	AnimationCurve fanCannonEnragedCurve = null;

	MovementPulse movementPulse;

	// Hatch stuff
	Animator myAnimator;
	Quaternion topHatchOriginRotation;
	Quaternion bottomHatchOriginRotation;

	EnemyMeleeDestroyer meleeDestoryer;
	#endregion Variables


	#region Functions
	protected override void Awake()
	{
		base.Awake();

		// The third argument differs by phase, 0, 2 or 1 seconds, and the requirement flag limits
		// each phase to the calm state, the enraged state or both.
		attackPatterns = new CenterPieceBehaviour.CenterpiecePhase[]
		{
			new CenterpiecePhase(FireHomingPlasma, 4.0f, 0.0f, PhaseRequirement.Calm),
			new CenterpiecePhase(FireFanCannons, 4.0f, 2.0f, PhaseRequirement.Calm),

			new CenterpiecePhase(CallForMedic, 2.0f, 1.0f, PhaseRequirement.Enraged),
			new CenterpiecePhase(FireFanCannonsEnraged, 3.5f, 1.0f, PhaseRequirement.Enraged),

			new CenterpiecePhase(OpenHatchesAndSpawnDrones, 9.0f, 0.0f, PhaseRequirement.EnragedOrCalm),
		};

		myAnimator = GetComponentInChildren<Animator>();
		// These captured rotations are written back in OnEnable, so a pooled reuse starts with the
		// hatches at rest.
		topHatchOriginRotation = topHatch.localRotation;
		bottomHatchOriginRotation = bottomHatch.localRotation;

		meleeDestoryer = GetComponentInChildren<EnemyMeleeDestroyer>();
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		myAnimator.SetBool("hatch", false);

		movementPulse = null;

		weaponManager.StopAllWeaponSystems();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		WaveManager.enabled = false;

		topHatch.localRotation = topHatchOriginRotation;
		bottomHatch.localRotation = bottomHatchOriginRotation;
	}

	protected override void OnSetup()
	{
		base.OnSetup();

		weaponManager.StartWeaponSystem((int)WeaponSystem.AllWeaponSystems.Main);
		// The melee destroyer is handed the weapon system at the Spin slot of this manager's
		// array, so that slot must exist when setup runs.
		meleeDestoryer.SetupFiring(weaponManager.weaponSystems[(int)MeleeDestroyerWeaponSystem.AllWeaponSystems.Spin]);
	}

	protected override void HandleOnDying(EnemyHealthManager sender, PlayerType killer)
	{
		base.HandleOnDying(sender, killer);
	}

	protected override void Update()
	{
		if (!isActive)
		{
			return;
		}

		base.Update();

		movementManager.Move(0.0f, 0.0f);
	}

	protected override void Enrage()
	{
		base.Enrage();

		WeaponManager.ApplyTemporaryWeaponProperty(myBody, "FireRateMultiplier", enrageFireRateMultiplier, 999.0f, false);
	}

	protected override void ResetEnrage()
	{
		// Temporary properties are cleared before the base reset runs, which removes the fire-rate
		// multiplier that Enrage applied.
		WeaponManager.ResetTemporaryWeaponProperties(myBody);

		base.ResetEnrage();
	}

	/// <summary>
	/// Each call spawns two drones, one per hatch. Each is pushed and spawned along its spawn
	/// point's forward axis.
	/// </summary>
	void SpawnDrones()
	{
		BerserkerDroneBehaviour minion = Singleton<PoolManager>.Instance.Spawn(dronePrefab, topSpawnLocation.position).GetComponent<BerserkerDroneBehaviour>();
		minion.PushDirection = topSpawnLocation.forward;
		minion.Spawn(topSpawnLocation.forward, false);

		BerserkerDroneBehaviour minion2 = Singleton<PoolManager>.Instance.Spawn(dronePrefab, bottomSpawnLocation.position).GetComponent<BerserkerDroneBehaviour>();
		minion2.PushDirection = bottomSpawnLocation.forward;
		minion2.Spawn(bottomSpawnLocation.forward, false);
	}
	#endregion

	#region Coroutines
	protected IEnumerator FireHomingPlasma(float duration)
	{
		weaponManager.StartWeaponSystem((int)AllWeaponSystems.PlasmaMissile);

		yield return new WaitForSeconds(duration);

		weaponManager.StopWeaponSystem((int)AllWeaponSystems.PlasmaMissile);
	}

	protected IEnumerator FireFanCannons(float duration)
	{
		// The first second moves the boss to a quarter of the camera's right bound. The cannons
		// only start after that move.
		movementManager.waypoint.MoveTo(CameraManager.CameraBounds.right / 4.0f, 0.0f, 1.0f, true);

		yield return new WaitForSeconds(1.0f);

		weaponManager.StartWeaponSystem((int)AllWeaponSystems.FanCannon);
		weaponManager.weaponSystems[(int)AllWeaponSystems.FanCannon].weaponData.AddTemporaryProperty(weaponManager, WeaponProperty.Type.AreaOfEffect, 8.0f, duration, false);

		fanCannons.ForEach(cannon =>
		{
			// The sign of each cannon's local z mirrors its swing. A cannon at positive z turns to
			// -80, and one at negative z turns to +80. Mathf.Sign returns 1 for zero, so a cannon
			// at z = 0 also turns to -80.
			cannon.AnimateRotation(ModelPivot.Rotation.Pitch, Mathf.Sign(cannon.transform.localPosition.z) * -80.0f, fanCannonRotationCurve, duration);
		});

		yield return new WaitForSeconds(duration);

		weaponManager.StopWeaponSystem((int)AllWeaponSystems.FanCannon);
	}

	protected IEnumerator FireFanCannonsEnraged(float duration)
	{
		movementManager.waypoint.MoveTo(CameraManager.CameraBounds.right / 4.0f, 0.0f, 1.0f, true);

		yield return new WaitForSeconds(1.0f);

		weaponManager.StartWeaponSystem((int)AllWeaponSystems.FanCannon);

		fanCannons.ForEach(cannon =>
		{
			cannon.AnimateRotation(ModelPivot.Rotation.Pitch, Mathf.Sign(cannon.transform.localPosition.z) * -110.0f, fanCannonRotationCurve, duration);
		});

		// The enraged sweep is wider, 110 instead of 80. It also pitches the whole body 30 degrees
		// on its own curve.
		Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, 30.0f, fanCannonEnragedCurve, duration);

		yield return new WaitForSeconds(duration);

		weaponManager.StopWeaponSystem((int)AllWeaponSystems.FanCannon);
	}

	protected IEnumerator CallForMedic(float duration)
	{
		WaveManager.enabled = true;

		yield return new WaitForSeconds(duration);

		WaveManager.enabled = false;
	}

	protected IEnumerator OpenHatchesAndSpawnDrones(float duration)
	{
		// The hatch animation starts only when the move to the warp-in target completes.
		movementManager.waypoint.MoveTo(warpManager.WarpInTarget, 1, false, () =>
		{
			myAnimator.SetBool("hatch", true);
		});

		yield return new WaitForSeconds(1);

		Utility.PlaySoundAt("enemy_skeid_hatch_open", myTrans.position);

		float startTime = Time.time;
		// Enraged drones spawn twice as often. The loop stops once elapsed time reaches the
		// duration minus one interval. With a duration of 9 and an interval of 1, checks happen at
		// 0 through 7 s, giving 8 spawns of two drones. With an interval of 0.5 there are 17
		// spawns.
		float spawnInterval = enraged ? droneSpawnInterval / 2 : droneSpawnInterval;
		while (Time.time - startTime < duration - spawnInterval)
		{
			yield return new WaitForSeconds(spawnInterval);

			SpawnDrones();
		}

		myAnimator.SetBool("hatch", false);

		Utility.PlaySoundAt("enemy_skeid_hatch_close", myTrans.position);
	}
	#endregion
}
