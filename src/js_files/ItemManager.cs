/*
 * Holds the weapon and powerup definitions assigned in the inspector and hands them out by type,
 * index, name or at random. Awake builds a weapon lookup, numbers each powerup by its array
 * position and creates an availability flag for each one. The flags start false, so Setup has to
 * run before the "available" methods return anything. A caller claims an index with
 * GetRandomAvailablePowerupIndex and gives it back with ReleasePowerup, at once or after a delay
 * through a coroutine that Setup cancels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemManager : Singleton<ItemManager> {

    [SerializeField]
    private WeaponDefinition[] weapons;
    [SerializeField]
    private Sprite[] mechIcons;
    [SerializeField]
    private Powerup[] powerups;
    [SerializeField]
    private Powerup shieldRecharge, shieldSmall, healthRecharge, healthSmall, invulnerability, superRecharge;

    private bool[] powerupAvailability;
    private Dictionary<WeaponType, Weapon> weaponDictionary;
    public Waypoint waypointPrefab;

    public static string MechInfoPath = "MechVisuals/";

    public WeaponDefinition[] Weapons { get { return weapons; } }
    public Sprite[] MechIcons { get { return mechIcons; } }
    public Powerup ShieldRecharge { get { return shieldRecharge; } }
    public Powerup ShieldSmall { get { return shieldSmall; } }
    public Powerup HealthRecharge { get { return healthRecharge; } }
    public Powerup HealthSmall { get { return healthSmall; } }
    public Powerup SuperRecharge { get { return superRecharge; } }

	private void Awake () {
        weaponDictionary = new Dictionary<WeaponType, Weapon>();
        for (int i = 0; i < weapons.Length; i++)
            weaponDictionary.Add(weapons[i].weaponType, weapons[i].weapon);

        for (int i = 0; i < powerups.Length; i++)
            powerups[i].id = i;

        powerupAvailability = new bool[powerups.Length];
	}

    public void Setup()
    {
        // Cancels pending delayed releases before every flag is set back to true.
        StopAllCoroutines();
        for (int i = 0; i < powerupAvailability.Length; i++)
        {
            powerupAvailability[i] = true;
        }
    }
	
    public Weapon GetWeapon(WeaponType weaponType)
    {
        Weapon weapon = null;
        // Returns null for a weapon type with no definition.
        weaponDictionary.TryGetValue(weaponType, out weapon);
        return weapon;
    }

    public List<WeaponType> PrimaryWeapons
    {
        get
        {
            List<WeaponType> list = new List<WeaponType>();
            foreach (WeaponDefinition d in weapons)
            {
                // Relies on the enum order: types below Medium are primary, types strictly between
                // Medium and Gatling are secondary, and Medium and Gatling themselves fall in
                // neither list.
                if (d.weaponType < WeaponType.Medium)
                    list.Add(d.weaponType);
            }
            return list;
        }
    }

    public List<WeaponType> SecondaryWeapons
    {
        get
        {
            List<WeaponType> list = new List<WeaponType>();
            foreach (WeaponDefinition d in weapons)
            {
                if (d.weaponType > WeaponType.Medium && d.weaponType < WeaponType.Gatling)
                    list.Add(d.weaponType);
            }
            return list;
        }
    }

    public Powerup GetRandomWeaponPowerup()
    {
        // Integer Random.Range excludes its upper bound, so any powerup can be picked whether or
        // not it is available.
        return powerups[Random.Range(0, powerups.Length)];
    }

    public Powerup GetPowerup(int index)
    {
        if (index >= powerups.Length || index < 0)
        {
            Debug.LogError("ItemManager.GetPowerup(): Invalid powerup index " + index + "!");
            return null;
        }

        return powerups[index];
    }

    public int GetRandomAvailablePowerupIndex(bool makeIndexUnavailable = true)
    {
        List<int> availables = new List<int>();

        for(int i = 0; i < powerupAvailability.Length; i++)
        {
            if (powerupAvailability[i])
                availables.Add(i);
        }

        // Returns -1 when every powerup is claimed.
        if (availables.Count <= 0)
            return -1;

        int index = availables[Random.Range(0, availables.Count)];
        // The index stays claimed until ReleasePowerup returns it.
        if (makeIndexUnavailable)
            powerupAvailability[index] = false;

        return index;
    }

    /// <summary>
    /// Unlike GetRandomAvailablePowerupIndex, this picks a powerup without claiming it.
    /// </summary>
    public Powerup GetAvailablePowerup()
    {
        List<int> availables = new List<int>();
        for (int i = 0; i < powerupAvailability.Length; i++)
        {
            if (powerupAvailability[i])
                availables.Add(i);
        }

        if (availables.Count <= 0)
            return null;
        else if (availables.Count == 1)
            return powerups[availables[0]];

        return powerups[availables[Random.Range(0, availables.Count)]];
    }

    public void ApplyRandomPowerup(PlayerManager player)
    {
        Powerup powerup = GetRandomWeaponPowerup();
        powerup.Apply(player);
    }

    public Powerup GetPowerupByName(string name)
    {
        for (int i = 0; i < powerups.Length; i++)
        {
            // Case-insensitive substring match that returns the first hit in array order, so
            // "shield" returns the first powerup whose name contains it.
            if (powerups[i].name.ToLower().Contains(name.ToLower()))
            {
                return powerups[i];
            }
        }
        return null;
    }

    public void ReleasePowerup(int powerupIndex, float delay = 0)
    {
        // Indices outside the array, including the -1 returned when none is available, are
        // ignored.
        if (powerupIndex >= 0 && powerupIndex < powerupAvailability.Length)
        {
            if (delay <= 0)
                powerupAvailability[powerupIndex] = true;
            else
                StartCoroutine(PowerupReleaseRoutine(powerupIndex, delay));
        }
    }

    /// <summary>
    /// Runs on this component, so Setup's StopAllCoroutines cancels a release that is still
    /// waiting.
    /// </summary>
    IEnumerator PowerupReleaseRoutine(int powerupIndex, float delay)
    {
        yield return new WaitForSeconds(delay);
        powerupAvailability[powerupIndex] = true;
    }
}
