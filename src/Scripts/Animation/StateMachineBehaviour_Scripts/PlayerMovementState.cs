using UnityEngine;

public class PlayerMovementState : StateMachineBehaviour
{
    PlayerMeleeManager meleeManager;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (meleeManager == null)
			meleeManager = animator.transform.parent.GetComponentInChildren<PlayerMeleeManager>();
        if(meleeManager != null) {
			if (meleeManager.MeleeActive)
				meleeManager.StopMelee();
			// Entering movement stops any active melee and always turns the claws off.
			meleeManager.RedTigerClawsEnabled = false;
		}
    }

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (meleeManager == null)
			meleeManager = animator.transform.parent.GetComponentInChildren<PlayerMeleeManager>();
		
	    // The gun is hidden on exit. OnStateUpdate only shows it while no transition runs, so it
	    // stays hidden through blends.
	    meleeManager.GunEnabled = false;
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (meleeManager == null)
			meleeManager = animator.transform.parent.GetComponentInChildren<PlayerMeleeManager>();
		if (!animator.IsInTransition(layerIndex))
			meleeManager.GunEnabled = true;
	}
}
