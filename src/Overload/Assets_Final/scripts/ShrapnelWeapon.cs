using UnityEngine;

/// <summary>
/// The fragments a projectile scatters where it ends: its Multishot and Deviation set how many and how wide.
/// </summary>
public class ShrapnelWeapon : Weapon
{
    public void EmitShrapnel(Weapon parentWeapon, Vector3 position, Vector3 direction, WeaponSystem weaponSystem)
    {
        FireProjectile(position, direction, weaponSystem);
    }
}
