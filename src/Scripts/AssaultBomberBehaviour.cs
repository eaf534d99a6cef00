/*
 * Enemy that flies straight ahead and runs its first weapon system from setup. It hands its second
 * weapon system to a child melee trigger. Its weapons stop both on disable and as soon as the
 * health manager reports dying.
 */
using UnityEngine;

public class AssaultBomberBehaviour : EnemyBehaviour {
	#region fields
	
	private EnemyMeleeDestroyer bomberTrigger;
	
	#endregion
	
	#region monobehaviours
	
	protected override void OnSetup ()
	{
		base.OnSetup();
		weaponManager.StartWeaponSystem(0);
		
		this.bomberTrigger.SetupFiring(weaponManager.weaponSystems[1]);
	}

	void Awake() {
		this.bomberTrigger = GetComponentInChildren<EnemyMeleeDestroyer>();
	}
	
	void OnDisable() {
		weaponManager.StopAllWeaponSystems();
		healthManager.OnDying -= HandleOnDying;
	}
	
	void OnEnable() {
		healthManager.OnDying += HandleOnDying;
	}
	
	void HandleOnDying (EnemyHealthManager sender, PlayerType killer)
	{
		weaponManager.StopAllWeaponSystems();
	}
	
	void Update () {
		if (!isActive) {
			return;
		}

		movementManager.Move(1f, 0f);
	}
	#endregion
}
