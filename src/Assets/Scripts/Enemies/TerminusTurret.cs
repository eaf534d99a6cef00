/*
 * Aims a boss turret at the closest object tagged Player along its forward axis, turning at
 * rotationSpeed degrees per second in FixedUpdate. It also animates a recoil when its weapon mount
 * fires. The recoil pulse is created on the first shot from the beam weapon's pulse duration. It
 * slides the kickback transform up to 3 units and scales turning down, so the turret barely turns
 * while the pulse value is high.
 */
using UnityEngine;

public class TerminusTurret : MonoBehaviour
{
    [SerializeField] private int weaponSystemNumber = 0;
    [SerializeField] float rotationSpeed = 90f;
    [SerializeField] float axisDirection = -1f;
    [SerializeField] private Transform bulletOriginTransform = null;
    [SerializeField] private Transform kickbackTransform = null;
    [SerializeField] private bool kickback = false;

    private Transform myTrans;
    private Transform targetTrans;
    private WeaponManager myManager;
    private EnemyWeaponMount mount;
    private Vector3 forwardAxis;
    private string targetTag;
    private Quaternion startRot;
    private Transform parentTrans;
    private Vector3 startPos;

    private Pulse kickbackPulse;

    private void Awake()
    {
        myTrans = transform;
        myManager = GetComponentInParent<WeaponManager>();
        targetTag = "Player";
        parentTrans = myManager.transform;

        if (bulletOriginTransform == null)
        {
            bulletOriginTransform = myTrans;
        }

        startRot = myTrans.localRotation;
        mount = GetComponentInChildren<EnemyWeaponMount>();
    }

    private void FixedUpdate()
    {
        // Captured on the first FixedUpdate and stored in the weapon manager's local space, so the
        // axis follows the parent's rotation; the kickback rest position is taken at the same
        // time.
        if (forwardAxis == Vector3.zero)
        {
            forwardAxis = parentTrans.InverseTransformDirection(axisDirection * myTrans.right);

            if (kickbackTransform != null)
            {
                startPos = kickbackTransform.localPosition;
            }
        }

        if (kickbackTransform != null && kickbackPulse != null && !kickbackPulse.IsDone)
        {
            kickbackTransform.localPosition = Vector3.Lerp(startPos, startPos + Vector3.right * 3f, kickbackPulse.Value);
        }

        UpdateTarget();

        if (targetTrans != null)
        {
            UpdateFacing(rotationSpeed * Time.fixedDeltaTime);
        }
    }

    private void UpdateFacing(float angularVelocity)
    {
        Vector3 forward = parentTrans.TransformDirection(forwardAxis);
        Vector3 ourForward = axisDirection * myTrans.right;

        if (kickbackPulse != null && !kickbackPulse.IsDone)
        {
            // At rotationSpeed 90 and a 0.02 s step, the turn is 1.8 degrees; at a pulse value of
            // 0.8 it drops to 0.36 degrees.
            angularVelocity *= 1f - kickbackPulse.Value;
        }

        forward.z = 0f;
        ourForward.z = 0f;

        float facingAngle = Utility.Angle2D(forward, Utility.DirectionVector(myTrans.position, targetTrans.position));

        Quaternion facingRotation = startRot * Quaternion.AngleAxis(facingAngle, Vector3.back);
        Quaternion targetRot = Quaternion.RotateTowards(myTrans.rotation, facingRotation, angularVelocity);

        myTrans.rotation = targetRot;
    }

    private void OnDisable()
    {
        mount.OnFire -= HandleOnFire;
    }

    private void OnEnable()
    {
        // Resetting on enable keeps a reused turret from holding the aim it had when it was
        // disabled.
        myTrans.localRotation = startRot;

        mount.OnFire += HandleOnFire;

    }

    private void HandleOnFire(EnemyWeaponMount mount)
    {
        if (kickbackPulse == null)
        {
            kickbackPulse = new Pulse((myManager.weaponSystems[weaponSystemNumber].weapon as BeamWeapon).PulseDuration, Curves.Instance.beamPulseCurve, false);
        }

        kickbackPulse.Restart();
    }

    private void UpdateTarget()
    {
        targetTrans = Singleton<ActiveObjectManager>.Instance.GetClosestObjectByTagAndAngle(targetTag, myTrans, forwardAxis);
    }
}
