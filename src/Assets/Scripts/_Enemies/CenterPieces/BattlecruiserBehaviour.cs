/*
 * Runs a battlecruiser boss with two registered phases, a 10 s Normal phase and an 8 s TiltAndZone
 * phase. Normal turns WaveManager on and, after the first run, flies the ship back to the warp-in
 * point and restores weapon 0 and the top cannons. TiltAndZone raises and tilts the ship, turns
 * WaveManager and the top cannons off, and fires weapon 1 once it arrives. Enrage raises fire rate
 * through a temporary weapon property that ResetEnrage clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattlecruiserBehaviour : CenterPieceBehaviour
{
	[SerializeField]
	private float tiltAngle = 30f;
	[SerializeField]
	private float tiltDuration = 2f;
	[SerializeField]
	private float enrageFireRateMultiplier = 1.5f;
	[Space]
	[SerializeField]
	private List<TrackingWeaponMount> topCannons = new List<TrackingWeaponMount>();
	[SerializeField]
	private List<TrackingWeaponMount> bottomCannons = new List<TrackingWeaponMount>();

	#region Variables

	private MovementPulse movementPulse;

	#endregion

	#region Setup

	protected override void Awake()
	{
		base.Awake();

		attackPatterns = new CenterpiecePhase[]
		{
			new CenterpiecePhase(Normal, 10f),
			new CenterpiecePhase(TiltAndZone, 8f)
		};
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		movementPulse = null;
		weaponManager.StopAllWeaponSystems();
	}

	protected override void OnSetup()
	{
		base.OnSetup();

		weaponManager.StartWeaponSystem(0);
		// Both cannon lists start firing at setup; neither phase turns the bottom cannons off,
		// only HandleOnDying does.
		topCannons.ForEach(cannon => cannon.FiringEnabled = true);
		bottomCannons.ForEach(cannon => cannon.FiringEnabled = true);
	}

	protected override void HandleOnDying(EnemyHealthManager sender, PlayerType killer)
	{
		base.HandleOnDying(sender, killer);
		topCannons.ForEach(cannon => cannon.FiringEnabled = false);
		bottomCannons.ForEach(cannon => cannon.FiringEnabled = false);
	}

	#endregion

	#region Update

	protected override void Update()
	{
		if (!isActive)
			return;

		base.Update();

		movementManager.Move(0, 0);
	}

	#endregion

	#region Enrage

	protected override void Enrage()
	{
		base.Enrage();
		// The 999 s duration lets the multiplier outlast any phase; ResetEnrage removes it.
		WeaponManager.ApplyTemporaryWeaponProperty(myBody, "FireRateMultiplier", enrageFireRateMultiplier, 999f, false);
	}

	protected override void ResetEnrage()
	{
		WeaponManager.ResetTemporaryWeaponProperties(myBody);
		base.ResetEnrage();
	}

	#endregion

	#region Attack Pattern

	#region Phase 1 - Normal

	protected IEnumerator Normal(float duration)
	{
		WaveManager.enabled = true;

		// On its first run, Normal only levels pitch and unfreezes movement, since OnSetup has
		// already started weapon 0 and the cannons. Later runs fly back from the TiltAndZone
		// position.
		if (firstSetup)
		{
			firstSetup = false;
			Pivot.Pitch = 0f;
			movementManager.IsFrozen = false;
		}
		else
		{
			// fly/float into view and tilt into normal position
			bossMovementManager.waypoint.MoveTo(warpManager.WarpInTarget, 2f, true, () => {

				// Weapon 0 and the top cannons come back only once the ship reaches the warp-in
				// point.
				weaponManager.StartWeaponSystem(0);
				topCannons.ForEach(cannon => cannon.FiringEnabled = true);
			});
			// Levels out the tilt from TiltAndZone over tiltDuration.
			bossMovementManager.waypoint.RotateTo(0f, tiltDuration);
		}

		yield return new WaitForSeconds(duration);

		WaveManager.enabled = false;
		weaponManager.StopWeaponSystem(0);
	}

	#endregion

	#region Phase 2 - "Tilt + Zone"

	protected IEnumerator TiltAndZone(float duration)
	{
		// move up to the attack spot
		// tilt to increase vulnerability of bottom armour
		// deactivate top cannons and activate zone weapon with remaining cannons

		float yPosition = CameraManager.MainCamera.ViewportToWorldPoint(new Vector3(0f, 0.7f, CameraManager.MainCamera.transform.position.z)).y;

		// The target height is 0.7 up the viewport converted to world space, with x kept; weapon 1
		// starts only on arrival.
		bossMovementManager.waypoint.MoveTo(new Vector3(transform.position.x, yPosition), tiltDuration, true, () => {

			weaponManager.StartWeaponSystem(1);
			
		});

		bossMovementManager.waypoint.RotateTo(tiltAngle, tiltDuration);

		WaveManager.enabled = false;
		// Only the top cannons are switched off here; Normal turns them back on after its return
		// move.
		topCannons.ForEach(cannon => cannon.FiringEnabled = false);
		yield return new WaitForSeconds(duration);

		WaveManager.enabled = true;
		weaponManager.StopWeaponSystem(1);
	}

	#endregion

	#endregion
}
