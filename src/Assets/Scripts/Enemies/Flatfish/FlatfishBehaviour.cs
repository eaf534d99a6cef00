/*
 * A formation enemy that flies to its formation slot. Once it has no slot, it either runs out a
 * forward acceleration pulse or drifts forward while weaving toward random heights. When
 * MantaSpecial is set before spawn, it starts intangible with vertical movement restricted, and it
 * releases its slot on arrival. Either the half-second restriction ending or arrival makes it
 * tangible and starts its trails, and arrival also starts the acceleration pulse. Otherwise the
 * trails start at once. OnDisable clears the flag, so it must be set again for each spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlatfishBehaviour : EnemyBehaviour {
	private bool mantaSpecial;
	private Transform myModel;
	private FormationUnit myFormationUnit;
	private bool restrictYMovement;
	private Pulse accelerationPulse;
	private Pulse yMovementPulse;
	private float yTargetPosition;

	public bool MantaSpecial {
		get { return mantaSpecial; }
		set { mantaSpecial = value; }
	}

	protected override void OnSetup() {
		base.OnSetup();
		myFormationUnit.FindNewFormationSlot();
		weaponManager.StartAllWeaponSystems();
	}

	private void HandleArrivedToFormationSlot() {
		accelerationPulse = new Pulse(0.75f, Curves.Instance.deathCurve, false);
		StartAllTrails();
		healthManager.IsIntangible = false;
		myFormationUnit.ArrivedToFormationSlot -= HandleArrivedToFormationSlot;
	}

	protected override void OnSpawn() {
		base.OnSpawn();
		if (mantaSpecial) {
			healthManager.IsIntangible = true;
			RestrictYMovement(0.5f);
			myFormationUnit.ArrivedToFormationSlot += HandleArrivedToFormationSlot;
		}
		else StartAllTrails();
		myFormationUnit.releaseWhenArrivingToSlot = mantaSpecial;
	}

	private void Awake() {
		myModel = GetComponentInChildren<Collider2D>().transform;
		myFormationUnit = GetComponent<FormationUnit>();
	}

	private void OnDisable() {
		mantaSpecial = false;
		myFormationUnit.ArrivedToFormationSlot -= HandleArrivedToFormationSlot;
	}

	private void Update() {
		if (!isActive) return;
		if (myFormationUnit.Slot != null) {
			myFormationUnit.MoveTowardsFormationSlot(false, restrictYMovement);
		}
		else if (accelerationPulse != null) {
			movementManager.Move(accelerationPulse.Value, 0);
			if (accelerationPulse.IsDone) accelerationPulse = null;
		}
		else {
			if (yMovementPulse == null || yMovementPulse.IsDone) {
				// Once the previous 1.5 s pulse is done, a new target height is drawn with a
				// random sign. The vertical input is the distance to that height, clamped to -1..1
				// and scaled by the pulse.
				yTargetPosition = Utility.GetMiddleWeightedRandomValue(1) * 24 * Utility.RandomSign;
				yMovementPulse = new Pulse(1.5f, false);
			}
			movementManager.Move(1, yMovementPulse.Value * Mathf.Clamp(yTargetPosition - transform.position.y, -1, 1));
		}
	}

	public void RestrictYMovement(float duration) {
		StartCoroutine(ReleaseMovementRestriction(duration));
	}

	private IEnumerator ShootInSync() {
		yield return new WaitForSeconds(Time.time % 1);
		weaponManager.StartWeaponSystem(0);
	}

	private IEnumerator ReleaseMovementRestriction(float duration) {
		restrictYMovement = true;
		yield return new WaitForSeconds(duration);
		restrictYMovement = false;
		healthManager.IsIntangible = false;
		StartAllTrails();
	}
}
