/*
 * Meteor that starts its trail on spawn. On any 2D collision, it starts an area damage explosion
 * of explosionRadius at its position and returns itself to the pool. The explosion coroutine runs
 * on the ProjectileManager singleton, so it is not stopped when this object is despawned.
 */
using UnityEngine;

public class IceMeteorBehaviour : EnemyBehaviour {
	#region fields
	
	[SerializeField]
	private Damage damage;
	
	[Range(5f, 15f)]
	[SerializeField]
	private float explosionRadius = 10f;
	[SerializeField]
	private string explosionSoundBank;
	[SerializeField]
	private Color mainEffectColour;
	[SerializeField]
	private Color secondaryEffectColour;

	private PoolObject poolObject;
	private Rotator rotator;
	
	[SerializeField]
	private bool rotateRandomly = true;
	
	#endregion
	
	#region monobehaviours
	
	void Awake () {
		poolObject = GetComponent<PoolObject>();
		rotator = GetComponentInChildren<Rotator>();
	}
	
	protected override void OnSpawn() {
		base.OnSpawn();
		StartTrail();
	}
	
	protected override void OnSetup() {
		
		base.OnSetup();
	}
	
	/// <summary>
	/// Gives the child Rotator a random axis with components in 0..1 and a speed up to 50. It does
	/// nothing without a Rotator or when rotateRandomly is off.
	/// </summary>
	public void RandomRotation() {
		if (rotator == null || !rotateRandomly) {
			return;
		}
		rotator.rotationAxis = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
		rotator.rotationSpeed = UnityEngine.Random.value * 50f;
	}
	
	
	protected virtual void OnDisable() {
		StopAllCoroutines();
		weaponManager.StopAllWeaponSystems();
	}
	
	protected virtual void OnCollisionEnter2D (Collision2D coll) {
		
		damage.SetPosition(myTrans.position);
		Singleton<ProjectileManager>.Instance.StartCoroutine(Projectile.AoEDamageExplosion(this.damage, myTrans.position, explosionRadius, mainEffectColour, mainEffectColour, 1, explosionSoundBank));
		Singleton<PoolManager>.Instance.Despawn(poolObject);
	}
	#endregion
}
