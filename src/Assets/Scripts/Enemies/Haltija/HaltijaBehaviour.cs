/*
 * An enemy that only flies forward at full horizontal input, resetting its engine trail on setup
 * and restoring its model rotation and trail on disable.
 */
using UnityEngine;

public class HaltijaBehaviour : EnemyBehaviour {
	private Transform myModel;
	private EngineTrail myTrail;
	private Quaternion modelStartRot;

	protected override void OnSetup() {
		myTrail.Reset();
	}

	private void Awake() {
		myModel = GetComponentInChildren<Collider>().transform;
		myTrail = GetComponentInChildren<EngineTrail>();
		modelStartRot = myModel.localRotation;
	}

	private void OnDisable() {
		// Health at or below zero on disable is treated as a kill and logged.
		if(GetComponent<EnemyHealthManager>().CurrentHealth <= 0) {
			Debug.Log("Spawned weapon powerup to " + transform.position);
		}
		myModel.localRotation = modelStartRot;
		myTrail.Reset();
	}

	private void Update() {
		if (!isActive) return;
		movementManager.Move(1, 0);
	}
}
