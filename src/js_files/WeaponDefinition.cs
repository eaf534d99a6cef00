/*
 * Pairs a weapon type with the weapon used for it.
 */
using UnityEngine;

[System.Serializable]
public class WeaponDefinition
{
    public WeaponType weaponType;
    public Weapon weapon;
}
