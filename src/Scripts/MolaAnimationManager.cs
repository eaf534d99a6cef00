/*
 * Fire hands off to the parent MolaBehaviour's torpedo weapon.
 */
using UnityEngine;

public class MolaAnimationManager : AnimationManager {
	MolaBehaviour behaviour;
	
	void Awake() {
		behaviour = GetComponentInParent<MolaBehaviour>();
	}
	
	void Fire() {
		behaviour.FireTorpedos();
	}
}
