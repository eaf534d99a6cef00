/*
 * Runs a group of invaders as one centrepiece. Setup lays out a formation and sets the group's max
 * health to slot count times one invader's max health. It then spawns one invader per frame, each
 * starting right of the screen and moving to its slot, parented to the group and linked back to
 * it. The group moves vertically. When a member reports leaving MovementRange toward the border
 * the group is heading for, the group stops, steps left by closingStep, then reverses and fires
 * every member once. Each invader death raises the group's speed by speedIncrease and unlinks that
 * invader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GalaxyInvadersBehaviour : CenterPieceBehaviour {
	public static Range MovementRange;

	[SerializeField] private float speedIncrease = 1;
	[SerializeField] private float closingStep = 10;
	[SerializeField] private GalaxyInvaderBehaviour invaderPrefab;

	public event System.Action SynchronizedFire;

	private Formation myFormation;
	private readonly List<GalaxyInvaderBehaviour> invaders = new List<GalaxyInvaderBehaviour>();
	private float yspeed;
	private float originalSpeed;

	protected override void OnSetup() {
		base.OnSetup();
		yspeed = Utility.RandomSign;
		myFormation.SetFormation();
		healthManager.maxHealth = myFormation.Slots.Count * invaderPrefab.healthManager.maxHealth;
		healthManager.CalculateAdjustedHealth();
		StartCoroutine(InvaderSpawnRoutine());
	}

	protected override void OnSpawn() {
		base.OnSpawn();
		movementManager.speed = originalSpeed;
	}

	private void HandleOnDeath(EnemyHealthManager sender, PlayerType killer) {
		movementManager.speed += speedIncrease;
		sender.OnDeath -= HandleOnDeath;
		sender.GetComponent<GalaxyInvaderBehaviour>().CloseToBorder -= HandleCloseToBorder;
		invaders.Remove(sender.GetComponent<GalaxyInvaderBehaviour>());
	}

	private void HandleCloseToBorder(float yPos) {
		// Reports are ignored while a step is under way (yspeed 0), or while yspeed's sign differs
		// from the sign of the group's own y, as when moving up while below 0.
		if (yspeed == 0 || Mathf.Sign(yspeed) != Mathf.Sign(transform.position.y)) return;
		yspeed = 0;
		// The step time shrinks as speed grows: 1 s at the original speed, and Lerp(0.2, 1, 0.5) =
		// 0.6 s at double speed.
		movementManager.waypoint.MoveTo(transform.position + Vector3.left * closingStep, Mathf.Lerp(0.2f, 1f, originalSpeed / movementManager.speed), Curves.Instance.smoothTransitionCurve, true, () => {
			yspeed = Mathf.Sign(yPos) * -1;
			SynchronizedFire?.Invoke();
		});
	}

	protected override void Awake() {
		MovementRange = new Range(CameraManager.CameraBounds.bottom + 8f, CameraManager.CameraBounds.top - 5f);
		myFormation = GetComponent<Formation>();
		originalSpeed = movementManager.speed;
		base.Awake();
	}

	protected override void OnDisable() {
		base.OnDisable();
		StopAllCoroutines();
		movementManager.StopWaypointMovement(Waypoint.StopStyle.FullReset);
		foreach (GalaxyInvaderBehaviour invader in invaders) {
			invader.CloseToBorder -= HandleCloseToBorder;
			invader.healthManager.OnDeath -= HandleOnDeath;
		}
		invaders.Clear();
	}

	protected override void Update() {
		base.Update();
		movementManager.Move(0, yspeed);
	}

	private IEnumerator InvaderSpawnRoutine() {
		foreach(FormationSlot slot in myFormation.Slots) {
			Vector3 spawnPosition = new Vector3(CameraManager.CameraBounds.right + 10, slot.WorldPosition.y);
			GalaxyInvaderBehaviour gib = PoolManager.Instance.Spawn(invaderPrefab.gameObject, spawnPosition).GetComponent<GalaxyInvaderBehaviour>();
			invaders.Add(gib);
			gib.CloseToBorder += HandleCloseToBorder;
			gib.healthManager.OnDeath += HandleOnDeath;
			gib.transform.parent = transform;
			gib.Spawn(slot.WorldPosition, true);
			gib.SetInvaderGroup(this);
			yield return new WaitForEndOfFrame();
		}
	}
}
