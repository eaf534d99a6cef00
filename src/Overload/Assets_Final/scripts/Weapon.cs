using UnityEngine;

/// <summary>
/// A weapon kind, kept on a prefab (ItemManager's table, enemy weapon systems). It fires projectiles for a weapon system
/// and tells their damage, rate, speed, size, colours, looks and sounds, as modified by the system's WeaponData.
/// </summary>
public class Weapon : MonoBehaviour
{
    public WeaponType weaponType;

    public string weaponClass;
    public string description;
    public string strengthWeaknessDesc;
    public string playStyleDesc;

    [SerializeField]
    protected float damage = 100f;
    [SerializeField]
    protected float fireRate = 5f;
    [SerializeField]
    protected Color primaryColour = Color.white;
    [SerializeField]
    protected Color secondaryColour = Color.white;

    [SerializeField]
    private float projectileSpeed = 100f;
    [SerializeField]
    private float projectileSize = 1f;
    [SerializeField]
    private float muzzleFlashSize = 1f;
    [SerializeField]
    private float critChance = 0f;
    [SerializeField]
    private float critMultiplier = 2f;
    [SerializeField]
    private WeaponProperty[] specialProperties = new WeaponProperty[0];
    // Sound bank names, indexed by WeaponAudioData.WeaponSoundType.
    [SerializeField]
    private string[] soundbanks = new string[0];

    public bool ignoreFriendlyFire;
    public ShrapnelWeapon shrapnel;

    public Mesh GunTipMesh;
    public Material GunTipMaterial;
    public Material GunTipMenuMaterial;

    public BulletVisualType BulletVisualOverride;
    public TrailType TrailOverride;
    public int BulletGlowType;
    public float GlowSizeMultiplier = 1f;
    public float TailLength;

    public void Fire(Vector3 position, Vector3 direction, WeaponSystem weaponSystem, float interpolationTime = 0f, Transform originTransform = null)
    {
        FireWeapon(position, direction, weaponSystem, interpolationTime, originTransform);
    }

    protected virtual void FireWeapon(Vector3 position, Vector3 direction, WeaponSystem weaponSystem, float interpolationTime = 0f, Transform originTransform = null)
    {
        FireProjectile(position, direction, weaponSystem, interpolationTime, originTransform);
    }

    /// <summary>
    /// Spawns 1 + Multishot projectiles, each turned by a random angle within the Deviation.
    /// </summary>
    protected void FireProjectile(Vector3 position, Vector3 direction, WeaponSystem weaponSystem, float interpolationTime = 0f, Transform originTransform = null)
    {
        WeaponData data = weaponSystem.weaponData;
        int count = 1 + Mathf.RoundToInt(GetSpecialProperty(WeaponProperty.Type.Multishot) + data.GetProperty(WeaponProperty.Type.Multishot));
        float deviation = GetSpecialProperty(WeaponProperty.Type.Deviation) + data.GetProperty(WeaponProperty.Type.Deviation);

        for (int i = 0; i < count; i++)
        {
            GameObject projectile = PoolManager.Instance.Spawn(ProjectileManager.Instance.projectilePrefab, position);
            projectile.GetComponent<Projectile>().Setup(weaponSystem, this, direction, Random.Range(-deviation, deviation), interpolationTime, originTransform);
        }
    }

    protected virtual float GetBaseDamage(WeaponData data)
    {
        return damage;
    }

    protected virtual float GetFireRate(WeaponData data)
    {
        return fireRate;
    }

    public virtual Color GetPrimaryColour(WeaponData data)
    {
        return primaryColour;
    }

    public virtual Color GetSecondaryColour(WeaponData data = null)
    {
        return secondaryColour;
    }

    /// <summary>
    /// One projectile's damage: base damage and crit as modified by the data, from the data's origin;
    /// the weapon's ShieldMultiplier/ArmorMultiplier properties, when it has them, scale what it does to shields and health.
    /// </summary>
    public Damage GetDamage(WeaponData data)
    {
        bool isCrit = Random.value < data.GetModifiedCritChance(critChance);
        float amount = data.GetModifiedDamage(GetBaseDamage(data));

        if (isCrit)
        {
            amount *= data.GetModifiedCritMultiplier(critMultiplier);
        }

        Damage result = new Damage(amount, data.Origin, DamageType.General, isCrit, Vector3.zero);

        float shieldMultiplier = GetSpecialProperty(WeaponProperty.Type.ShieldMultiplier);
        float armorMultiplier = GetSpecialProperty(WeaponProperty.Type.ArmorMultiplier);

        if (shieldMultiplier != 0f)
        {
            result.ShieldMultiplier = shieldMultiplier;
        }

        if (armorMultiplier != 0f)
        {
            result.ArmorMultiplier = armorMultiplier;
        }

        return result;
    }

    /// <summary>
    /// Seconds between shots.
    /// </summary>
    public float GetCooldown(WeaponData data)
    {
        return 1f / data.GetModifiedFireRate(GetFireRate(data));
    }

    public float GetProjectileSpeed(WeaponData data)
    {
        return data.GetModifiedProjectileSpeed(projectileSpeed);
    }

    public float GetProjectileSize(WeaponData data)
    {
        return data.GetModifiedStat("ProjectileSize", projectileSize);
    }

    public float GetMuzzleFlashSize(WeaponData data)
    {
        return muzzleFlashSize;
    }

    public float GetSpecialProperty(WeaponProperty.Type property)
    {
        float value = 0f;

        foreach (WeaponProperty specialProperty in specialProperties)
        {
            if (specialProperty.type == property)
            {
                value += specialProperty.value;
            }
        }

        return value;
    }

    public string GetSoundbankName(WeaponAudioData.WeaponSoundType soundType)
    {
        int index = (int)soundType;
        return index < soundbanks.Length ? soundbanks[index] : string.Empty;
    }
}
