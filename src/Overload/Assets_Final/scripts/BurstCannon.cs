/*
 * Weapon that fires one projectile per shot; its damage, fire rate and colours come straight from
 * its own fields, and the WeaponData argument is ignored.
 */
using UnityEngine;

public class BurstCannon : Weapon 
{



    protected override void FireWeapon(Vector3 position, Vector3 direction, WeaponSystem weaponSystem, float interpolationTime = 0f, Transform originTransform = null)
    {
        FireProjectile(position, direction, weaponSystem, interpolationTime, originTransform);
    }

    /// <summary>
    /// Sealed, so subclasses cannot make damage depend on WeaponData again.
    /// </summary>
    protected sealed override float GetBaseDamage(WeaponData data)
    {
        return damage;
    }

    /// <summary>
    /// Sealed in the same way; the fire rate is fixed per weapon.
    /// </summary>
    protected sealed override float GetFireRate(WeaponData data)
    {
        return fireRate;
    }

    public override Color GetPrimaryColour(WeaponData data)
    {
        return primaryColour;
    }

    public override Color GetSecondaryColour(WeaponData data)
    {
        return secondaryColour;
    }
}
