/*
 * An enemy that flies forward on a gentle sine wave while firing weapon system 0. If
 * carpetBombMola is set, after half a second it switches to system 1 and climbs toward 80% of the
 * viewport height, and its forward speed grows with the time since the switch. OnDisable stops the
 * coroutines and both systems.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BomberBehaviour : EnemyBehaviour {
	[SerializeField] private float ascendSpeed = 2;
	[SerializeField] private float accelerationDuration = 1;
	[SerializeField] private bool carpetBombMola;

	private Vector2 movementVector;
	private float ascendHeight;
	private bool ascendAndCarpetBomb;
	private float startTime;

	private void Awake() {
		movementVector = new Vector2(1, ascendSpeed);
	}

	private void OnDisable() {
		StopAllCoroutines();
		StopFiring(1);
		StopFiring(0);
	}

	protected override void OnSetup() {
		// ascendHeight is computed once, at the first setup, as the world y at 80% of viewport
		// height on the camera's depth plane.
		if (ascendHeight == 0) ascendHeight = CameraManager.MainCamera.ViewportToWorldPoint(new Vector3(0, 0.8f, -CameraManager.MainCamera.transform.position.z)).y;
		startTime = Time.time;
		StartFiring(0);
		if(carpetBombMola) StartCoroutine(AttackPattern());
		base.OnSetup();
	}

	private void Update() {
		if (!isActive) return;
		if (movementManager.IsStunned) return;
		if (ascendAndCarpetBomb) {
			if (myTrans.position.y < ascendHeight) movementManager.Move(movementVector.x + (Time.time - startTime), Mathf.Clamp01((Time.time - startTime) / accelerationDuration) * movementVector.y);
			else movementManager.Move(movementVector.x + (Time.time - startTime), (1 - Mathf.Clamp01(myTrans.position.y - ascendHeight)) * movementVector.y);
		}
		else movementManager.Move(1, Utility.TimeSine(1, 0) / 2);
	}

	private IEnumerator AttackPattern() {
		ascendAndCarpetBomb = false;
		yield return new WaitForSeconds(0.5f);
		startTime = Time.time;
		StopFiring(0);
		StartFiring(1);
		ascendAndCarpetBomb = true;
	}
}
