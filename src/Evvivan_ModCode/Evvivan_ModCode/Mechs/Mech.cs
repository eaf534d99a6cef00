/*
 * Holds a mech's class and nine Stat objects, and turns their values into multipliers and melee
 * crit rolls. Setting MechClass, or the first read of mechInfo, loads the prefab at
 * ItemManager.MechInfoPath plus the class name from Resources. It caches that prefab's MechInfo,
 * and its MechSpecialAbility if none is set yet. Both caches are non-serialized, so a deserialized
 * Mech keeps only stats and mechClass, and the mechInfo getter reloads the rest.
 */
using UnityEngine;

[System.Serializable]
public class Mech
{
    private Stat[] stats;
    private MechClass mechClass;
    [System.NonSerialized]
    private MechInfo _mechInfo;

    [System.NonSerialized]
    public MechSpecialAbility specialAbility;

    #region Constructors
    public Mech()
    {
    }
    public Mech(MechClass mechClass)
    {
        MechClass = mechClass;
        Stats = new Stat[9];
        for (int i = 0; i < Stats.Length; i++)
        {
            Stats[i] = new Stat((MechStat)i);

            // Upgrade step per index: index 2 (read by CritChanceBonus) gets 2, index 6 (powerup
            // magnet) gets 8, index 7 (super accumulation) gets 5, and every other index gets 4.
            // For example, three upgrades at index 2 add 6 to Value, so CritChanceBonus rises by
            // 0.06.
            if (i == 2)
            {
                Stats[i].SetUpgradeValue(2);
            }
            else if (i == 6)
            {
                Stats[i].SetUpgradeValue(8);
            }
            else if (i == 7)
            {
                Stats[i].SetUpgradeValue(5);
            }
            else
            {
                Stats[i].SetUpgradeValue(4);
            }
        }
    }
    #endregion

    public string GetName()
    {
        // Reads through the lazy mechInfo property, so this call can trigger the resource load;
        // the enum name is used when no MechInfo is found.
        return mechInfo == null ? mechClass.ToString() : mechInfo.uiName;

	}
    #region Auxiliar properties
    public Stat[] Stats {
        get { return stats; }
        set { stats = value; }
    }

    public MechClass MechClass {
        get { return mechClass; }
        set { GameObject gO = Resources.Load<GameObject>(ItemManager.MechInfoPath + value.ToString()); mechClass = value; _mechInfo = gO.GetComponent<MechInfo>();
            if (specialAbility == null) { specialAbility = gO.GetComponent<MechSpecialAbility>(); }
        }
    }

    public MechInfo mechInfo
    {
        get { if (_mechInfo == null) { GameObject gO = Resources.Load<GameObject>(ItemManager.MechInfoPath + mechClass.ToString()); _mechInfo = gO.GetComponent<MechInfo>(); if (specialAbility == null) { specialAbility = gO.GetComponent<MechSpecialAbility>(); } } return _mechInfo; }
        set { _mechInfo = value; }
    }
    #endregion
    #region Auxiliar functions
    public void ResetAllTemporaryStatBonuses()
    {
        foreach(Stat stat in Stats)
        {
            stat.ResetTemporaryBonuses();
        }
    }
    #region Presetted Expressions
    public float DamageMultiplier { get { return Stats[0].Multiplier; } }
    public float DefenseMultiplier { get { return Stats[1].ReverseMultiplier; } }
    public float AttackSpeedMultiplier { get { return Stats[4].Multiplier; } }
    /// <summary>
    /// Cooldown is the reciprocal of attack speed: an attack-speed Value of 25 gives a multiplier
    /// of 1.25 and a cooldown multiplier of 0.8.
    /// </summary>
    public float WeaponCooldownMultiplier { get { return Stats[4].InverseMultiplier; } }
    public float CritChanceBonus { get { return Stats[2].Multiplier - 1f; } }
    public float ShieldMultiplier { get { return Stats[5].Multiplier; } }
    public float PowerupMagnetMultiplier { get { return Stats[6].Multiplier; } }
    public float SuperAccumulationMultiplier { get { return Stats[7].Multiplier; } }
    /// <summary>
    /// Time slow forces a crit; otherwise Random.value is compared to 0.2 plus the crit bonus, so a
    /// bonus of 0.06 gives a 26% chance.
    /// </summary>
    public bool IsMeleeCrit { get { return RedTigerTimeSlow.timeSlowEnabled ? true : Random.value <= 0.2f + CritChanceBonus; } }
    public bool GetIsMeleeCrit(float baseChance = 0.1f) { return RedTigerTimeSlow.timeSlowEnabled ? true : Random.value <= baseChance + CritChanceBonus; }
    public float MeleeDamageMultiplier { get { float multiplier = 1f; multiplier *= DamageMultiplier; return multiplier; } }
    #endregion
    #endregion
}
