using UnityEngine;

/// <summary>
/// Base of every enemy and boss: spawning (with or without warping in), set-up once active,
/// and short-hands for its components, weapon systems and engine trails.
/// </summary>
public class EnemyBehaviour : MonoBehaviour
{
    [SerializeField]
    protected string uiName;

    [HideInInspector]
    public bool isActive;

    [HideInInspector]
    public EnemyWarpManager warpManager;

    private Transform privateTrans;
    public Transform myTrans
    {
        get
        {
            if (privateTrans == null)
                privateTrans = transform;
            return privateTrans;
        }
    }

    private Rigidbody2D privateBody;
    protected Rigidbody2D myBody
    {
        get
        {
            if (privateBody == null)
                privateBody = GetComponent<Rigidbody2D>();
            return privateBody;
        }
    }

    private EnemyHealthManager privateHealthManager;
    public EnemyHealthManager healthManager
    {
        get
        {
            if (privateHealthManager == null)
                privateHealthManager = GetComponent<EnemyHealthManager>();
            return privateHealthManager;
        }
    }

    private EnemyMovementManager privateMovementManager;
    public EnemyMovementManager movementManager
    {
        get
        {
            if (privateMovementManager == null)
                privateMovementManager = GetComponent<EnemyMovementManager>();
            return privateMovementManager;
        }
    }

    private WeaponManager privateWeaponManager;
    public WeaponManager weaponManager
    {
        get
        {
            if (privateWeaponManager == null)
                privateWeaponManager = GetComponent<WeaponManager>();
            return privateWeaponManager;
        }
    }

    protected WeaponSystem[] weapons
    {
        get
        {
            return weaponManager.weaponSystems;
        }
    }

    private ModelPivot privatePivot;
    public ModelPivot Pivot
    {
        get
        {
            if (privatePivot == null)
                privatePivot = GetComponentInChildren<ModelPivot>();
            return privatePivot;
        }
    }

    private EngineTrail[] privateTrails;
    private EngineTrail[] trails
    {
        get
        {
            if (privateTrails == null)
                privateTrails = GetComponentsInChildren<EngineTrail>();
            return privateTrails;
        }
    }

    /// <summary>
    /// Brings the enemy into play: warping in moves it from where it is to the target and sets it up
    /// when the warp ends; otherwise it is set up at once where it is.
    /// </summary>
    public void Spawn(Vector3 targetPosition, bool warpIn = false)
    {
        isActive = false;
        OnSpawn();

        if (warpIn && warpManager != null)
        {
            warpManager.Setup(myTrans.position, targetPosition);
        }
        else
        {
            isActive = true;
            SetupBehaviour();
        }
    }

    public void SetupBehaviour()
    {
        OnSetup();
    }

    protected virtual void OnSpawn()
    {
    }

    protected virtual void OnSetup()
    {
    }

    protected void StartFiring()
    {
        weaponManager.StartAllWeaponSystems();
    }

    protected void StartFiring(int weaponSystem)
    {
        weaponManager.StartWeaponSystem(weaponSystem);
    }

    protected void StopFiring()
    {
        weaponManager.StopAllWeaponSystems();
    }

    protected void StopFiring(int weaponSystem)
    {
        weaponManager.StopWeaponSystem(weaponSystem);
    }

    protected void FireWeapon(int weaponSystem)
    {
        weaponManager.weaponSystems[weaponSystem].FireSingle();
    }

    protected void StartTrail(int index = 0)
    {
        trails[index].Enable();
    }

    protected void StopTrail(int index)
    {
        trails[index].Disable();
    }

    protected void StartAllTrails()
    {
        foreach (EngineTrail trail in trails)
            trail.Enable();
    }
}
