/*
 * When the state exits, tells the animator's manager to stop the special melee, caching the
 * lookup.
 */
using UnityEngine;

public class BlueFalconLance : StateMachineBehaviour {
	BlueFalconAnimationManager myManager;

	void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
		if (myManager == null)
			myManager = animator.GetComponent<BlueFalconAnimationManager>();

		myManager.StopSpecialMelee();
	}
}
