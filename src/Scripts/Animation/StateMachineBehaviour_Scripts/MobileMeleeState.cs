using UnityEngine;

public class MobileMeleeState : StateMachineBehaviour {
	public int stateCount = 4;

	PlayerMeleeManager meleeManager;

	int previousIndex = -1;
	
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (meleeManager == null)
			meleeManager = animator.transform.parent.GetComponentInChildren<PlayerMeleeManager>();
		if (meleeManager == null)
			return;

		int index = GetMeleeIndex();
		animator.SetInteger("meleeindex", index);

		previousIndex = index;
	}

	/// <summary>
	/// Cycles through 0 to stateCount-1. Because previousIndex starts at -1, a count of 4 gives
	/// 0,1,2,3,0 on successive entries.
	/// </summary>
	int GetMeleeIndex() {
		previousIndex++;
		if (previousIndex >= stateCount)
			previousIndex = 0;

		return previousIndex;
	}
}
