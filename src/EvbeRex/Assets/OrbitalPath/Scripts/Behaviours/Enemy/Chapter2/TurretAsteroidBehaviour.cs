/*
 * Asteroid that randomly arms itself with either visible turrets and a cannon or a missile pod and
 * missiles. It also moves at a random speed and adds a death explosion at its first turret.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TurretAsteroidBehaviour : AsteroidBehaviour
{
	#region Variables
	[SerializeField]
	List<Renderer> turrets = new List<Renderer>();
	[SerializeField]
	Renderer missilePod = null;
	#endregion Variables


	#region Functions
	protected override void OnSpawn()
	{
		base.OnSpawn();
	}

	protected override void OnSetup()
	{
		base.OnSetup();

		// The handler added here is removed in OnDisable. This pairing keeps pooled reuse from
		// stacking duplicate death handlers.
		healthManager.OnDeath += Die;

		SetSpeed(Random.Range(1.0f, 3.0f));

		// About two thirds of spawns get turrets, and the rest get the missile pod.
		if (Random.value > 0.33f)
		{
			StartCoroutine(SetTurret());
		}
		else
		{
			StartCoroutine(SetMissilePod());
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		healthManager.OnDeath -= Die;
	}

	void Die(EnemyHealthManager sender, PlayerType killer)
	{
		healthManager.DoDeathExplosion(turrets[0].transform.position, 0.5f, EnemyHealthManager.ExplosionType.Default);
	}

	/// <summary>
	/// This empty override does not call the base, so this asteroid does nothing on collision.
	/// </summary>
	protected override void OnCollisionEnter2D(Collision2D coll)
	{
	}
	#endregion

	#region Coroutines
	/// <summary>
	/// The visuals switch half a second in, and the weapon starts half a second after that.
	/// </summary>
	IEnumerator SetTurret()
	{
		yield return new WaitForSeconds(0.5f);
		turrets.ForEach(t => { t.enabled = true; });
		missilePod.enabled = false;

		yield return new WaitForSeconds(0.5f);
		weaponManager.StartWeaponSystem((int)AllWeaponSystems.Cannon);
	}

	IEnumerator SetMissilePod()
	{
		yield return new WaitForSeconds(0.5f);
		turrets.ForEach(t => { t.enabled = false; });
		missilePod.enabled = true;

		yield return new WaitForSeconds(0.5f);
		weaponManager.StartWeaponSystem((int)AllWeaponSystems.Missiles);
	}
	#endregion
}
