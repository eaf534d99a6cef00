/*
 * Feeds a looping, curve-driven vertical speed to the required MovementManager every frame, with
 * zero horizontal input; OnEnable can randomize the phase and the sign.
 */
using UnityEngine;

[RequireComponent(typeof(MovementManager))]
public class CurveMovement : MonoBehaviour {
	[SerializeField] private AnimationCurve movementCurve;
	[SerializeField] private float curveFrequency;
	[SerializeField] private float curveAmplitude;
	[SerializeField] private bool random;

	private float offSet;
	private float direction = 1;
	private MovementManager movementManager;

	private void Awake() {
		movementManager = GetComponent<MovementManager>();
	}

	private void OnEnable() {
		if(random) {
			offSet = Random.value * curveFrequency;
			direction = Mathf.Sign(Random.Range(-1f, 1f));
		}
		else {
			offSet = 0;
			direction = 1;
		}
	}

	private void Update() {
		// The phase wraps into 0..1. With curveFrequency 2 and time 5, (5 % 2) / 2 = 0.5 samples
		// the middle of the curve.
		float yspeed = movementCurve.Evaluate((Time.time + offSet) % curveFrequency / curveFrequency) * curveAmplitude * direction;
		movementManager.Move(0, yspeed);
	}
}
