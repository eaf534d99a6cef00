/*
 * Weapon that fires one projectile per shot through the base class and exposes an inspector-set
 * pulse duration, 0.3 seconds by default.
 */
using UnityEngine;

public class BeamWeapon : Weapon 
{

    [SerializeField]
    private float pulseDuration = 0.30f;

    /// <summary>
    /// Read-only outside this class; only the inspector sets the value.
    /// </summary>
    public float PulseDuration
    {
        get
        {
            return pulseDuration;
        }
    }

    protected override void FireWeapon(Vector3 position, Vector3 direction, WeaponSystem weaponSystem, float interpolationTime = 0f, Transform originTransform = null)
    {
        FireProjectile(position, direction, weaponSystem, interpolationTime, originTransform);
    }


}
