/*
 * Holds one set of game rules (powerup, friendly fire, explosion and revive modes, drop and store
 * toggles, numeric multipliers) plus a label and flags about editing and renaming. Instances are
 * binary-serializable. SetTotalResourcesDefault runs before each deserialization so that fields
 * marked OptionalField get a value when stored data lacks them. SetValues copies the rule values
 * from another instance onto this one. The nested Option enum lists the rules in its own order and
 * ends with Count.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class CustomizableOptions
{
    public string Label;
    /// <summary>
    /// Static, so all instances share one value and it is not part of any serialized instance data.
    /// </summary>
    public static string TempCustomName = "Temporary Custom";
    public bool CanBeEdited;
    public bool CanBeRenamed;
    /// <summary>
    /// The four-argument constructor is the only code here that sets these flags and Label, and
    /// SetValues never touches them.
    /// </summary>
    public bool HasBeenEdited;

    [Tooltip("Powerup behaviour: stack, replace current or disable attraction")]
    public PowerupMode PowerupMode = PowerupMode.DisableAttraction;
    [Tooltip("Friendly fire.")]
    public FriendlyFireMode FriendlyFire;
    [Tooltip("How players and enemies take damage from AOE explosions.")]
    public ExplosionDamageMode ExplosionDamage;
    [Tooltip("How does reviving work?")]
    [OptionalField]
    public ReviveMode Revive;
    [Tooltip("If enabled players die from a single shot. No armor upgrades or shield powerups.")]
    public bool IronManMode;
    [Tooltip("No miss mode. Hit or die.")]
    [OptionalField]
    public bool NoMiss;

    [Tooltip("If enabled dead players won't respawn at the beginning of the next level. Campaign only!")]
    public bool HardcoreMode;
    [Tooltip("If enabled all enemies in a wave are completely randomised.")]
    public bool RandomEnemyWaves;
    [Tooltip("Does mech selection allow duplicates?")]
    public bool OnlySingleMechAllowed = true;
    [Tooltip("Is mech change allowed mid-campaign?")]
    public bool CampaignMechChangeAllowed =true;

    [Tooltip("Should enemies drop power-ups?")]
    public bool EnemiesDropPowerUps = true;
    [Tooltip("Should enemies drop boosts?")]
    public bool EnemiesDropBoosts = true;
    [Tooltip("If enabled, enemies scale their health by player count.")]
    public bool ScaleEnemyHealthByPlayerCount = true;
    [Tooltip("Whether to allow players upgrade their mechs between levels.")]
    public bool UpgradeStore = true;

    [Tooltip("Restrict available arsenal so you could do a melee only ruleset for example.")]
    public WeaponRestrictionMode WeaponRestrictions = WeaponRestrictionMode.AllAvailable;

    /// <summary>
    /// Range only bounds the inspector slider. Values assigned by SetValues or by deserialization
    /// are not clamped.
    /// </summary>
    [Range(0.1f, 3f)]
    [Tooltip("Projectile speed multiplier for players.")]
    public float PlayerBulletSpeedMultiplier = 1;
    [Tooltip("Projectile speed multiplier for enemies.")]
    [Range(0.1f, 3f)]
    public float EnemyBulletSpeedMultiplier = 1;

    [OptionalField, Tooltip("Player shield amount multiplier."), Range(0.0f, 5f)]
    public float ShieldMultiplier = 1;
    [OptionalField, Tooltip("Player armor amount multiplier."), Range(0.0f, 5f)]
    public float ArmorMultiplier = 1;

    [OptionalField, Tooltip("Player hitbox radius."), Range(0.1f, 1.5f)]
    public float HitboxRadius = 1;

    [Range(0.5f, 4f)]
    [Tooltip("How much punishment enemies can take.")]
    public float EnemyDurability = 1;
    /// <summary>
    /// EnemyAmount and MeleeDamageMultiplier have no Range, so the inspector accepts any float for
    /// them.
    /// </summary>
    [Tooltip("Gauntlet only. Modifies the spawn rate.")]
    public float EnemyAmount = 1;
    [Range(0f, 3f)]
    [Tooltip("How likely enemies are to drop powerups.")]
    public float EnemyDropChance = 1;
    [Range(0f, 3f)]
    [Tooltip("The amount of resources dropped by enemies is multiplied with this variable.")]
    public float ResourceMultiplier = 1;
    [Tooltip("Gauntlet only. Boss stage interval.")]
    [OptionalField]
    public int BossSpawnFrequency = 3;
    [Range(0.5f, 2f)]
    [Tooltip("Fire rate multiplier for enemies.")]
    public float EnemyFireRateMultiplier = 1.0f;
    [Range(0.5f, 2f)]
    [Tooltip("Fire rate multiplier for players.")]
    public float PlayerFireRateMultiplier = 1.0f;
    [Range(0.5f, 2f)]
    [Tooltip("Damage multiplier for players.")]
    public float PlayerDamageMultiplier = 1.0f;

    [Tooltip("Melee damage multiplier.")]
    public float MeleeDamageMultiplier = 1.0f;

    public enum DefaultPreset { Easy = 1 }

    /// <summary>
    /// The order here is not the field declaration order. Most names repeat field names, but
    /// ShieldAmount, ArmorAmount, ReviveMode and HitboxSize do not.
    /// </summary>
    public enum Option
    {
        PowerupMode,
        FriendlyFire,
        EnemyDurability,
        EnemyAmount,
        EnemyDropChance,
        ResourceMultiplier,
        BossSpawnFrequency,
        ExplosionDamage,
        EnemyFireRateMultiplier,
        PlayerFireRateMultiplier,
        PlayerDamageMultiplier,
        RandomEnemyWaves,
        UpgradeStore,
        EnemiesDropPowerUps,
        EnemiesDropBoosts,
        HardcoreMode,
        IronManMode,
        ScaleEnemyHealthByPlayerCount,
        MeleeDamageMultiplier,
        WeaponRestrictions,
        OnlySingleMechAllowed,
        CampaignMechChangeAllowed,
        PlayerBulletSpeedMultiplier,
        EnemyBulletSpeedMultiplier,
        ShieldAmount,
        ArmorAmount,
        ReviveMode,
        HitboxSize,
        NoMiss,

        /// <summary>
        /// Kept last so that its value, 29, equals the number of options before it. It is not an
        /// option itself.
        /// </summary>
        Count
    }

    /// <summary>
    /// Leaves Label null and the three edit flags false. Every rule keeps its field initializer
    /// default.
    /// </summary>
    public CustomizableOptions() { }

    public CustomizableOptions(string label, bool canBeEdited, bool canBeRenamed, bool hasBeenEdited)
    {
        Label = label;
        CanBeEdited = canBeEdited;
        CanBeRenamed = canBeRenamed;
        HasBeenEdited = hasBeenEdited;
    }

    /// <summary>
    /// During deserialization the formatter does not run constructors or field initializers, so
    /// these values stand in for the six OptionalField fields. Any field present in the stored data
    /// overwrites them afterwards. Revive gets Players here, while a constructed instance starts
    /// with the enum's default value.
    /// </summary>
    [OnDeserializing]
    public void SetTotalResourcesDefault(StreamingContext sc)
    {
        Revive = ReviveMode.Players;
        HitboxRadius = 1;
        ArmorMultiplier = 1;
        ShieldMultiplier = 1;
        NoMiss = false;
        BossSpawnFrequency = 3;
    }

    /// <summary>
    /// Copies all 29 rule fields from options, which must not be null. Label, CanBeEdited,
    /// CanBeRenamed and HasBeenEdited keep their current values.
    /// </summary>
    public void SetValues(CustomizableOptions options)
    {
        PowerupMode = options.PowerupMode;
        FriendlyFire = options.FriendlyFire;
        EnemyDurability = options.EnemyDurability;
        EnemyAmount = options.EnemyAmount;
        EnemyDropChance = options.EnemyDropChance;
        ResourceMultiplier = options.ResourceMultiplier;
        BossSpawnFrequency = options.BossSpawnFrequency;
        ExplosionDamage = options.ExplosionDamage;
        EnemyFireRateMultiplier = options.EnemyFireRateMultiplier;
        PlayerFireRateMultiplier = options.PlayerFireRateMultiplier;
        PlayerDamageMultiplier = options.PlayerDamageMultiplier;
        RandomEnemyWaves = options.RandomEnemyWaves;
        UpgradeStore = options.UpgradeStore;
        EnemiesDropBoosts = options.EnemiesDropBoosts;
        EnemiesDropPowerUps = options.EnemiesDropPowerUps;
        HardcoreMode = options.HardcoreMode;
        IronManMode = options.IronManMode;
        ScaleEnemyHealthByPlayerCount = options.ScaleEnemyHealthByPlayerCount;
        MeleeDamageMultiplier = options.MeleeDamageMultiplier;
        WeaponRestrictions = options.WeaponRestrictions;
        OnlySingleMechAllowed = options.OnlySingleMechAllowed;
        CampaignMechChangeAllowed = options.CampaignMechChangeAllowed;
        PlayerBulletSpeedMultiplier = options.PlayerBulletSpeedMultiplier;
        EnemyBulletSpeedMultiplier = options.EnemyBulletSpeedMultiplier;
        ShieldMultiplier = options.ShieldMultiplier;
        ArmorMultiplier = options.ArmorMultiplier;
        HitboxRadius = options.HitboxRadius;
        Revive = options.Revive;
        NoMiss = options.NoMiss;
    }
}
