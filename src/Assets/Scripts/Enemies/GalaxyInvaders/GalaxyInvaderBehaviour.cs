/*
 * An invader that acts either alone or as a member of a GalaxyInvadersBehaviour group. Alone, it
 * fires all weapons and goes to a formation slot. It then zigzags: it alternates a step left of
 * 10% of the camera width with a vertical step of 10% of its height, and turns around at the
 * MovementRange limits. In a group, it relays damage to the group's health and fires once on each
 * synchronized signal. It also despawns when the group dies and raises CloseToBorder while outside
 * MovementRange. OnDisable unhooks it from the group.
 */
using UnityEngine;

public class GalaxyInvaderBehaviour : EnemyBehaviour {
	public event System.Action<float> CloseToBorder;

	private GalaxyInvadersBehaviour myGroup;
	private FormationUnit myFormationUnit;
	private bool moveUp;
	private bool moveHorizontally = true;

	protected override void OnSetup() {
		base.OnSetup();
		// Group members get a random fire-rate multiplier with a floor of 0.1; a lone invader
		// keeps 1.
		GetComponentInChildren<EnemyWeaponMount>().FireRateMultiplier = myGroup == null ? 1 : Mathf.Max(0.1f, Random.value);
		((healthManager as RelayHealthManager)).relayEnabled = myGroup != null;
		if(myGroup == null) {
			weaponManager.StartAllWeaponSystems();
			myFormationUnit.FindNewFormationSlot();
		}
	}

	protected override void OnSpawn() {
		base.OnSpawn();
		movementManager.SetupWaypoint();
		moveUp = myTrans.position.y < 0;
	}

	private void Awake() {
		myFormationUnit = GetComponent<FormationUnit>();
	}

	private void OnDisable() {
		movementManager.waypoint.StopWaypointMovement(Waypoint.StopStyle.FullReset);
		if(myGroup != null) {
			myGroup.SynchronizedFire -= HandleSynchronizedFire;
			myGroup.healthManager.OnDeath -= HandleOnDeath;
		}
		myGroup = null;
	}

	public void SetInvaderGroup(GalaxyInvadersBehaviour group) {
		myGroup = group;
		((healthManager as RelayHealthManager)).SetRelayTarget(group.healthManager);
		myGroup.SynchronizedFire += HandleSynchronizedFire;
		myGroup.healthManager.OnDeath += HandleOnDeath;
	}

	private void HandleOnDeath(EnemyHealthManager sender, PlayerType killer) {
		PoolManager.Instance.Despawn(gameObject);
	}

	private void HandleSynchronizedFire() {
		weaponManager.weaponSystems[0].FireSingle();
	}

	private void Update() {
		if (!isActive) return;
		if(myGroup == null) {
			if (myFormationUnit.Slot != null) {
				myFormationUnit.MoveTowardsFormationSlot(false, false);
			}
			else if (!movementManager.waypoint.IsMoving) {
				if (transform.position.y > GalaxyInvadersBehaviour.MovementRange.maximum) {
					moveUp = false;
				}
				else if (transform.position.y < GalaxyInvadersBehaviour.MovementRange.minimum) {
					moveUp = true;
				}
				// For example, a horizontal step is left by 10% of the camera width, so a view 100
				// units wide gives a 10-unit step.
				Vector3 destination = (moveHorizontally ? Vector3.left : moveUp ? Vector3.up : Vector3.down) * (moveHorizontally ? CameraManager.CameraBounds.width : CameraManager.CameraBounds.height) * 0.1f;
				movementManager.waypoint.MoveTo(myTrans.position + destination, 1, true);
				moveHorizontally = !moveHorizontally;
			}
			else {
				movementManager.Move(0, 0);
			}
		}
		else {
			if (transform.position.y > GalaxyInvadersBehaviour.MovementRange.maximum || transform.position.y < GalaxyInvadersBehaviour.MovementRange.minimum) {
				CloseToBorder?.Invoke(transform.position.y);
			}
		}
	}
}
