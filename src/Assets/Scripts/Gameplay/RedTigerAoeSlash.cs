/*
 * On leaving this animator state, caches the RedTigerAnimationManager from the animator's object
 * and stops its special melee.
 */
using UnityEngine;

public class RedTigerAoeSlash : StateMachineBehaviour
{
    private RedTigerAnimationManager myManager;
	
	private void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if(myManager == null)
		{
			myManager = animator.GetComponent<RedTigerAnimationManager>();
		}
		myManager.StopSpecialMelee();
	}
}
