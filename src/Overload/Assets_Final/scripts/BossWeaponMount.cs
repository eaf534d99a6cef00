/*
 * Boss weapon mount whose muzzle flash is drawn by the boss hull, not by the mount's own effect,
 * and whose base setup runs only when Initialize is called.
 */
using UnityEngine;



public class BossWeaponMount : EnemyWeaponMount {








    BossHull myHull;

    /// <summary>
    /// Only caches the transform; the manager, behaviour and hull lookups happen in Initialize.
    /// </summary>
    protected override void Awake()
    {
        myTrans = transform;
    }


    public void Initialize()
    {
        myManager = GetComponentInParent<WeaponManager>();
        myBehaviour = myManager.GetComponent<EnemyBehaviour>();
        myHull = myBehaviour.GetComponentInChildren<BossHull>();
        // Calls the base Setup explicitly, because this class's Setup override does nothing.
        base.Setup();
    }


    protected override void DoMuzzleFlash()
    {
        if(myHull == null)
        {
            return;
        }

        WeaponSystem system = myManager.weaponSystems[weaponSystemNumber];
        // Converts the mount's world position and forward into hull-local space so the hull can
        // place the flash relative to itself.
        myHull.DoMuzzleFlash(myHull.transform.InverseTransformPoint(myTrans.position), myHull.transform.InverseTransformDirection(myTrans.forward), system.weapon.GetPrimaryColour(system.weaponData),system.weapon.GetProjectileSize(system.weaponData));
    }


    /// <summary>
    /// Left empty so the base setup runs only through Initialize.
    /// </summary>
    public override void Setup()
    {

    }


}
