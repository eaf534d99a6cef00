/*
 * A spinning disc that alternates between two modes. For 4 seconds it drifts forward along a curve
 * while firing system 0 and spinning about X. For 8 seconds it holds still while firing system 1
 * and spinning about Z, with a larger collider. Each switch stops the spin and eases the model
 * back to its start rotation over a quarter second. Only when that pulse finishes are the new spin
 * axis, speed and weapon applied, and movement is skipped until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiscBehaviour : EnemyBehaviour {
	[SerializeField] private AnimationCurve movementCurve;
	[SerializeField] private float amplitude = 4;
	private Transform myModel;
	private Rotator rotator;
	private Pulse orientationCorrectionPulse;
	private float startTime;
	private float direction;
	private bool rotateWithSecondary;
	private Quaternion correctionStartRot;
	private Quaternion modelStartRot;

	protected override void OnSetup() {
		// The vertical drift heads toward y = 0: a disc set up above the centre line gets
		// direction -1 and moves down.
		direction = -Mathf.Sign(myTrans.position.y);
		myModel.localRotation = modelStartRot;
		rotateWithSecondary = false;
		rotator.rotationAxis = Vector3.left;
		startTime = Time.time;
		StartFiring(0);
		StartCoroutine(AttackPattern());
		base.OnSetup();
	}

	private void Awake() {
		myModel = GetComponentInChildren<MeshRenderer>().transform;
		modelStartRot = myModel.localRotation;
		rotator = GetComponentInChildren<Rotator>();
	}

	private void OnDisable() {
		StopAllCoroutines();
		orientationCorrectionPulse = null;
	}

	private void Update() {
		if (!isActive) return;
		if (movementManager.IsStunned) return;
		if (rotateWithSecondary) {
			if(orientationCorrectionPulse != null) {
				myModel.localRotation = Quaternion.Slerp(correctionStartRot, modelStartRot, orientationCorrectionPulse.Value);
				if(orientationCorrectionPulse.IsDone) {
					rotator.rotationAxis = Vector3.forward;
					rotator.rotationSpeed = 180;
					StopFiring(0);
					StartFiring(1);
					orientationCorrectionPulse = null;
				}
				else return;
			}
			movementManager.Move(0, 0);
		}
		else {
			if (orientationCorrectionPulse != null) {
				myModel.localRotation = Quaternion.Slerp(correctionStartRot, modelStartRot, orientationCorrectionPulse.Value);
				if (orientationCorrectionPulse.IsDone) {
					rotator.rotationAxis = Vector3.left;
					rotator.rotationSpeed = 60;
					StopFiring(1);
					StartFiring(0);
					orientationCorrectionPulse = null;
				}
				else return;
			}
			// The curve is sampled by raw time since setup, not wrapped, so once time passes the
			// last key the curve's own wrap settings decide the value.
			float yspeed = movementCurve.Evaluate(Time.time - startTime) * direction * amplitude;
			movementManager.Move(1, yspeed);
		}
	}

	private IEnumerator AttackPattern() {
		rotateWithSecondary = false;
		while (true) {
			yield return new WaitForSeconds(rotateWithSecondary ? 8 : 4);
			ToggleAttackPattern();
		}
	}

	private void ToggleAttackPattern() {
		rotateWithSecondary = !rotateWithSecondary;
		if (rotateWithSecondary) {
			correctionStartRot = myModel.localRotation;
			rotator.rotationAxis = Vector3.zero;
			orientationCorrectionPulse = new Pulse(0.25f, Curves.Instance.smoothTransitionCurve, false);
			GetComponent<CircleCollider2D>().radius = 4.5f;
		}
		else {
			correctionStartRot = myModel.localRotation;
			rotator.rotationAxis = Vector3.zero;
			orientationCorrectionPulse = new Pulse(0.25f, Curves.Instance.smoothTransitionCurve, false);
			GetComponent<CircleCollider2D>().radius = 2.5f;
		}
	}
}
