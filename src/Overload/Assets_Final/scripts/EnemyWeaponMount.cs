/*
 * Drives one enemy weapon. It subscribes to a WeaponSystem's state changes and either fires a
 * single shot or runs a coroutine, stepped with the physics update, that fires once per cooldown
 * divided by a fire-rate multiplier. Time left over between shots carries across steps, and each
 * shot's spawn point is interpolated between the mount's previous and current positions. Setup
 * must run after Awake: it computes the multiplier, hooks the events, caches sound bank names and
 * creates the muzzle-flash and charge effects. While the mount is off screen, no shots fire unless
 * allowOutsideScreenFiring is set.
 */
using UnityEngine;
using System.Collections;

public class EnemyWeaponMount : MonoBehaviour {

    [SerializeField]
    protected bool doMuzzleFlash = true;
    /// <summary>
    /// Index into the manager's weaponSystems array; change it through WeaponSystemNumber so the
    /// event subscriptions move with it.
    /// </summary>
    [SerializeField] protected int weaponSystemNumber;
    WeaponChargeVFX chargeVFX;
    MuzzleFlash muzzleFlash;
    [SerializeField] private string chargeSoundBank = string.Empty;
    /// <summary>
    /// Zero or less turns the charge effect off; above zero, Setup creates the effect and forces
    /// firingCycleDelay to 1.
    /// </summary>
    [SerializeField] float chargeVisualScale;
    /// <summary>
    /// Base multiplier; Setup combines it with the global option and difficulty multipliers into
    /// adjustedFirerateMultiplier.
    /// </summary>
    [SerializeField] float firerateMultiplier = 1.0f;

    [SerializeField]
    protected bool allowOutsideScreenFiring = false;

    /// <summary>
    /// Firing time built up but not yet spent on shots, in seconds; FiringRoutine carries it across
    /// physics steps.
    /// </summary>
    float leftoverTime;


    protected EnemyBehaviour myBehaviour;
    protected Transform myTrans;
    protected WeaponManager myManager;
    protected bool isFiring;
    protected Coroutine myFiringRoutine;
    private string firingLoopSoundbank;
    private string startFiringSoundbank;
    private string stopFiringSoundbank;

    protected Vector3 muzzleFlashOffset;

    /// <summary>
    /// Fraction of one cooldown to wait before the first repeated shot; 1 waits a full cooldown and
    /// 0 fires at once.
    /// </summary>
    [Range(0.0f, 1.0f)]
    [SerializeField]
    float firingCycleDelay = 0.0f;

    #region EVENTS
    public delegate void WeaponAction(EnemyWeaponMount mount);
    public event WeaponAction OnFire;
    #endregion

    /// <summary>
    /// Effective multiplier; the cooldown is divided by it, so a value of 2 halves the time between
    /// shots.
    /// </summary>
    float adjustedFirerateMultiplier;
    public float FireRateMultiplier
    {
        get { return adjustedFirerateMultiplier; }
        // Online games leave out the difficulty factor. The leftover time is cleared so that
        // stored time is not spent at the new rate as a burst of shots.
        set
        {
            if (GameManager.CurrentGameMode == GameMode.Online)
            {
                adjustedFirerateMultiplier = value * OptionsManager.EnemyFireRateMultiplier;
            }
            else
            {
                adjustedFirerateMultiplier = value * OptionsManager.EnemyFireRateMultiplier * GauntletManager.DifficultyFireRateMultiplier;
            }
            ResetInterpolation();
        }
    }

    public int WeaponSystemNumber
    {
        get { return weaponSystemNumber; }
        // Unhooks from the old system before switching and hooks the new one, so only the current
        // system drives this mount.
        set {
            myManager.weaponSystems[weaponSystemNumber].OnStateChange -= HandleOnStateChange;
            myManager.weaponSystems[weaponSystemNumber].weaponData.WeaponPropertiesChanged -= HandleWeaponPropertiesChanged;
            weaponSystemNumber = value;
            myManager.weaponSystems[weaponSystemNumber].OnStateChange += HandleOnStateChange;
            myManager.weaponSystems[weaponSystemNumber].weaponData.WeaponPropertiesChanged += HandleWeaponPropertiesChanged;
        }
    }

    public WeaponManager weaponManager
    {
        get { return myManager; }
    }



    /// <summary>
    /// Needs a WeaponManager on a parent and an EnemyBehaviour on the manager's object.
    /// </summary>
    protected virtual void Awake()
    {
        myTrans = transform;
        myManager = GetComponentInParent<WeaponManager>();
        myBehaviour = myManager.GetComponent<EnemyBehaviour>();
    }


    public void BossTurretSetup(float attackSpeedMultiplier)
    {

            // Starts from the raw multiplier, then goes through the setter, which multiplies by
            // the options and difficulty factors again. For example, 1 × 1.5 attack speed ×
            // options 1 × difficulty 2 gives 3.
            adjustedFirerateMultiplier = firerateMultiplier;
        FireRateMultiplier *= attackSpeedMultiplier;
    }


    /// <summary>
    /// Called whenever the rate or the weapon data changes, so the firing time restarts from zero.
    /// </summary>
    public void ResetInterpolation()
    {
        leftoverTime = 0.0f;
    }


    public virtual void Setup()
    {
        // Same rule as the FireRateMultiplier setter: online play leaves out the difficulty
        // factor.
        if (GameManager.CurrentGameMode == GameMode.Online)
        {
            adjustedFirerateMultiplier = firerateMultiplier * OptionsManager.EnemyFireRateMultiplier;
        }
        else
        {
            adjustedFirerateMultiplier = firerateMultiplier * OptionsManager.EnemyFireRateMultiplier * GauntletManager.DifficultyFireRateMultiplier;
        }
        // An out-of-range index only logs an error; no events are hooked, so the mount never
        // fires.
        if (weaponSystemNumber < myManager.weaponSystems.Length)
        {
            myManager.weaponSystems[weaponSystemNumber].OnStateChange += HandleOnStateChange;
            myManager.weaponSystems[weaponSystemNumber].weaponData.WeaponPropertiesChanged += HandleWeaponPropertiesChanged;
            // Sound bank names are read once here and are not refreshed when the weapon's
            // properties change.
            firingLoopSoundbank = myManager.weaponSystems[weaponSystemNumber].weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.FiringLoop);
            startFiringSoundbank = myManager.weaponSystems[weaponSystemNumber].weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.StartFiring);
            stopFiringSoundbank = myManager.weaponSystems[weaponSystemNumber].weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.StopFiring);
            // The null checks let Setup run again without creating duplicate effects.
            if (doMuzzleFlash && muzzleFlash == null)
            {
                muzzleFlash = ((GameObject)Instantiate(Singleton<VisualManager>.Instance.muzzleFlashPrefab, myTrans.position + muzzleFlashOffset, Quaternion.identity)).GetComponent<MuzzleFlash>();
                // Passes 1 for a flamethrower weapon and 0 for any other.
                muzzleFlash.Setup(myTrans, muzzleFlashOffset, myManager.weaponSystems[weaponSystemNumber].weapon.weaponType == WeaponType.Primary_Flamethrower ? 1 : 0);
            }
            if (chargeVisualScale > 0.0f && chargeVFX == null)
            {
                chargeVFX = ((GameObject)Instantiate(Singleton<VisualManager>.Instance.weaponChargeVFXPrefab, myTrans.position, Quaternion.identity)).GetComponent<WeaponChargeVFX>();
                chargeVFX.Setup(myTrans);
                // A charging weapon always waits a full cooldown before its first repeated shot,
                // which gives the charge effect its full duration.
                firingCycleDelay = 1.0f;
            }
        }
        else
        {
            Debug.LogError("Invalid weapon system number " + weaponSystemNumber+" in a EnemyWeaponMount of " + myManager.name + "!");
        }

    }

    /// <summary>
    /// Stops the firing coroutine and clears its handle, so the next MultiFire state starts a fresh
    /// routine.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        myFiringRoutine = null;
        isFiring = false;
    }

    void HandleWeaponPropertiesChanged(WeaponData data)
    {
        ResetInterpolation();
    }


    void HandleOnStateChange(WeaponSystem weaponSystem, WeaponSystem.WeaponSystemState state)
    {
        // SingleFire fires once at the current position with no interpolation and plays the start
        // sound.
        if (state == WeaponSystem.WeaponSystemState.SingleFire)
        {
            Fire(myTrans.position, 0.0f, myManager.weaponSystems[weaponSystemNumber]);
            Utility.PlaySoundAt(startFiringSoundbank, myTrans.position);
        }
        else if (state == WeaponSystem.WeaponSystemState.MultiFire)
        {
            isFiring = true;
            Utility.PlayLoopAt(firingLoopSoundbank, myTrans, true);
            // A routine that is already running is reused, so a repeated MultiFire does not start
            // a second one.
            if (myFiringRoutine == null)
            {
                myFiringRoutine = StartCoroutine(FiringRoutine(weaponSystem));
            }
        }
        else if(state == WeaponSystem.WeaponSystemState.Off)
        {
            // Clearing isFiring pauses shots. The routine is stopped only when a charge effect
            // exists; otherwise it keeps running and refills leftoverTime up to one cooldown.
            isFiring = false;
            Utility.StopSound(firingLoopSoundbank, myTrans);
            Utility.PlaySoundAt(stopFiringSoundbank, myTrans.position);
            if (chargeVFX != null)
            {
                chargeVFX.StopVFX();
                if (myFiringRoutine != null)
                {
                    StopCoroutine(myFiringRoutine);
                    myFiringRoutine = null;
                }
            }

        }
    }

    void Charge(WeaponSystem weaponSystem)
    {
        // The charge lasts one effective cooldown, e.g. a 2 s cooldown at multiplier 2 gives 1 s.
        DoChargeVFX(weaponSystem.Cooldown / FireRateMultiplier, weaponSystem.weapon.GetPrimaryColour(weaponSystem.weaponData));
    }

    IEnumerator FiringRoutine(WeaponSystem weaponSystem)
    {
        // Starts from zero so time stored earlier does not fire extra shots.
        leftoverTime = 0.0f;
        float cd = weaponSystem.Cooldown / FireRateMultiplier;
        if (firingCycleDelay > 0.0f)
        {
            if (chargeVisualScale > 0.0f)
            {
                Charge(weaponSystem);
            }
            // With firingCycleDelay 0.5 and a 1 s cooldown, the first shot comes after 0.5 s.
            yield return new WaitForSeconds(cd * firingCycleDelay);
        }
        Vector3 previousPosition = myTrans.position;
        // The first shot fires right after the delay, then the charge for the next shot begins.
        Fire(previousPosition, 0.0f, weaponSystem);
        Charge(weaponSystem);
        yield return new WaitForFixedUpdate();
        while(true)
        {
            // Off screen the routine idles and builds up no time.
            if (!allowOutsideScreenFiring && !CameraManager.PointIsOnScreen(transform.position))
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                // Recomputed every step so rate or weapon changes take effect mid-burst.
                cd = weaponSystem.Cooldown / FireRateMultiplier;                      
                if (isFiring)
                {
                    leftoverTime += Time.fixedDeltaTime;
                    // Several shots can fire in one step when the cooldown is shorter than the
                    // step. For example, a 0.02 s step with a 0.008 s cooldown fires 2 shots and
                    // leaves 0.004 s.
                    while (leftoverTime >= cd)
                    {
                        Charge(weaponSystem);
                        leftoverTime -= cd;
                        // After the subtraction, leftoverTime is how far back within this step the
                        // shot belongs. For example, 0.005 s of a 0.02 s step gives t = 0.75,
                        // three quarters of the way from the previous to the current position. The
                        // same time is passed to the weapon as interpolationTime.
                        Fire(Vector3.Lerp(previousPosition, myTrans.position, ((1.0f - (leftoverTime / Time.fixedDeltaTime)))), leftoverTime, weaponSystem);
                    }
                }
                else if (leftoverTime < cd)
                {
                    // While not firing, the stored time refills up to one cooldown, so after
                    // resuming the first step fires at once.
                    leftoverTime = Mathf.Min(leftoverTime + Time.fixedDeltaTime, cd);
                }
                // Wait before firing again
                previousPosition = myTrans.position;
                yield return new WaitForFixedUpdate();
            }                     
        }


    }

    void Fire(Vector3 position, float interpolationTime, WeaponSystem weaponSystem)
    {
        // Checks the mount's current position, not the interpolated spawn position.
        if (!allowOutsideScreenFiring && !CameraManager.PointIsOnScreen(myTrans.position))
        {
            return;
        }
        weaponSystem.weapon.Fire(position, myTrans.forward, weaponSystem, interpolationTime, myTrans);
        // The flash lasts the weapon cooldown clamped to 0–0.6 s plus 0.15 s, e.g. a 1 s cooldown
        // gives 0.75 s.
        DoMuzzleFlash(weaponSystem.weapon.GetPrimaryColour(weaponSystem.weaponData), weaponSystem.weapon.GetSecondaryColour(weaponSystem.weaponData), weaponSystem.weapon.GetMuzzleFlashSize(weaponSystem.weaponData), Mathf.Clamp(weaponSystem.weapon.GetCooldown(weaponSystem.weaponData), 0.00f, 0.60f) + 0.15f);

        // A BossWeaponMount on this object also gets its hull flash through the virtual
        // DoMuzzleFlash.
        BossWeaponMount boss = GetComponent<BossWeaponMount>();
        if (boss != null && boss.doMuzzleFlash)
        {
            DoMuzzleFlash();
        }

        if (OnFire != null)
        {
            OnFire(this);
        }
    }


    /// <summary>
    /// Does nothing here; BossWeaponMount overrides it to flash on the boss hull.
    /// </summary>
    protected virtual void DoMuzzleFlash()
    {

    }


    void DoChargeVFX(float duration, Color colour)
    {
        // Relies on Setup having created chargeVFX whenever chargeVisualScale is positive.
        if (chargeVisualScale > 0.0f)
        {
            chargeVFX.DoVFX(duration, colour, 128, chargeVisualScale, chargeSoundBank);
        }
    }

    void DoMuzzleFlash(Color primaryColour, Color secondaryColour, float scale, float duration)
    {
        // Relies on Setup having created muzzleFlash whenever doMuzzleFlash is true.
        if (doMuzzleFlash)
        {
            muzzleFlash.DoFlash(primaryColour, secondaryColour, scale, duration, 0.0f);
        }
    }


}
