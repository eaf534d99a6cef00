using UnityEngine;

/// <summary>
/// Owns the weapon systems of a player or an enemy and starts and stops them.
/// An enemy's systems come with the prefab; a player's are made by Setup from its loadout.
/// </summary>
public class WeaponManager : MonoBehaviour
{
    public WeaponSystem[] weaponSystems = new WeaponSystem[0];

    void Awake()
    {
        foreach (WeaponSystem weaponSystem in weaponSystems)
        {
            weaponSystem.manager = this;
            weaponSystem.weaponData = new WeaponData(PlayerType.Enemy, weaponSystem.weapon.weaponType);
        }
    }

    void Start()
    {
        foreach (EnemyWeaponMount mount in GetComponentsInChildren<EnemyWeaponMount>(true))
        {
            mount.Setup();
        }
    }

    // Despawned: its property coroutines stop with it, so its systems stop and drop their temporary properties too.
    void OnDisable()
    {
        foreach (WeaponSystem weaponSystem in weaponSystems)
        {
            weaponSystem.StopFiring();
            weaponSystem.weaponData.ResetTemporaryProperties();
        }
    }

    public void Setup(WeaponData[] weaponDatas)
    {
        weaponSystems = new WeaponSystem[weaponDatas.Length];

        for (int i = 0; i < weaponDatas.Length; i++)
        {
            weaponSystems[i] = new WeaponSystem { manager = this, weapon = Singleton<ItemManager>.Instance.GetWeapon(weaponDatas[i].WeaponType), weaponData = weaponDatas[i] };
        }

        foreach (PlayerWeaponMount mount in GetComponentsInChildren<PlayerWeaponMount>(true))
        {
            mount.Setup();
        }
    }

    public void StartWeaponSystem(int index)
    {
        weaponSystems[index].StartFiring();
    }

    public void StopWeaponSystem(int index)
    {
        weaponSystems[index].StopFiring();
    }

    public void StartAllWeaponSystems()
    {
        foreach (WeaponSystem weaponSystem in weaponSystems)
        {
            weaponSystem.StartFiring();
        }
    }

    public void StopAllWeaponSystems()
    {
        foreach (WeaponSystem weaponSystem in weaponSystems)
        {
            weaponSystem.StopFiring();
        }
    }

    public static void ApplyTemporaryWeaponProperty(Rigidbody2D body, string property, float amount, float duration, bool stack = false)
    {
        WeaponManager manager = body.GetComponent<WeaponManager>();

        foreach (WeaponSystem weaponSystem in manager.weaponSystems)
        {
            weaponSystem.weaponData.AddTemporaryProperty(manager, property, amount, duration, stack);
        }
    }

    public static void ApplyTemporaryWeaponProperty(Rigidbody2D body, WeaponProperty.Type property, float amount, float duration, bool stack = false)
    {
        ApplyTemporaryWeaponProperty(body, property.ToString(), amount, duration, stack);
    }

    /// <summary>
    /// Ends every temporary weapon property now.
    /// </summary>
    public static void ResetTemporaryWeaponProperties(Rigidbody2D body)
    {
        WeaponManager manager = body.GetComponent<WeaponManager>();
        manager.StopAllCoroutines();

        foreach (WeaponSystem weaponSystem in manager.weaponSystems)
        {
            weaponSystem.weaponData.ResetTemporaryProperties();
        }
    }
}
