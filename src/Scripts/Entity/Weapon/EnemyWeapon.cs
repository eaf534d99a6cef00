/*
 * Pairs a Weapon with damage and fire-rate multipliers, both defaulting to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyWeapon
{
    public Weapon weapon;
    public float damageMultiplier = 1;
    public float fireRateMultiplier = 1;
}
