/*
 * Enemy that starts firing on setup and moves straight forward each frame.
 */
using UnityEngine;

public class MobileFortificationBehaviour : EnemyBehaviour {
	#region monobehaviours
	
	protected override void OnSetup() {
		StartFiring();
		base.OnSetup();
	}
	
	void Update () {
		movementManager.Move(1f, 0f);
	}
	#endregion
}
