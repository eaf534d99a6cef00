/*
 * Forwards the animation event Fire to the OldMolaBehaviour on the parent object.
 */
using UnityEngine;

public class OldMolaAnimationManager : AnimationManager {
	
	private OldMolaBehaviour behaviour;

	public void	Awake() {
		behaviour = transform.parent.GetComponent<OldMolaBehaviour>();
	}

	public void Fire() {
		behaviour.Fire();
	}
}
