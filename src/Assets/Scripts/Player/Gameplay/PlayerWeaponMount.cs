/*
 * Mounts one weapon system from the parent WeaponManager on a player's rig and turns that system's
 * state changes into shots, sounds, muzzle flashes and gun kickback. Setup must run after Awake;
 * it subscribes HandleOnStateChange, caches soundbank names, builds the muzzle flash pool and, for
 * a railgun, adds a laser sight. SingleFire fires once, while Firing starts a coroutine that fires
 * on fixed steps from a time accumulator. Off only clears isFiring, so the coroutine keeps running
 * and banks up to one cooldown of time.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;

public class PlayerWeaponMount : MonoBehaviour
{
    /// <summary>
    /// Index into myManager.weaponSystems; Setup checks its range before use.
    /// </summary>
    [SerializeField]
    int weaponSystemNumber = 0;

    /// <summary>
    /// Next pooled flash to use; DoMuzzleFlash cycles it through the pool round-robin.
    /// </summary>
    int muzzleFlashIndex = 0;
    int maximumMuzzleFlashes = 2;

    Transform myTrans;

    WeaponManager myManager;
    PlayerRigManager rigManager;

    bool isFiring;

    float fireRate;
    /// <summary>
    /// Seconds banked toward the next shot. It is reset when the routine starts and when weapon
    /// properties change.
    /// </summary>
    float leftoverTime;

    /// <summary>
    /// Holds at most one firing coroutine; OnDisable clears it so a later Firing state can start a
    /// new one.
    /// </summary>
    Coroutine myFiringRoutine;

    MuzzleFlash[] muzzleFlashes;

    string firingLoopSoundbank;
    string startFiringSoundbank;
    string stopFiringSoundbank;

    int playerIndex;

    LineVFX laserSight;
    Transform targetTransform;

    [SerializeField]
    GameObject originModel;

    protected virtual void Awake()
    {
        myTrans = transform; 
        myManager = GetComponentInParent<WeaponManager>();
        rigManager = myManager.GetComponentInChildren<PlayerRigManager>();
    }
    public void Setup()
    {
        // Used by FiringRoutine to look up the selected mech's cooldown multiplier.
        playerIndex = myManager.GetComponent<PlayerManager>().MyPlayer.PlayerIndex;
        if (weaponSystemNumber >= 0 && weaponSystemNumber < myManager.weaponSystems.Length && myManager.weaponSystems[weaponSystemNumber] != null)
        {
            if (originModel != null)
            {
                originModel.GetComponent<MeshFilter>().mesh = myManager.weaponSystems[weaponSystemNumber].weapon.GunTipMesh;
                originModel.GetComponent<MeshRenderer>().sharedMaterial = myManager.weaponSystems[weaponSystemNumber].weapon.GunTipMaterial;
            }
            myManager.weaponSystems[weaponSystemNumber].OnStateChange += HandleOnStateChange;
            firingLoopSoundbank = myManager.weaponSystems[weaponSystemNumber].weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.FiringLoop);
            startFiringSoundbank = myManager.weaponSystems[weaponSystemNumber].weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.StartFiring);
            stopFiringSoundbank = myManager.weaponSystems[weaponSystemNumber].weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.StopFiring);

            // The pool is built only on the first Setup, and later calls keep it as it was
            // configured then.
            if (muzzleFlashes == null)
            {
                SetupMuzzleFlashes();
            }

            if (myManager.weaponSystems[weaponSystemNumber].weapon.weaponType == WeaponType.Primary_Railgun)
            {
                targetTransform = new GameObject("LaserSightTarget").transform;
                targetTransform.parent = myTrans;
                targetTransform.Rotate(Vector3.right, 90);
                // Places the target one camera-bounds width to the right of the mount.
                targetTransform.position = myTrans.position + Vector3.right * CameraManager.CameraBounds.width;
                laserSight = VisualManager.DoLineVFX(myTrans, targetTransform, Color.red, Color.red / 2, 0.4f);
                laserSight.StartPulsing(4, .8f, 0.8f);
            }
            else if (laserSight != null)
            {
                // A non-railgun weapon removes any laser sight and target left from an earlier
                // Setup.
                laserSight.Despawn();
                laserSight = null;
                Destroy(targetTransform.gameObject);
                targetTransform = null;
            }
        }
    }

    void HandleWeaponPropertiesChanged(WeaponData data)
    {
        // Drops time banked under the old properties so it is not spent at the new cooldown.
        leftoverTime = 0;
    }

    void SetupMuzzleFlashes()
    {
        if (muzzleFlashes == null)
        {
            muzzleFlashes = new MuzzleFlash[maximumMuzzleFlashes];
            for (int i = 0; i < muzzleFlashes.Length; i++)
            {
                muzzleFlashes[i] = (Instantiate(Singleton<VisualManager>.Instance.muzzleFlashPrefab, myTrans.position, Quaternion.identity) as GameObject).GetComponent<MuzzleFlash>();
                // The last argument is 1 for a flamethrower and 0 for any other weapon.
                muzzleFlashes[i].Setup(myTrans, Vector3.zero, myManager.weaponSystems[weaponSystemNumber].weapon.weaponType == WeaponType.Primary_Flamethrower ? 1: 0);
            }
            muzzleFlashIndex = 0;
        }
    }

    void OnDisable()
    {
        // Removes the handler that the Firing state subscribes.
        myManager.weaponSystems[weaponSystemNumber].weaponData.WeaponPropertiesChanged -= HandleWeaponPropertiesChanged;
        StopAllCoroutines();
        myFiringRoutine = null;
        if (laserSight != null)
        {
            laserSight.Hide();
        }
    }

    void OnEnable()
    {
        if (laserSight != null)
        {
            laserSight.Show();
            laserSight.StartPulsing(4, .8f, 0.8f);
        }
    }

    public void HandleOnStateChange(WeaponSystem weaponSystem, WeaponSystem.WeaponSystemState state)
    {
        if (state == WeaponSystem.WeaponSystemState.SingleFire)
        {
            Fire(myTrans.position, 0f, myManager.weaponSystems[weaponSystemNumber]);

        }
        else if (state == WeaponSystem.WeaponSystemState.Firing && !isFiring && gameObject.activeInHierarchy)
        {
            // The isFiring guard stops a repeated Firing state from subscribing twice or layering
            // loop sounds. StartCoroutine needs an active object.
            isFiring = true;
            myManager.weaponSystems[weaponSystemNumber].weaponData.WeaponPropertiesChanged += HandleWeaponPropertiesChanged;
            Utility.PlayLoopAt(firingLoopSoundbank, myTrans, true);
            Utility.PlaySoundAt(startFiringSoundbank, myTrans.position);
            // A routine that survives an Off state is reused rather than started twice.
            if (myFiringRoutine == null)
            {
                myFiringRoutine = StartCoroutine(FiringRoutine(weaponSystem));
            }
        }
        else if (state == WeaponSystem.WeaponSystemState.Off && isFiring)
        {
            isFiring = false;
            myManager.weaponSystems[weaponSystemNumber].weaponData.WeaponPropertiesChanged -= HandleWeaponPropertiesChanged;
            Utility.StopSound(firingLoopSoundbank, myTrans);
            Utility.PlaySoundAt(stopFiringSoundbank, myTrans.position);
        }
    }

    IEnumerator FiringRoutine(WeaponSystem weaponSystem)
    {
        leftoverTime = 0;

        Vector3 previousPosition = myTrans.position;
        Fire(previousPosition, 0f, weaponSystem);
        yield return new WaitForFixedUpdate();
        for (;;)
        {
            // Recomputed every step. For example, a Cooldown of 0.1 with a multiplier of 1.5 gives
            // 0.15 s.
            float cooldown = weaponSystem.Cooldown * Singleton<GameManager>.Instance.Players[playerIndex].SelectedMech.WeaponCooldownMultiplier;
            if (isFiring)
            {
                leftoverTime += Time.fixedDeltaTime;
                int breaker = 0;
                // With fixedDeltaTime 0.02 and cooldown 0.015, one step fires once and leaves
                // 0.005. Breaker caps a step at 100 shots, for example when cooldown is zero.
                while (leftoverTime >= cooldown && breaker < 100)
                {
                    leftoverTime -= cooldown;

                    // The leftover time is how long ago within the step the shot fell. With a
                    // leftover of 0.005 and a step of 0.02, t is 0.75. Kickback is cooldown*5
                    // clamped to 0.5..2, so a cooldown of 0.15 gives 0.75.
                    Fire(Vector3.Lerp(previousPosition, myTrans.position, 1 - leftoverTime / Time.fixedDeltaTime), leftoverTime, weaponSystem, Mathf.Clamp(cooldown * 5, 0.5f, 2));
                    breaker++;
                    if (breaker == 100)
                    {
                        Debug.Log(this + " hit breaker limit");
                    }
                }
            }
            else 
            {
                // While idle, the accumulator fills to one cooldown, so after a long pause the
                // first fixed step of renewed firing shoots at once.
                if (leftoverTime < cooldown)
                {
                    leftoverTime = Mathf.Min(leftoverTime + Time.fixedDeltaTime, cooldown);
                }
            }
            
            previousPosition = myTrans.position;

            yield return new WaitForFixedUpdate();
        }
    }
    
    void Fire(Vector3 position, float interpolationTime, WeaponSystem weaponSystem, float kickbackPower = 1)
    {
        // Turning 180 degrees about the local forward axis on each shot alternates the mount
        // between two orientations.
        myTrans.Rotate(Vector3.forward, 180, Space.Self);
        
        float muzzleFlashSize = weaponSystem.weapon.GetMuzzleFlashSize(weaponSystem.weaponData);

        // Deviation is 1/cooldown minus 2, clamped to 0..15. A cooldown of 0.1 gives 8, and a
        // cooldown of 0.5 or more gives 0.
        float deviation = Mathf.Clamp(1 / weaponSystem.weapon.GetCooldown(weaponSystem.weaponData) - 2, 0, 15);

        // The flash lasts the cooldown clamped to 0..0.6 plus 0.15, so between 0.15 and 0.75 s.
        DoMuzzleFlash(weaponSystem.weapon.GetPrimaryColour(weaponSystem.weaponData), weaponSystem.weapon.GetSecondaryColour(weaponSystem.weaponData), muzzleFlashSize, Mathf.Clamp(weaponSystem.weapon.GetCooldown(weaponSystem.weaponData), 0, 0.6f) + 0.15f, deviation);

        // Single shots and the routine's first shot use the default power of 1.
        rigManager.DoGunKickback(kickbackPower / 4, kickbackPower / 10);

        weaponSystem.weapon.Fire(position, myTrans.forward, weaponSystem, interpolationTime, myTrans);
    }

    void DoMuzzleFlash(Color primaryColour, Color secondaryColour, float scale, float duration, float deviation)
    {
        // The flash used is the one at muzzleFlashIndex, which then wraps back to 0 at
        // maximumMuzzleFlashes.
        muzzleFlashes[muzzleFlashIndex].DoFlash(primaryColour, secondaryColour, scale, duration, deviation);

        muzzleFlashIndex++;
        if (muzzleFlashIndex >= maximumMuzzleFlashes)
        {
            muzzleFlashIndex = 0;
        }
    }
}
