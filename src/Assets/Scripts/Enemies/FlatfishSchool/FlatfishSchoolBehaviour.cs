/*
 * A centrepiece that keeps the wave manager off until setup, then turns it on. Every 0.75 to 1.5 s
 * it sends itself 10 units left to a new random height, facing the camera's left edge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlatfishSchoolBehaviour : CenterPieceBehaviour {
	private Formation myFormation;

	protected override void OnSetup() {
		base.OnSetup();
		WaveManager.enabled = true;
		StartCoroutine(WaypointRoutine());
	}

	protected override void OnSpawn() {
		WaveManager.enabled = false;
		base.OnSpawn();
	}

	protected override void Awake() {
		base.Awake();
		myFormation = GetComponentInChildren<Formation>();
	}

	protected override void OnDisable() {
		base.OnDisable();
		WaveManager.enabled = false;
	}

	protected override void Update() {
		base.Update();
		movementManager.Move(0, 0);
	}

	private IEnumerator WaypointRoutine() {
		while (true) {
			// SetNewWaypoint starts the move and returns its duration, so each new waypoint is set
			// as the previous move ends.
			yield return new WaitForSeconds(SetNewWaypoint());
		}
	}

	private float SetNewWaypoint() {
		float duration = Random.Range(0.75f, 1.5f);
		Vector3 targetPosition = new Vector3(transform.position.x - 10, Utility.GetMiddleWeightedRandomValue(1) * 24 * Utility.RandomSign);
		movementManager.MoveToAndLookAt(targetPosition, new Vector3(CameraManager.CameraBounds.left, 0, 0), duration, false);
		return duration;
	}
}
