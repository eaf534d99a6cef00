/*
 * On state entry, copies the assigned player's selected mech class into the int_mechClass animator
 * parameter, doing nothing when no player is assigned.
 */
using UnityEngine;

public class MechSelectorState : StateMachineBehaviour {
	LoadoutPlayerController controller;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (controller == null)
			controller = animator.GetComponentInParent<LoadoutPlayerController>();

		if (controller.MyPlayer == null)
			return;
		MechClass mech = controller.MyPlayer.SelectedMech.MechClass;
		animator.SetInteger("int_mechClass", (int)mech);
	}
}
