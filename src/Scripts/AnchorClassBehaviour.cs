/*
 * Drives an enemy that flies forward every frame while following a looping vertical curve. On
 * setup it starts its first weapon system and a coroutine that fires the "firing" animator trigger
 * once per weapon cooldown. Awake caches the animator, collider model and trail. OnDisable
 * reverses setup: it stops the weapons, restores the model's starting rotation and resets the
 * trail.
 */
using UnityEngine;
using System.Collections;

public class AnchorClassBehaviour : EnemyBehaviour {
	#region fields

	[SerializeField]
	private AnimationCurve movementCurve;
	[SerializeField]
	private float movementFrequency = 1f;
	[SerializeField]
	private float amplitude = 1f;
	[SerializeField]
	private bool useMovementCurve = true;
	
	private Transform myModel;
	
	private EngineTrail myTrail;
	
	private Quaternion modelStartRot;
	
	private Animator animator;
	
	private float startTime;
	#endregion
	
	#region monobehaviours
	protected override void OnSetup() {
		StartCoroutine(AIRoutine(weaponManager.weaponSystems[0].Cooldown));
		weaponManager.StartWeaponSystem(0);
		myTrail.Reset();
		startTime = Time.time;
	}

	private void Awake() {
		animator = GetComponentInChildren<Animator>();
		myModel = GetComponentInChildren<Collider>().transform;
		myTrail = GetComponentInChildren<EngineTrail>();
		modelStartRot = myModel.localRotation;
	}
	
	private void OnDisable() {
		weaponManager.StopAllWeaponSystems();
		myModel.localRotation = modelStartRot;
		myTrail.Reset();
	}

	void Update() {
		if (!isActive) {
			return;
		}
		
		if (useMovementCurve) {
			// Elapsed time is wrapped into one period and scaled to 0..1 before sampling. With
			// movementFrequency 2 and 3.5 s elapsed, the curve is read at 0.75.
			float yMovement = movementCurve.Evaluate(((Time.time - startTime) % movementFrequency) / movementFrequency);
			movementManager.Move(1f, yMovement * amplitude);
		} else {
			movementManager.Move(1f, 0f);
		}
	}
	#endregion

	private IEnumerator AIRoutine(float cycleDuration) {
		while(true) {
			Utility.AnimatorTrigger(animator, "firing");
			yield return new WaitForSeconds(cycleDuration);
		}
	}
}
