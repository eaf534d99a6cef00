/*
 * An enemy health manager that forwards damage to another HealthManager, either on every hit or
 * only on death, as one hit equal to its own adjusted max health. relayEnabled can turn forwarding
 * off at runtime.
 */
using UnityEngine;
using System;

public class RelayHealthManager : EnemyHealthManager 
{
	[SerializeField] private bool relayDamageOnlyOnDeath;

	[SerializeField] private bool onlyRelayDamage;
	public bool OnlyRelayDamage
	{
		get
		{
			return onlyRelayDamage;
		}
	}

	[SerializeField] private bool showDamageNumber;

	[SerializeField] private HealthManager relayTarget;

	public bool relayEnabled = true;

	protected override float Damage (Damage damage, bool showDamageNumbers)
	{
		if (relayEnabled && !relayDamageOnlyOnDeath)
		{
			damage.ShowDamageNumber = showDamageNumber;

			HealthManager.DealDamage(relayTarget, damage);
		}

		// With onlyRelayDamage set it reports 0 and its own health is not reduced.
		return onlyRelayDamage ? 0f : base.Damage (damage, showDamageNumber);
	}

	protected override void Die (Damage killerDamage)
	{
		if (relayDamageOnlyOnDeath && relayEnabled)
		{
			Damage damage = new Damage((float)adjustedMaxHealth, killerDamage.Origin, killerDamage.Type, killerDamage.IsCrit, killerDamage.Position);

			HealthManager.DealDamage(relayTarget, damage);
		}

		base.Die (killerDamage);
	}

	public void SetRelayTarget (EnemyHealthManager target)
	{
		relayTarget = target;
	}
}
