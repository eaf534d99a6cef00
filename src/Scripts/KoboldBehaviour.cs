/*
 * Enemy that fires from setup and has two ways of moving. If its FormationUnit claimed a formation
 * slot, it moves toward that slot each frame. Otherwise it flies forward along a looping vertical
 * curve. In both cases the curve value drives a roll tilt, and the rotation curve sets the look
 * direction. Arriving at the slot animates pitch back to zero, and the handler unsubscribes
 * itself.
 */
using UnityEngine;

public class KoboldBehaviour : EnemyBehaviour {
	#region fields
	
	[SerializeField]
	private float movementFrequency;
	[SerializeField]
	private AnimationCurve movementCurve;
	[SerializeField]
	private AnimationCurve rotationCurve;
	
	[SerializeField]
	private float tiltRotationAngle = 15f;

	float yMovement;
	
	FormationUnit myFormationUnit;
	
	 
	float startTime;
	
	Vector2 movement;
	
	#endregion
	
	#region monobehaviours
	protected override void OnSpawn() {
		base.OnSpawn();
	}
	
	protected override void OnSetup() {
		startTime = Time.time;
		StartFiring();
		
		if (myFormationUnit != null && myFormationUnit.FindNewFormationSlot()) {
			myFormationUnit.ArrivedToFormationSlot += HandleArrivedToFormationSlot;
		}
		
		base.OnSetup();
	}
	
	void Awake() {
		myFormationUnit = GetComponent<FormationUnit>();
	}
	
	void OnDisable() {
		StopAllCoroutines();
		if (myFormationUnit != null) {
			myFormationUnit.ArrivedToFormationSlot -= HandleArrivedToFormationSlot;
		}
		
	}
	
	void HandleArrivedToFormationSlot ()
	{
		Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, 0f, 1f);
		if (myFormationUnit != null) {
			myFormationUnit.ArrivedToFormationSlot -= HandleArrivedToFormationSlot;
		}
	}
	
	void Update () {
		if (!isActive) {
			return;
		}
		
		if (myFormationUnit != null && myFormationUnit.Slot != null) {
			myFormationUnit.MoveTowardsFormationSlot(false,false);
			
			// The curve is sampled over one movementFrequency period and divided by 3. A curve
			// value of 0.9 gives 0.3 and, with tilt 15, a roll of 4.5.
			yMovement = movementCurve.Evaluate(((Time.time - startTime) % movementFrequency) / movementFrequency) / 3f;
			if (tiltRotationAngle != 0f) {
				Pivot.Roll = tiltRotationAngle * yMovement;
				Pivot.LookAtDirection(new Vector2(-1f, rotationCurve.Evaluate(((Time.time - startTime) % movementFrequency) / movementFrequency) / 3f));
			}
			
		} else if (!movementManager.IsStunned) {
			yMovement = movementCurve.Evaluate(((Time.time - startTime) % movementFrequency) / movementFrequency) / 3f;
			if (tiltRotationAngle != 0f) {
				Pivot.Roll = tiltRotationAngle * yMovement;
				Pivot.LookAtDirection(new Vector2(-1f, rotationCurve.Evaluate(((Time.time - startTime) % movementFrequency) / movementFrequency) / 3f));
			}
			// Normalising keeps speed constant whatever the vertical part: (1, 0.3) becomes about
			// (0.96, 0.29).
			movement = new Vector2(1f, yMovement).normalized;
			movementManager.SimpleMove(movement);
		}
	}
	#endregion
}
