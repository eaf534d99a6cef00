/*
 * Aims and fires one weapon system at the closest target of the opposing tag: Enemy for a mount on
 * the Players layer and Player otherwise. FixedUpdate refreshes the target, searching all around
 * when the cone angle is 0 or 360 and within the forward cone otherwise. While firing is enabled
 * or fireAlways is set, Update starts the weapon and turns toward a target inside the cone. When
 * the target leaves the cone, it stops the weapon unless fireAlways is set.
 */
using UnityEngine;

public class TrackingWeaponMount : EnemyWeaponMount
{
    [SerializeField] private float trackingSpeed = 0f;
    [SerializeField, Range(0f, 360f)] private float trackingConeAngle = 45f;
    [SerializeField] private Transform rotationAnchor = null;
    [SerializeField] private Transform bulletOriginTransform = null;

    public bool fireAlways;

    private bool firingEnabled;
    private Transform targetTrans;
    private string targetTag;
    private Vector3 forwardAxis;

    /// <summary>
    /// Setting this starts or stops the weapon system at once, in addition to the per-frame control
    /// in Update.
    /// </summary>
    public bool FiringEnabled
    {
        get
        {
            return firingEnabled;
        }
        set
        {
            firingEnabled = value;

            if (firingEnabled)
            {
                weaponManager.StartWeaponSystem(weaponSystemNumber);
            }
            else
            {
                weaponManager.StopWeaponSystem(weaponSystemNumber);
            }
        }
    }

    /// <summary>
    /// The rotation anchor's live forward takes priority; otherwise the bullet origin's forward,
    /// captured once in Awake, is used, and it does not follow later turning.
    /// </summary>
    private Vector3 ForwardAxis
    {
        get
        {
            if (rotationAnchor != null)
            {
                return rotationAnchor.forward;
            }

            return forwardAxis;
        }
    }
    protected override void Awake()
    {
        base.Awake();

        myTrans = transform;
        targetTag = GetTargetTag();
        if (bulletOriginTransform == null)
        {
            bulletOriginTransform = myTrans;
        }

        forwardAxis = bulletOriginTransform.forward;
        // World-space muzzle offset from the mount, taken at Awake time.
        muzzleFlashOffset = bulletOriginTransform.position - myTrans.position;
    }

    public override void Setup()
    {
        base.Setup();
    }

    protected virtual void Update()
    {
        if (firingEnabled || fireAlways)
        {
            if (targetTrans != null && weaponManager.weaponSystems != null && weaponManager.weaponSystems.Length > 0)
            {
                // An angle of 0 or 360 skips the cone check, matching the unrestricted search in
                // UpdateTarget.
                if (trackingConeAngle == 360f || trackingConeAngle == 0f || Utility.IsDirectionWithinAngle(ForwardAxis, Utility.DirectionVector(myTrans.position, targetTrans.position), trackingConeAngle))
                {
                    if (!weaponManager.weaponSystems[weaponSystemNumber].IsFiring)
                    {
                        weaponManager.StartWeaponSystem(weaponSystemNumber);
                    }

                    // A trackingSpeed of zero or less snaps straight onto the target with LookAt.
                    if (trackingSpeed > 0f)
                    {
                        UpdateRotation(trackingSpeed);
                    }
                    else
                    {
                        myTrans.LookAt(targetTrans);
                    }
                }
                else
                {
                    if (!fireAlways && weaponManager.weaponSystems[weaponSystemNumber].IsFiring)
                    {
                        weaponManager.StopWeaponSystem(weaponSystemNumber);
                    }
                }
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        UpdateTarget();
    }

    private void UpdateRotation(float turnSpeed)
    {
        Vector3 forward = ForwardAxis;

        if (targetTrans != null && targetTrans.gameObject.activeSelf)
        {
            forward = Utility.DirectionVector(myTrans.position, targetTrans.position);
        }

        Vector3 targetDirection = Utility.DirectionVector(myTrans.position, targetTrans.position);
        float angleBetween = -Utility.Angle2D(myTrans.forward, targetDirection);

        // Caps the step at turnSpeed times frame time while keeping the sign of the needed turn:
        // at 120 degrees per second and 0.016 s, it turns at most 1.92 degrees.
        float clampedVelocity = turnSpeed * Time.deltaTime;
        angleBetween = Mathf.Min(Mathf.Abs(angleBetween), clampedVelocity) * Mathf.Sign(angleBetween);

        // When the remaining angle is within one step, the mount snaps exactly onto the target
        // direction instead of rotating past it.
        if (Utility.IsDirectionWithinAngle(myTrans.forward, targetDirection, clampedVelocity))
        {
            myTrans.forward = targetDirection;
        }
        else
        {
            myTrans.Rotate(Vector3.forward, angleBetween, Space.World);
        }
    }

    private void UpdateTarget()
    {
        if (trackingConeAngle == 360f || trackingConeAngle == 0f)
        {
            targetTrans = Singleton<ActiveObjectManager>.Instance.GetClosestObjectByTag(targetTag, myTrans, true);
        }
        else
        {
            targetTrans = Singleton<ActiveObjectManager>.Instance.GetClosestObjectByTagAndAngle(targetTag, myTrans, ForwardAxis);
        }
    }

    private string GetTargetTag()
    {
        if (gameObject.layer == LayerMask.NameToLayer("Players"))
        {
            return "Enemy";
        }

        return "Player";
    }
}
