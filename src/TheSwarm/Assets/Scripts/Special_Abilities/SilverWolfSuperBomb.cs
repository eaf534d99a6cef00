/*
 * First removes enemy bullets within a radius of the mech, then damages every body with a
 * HealthManager inside the same radius. Activate runs BombRoutine on GameManager's instance, so
 * the routine's lifetime is tied to GameManager rather than to this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SilverWolfSuperBomb : MechSpecialAbility
{
	[SerializeField]
	private float radius = 30;
	[SerializeField]
	private float damage = 40;

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		
	}
	
	public override bool Activate()
	{
		Debug.Log("SilverWolfSuperBomb.Activate");
		if (!base.Activate())
        {
            return false;
        }

		GameManager.Instance.StartCoroutine(BombRoutine());

		return true;
	}

	public override void CloneValues(SpecialAbility cloneFrom)
	{
		base.CloneValues(cloneFrom);

		SilverWolfSuperBomb swsb = cloneFrom as SilverWolfSuperBomb;
		if (swsb == null)
		{
			Debug.LogWarning("Cloned mech ability didn't match!");
			return;
		}
		radius = swsb.radius;
		damage = swsb.damage;
	}
	
	private IEnumerator BombRoutine()
	{
		// The effect scale is radius/30, so the default radius of 30 gives a scale of 1.
		VisualManager.DoDirectionalVFX(myTrans.position, Vector3.forward, radius / 30, Color.white, (int)VisualManager.DirectionalVFXType.SuperBomb);
		
		// The first pass looks only at the EnemyBullets layer and destroys each body's Projectile
		// once. hitTargets records those bodies so that the damage pass skips them.
		int mask = 1 << LayerMask.NameToLayer("EnemyBullets");
		List<Rigidbody2D> hitTargets = new List<Rigidbody2D>();
		
		Utility.PlaySound("silverwolf_bomb");
		
		// Shake the camera
		CameraManager.ScreenShake(myTrans.position, Curves.Instance.largeShakeCurve, 5, 1);
		
		// Do first layer, where we only deactivate any enemy bullets found.
		Rigidbody2D hitBody;
		foreach (Collider2D hit in Physics2D.OverlapCircleAll(new Vector2(myTrans.position.x, myTrans.position.y), radius, mask))
		{
			hitBody = hit.attachedRigidbody;
			if (hitBody != null && !hitTargets.Contains(hitBody))
			{
				if (hitBody.GetComponent<Projectile>() != null)
				{
					hitBody.GetComponent<Projectile>().Destroy();
					hitTargets.Add(hitBody);
				}
			}
		}
		
		yield return new WaitForEndOfFrame();

		// Prepare the mask for our subsequent calls
		mask = Utility.GetBulletLayerMask(9, true);

		// Deal massive damage to everything in the radius.
		Collider2D[] hits = Physics2D.OverlapCircleAll(new Vector2(myTrans.position.x, myTrans.position.y), radius, mask);
		int hitCounter = 0;
		// The hit list is taken once. Bodies are handled in batches of hitFactor, with a frame
		// yielded before each batch. For example, 25 hits give a hitFactor of 3 and yields before
		// hits 0, 3, …, 24, so nine frames; fewer than 10 hits yield once per hit.
		int hitFactor = 1 + (hits.Length / 10);
		foreach (Collider2D hit in hits)
		{
			hitBody = hit.attachedRigidbody;
			// The mech's own body is skipped before the counter advances, so it does not count
			// toward a batch.
			if (hitBody == myBody)
			{
				continue;
			}
			
			if (hitCounter % hitFactor == 0) // spread the hits over roughly ten frames
			{
				yield return new WaitForEndOfFrame();
			}
			
			// Damage lands once per rigidbody, even when the body has several colliders in range.
			if (hitBody != null && !hitTargets.Contains(hitBody))
			{
				if (hitBody.GetComponent<HealthManager>() != null)
				{
					HealthManager.DealDamage(hitBody, new Damage(damage, playerType, DamageType.SpecialAbility, false, hitBody.transform.position));
					hitTargets.Add(hitBody);
				}
			}
			
			hitCounter++;
		}
	}
}
