// The index of a stat in Mech.Stats.
public enum MechStat
{
    Damage,
    Defense,
    CritChance,
    MoveSpeed,
    AttackSpeed,
    ShieldRegen,
    Powerup,
    SuperAccumulation,
    Luck,
    None,
    PowerupDurationMultiplier = Powerup
}
