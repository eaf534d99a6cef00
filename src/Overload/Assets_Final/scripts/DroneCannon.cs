/*
 * Weapon that fires one projectile per shot and keeps the base class's damage, rate and colour
 * lookups.
 */
using UnityEngine;

public class DroneCannon : Weapon {



    protected override void FireWeapon(Vector3 position, Vector3 direction, WeaponSystem weaponSystem, float interpolationTime = 0f, Transform originTransform = null)
    {
        FireProjectile(position, direction, weaponSystem, interpolationTime, originTransform);
    }
}
