using UnityEngine;
using System.Collections;

/// <summary>
/// Blue Falcon's super: a barrage of homing missiles from the missile launcher, fanned out ahead.
/// </summary>
public class BlueFalconBarrage : MechSpecialAbility
{
	[SerializeField]
	private int missileCount = 24;
	[SerializeField]
	private float interval = 0.05f;
	[SerializeField]
	private float spreadAngle = 60f;
	[SerializeField]
	private float homing = 360f;

	public override bool Activate()
	{
		Debug.Log("BlueFalconBarrage.Activate");
		if (!base.Activate())
		{
			return false;
		}

		isActive = true;
		StartCoroutine(BarrageRoutine());

		return true;
	}

	public override void Deactivate()
	{
		base.Deactivate();
		StopAllCoroutines();
		isActive = false;
	}

	public override void CloneValues(SpecialAbility cloneFrom)
	{
		base.CloneValues(cloneFrom);

		BlueFalconBarrage bfb = cloneFrom as BlueFalconBarrage;
		if (bfb == null)
		{
			Debug.LogWarning("Cloned mech ability didn't match!");
			return;
		}
		missileCount = bfb.missileCount;
		interval = bfb.interval;
		spreadAngle = bfb.spreadAngle;
		homing = bfb.homing;
	}

	private IEnumerator BarrageRoutine()
	{
		WeaponData data = new WeaponData(playerType, WeaponType.Secondary_MissileLauncher);
		data.SetProperty(new WeaponProperty(WeaponProperty.Type.Homing, homing));
		WeaponSystem barrage = new WeaponSystem { manager = myTrans.GetComponent<WeaponManager>(), weapon = Singleton<ItemManager>.Instance.GetWeapon(WeaponType.Secondary_MissileLauncher), weaponData = data };

		for (int i = 0; i < missileCount; i++)
		{
			barrage.weapon.Fire(myTrans.position, Quaternion.AngleAxis(Random.Range(-spreadAngle, spreadAngle), Vector3.forward) * Vector3.right, barrage);
			yield return new WaitForSeconds(interval);
		}

		Deactivate();
	}
}
