/*
 * Enemy projectile that faces the nearest player on spawn and eases up to full forward speed over
 * a 0.75 s pulse. When it touches an object on layer 8, it deals itself its whole current health.
 * With a piece prefab set, spawn rolls a piece count, speed, scale, health and random spin. If
 * there is more than one piece, that many fragments spawn on death. OnDisable disarms it and
 * removes the death handler, which SetParameters adds back only for counts above 1.
 */
using UnityEngine;
using System;

public class IceBallBehaviour : EnemyBehaviour {
	#region fields
	
	private Transform target;
	
	[SerializeField]
	private AnimationCurve accelerationCurve;
	private Pulse accelerationPulse;
	private bool armed;
	
	[SerializeField]
	private GameObject piecePrefab;
	
	[SerializeField]
	private bool scaleByPieceCount;
	
	
	private int pieceCount;
	
	private Rotator rotator;
	
	[SerializeField]
	private bool rotateRandomly = true;
	
	private float moveSpeed;
	
	#endregion
	
	#region monobehaviours
	
	void Awake () {
		rotator = GetComponentInChildren<Rotator>();
		accelerationPulse = new Pulse(0.75f, accelerationCurve, false);
	}
	
	protected override void OnSpawn() {
		base.OnSpawn();
		if (piecePrefab != null) {
			// Integer Range excludes its maximum, so the count is 2, 3 or 4.
			pieceCount = UnityEngine.Random.Range(2,5);
			
			SetSpeed(UnityEngine.Random.Range(0.5f, 3f));
			
			SetParameters();
			RandomRotation();
		}
		
		
		target = Singleton<ActiveObjectManager>.Instance.GetClosestObjectByTag("Player", myTrans);
		// With no player found, it faces the camera's left edge at height 0.
		Vector3 lookAtPoint = (target == null)? new Vector3(CameraManager.CameraBounds.left,0f,0f) : target.position;
		StartTrail();
		myTrans.LookAt(lookAtPoint);
		accelerationPulse.Restart();
		armed = true;
	}
	
	protected override void OnSetup() {
		base.OnSetup();
	}
	
	public void SetSpeed(float value) {
		moveSpeed = value;
	}
	
	public void RandomRotation() {
		if (rotator == null || !rotateRandomly) {
			return;
		}
		rotator.rotationAxis = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
		rotator.rotationSpeed = UnityEngine.Random.value * 50f;
	}
	
	protected virtual void OnDisable() {
		this.armed = false;
		StopAllCoroutines();
		weaponManager.StopAllWeaponSystems();
		healthManager.OnDeath -= HandleOnDeath;
	}
	
	public void SetParameters() {
		if (scaleByPieceCount) {
			// Scale grows with the square root of pieces plus one: 3 pieces and a factor of 1.1
			// give 1.1 × 2 = 2.2.
			float scale = UnityEngine.Random.Range(1f, 1.2f) * Mathf.Pow((pieceCount + 1), 0.5f);
			Pivot.transform.localScale = new Vector3(scale,scale,scale);
		}
		// Health is max health times pieces, but never below max health, so a count of 0 still
		// gets full health.
		healthManager.CurrentHealth = Mathf.Max(healthManager.maxHealth, healthManager.maxHealth * pieceCount);
		if (pieceCount > 1) {
			healthManager.OnDeath += HandleOnDeath;
		} else {
			healthManager.OnDeath -= HandleOnDeath;
		}
	}
	
	private void HandleOnDeath(EnemyHealthManager sender, PlayerType killer) {
		for (int i = 0 ; i < pieceCount; i++) {
				// Each fragment is set up after Spawn and moves at 25–75% of this object's speed.
				AsteroidBehaviour behaviour = Singleton<PoolManager>.Instance.Spawn(piecePrefab, myTrans.position).GetComponent<AsteroidBehaviour>();
				behaviour.Spawn(Vector3.left);
				behaviour.SetParameters();
				behaviour.SetSpeed(moveSpeed * UnityEngine.Random.Range(0.25f, 0.75f));
				behaviour.RandomRotation();
				behaviour.myTrans.LookAt(myTrans.position + myTrans.forward + myTrans.up * Utility.RandomValue);
			}
	}
	
	void Update () {
		if (!isActive || movementManager.UsePathToMove) {
			return;
		}
		
		if (!accelerationPulse.IsDone) {
			movementManager.Move(accelerationPulse.Value, 0f);
		} else {
			movementManager.Move(1f, 0f);
		}
	}
	
	protected virtual void OnCollisionEnter2D (Collision2D coll) {
		
		if (!armed || coll.gameObject.layer != 8) {
			return;
		}
		// Damage equals current health, so one contact kills it. The player type is read from the
		// PlayerManager on the hit object.
		Damage damage = new Damage(healthManager.CurrentHealth, coll.gameObject.GetComponent<PlayerManager>().MyPlayer.PlayerType, DamageType.Impact, false, coll.contacts[0].point);
		damage.SetDirection(Utility.DirectionVector(transform.position, coll.contacts[0].point));
		damage.ShowDamageNumber = false;
		HealthManager.DealDamage(healthManager, damage);
	}
	#endregion
}
