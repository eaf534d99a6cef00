/*
 * Enemy that jumps vertically between heights. Whenever no warp is active, Update builds a
 * MovementPulse from the current position to a target height. It copies the pulse's position each
 * frame and clears the pulse once it is done, which starts the next warp. Targets come from the
 * sequence scaled by the camera's top edge, or mirror the current height when the sequence is
 * empty.
 */
using UnityEngine;

public class BeamRocketBehaviour : EnemyBehaviour {
	#region fields

	[SerializeField]
	[Tooltip("Sequence that determines the positions of warp movements.")]
	[Range(0f, 1f)]
	private float[] warpPositionSequence;
	
	[Tooltip("Set this to 0 if you want to tie the warp duration to weapon fire rate")]
	[SerializeField]
	private float warpDuration;
	
	private Transform myModel;
	private Quaternion modelStartRot;
	
	private MovementPulse yMovement;
	
	private int warpSequenceIndex;
	#endregion
	
	#region monobehaviours
	protected override void OnSpawn() {
		warpSequenceIndex = 0;
		myModel.localRotation = modelStartRot;
	}
	
	protected override void OnSetup() {
		StartFiring();
		base.OnSetup();
	}
	
	private void Awake() {
		myModel = GetComponentInChildren<MeshRenderer>().transform;
		modelStartRot = myModel.localRotation;
	}
	
	private void OnDisable() {
		yMovement = null;
		StopAllCoroutines();
	}
	
	private void Update() {
		if (!isActive) {
			return;
		}
		
		if (movementManager.IsStunned) {
			return;
		}
		
		if(yMovement == null) {
			
			float warpTarget = 0f;
			
			// The sign of the current y keeps the target on the same side. With top 10, entry 0.5
			// and y = -3, the target is -5. A warpDuration of 0 uses the first weapon's cooldown
			// instead.
			if (warpPositionSequence.Length > 0) {
				if (warpSequenceIndex == warpPositionSequence.Length) {
					warpSequenceIndex = 0;
				}
				warpTarget = CameraManager.CameraBounds.top * warpPositionSequence[warpSequenceIndex] * Mathf.Sign(myTrans.position.y);
				warpSequenceIndex++;
			} else {
				warpTarget = -myTrans.position.y;
			}
			yMovement = new MovementPulse(myTrans.position, new Vector3(myTrans.position.x, warpTarget, myTrans.position.z), warpDuration == 0f? weaponManager.weaponSystems[0].Cooldown : warpDuration, Curves.Instance.smoothTransitionCurve);
			
		} else if (yMovement.IsDone) {
			
			yMovement = null;
			
		} else {
			myTrans.position = yMovement.Position;
		}
	}
	#endregion
}
