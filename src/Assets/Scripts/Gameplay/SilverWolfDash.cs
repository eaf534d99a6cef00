/*
 * On leaving this animator state, caches the SilverWolfAnimationManager once and tells it to stop
 * the special melee.
 */
using UnityEngine;

public class SilverWolfDash : StateMachineBehaviour
{
    private SilverWolfAnimationManager myManager;

    private void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if(myManager == null)
		{
			myManager = animator.GetComponent<SilverWolfAnimationManager>();
		}
		myManager.StopSpecialMelee();
	}
}
