/*
 * Hides the gun through the rig manager on the animator's object whenever this state is entered.
 */
using UnityEngine;

public class HideGunOnEnter : StateMachineBehaviour
{
	PlayerRigManager rigManager;

	void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
		if (rigManager == null)
			rigManager = animator.GetComponent<PlayerRigManager>();

		rigManager.GunEnabled = false;
	}
}
