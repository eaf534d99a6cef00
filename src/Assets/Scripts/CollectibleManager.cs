/*
 * Rolls chance-based spawns of boosters, superweapon charges and health pickups, all from one
 * pooled collectible prefab, and tints pickup meshes from cached MeshData. Two helper values grow
 * with every damage event that HealthManager reports, and they feed the booster and superweapon
 * odds. A helper drops to zero when its item spawns, and ResetCollectibleChances seeds both from
 * the drop-chance option. Health drops are capped by player count, and campaign and gauntlet stage
 * events reset that cap. Event handlers are hooked only while the component is enabled.
 */
using System;
using UnityEngine;

/// <summary>
/// Handles chance-based dropping of power-ups and other collectibles.
/// </summary>
public class CollectibleManager : Singleton<CollectibleManager>
{
    /// <summary>
    /// These statics outlive any instance. ResetCollectibleChances zeroes the shield count, and
    /// each stage change clears HealthDropOnScreen.
    /// </summary>
    public static int TotalPlayerShieldCount;
    public static bool HealthDropOnScreen;

    [SerializeField]
    private float baseChargeDropChance = 0.1f;

    [SerializeField]
    private bool dropWeaponPowerupsRandomly = false;

    private float powerupChanceHelper;
    private float superChanceHelper;

    /// <summary>
    /// Counts health pickups spawned since the last stage change or reset, and caps
    /// TryToSpawnHealth.
    /// </summary>
    private int healthChargesDropped;
    [HideInInspector]
    public int totalDroppedCharges;

    public bool DespawnAllOnStageChange = true;

    [SerializeField]
    private float minimumChargeDropChance = 0.01f;

    public GameObject collectiblePrefab;

    public Mesh[] powerupMeshes;
    public Mesh[] powerupGlowMeshes;

    MeshData[] powerupMeshData;
    MeshData[] powerupGlowData;

    void Awake()
    {
        // Builds MeshData arrays parallel to the mesh arrays. SetPowerupMesh indexes by the enum's
        // int value, so powerupMeshes must be ordered by Powerup.MeshType, and powerupGlowMeshes
        // by Powerup.GlowType.
        powerupMeshData = new MeshData[powerupMeshes.Length];
        for(int i = 0; i < powerupMeshes.Length; i++)
        {
            powerupMeshData[i] = new MeshData(powerupMeshes[i]);
        }
        powerupGlowData = new MeshData[powerupGlowMeshes.Length];
        for (int i = 0; i < powerupGlowMeshes.Length; i++)
        {
            powerupGlowData[i] = new MeshData(powerupGlowMeshes[i]);
        }
    }

    void OnDisable()
    {
        HealthManager.TookDamage -= HandleTookDamage;
        CampaignManager.NextStage -= HandleNextStage;
        GauntletManager.NextGauntletStage -= HandleNextGauntletStage;
    }

    void OnEnable()
    {
        HealthManager.TookDamage += HandleTookDamage;
        CampaignManager.NextStage += HandleNextStage;
        GauntletManager.NextGauntletStage += HandleNextGauntletStage;
    }

    public static void SetPowerupMesh(ref MeshFilter meshFilter, Powerup.MeshType meshType, Color detailColour, Color baseColour)
    {
        // Reads the singleton's arrays, so it only works after Awake has filled them.
        Instance.powerupMeshData[(int)meshType].ApplyWithTint(ref meshFilter, detailColour, baseColour);
    }

    public static void SetPowerupGlow(ref MeshFilter meshFilter, Powerup.GlowType glowType, Color tint)
    {
        Instance.powerupGlowData[(int)glowType].Apply(ref meshFilter, tint);
    }

    void HandleTookDamage(HealthManager hm, Damage damage)
    {
        // Damage flagged as player damage counts at face value, and any other damage counts ten
        // times over. For example, a non-player hit of 20 adds 200 to both helpers.
        var hitAmount = damage.IsPlayerDamage ? damage.InflictedAmount : damage.InflictedAmount * 10;

        powerupChanceHelper += hitAmount;
        superChanceHelper += hitAmount;

        // Only player hits on enemies roll for a booster, and only when the option allows power-up
        // drops.
        if (hm is EnemyHealthManager && damage.IsPlayerDamage && OptionsManager.EnemiesDropPowerUps)
            TryToSpawnBooster(damage.Position, baseChargeDropChance);
    }

    void HandleNextStage(Stage stage)
    {
        healthChargesDropped = 0;
        HealthDropOnScreen = false;
    }

    void HandleNextGauntletStage()
    {
        healthChargesDropped = 0;
        HealthDropOnScreen = false;
    }

    #region Public Methods

    /// <summary>
    /// Resets all global powerup/superweapon/shield drop chances.
    /// </summary>
    public void ResetCollectibleChances()
    {
        TotalPlayerShieldCount = 0;
        totalDroppedCharges = 0;
        // Helpers start inversely to the drop-chance option. A value of 1 gives 35000 and 50000,
        // and a value of 2 gives 17500 and 25000.
        powerupChanceHelper = 35000 / OptionsManager.Instance.CurrentCustomOptions.EnemyDropChance;
        superChanceHelper = 50000 / OptionsManager.Instance.CurrentCustomOptions.EnemyDropChance;
        healthChargesDropped = 0;
    }

    /// <summary>
    /// Attempts to spawn a superweapon charge based on the current helper value and random chance.
    /// </summary>
    /// <param name="position">Position to spawn the superweapon pickup.</param>
    /// <param name="baseChance">The chance being the basis of calculation.</param>
    public void TryToSpawnSuperWeapon(Vector3 position, float baseChance)
    {
        // The helper is scaled against 100000 before weighting, so a helper of 50000 passes 0.5.
        // The spawn fails when Random.value exceeds baseChance times the weighted value.
        float superWeaponChance = Utility.GetWeightedChange((superChanceHelper / 100000f), 2.0f);
        if(UnityEngine.Random.value > baseChance * superWeaponChance)
            return;

        // A successful spawn restarts the build-up from zero.
        superChanceHelper = 0;
        Singleton<PoolManager>.Instance.Spawn(collectiblePrefab,
            position).GetComponent<Collectible>().Setup(CollectibleType.SuperWeaponCharge);
        totalDroppedCharges++;
    }

    public bool TryToSpawnHealth(Vector3 position, float baseChance, bool fullHealth = false)
    {
        // The cap is the current player count. With 2 players, at most 2 health pickups spawn
        // until the next stage change or reset.
        if(UnityEngine.Random.value > baseChance || healthChargesDropped >= GameManager.Instance.Info.CurrentPlayerAmount)
            return false;

        healthChargesDropped++;
        CollectibleType type = (fullHealth == false) ? CollectibleType.HealthCharge : CollectibleType.FullHealth;
        Singleton<PoolManager>.Instance.Spawn(collectiblePrefab,
            position).GetComponent<Collectible>().Setup(type);
        return true;
    }

    public void TryToSpawnShield(Vector3 position, float baseChance, bool fullShields = false)
    {
    }

    /// <summary>
    /// Attempts to spawn a booster in the given position.
    /// </summary>
    /// <param name="position">Position to spawn the collectible.</param>
    /// <param name="baseChance">The chance being the basis of calculation.</param>
    public void TryToSpawnBooster(Vector3 position, float baseChance)
    {
        // Scaled against 40000, so a freshly reset helper of 35000 passes 0.875.
        float powerupChance = Utility.GetWeightedChange(powerupChanceHelper / 40000f, 2.0f);
        if(UnityEngine.Random.value > baseChance * powerupChance)
            return;

        // The helper is zeroed before the index check, so when no powerup is available (index
        // below zero) the build-up is spent without a spawn.
        powerupChanceHelper = 0;
        int index = ItemManager.Instance.GetRandomAvailablePowerupIndex(true);
        if(index >= 0)
        {
            Singleton<PoolManager>.Instance.Spawn(
                collectiblePrefab, position).GetComponent<Collectible>().Setup(CollectibleType.Booster, index);
        }
    }

    #endregion
}
