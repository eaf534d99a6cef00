/*
 * On entering the state, hides the gun and sword and tries to enable the spear; on leaving it,
 * unlocks input.
 */
using UnityEngine;

public class BlueFalconAim : StateMachineBehaviour
{
	BlueFalconAnimationManager myManager;
	void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
		// The manager is looked up once on the animator's own object, then cached for later
		// callbacks.
		if (myManager == null)
			myManager = animator.GetComponent<BlueFalconAnimationManager>();

		myManager.GunEnabled = false;
		myManager.SwordEnabled = false;
		myManager.TryEnableSpear();
	}

	void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
		if (myManager == null)
			myManager = animator.GetComponent<BlueFalconAnimationManager>();

		myManager.UnlockInput();
	}
}
