using UnityEngine;

/// <summary>
/// Class to use a HealthManger for an indestructible object.
/// </summary>
public class Indestructible : HealthManager {

  /// <summary>
  /// Raised whenever this object is hit.
  /// </summary>
	public event EnemyHealthManager.HealthUpdateAction OnHealthUpdate;
	
	public override Collider2D HitBox {
		get {
			if (hitBox == null) {
				hitBox = GetComponentInChildren<Collider2D>();
			}
			return hitBox;
		} set {
			hitBox = value;
		}
	}

	/// <summary>
	/// This setter ignores alwaysIntangible.
	/// </summary>
	public override bool IsIntangible {
		get {
			return base.IsIntangible;
		}
		set {
			isIntangible = value;
		}
	}

	protected override void OnEnable(){
		base.OnEnable ();
	}
	
	/// <summary>
	/// Reports the hit with 1f and always returns 0, so DealDamage returns false and TookDamage
	/// never fires for this object.
	/// </summary>
	protected override float Damage(Damage damage, bool showDamageNumbers = true){
		if (OnHealthUpdate != null) {
			OnHealthUpdate(1f, damage);
		}
		return 0;
	}

	public override bool IsDamageLethal(Damage damage) {
		return false;
	}
}
