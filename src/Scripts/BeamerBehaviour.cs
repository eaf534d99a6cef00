/*
 * Enemy that alternates between moving along a vertical curve with its weapons off and standing
 * still while firing. When toggling is off, it fires continuously instead. AttackPattern waits
 * cooldownDuration while moving and firingDuration while firing. It then calls
 * ToggleAttackPattern, which flips the flag that Update reads.
 */
using UnityEngine;
using System.Collections;

public class BeamerBehaviour : EnemyBehaviour {
	#region fields
	
	[SerializeField]
	private float rotationSpeed = 60f;
	
	[SerializeField]
	private AnimationCurve movementCurve;
	
	[SerializeField]
	private bool toggleBetweenFiringAndCooldown = true;
	[SerializeField]
	private float firingDuration = 5f;
	[SerializeField]
	private float cooldownDuration = 2f;
	
	private Rotator rotator;
	
	private float startTime;
	private float direction;
	private bool isMovingAndNotFiring;
	#endregion
	
	#region monobehaviours
	protected override void OnSpawn() {
		// Direction points toward the vertical centre: spawning at y = 4 gives -1, so positive
		// curve values push it down.
		direction = -Mathf.Sign(myTrans.position.y);
		isMovingAndNotFiring = true;
		rotator.enabled = rotationSpeed != 0f;
		rotator.rotationSpeed = this.rotationSpeed;
	}
	
	protected override void OnSetup() {
		startTime = Time.time;
		if (toggleBetweenFiringAndCooldown) {
			StartCoroutine(AttackPattern());
		} else {
			StartFiring();
		}
		base.OnSetup();
	}
	
	private void Awake() {
		rotator = GetComponentInChildren<MeshRenderer>().GetComponent<Rotator>();
	}
	
	private void OnDisable() {
		StopAllCoroutines();
	}
	
	private void Update() {
		if (!isActive) {
			return;
		}
		
		if (movementManager.IsStunned) {
			return;
		}

		if (isMovingAndNotFiring) {
			// The curve is sampled with raw elapsed seconds, not wrapped, so its wrap mode decides
			// what happens after its last key.
			float yMovement = movementCurve.Evaluate(Time.time - startTime) * direction;
			movementManager.Move(1f, yMovement);
		} else {
			movementManager.Move(0f, 0f);
		}
	}
	#endregion

	private IEnumerator AttackPattern() {
		isMovingAndNotFiring = true;
		while(true) {
			yield return new WaitForSeconds(isMovingAndNotFiring? cooldownDuration : firingDuration);
			ToggleAttackPattern();
		}
	}
	
	private void ToggleAttackPattern() {
		isMovingAndNotFiring = !isMovingAndNotFiring;
		if (isMovingAndNotFiring) {
			StopFiring();
		} else {
			StartFiring();
		}
	}
}
