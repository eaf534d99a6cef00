using System;

/// <summary>
/// One effect of a powerup: a weapon property, a stat bonus, a behaviour component or a named weapon property, with its value.
/// </summary>
[Serializable]
public class PowerupEffect
{
    public enum PowerupCategory { WeaponProperty, StatBonus, Behaviour, StringProperty }

    public PowerupCategory category;
    public WeaponProperty.Type weaponProperty;
    public MechStat stat = MechStat.None;
    public PowerupBehaviour powerupBehaviour;
    public string property;
    public float value;
}
