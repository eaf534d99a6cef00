/*
 * Drone that rolls its model constantly and fires all weapon systems from setup. It moves forward
 * unless it is following a path. When dying, it creates a pulse lasting the death animation
 * duration. While dead or dying, that pulse's value steers it downward as it keeps flying forward.
 */
using UnityEngine;

public class InterceptorDroneBehaviour : EnemyBehaviour {
	#region fields
	
	private Pulse deathAccelerationPulse;
	
	[SerializeField]
	private float rotationSpeed = 90f;
	
	#endregion
	
	#region monobehaviours
	
	protected override void OnSpawn() {
		base.OnSpawn();
		StartAllTrails();
	}
	
	protected override void OnSetup() {
		base.OnSetup();
		weaponManager.StartAllWeaponSystems();
	}
	
	private void OnDisable() {
		weaponManager.StopAllWeaponSystems();
		healthManager.OnDying -= HandleOnDying;
	}
	
	private void OnEnable() {
		healthManager.OnDying += HandleOnDying;
	}
	
	private void HandleOnDying (EnemyHealthManager sender, PlayerType killer) {
		deathAccelerationPulse = new Pulse(healthManager.deathAnimationDuration, Curves.Instance.attractionCurve, false);
	}
	
	void Update () {
		if (!isActive || movementManager.IsStunned) {
			return;
		}
		
		Pivot.Roll += rotationSpeed * Time.deltaTime;
		
		if (!movementManager.UsePathToMove) {
			// The pulse is read only in the dead or dying state, after HandleOnDying has created
			// it.
			movementManager.Move(1f, healthManager.IsDeadOrDying ? -deathAccelerationPulse.Value : 0f);
		}
	}
	#endregion
}
