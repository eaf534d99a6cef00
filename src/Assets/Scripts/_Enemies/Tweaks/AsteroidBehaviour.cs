/*
 * Controls an asteroid that moves forward at a random speed and faces the left camera bound at a
 * random height. An asteroid spawned with a piece prefab splits on death into two to four smaller
 * asteroids, each slower than its parent. Health scales with the piece count, and an asteroid that
 * hits a layer 8 object deals damage to itself equal to its remaining health.
 */
using UnityEngine;

public class AsteroidBehaviour : EnemyBehaviour
{
	[SerializeField]
	private GameObject piecePrefab;
	[SerializeField]
	private bool rotateRandomly = true;
	[SerializeField]
	private bool scaleByPieceCount;

	private int pieceCount;
	private Rotator rotator;
	private float moveSpeed;

	#region Setup

	protected override void OnSpawn()
	{
		base.OnSpawn();

		if (piecePrefab != null)
		{
			// Random.Range with ints excludes the upper value, so this gives 2, 3 or 4 pieces.
			pieceCount = Random.Range(2, 5);

			SetSpeed(Random.Range(.5f, 3f));
			SetParameters();
			RandomRotation();
			myTrans.LookAt(new Vector3(CameraManager.CameraBounds.left, CameraManager.CameraBounds.height * Utility.RandomValue));
		}
	}

	protected override void OnSetup()
	{
		base.OnSetup();
	}

	public void SetSpeed(float value)
	{
		moveSpeed = value;
	}

	public void RandomRotation()
	{
		if (rotator != null && rotateRandomly)
		{
			rotator.rotationAxis = new Vector3(Random.value, Random.value, Random.value);
			rotator.rotationSpeed = Random.value * 50f;
		}
	}

	private void Awake()
	{
		rotator = GetComponentInChildren<Rotator>();
	}

	protected virtual void OnDisable()
	{
		StopAllCoroutines();
		weaponManager.StopAllWeaponSystems();

		// Removes the death handler so that a pooled asteroid does not keep it when reused.
		healthManager.OnDeath -= HandleOnDeath;
	}

	public void SetParameters()
	{
		if (scaleByPieceCount)
		{
			// Example: 3 pieces give sqrt(4) = 2, times 1 to 1.2, for a scale of 2 to 2.4.
			float size = Mathf.Pow(pieceCount + 1, 0.5f) * Random.Range(1f, 1.2f);

			Pivot.transform.localScale = new Vector3(size, size, size);
		}

		// 3 pieces give three times maxHealth; 0 or 1 piece leaves maxHealth.
		healthManager.CurrentHealth = Mathf.Max(healthManager.maxHealth, healthManager.maxHealth * pieceCount);

		// Only an asteroid with more than one piece splits; otherwise the handler is removed.
		if (pieceCount > 1)
			healthManager.OnDeath += HandleOnDeath;
		else
			healthManager.OnDeath -= HandleOnDeath;
	}

	private void HandleOnDeath(EnemyHealthManager sender, PlayerType killer)
	{
		for (int i = 0; i < pieceCount; i++)
		{
			// Each piece appears at this asteroid's position and moves at 25-75% of its speed,
			// aimed along this asteroid's forward with a random upward offset.
			AsteroidBehaviour asteroidPiece = Singleton<PoolManager>.Instance.Spawn(piecePrefab, myTrans.position).GetComponent<AsteroidBehaviour>();

			// sets bounds etc
			asteroidPiece.Spawn(Vector3.left);
			asteroidPiece.SetParameters();

			// sets parameters
			asteroidPiece.SetSpeed(moveSpeed * Random.Range(.25f, .75f));
			asteroidPiece.RandomRotation();
			asteroidPiece.myTrans.LookAt(myTrans.position + myTrans.forward + myTrans.up * Utility.RandomValue);
		}
	}

	#endregion

	#region Movement

	private void Update()
	{
		if (!isActive)
			return;

		movementManager.Move(moveSpeed, 0);
	}

	protected virtual void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.layer == 8)
		{
			// Damage equals the asteroid's current health, with the colliding player's type; layer
			// 8 objects are read for a PlayerManager.
			Damage damage = new Damage(healthManager.CurrentHealth, coll.gameObject.GetComponent<PlayerManager>().MyPlayer.PlayerType, DamageType.Impact, false, coll.contacts[0].point);
			// Points from the asteroid toward the contact point.
			damage.SetDirection(Utility.DirectionVector(transform.position, coll.contacts[0].point));
			damage.ShowDamageNumber = false;
			HealthManager.DealDamage(healthManager, damage);
		}
	}

	#endregion
}
