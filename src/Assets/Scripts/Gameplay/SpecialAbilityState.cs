/*
 * Special ability animator state: entering disables both gun and sword on the rig manager, and
 * leaving tells the input manager found on a parent to exit the super state.
 */
using UnityEngine;

public class SpecialAbilityState : StateMachineBehaviour
{
	private PlayerRigManager rigManager;

    private PlayerInputManager inputManager;

	private void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if(rigManager == null)
		{
			rigManager = animator.GetComponent<PlayerRigManager>();
		}
		rigManager.GunEnabled = false;
		rigManager.SwordEnabled = false;
	}

    private void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if(inputManager == null)
		{
			inputManager = animator.GetComponentInParent<PlayerInputManager>();
		}
		inputManager.ExitSuperState();
	}
}
