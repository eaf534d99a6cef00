/*
 * Holds a weapon's stat modifiers as named float properties in two layers, permanent and timed
 * temporary, which GetProperty adds on top of a default. Stats are derived as (base + NameBonus) ×
 * NameMultiplier. Permanent values near zero are dropped rather than stored, so a missing key and
 * zero read the same, and HasProperty only tests for a non-zero sum. Changes raise
 * WeaponPropertiesChanged. Timed changes run as coroutines on a WeaponManager and undo themselves
 * unless the temporary layer was reset in the meantime. WeaponProperty and WeaponProperties hold
 * an inspector-editable list of typed values with a lazily built lookup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
[Serializable]
public class WeaponData {
	protected WeaponType weaponType;
	/// <summary>
	/// Permanent layer; the origin player is also kept here under OriginPlayer.
	/// </summary>
	Dictionary<string, float> properties = new Dictionary<string, float>();
	/// <summary>
	/// Temporary layer; ResetTemporaryProperties swaps in a new dictionary, and running timers
	/// detect the reset by comparing references.
	/// </summary>
	[NonSerialized]
	Dictionary<string, float> temporaryProperties = new Dictionary<string, float>();
	/// <summary>
	/// Holds the token of the latest non-stacking timer for each property, so only that timer may
	/// remove the value when it ends.
	/// </summary>
	[NonSerialized]
	Dictionary<string, object> temporaryOwners = new Dictionary<string, object>();

	/// <summary>
	/// SetOrigin stores the origin as a property, so a new player weapon starts with one entry and
	/// an enemy weapon with none.
	/// </summary>
	public WeaponData(PlayerType origin, WeaponType type) {
		properties = new Dictionary<string, float>();
		weaponType = type;
		SetOrigin(origin);
	}

	public event Action<WeaponData> WeaponPropertiesChanged;
	public WeaponType WeaponType {
		get { return weaponType; }
	}

	public float GetModifiedDamage(float damage) {
		return GetModifiedStat("Damage", damage);
	}
	public float GetModifiedFireRate(float fireRate) {
		return GetModifiedStat("FireRate", fireRate);
	}

	public float GetModifiedCritChance(float critChance) {
		return GetModifiedStat("CritChance", critChance);
	}
	public float GetModifiedCritMultiplier(float critMultiplier) {
		return GetModifiedStat("CritMultiplier", critMultiplier);
	}

	public float GetModifiedProjectileSpeed(float projectileSpeed) {
		return GetModifiedStat("ProjectileSpeed", projectileSpeed);
	}

	/// <summary>
	/// E.g. base damage 10, DamageBonus 5 and DamageMultiplier 1.5 give (10 + 5) × 1.5 = 22.5. A
	/// missing bonus adds 0, and a multiplier whose layers sum to near zero counts as absent,
	/// giving 1.
	/// </summary>
	public float GetModifiedStat(string statName, float baseStat) {
		float multiplier = (HasProperty(statName + "Multiplier")) ? GetProperty(statName + "Multiplier") : 1.0f;
		return ((baseStat + GetProperty(statName + "Bonus")) * multiplier);
	}

	public PlayerType Origin {
		get {
			float value;
			// No entry, or a value outside 1–4, means the weapon belongs to an enemy.
			if (properties.TryGetValue("OriginPlayer", out value) && (int)value >= 1 && (int)value <= 4)
				return (PlayerType)(int)value;
			return PlayerType.Enemy;
		}
	}

	/// <summary>
	/// Adds to the permanent value and removes the key when the sum lands near zero, so 0.5
	/// followed by −0.5 leaves no entry. A near-zero amount on a missing key stores nothing but
	/// still raises the event.
	/// </summary>
	public void ModifyProperty(string property, float amount) {
		if (!properties.ContainsKey(property) && !Utility.GetIsAlmostZero(amount))
			properties.Add(property, amount);
		else if (properties.ContainsKey(property)) {
			properties[property] += amount;
			if (Utility.GetIsAlmostZero(properties[property]))
				properties.Remove(property);
		}

		if (WeaponPropertiesChanged != null)
			WeaponPropertiesChanged(this);
	}

	/// <summary>
	/// Stores a flag-style 1 only when the key is absent; otherwise it returns false and leaves the
	/// value untouched.
	/// </summary>
	public bool AddProperty(string property) {
		if (!properties.ContainsKey(property)) {
			properties.Add(property, 1.0f);
			if (WeaponPropertiesChanged != null)
				WeaponPropertiesChanged(this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Raises the event even when the key was not present.
	/// </summary>
	public void RemoveProperty(string property) {
		properties.Remove(property);
		if (WeaponPropertiesChanged != null)
			WeaponPropertiesChanged(this);
	}


	public void SetProperty(WeaponProperty property) {
		SetProperty(property.type.ToString(), property.value);
	}
	/// <summary>
	/// Overwrites rather than adds, and a near-zero amount deletes the key. The event is skipped
	/// only when the key was missing and nothing was added.
	/// </summary>
	public void SetProperty(string property, float amount) {
	    if (!properties.ContainsKey(property)) {
            if(!Utility.GetIsAlmostZero(amount)) {
                properties.Add(property, amount);
                if(WeaponPropertiesChanged != null)
                    WeaponPropertiesChanged(this);
            }
	    } else {
            if(Utility.GetIsAlmostZero(amount))
                properties.Remove(property);
            else
                properties[property] = amount;
            if(WeaponPropertiesChanged != null)
                WeaponPropertiesChanged(this);
	    }
	}

	public void AddTemporaryProperty(WeaponManager manager, WeaponProperty.Type property, float amount, float duration, bool stack = false) {
		AddTemporaryProperty(manager, property.ToString(), amount, duration, stack);
	}
	/// <summary>
	/// The coroutine runs on the given manager, so deactivating or destroying that manager's object
	/// stops the timer before the value is undone.
	/// </summary>
	public void AddTemporaryProperty(WeaponManager manager, string property, float amount, float duration, bool stack = false) {
		manager.StartCoroutine(TemporaryPropertyRoutine(property, amount, duration, stack));
	}
	/// <summary>
	/// Without stack, the amount replaces any current temporary value. With stack, it is added, and
	/// the key is removed if the sum reaches near zero.
	/// </summary>
	void ModifyTemporaryProperty(string property, float amount, bool stack = false) {
		if (!temporaryProperties.ContainsKey(property))
			temporaryProperties.Add(property, amount);
		else if (stack) {
		    temporaryProperties[property] += amount;
		    if(Utility.GetIsAlmostZero(temporaryProperties[property]))
				temporaryProperties.Remove(property);
		}
		else
			temporaryProperties[property] = amount;

		if (WeaponPropertiesChanged != null)
			WeaponPropertiesChanged(this);
	}
	void RemoveTemporaryProperty(string property) {
		temporaryProperties.Remove(property);
		if (WeaponPropertiesChanged != null)
			WeaponPropertiesChanged(this);
	}

	IEnumerator TemporaryPropertyRoutine(string property, float amount, float duration, bool stack = false) {
		// If ResetTemporaryProperties swaps the dictionary during the wait, this timer ends
		// without touching the new one.
		Dictionary<string, float> activeProperties = temporaryProperties;
		object token = new object();
		// The newest non-stacking timer claims the property. E.g. Damage 5 for 3 s, then Damage 8
		// for 3 s one second later: the first timer finds the second's token at 3 s, so 8 stays
		// until 4 s.
		if (!stack)
			temporaryOwners[property] = token;
		ModifyTemporaryProperty(property, amount, stack);
		yield return new WaitForSeconds(duration);
		if (activeProperties != temporaryProperties)
			yield break;
		// A stacking timer subtracts exactly what it added, so overlapping stacks unwind one at a
		// time.
		if (stack)
			ModifyTemporaryProperty(property, -amount, true);
		else if (temporaryOwners[property] == token)
			RemoveTemporaryProperty(property);
	}

	public void SetOrigin(PlayerType origin) {
		// Enemy and any other type map to 0, which SetProperty stores as no entry and Origin reads
		// back as Enemy.
		int originValue = 0;
		switch (origin) {
			case PlayerType.Player1:
				originValue = 1;
				break;
			case PlayerType.Player2:
				originValue = 2;
				break;
			case PlayerType.Player3:
				originValue = 3;
				break;
			case PlayerType.Player4:
				originValue = 4;
				break;
		}

		SetProperty("OriginPlayer", originValue);
	}

    /// <summary>
    /// Replacing the dictionary rather than clearing it is what lets running timers notice the
    /// reset.
    /// </summary>
    public void ResetTemporaryProperties() {
        temporaryProperties = new Dictionary<string, float>();
        if (WeaponPropertiesChanged != null)
            WeaponPropertiesChanged(this);
    }

	public bool IsPlayerWeapon {
		get { return (Origin == PlayerType.Enemy) ? false : true; }
	}
	public virtual string GetName {
		get { return WeaponType.ToString(); }
	}

	public float GetProperty(WeaponProperty.Type property, float defaultValue = 0f) {
		return GetProperty(property.ToString(), defaultValue);
	}
	/// <summary>
	/// Sums the default, the permanent value and the temporary value; e.g. default 0, permanent 2
	/// and temporary 3 give 5.
	/// </summary>
	public float GetProperty(string property, float defaultValue = 0f) {
	    float prop = defaultValue;
		float value;
		if (properties.TryGetValue(property, out value))
		prop += value;
		if (temporaryProperties.TryGetValue(property, out value))
		prop += value;
		return prop;
	}

	public bool HasProperty(WeaponProperty.Type property) {
		return HasProperty(property.ToString());
	}
	/// <summary>
	/// Tests the summed layers, so a permanent 1 cancelled by a temporary −1 reads as absent.
	/// </summary>
	public bool HasProperty(string property) {
		return !(Utility.GetIsAlmostZero(GetProperty(property)));
	}
}
[Serializable]
public struct WeaponProperty {
	public const Type None = Type.Empty;
	public Type type;

	public float value;
	public WeaponProperty(Type type, float value) {
		this.type = type;
		this.value = value;
	}
	/// <summary>
	/// WeaponData keys are built with ToString on these members, so renaming a member changes its
	/// key.
	/// </summary>
	public enum Type {
		Empty,
		Homing,
		AreaOfEffect,
        Deviation,
        Multishot,
		TrailEmission,
		Stabilization,
        Gravity,
        ProximityDetonation,
        ShieldMultiplier,
        ArmorMultiplier,
        DeathTimer,
        Damping,
        DeathByDampThreshold,
        DeathByDistance,

        DeathPastX,
        DeathPastY,

        Intangible
	}
}

[Serializable]
public class WeaponProperties {
	/// <summary>
	/// Built lazily from the serialized array on first use, then kept in step with it by the
	/// setters.
	/// </summary>
	Dictionary<WeaponProperty.Type, float> props;
	[SerializeField] WeaponProperty[] properties;

	public WeaponProperties() {	}

	public Dictionary<WeaponProperty.Type, float> Props {
		get {
			SetupProps();
			return props;
		}
	}
	void SetupProps() {
		if (props == null) {
			props = new Dictionary<WeaponProperty.Type, float>();
			// Each type may appear only once in the array, because Add throws on a duplicate key.
			for (int i = 0; i < properties.Length; i++) {
				props.Add(properties[i].type, properties[i].value);
			}
		}
	}

	public float GetProperty(WeaponProperty.Type property) {
		SetupProps();
		float value = 0;
		props.TryGetValue(property, out value);
		return value;
	}
	
	public bool HasProperty(WeaponProperty.Type property) {
		SetupProps();
		// Zero is returned both for a stored zero and for a missing key, so the two cannot be told
		// apart.
		if (GetProperty(property) == 0f)
			return false;
		return true;
	}

	public void EnableProperty(WeaponProperty.Type property) {
		SetProperty(property, 1f);
	}
	public void DisableProperty(WeaponProperty.Type property) {
		SetProperty(property, 0f);
	}

	/// <summary>
	/// Only types already listed in the array can change; others are ignored, so EnableProperty
	/// cannot add a new type.
	/// </summary>
	public void SetProperty(WeaponProperty.Type property, float value) {
		SetupProps();
		if (props.ContainsKey(property)) {
			props[property] = value;
			for (int i = 0; i < properties.Length; i++) {
				if (properties[i].type == property)
					properties[i].value = value;
			}
		}
	}
	/// <summary>
	/// Adds to both the lookup and the matching array entry; types not in the array are ignored.
	/// </summary>
	public void ModifyProperty(WeaponProperty.Type property, float amount) {
		SetupProps();
		if (props.ContainsKey(property)) {
			props[property] += amount;
			for (int i = 0; i < properties.Length; i++) {
				if (properties[i].type == property)
					properties[i].value += amount;
			}
		}
	}
}
