using UnityEngine;

/// <summary>
/// Provides public interfaces for the final boss model's IK logic. 
/// </summary>
public class FinalBossRigManager : MonoBehaviour {
	private Animator privateAnimator;
	public Animator ConnectedAnimator {
		get {
			// Looked up on first use and cached, so callers never depend on Awake having run.
			if(privateAnimator == null) {
				privateAnimator = GetComponent<Animator>();
			}
			return privateAnimator;
		}
	}
	public float rightHandWeight;
	public float leftHandWeight;
	Vector3 rightHandTarget;
	Vector3 leftHandTarget;
	float f = 0f;
	private Transform targetPlayer;

	[SerializeField]
	private Transform rightHandCannon;
	
	void Awake () {
		
	}

	public void DoSecondPhadeIntro() {
		Utility.AnimatorTrigger(ConnectedAnimator, "Phase2Start");
	}

	/// <summary>
	/// Causes the final boss's rig to explode. This is an effect alongside the boss actually exploding that happens
	/// on top of him. Seen in death sequences. 
	/// </summary>
	public void Explode() {
		Utility.AnimatorTrigger(ConnectedAnimator, "Explode");
	}

	void Update () {

	}
	
	/// <summary>
	/// Unity calls this in the IK pass. SetIK* calls only take effect from here.
	/// </summary>
	private void OnAnimatorIK() {
		HandleIKs();
	}

	/// <summary>
	/// Does the final boss's IK logic. This is always called internally!
	/// </summary>
	public void HandleIKs() {
		// Weight 0 leaves the animated pose as it is, and 1 follows the target fully. One weight
		// drives both position and rotation of each hand.
		ConnectedAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightHandWeight);
		ConnectedAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, rightHandWeight);
		
		ConnectedAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandWeight);
		ConnectedAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftHandWeight);

		ConnectedAnimator.SetIKPosition(AvatarIKGoal.RightHand, rightHandTarget);
		// Turns the hand's x axis from the parent's position toward the target, then by 180° about
		// y. This needs the rig to have a parent transform.
		ConnectedAnimator.SetIKRotation(AvatarIKGoal.RightHand, Quaternion.FromToRotation(Vector3.right,Utility.DirectionVector(transform.parent.position, rightHandTarget)) * Quaternion.AngleAxis(180, Vector3.up));

		ConnectedAnimator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandTarget);
		ConnectedAnimator.SetIKRotation(AvatarIKGoal.LeftHand, Quaternion.FromToRotation(Vector3.right,Utility.DirectionVector(transform.parent.position, leftHandTarget)) * Quaternion.AngleAxis(180, Vector3.up));
	}
}
