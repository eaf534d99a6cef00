/*
 * Moves an enemy slowly forward with a looping, curve-driven vertical speed and tilts its model
 * along that motion. It fires weapon system 0 from setup, and OnDisable restores the model
 * rotation and the trail.
 */
using UnityEngine;

public class DroneInterceptorBehaviour : EnemyBehaviour {
	[SerializeField] private float movementFrequency;
	[SerializeField] private AnimationCurve movementCurve;
	private Transform myModel;
	private EngineTrail myTrail;
	private Quaternion modelStartRot;

	private float startTime;

	protected override void OnSetup() {
		startTime = Time.time;
		weaponManager.StartWeaponSystem(0);
		myTrail.Reset();
	}

	private void Awake() {
		myModel = GetComponentInChildren<Collider>().transform;
		myTrail = GetComponentInChildren<EngineTrail>();
		modelStartRot = myModel.localRotation;
	}

	private void OnDisable() {
		weaponManager.StopAllWeaponSystems();
		myModel.localRotation = modelStartRot;
		myTrail.Reset();
	}

	private void Update() {
		if (!isActive) return;
		float ySpeed = movementCurve.Evaluate((Time.time - startTime) % movementFrequency / movementFrequency);
		// The model faces -Z, tilted on Y by the current vertical speed.
		myModel.forward = new Vector3(0, ySpeed, -1);
		movementManager.Move(0.35f, ySpeed);
	}
}
