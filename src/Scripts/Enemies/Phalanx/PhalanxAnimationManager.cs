/*
 * Relays animation events to the parent enemy. Open makes it vulnerable, and Close makes it
 * invulnerable again and stops weapon system 0. PlaySound plays a named sound at this object.
 */
using UnityEngine;

public class PhalanxAnimationManager : AnimationManager {

	private EnemyBehaviour			behaviour;
	private WeaponManager			weaponManager;
	private IndestructabilityManager indestructabilityManager;

	public void	Awake() {
		behaviour		= GetComponentInParent<EnemyBehaviour>();
		weaponManager	= behaviour.GetComponent<WeaponManager>();
		indestructabilityManager = behaviour.GetComponent<IndestructabilityManager>();
	}

	public void Fire() {
	
	}
	public void Open() {
		indestructabilityManager.isInvulnerable = false;
	}

	public void Close() {
		indestructabilityManager.isInvulnerable = true;
		weaponManager.StopWeaponSystem(0);
	}

	public void PlaySound( string soundName ) {
		Utility.PlaySoundAt( soundName, myTrans.position );
	}
}
