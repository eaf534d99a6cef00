/*
 * On entry this slash state turns the gun off and resets the speed multiplier; each frame it ramps
 * that multiplier and passes on any dash; on exit it ends the special melee.
 */
using UnityEngine;

public class RedTigerSlash : StateMachineBehaviour
{
    private RedTigerAnimationManager myManager;

	private float dash;

	private void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if(myManager == null)
		{
			myManager = animator.GetComponent<RedTigerAnimationManager>();
		}
		myManager.GunEnabled = false;
		animator.SetFloat("redtigerspeedmultiplier", 1f);
	}

    private void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if(!animator.GetBool("specialheld"))
		{
			myManager.StopSpecialMelee();
		}
	}

	private void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		dash = animator.GetFloat("dash");
		// Grows by 0.25 per second from the 1 set on entry, so it reaches the cap of 2 after four
		// seconds.
		animator.SetFloat("redtigerspeedmultiplier", Mathf.Min(animator.GetFloat("redtigerspeedmultiplier") + Time.deltaTime / 4f, 2f));
		if(dash > 0f)
		{
			myManager.Dash(dash);
		}
	}
}
