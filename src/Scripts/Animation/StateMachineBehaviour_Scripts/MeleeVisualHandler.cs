/*
 * Hides the gun and starts melee effects when the state is entered, and returns early to idle
 * while firing is held.
 */
using UnityEngine;

public class MeleeVisualHandler : StateMachineBehaviour
{
	[SerializeField] int animationIndex;
	[SerializeField, Range(0f, 1f)] float effectDuration = 0.3f;
	[SerializeField, Range(0f, 1f)] float fireHeldExitTime = 0.5f;
	[SerializeField] string soundBankOverride = string.Empty;

	PlayerMeleeManager meleeManager;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (meleeManager == null)
			meleeManager = animator.transform.parent.GetComponentInChildren<PlayerMeleeManager>();
		if (meleeManager == null)
			return;

		meleeManager.GunEnabled = false;
		meleeManager.DoMeleeEffects(animationIndex, effectDuration, soundBankOverride);
	}
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// normalizedTime keeps counting across loops, so with 0.5 the idle trigger may fire from
		// halfway through the first play onward, but never during a layer-0 transition.
		if (stateInfo.normalizedTime >= fireHeldExitTime && animator.GetBool("isfiring") && !animator.IsInTransition(0))
			Utility.AnimatorTrigger(animator, "idle");
	}
}
