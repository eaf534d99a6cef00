global using static WeaponSystem;
using System;
using UnityEngine;

/// <summary>
/// One weapon slot of a WeaponManager: its weapon, its data, and whether it fires. Mounts listen to OnStateChange and do the firing.
/// </summary>
[Serializable]
public class WeaponSystem
{
    public enum WeaponSystemState
    {
        Off,
        SingleFire,
        Firing,
        MultiFire
    }

    // Weapon system indices of the enemies that name them; one enum for all, so the values repeat per enemy.
    public enum AllWeaponSystems
    {
        Main = 0,
        Cannon = 0,
        SpinRocket = 1,
        Missiles = 1,
        Backward = 1,
        Spin = 1,
        Swing = 2,
        PlasmaMissile = 2,
        Magnet = 3,
        FanCannon = 3
    }

    public Weapon weapon;

    [NonSerialized]
    public WeaponData weaponData;

    [NonSerialized]
    public WeaponManager manager;

    public event Action<WeaponSystem, WeaponSystemState> OnStateChange;

    private WeaponSystemState state;

    public float Cooldown
    {
        get { return weapon.GetCooldown(weaponData); }
    }

    public bool IsFiring
    {
        get { return state != WeaponSystemState.Off; }
    }

    public void FireSingle()
    {
        if (OnStateChange != null)
        {
            OnStateChange(this, WeaponSystemState.SingleFire);
        }
    }

    /// <summary>
    /// Player mounts fire on Firing, enemy mounts on MultiFire.
    /// </summary>
    public void StartFiring()
    {
        SetState(weaponData.IsPlayerWeapon ? WeaponSystemState.Firing : WeaponSystemState.MultiFire);
    }

    public void StopFiring()
    {
        SetState(WeaponSystemState.Off);
    }

    private void SetState(WeaponSystemState newState)
    {
        if (state == newState)
        {
            return;
        }

        state = newState;

        if (OnStateChange != null)
        {
            OnStateChange(this, state);
        }
    }
}
