/*
 * Moves an enemy in repeated pulses. Each cycle, it glides translationLength along the pivot's
 * forward over pulseDuration. It then pitches the pivot and fires once from the rotation's
 * delegate. The pitch alternates between 0 and ±45 degrees, and the angled side flips each time,
 * starting from the sign of its y position at setup.
 */
using UnityEngine;
using System.Collections;

public class MechanicalPulserBehaviour : EnemyBehaviour {

	[SerializeField]
	private float pulseDuration = 0.667f;

	[SerializeField]
	private AnimationCurve moveAndRotateCurve;

	[SerializeField]
	private float translationLength = 10f;

	private int direction;

	private int previousAngledDirection;

	protected override void OnSetup()
	{
		base.OnSetup();

		movementManager.SetupWaypoint();

		// Mathf.Sign gives 1 for zero, so an enemy at y = 0 starts by angling +45.
		previousAngledDirection = (int)( Mathf.Sign( myTrans.position.y ) );

		StartCoroutine( PulseMovementRoutine() );
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();

		Pivot.Pitch = 0;

		weaponManager.weaponSystems[0].FireSingle();
	}

	void Awake() {
	}

	void OnDisable() {
		// Ends the endless pulse loop; OnSetup starts a fresh one.
		StopAllCoroutines();
	}
	
	void Update() {
		movementManager.Move( 0, 0 );
	}

	private IEnumerator PulseMovementRoutine() {

		direction = previousAngledDirection;

		while( true ) {

			Vector3 targetPosition = myTrans.position + Pivot.transform.forward * translationLength;

			movementManager.waypoint.MoveTo( targetPosition, pulseDuration, moveAndRotateCurve, true );
			yield return new WaitForSeconds( pulseDuration );

			Pivot.AnimateRotation( ModelPivot.Rotation.Pitch, direction * 45, moveAndRotateCurve, pulseDuration * 0.5f,delegate {
				weaponManager.weaponSystems[0].FireSingle();
			} );
			yield return new WaitForSeconds( pulseDuration );

			// Pitch sequence for a start at positive y: 45, 0, -45, 0, 45, and so on.
			if( direction == 0 ) {
				direction = previousAngledDirection * -1;
				previousAngledDirection = direction;
			}
			else
				direction = 0;
		}
	}
}
