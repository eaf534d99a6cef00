using UnityEngine;
using System.Collections;

/// <summary>
/// Black Bear's super: the bubble shield, a spell of invulnerability.
/// </summary>
public class BlackBearShield : MechSpecialAbility
{
	/// <summary>
	/// How long before a bubble ends its end sound plays.
	/// </summary>
	public static float shieldEndSoundOffset = 1f;

	/// <summary>
	/// Shield damage taken while the special melee (reflecting shield) is held is multiplied by this.
	/// </summary>
	public static float SpecialMeleeDamageReduction = 0.5f;

	/// <summary>
	/// Movement is multiplied by this while the special melee is held.
	/// </summary>
	public static float SpecialMeleeMovementSlowdown = 0.5f;

	[SerializeField]
	private float duration = 8;

	public override bool Activate()
	{
		Debug.Log("BlackBearShield.Activate");
		if (!base.Activate())
		{
			return false;
		}

		isActive = true;
		myTrans.GetComponent<PlayerHealthManager>().Invulnerability(duration);
		StartCoroutine(ShieldRoutine());

		return true;
	}

	public override void Deactivate()
	{
		base.Deactivate();
		isActive = false;
	}

	public override void CloneValues(SpecialAbility cloneFrom)
	{
		base.CloneValues(cloneFrom);

		BlackBearShield bbs = cloneFrom as BlackBearShield;
		if (bbs == null)
		{
			Debug.LogWarning("Cloned mech ability didn't match!");
			return;
		}
		duration = bbs.duration;
	}

	private IEnumerator ShieldRoutine()
	{
		yield return new WaitForSeconds(duration);
		Deactivate();
	}
}
