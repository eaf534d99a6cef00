/*
 * Tracks one mech stat as the sum of base, permanent, temporary and upgrade parts, and exposes
 * that sum as percentage multipliers. Upgrades added while the game is BetweenStages are also
 * counted in upgradesInStage. ResetStageUpgrades can then undo them, or KeepStageUpgrades can
 * commit them. Temporary bonuses run as coroutines on a PlayerManager, because Stat is not a
 * MonoBehaviour and cannot run them itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Stat
{
    public static int MaxUpgradeCount = 10;
    public static int RareUpgradeCostMultiplier = 3;

    private int baseValue;
    private int permanentBonus;
    private int temporaryBonus;
    private int upgradeCount;
    private bool specialOwned;
    private int upgradeValue;
    private bool canBeUpgraded;

    /// <summary>
    /// Not serialized, so a loaded Stat starts with no pending stage upgrades.
    /// </summary>
    [System.NonSerialized]
    private int upgradesInStage;

    private MechStat myMechStat = MechStat.None;

    #region Constructors
    public Stat(MechStat mechStat)
    {
        baseValue = 0;
        permanentBonus = 0;
        temporaryBonus = 0;
        upgradeCount = 0;
        upgradesInStage = 0;
        upgradeValue = 0;
        myMechStat = mechStat;
        // AttackSpeed, MoveSpeed and Luck are flagged as not upgradeable; the flag is only
        // reported through CanBeUpgraded, and AddUpgrade does not check it.
        canBeUpgraded = mechStat != MechStat.AttackSpeed && mechStat != MechStat.MoveSpeed && mechStat != MechStat.Luck;
    }
    #endregion
    #region Auxiliar properties
    public int UpgradeCount { get { return upgradeCount; } }
    public bool SpecialOwned { get { return specialOwned; } }
    public bool IsMaxedOut { get { return upgradeCount == MaxUpgradeCount; } }
    /// <summary>
    /// Example: base 10, permanent bonus 5, three upgrades of 4 and the special owned give 10 + 5 +
    /// 12 + RoundToInt(10) = 37. The special is worth 2.5 upgrade steps; with upgradeValue 5, the
    /// result 12.5 rounds to even, giving 12.
    /// </summary>
    public int Value { get { return baseValue + permanentBonus + temporaryBonus + (upgradeCount * upgradeValue) + (specialOwned ? Mathf.RoundToInt(upgradeValue * 2.5f) : 0); } }
    public bool CanBeUpgraded { get { return canBeUpgraded; } }
    public MechStat MechStat { get { return myMechStat; } }
    private int BaseCap { get { return Player.statBaseCap; } }
    #endregion
    #region Auxiliar functions
    public void SetUpgradeValue(int value)
    {
        upgradeValue = value;
    }
    public void ResetStageUpgrades()
    {
        // Each stage upgrade is removed once, and RemoveUpgrade floors upgradeCount at 0.
        for (int i = 0; i < upgradesInStage; i++)
        {
            RemoveUpgrade();
        }
        upgradesInStage = 0;
    }

    public void KeepStageUpgrades()
    {
        upgradesInStage = 0;
    }

    public void AddUpgrade()
    {
        // A call at the cap is ignored and is not counted for the stage.
        if (upgradeCount == MaxUpgradeCount)
            return;

        upgradeCount++;
        if (GameManager.Instance.CurrentGameState == GameState.BetweenStages)
            upgradesInStage++;
    }
    public void AddSpecial()
    {
        specialOwned = true;
    }

    public void RemoveSpecial()
    {
        specialOwned = false;
    }

    public void RemoveUpgrade()
    {
        upgradeCount--;
        if (upgradeCount < 0)
            upgradeCount = 0;
    }

    public void  ModifyBase(int amount = 5)
    {
        // Clamped to the range 0 to Player.statBaseCap, whereas ModifyBonus has no bounds and
        // accepts negative amounts.
        baseValue = Mathf.Clamp(baseValue + amount, 0, BaseCap);
    }

    public void ModifyBonus(int amount = 5)
    {
        permanentBonus += amount;
    }

    public void AddTemporaryModifier(int modifier, float duration, PlayerManager playerManager)
    {
        playerManager.StartCoroutine(TemporaryStatBonus(modifier, duration));
    }

    public void ResetTemporaryBonuses()
    {
        temporaryBonus = 0;
    }

    /// <summary>
    /// Adds the amount at once and subtracts the same amount after duration seconds of scaled time,
    /// so overlapping calls stack.
    /// </summary>
    public IEnumerator TemporaryStatBonus(int amount, float duration)
    {
        temporaryBonus += amount;
        yield return new WaitForSeconds(duration);
        temporaryBonus -= amount;
    }
    #region Presetted Expressions
    /// <summary>
    /// Reverse the multiplier, so when 50, you halve stats (useful for cooldowns, for example)
    /// </summary>
    public float InverseMultiplier { get { return 1 / Multiplier; } }
    /// <summary>
    /// Reverse the end-effect, so 50 affects the stat positively (useful for incoming damage, for example)
    /// </summary>
    public float ReverseMultiplier { get { return Mathf.Max(100 - Value, 10) / 100f; } }
    /// <summary>
    /// Converts a percent to a factor with a floor of 0.1: Value 25 gives 1.25, and Value -95 gives
    /// 0.1. The floor keeps InverseMultiplier at 10 or below. ReverseMultiplier uses the same
    /// floor, so a Value of 90 or more gives 0.1.
    /// </summary>
    public float Multiplier { get { return Mathf.Max(100 + Value, 10) / 100f; } }
    #endregion
    #endregion
}
[System.Serializable]
public struct StatBonus
{
    public MechStat stat;
    public int bonus;

    public StatBonus(MechStat stat, int bonus)
    {
        this.stat = stat;
        this.bonus = bonus;
    }
}
