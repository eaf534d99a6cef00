/*
 * Holds a character rig's bone transforms and weapon visuals, exposing the bones through read-only
 * properties and switching gun, sword and spear on and off. Turning the gun off returns pooled
 * objects parented under it, disables its muzzle flashes, tells PlayerInputManager to stop firing
 * and hides its meshes; turning it on shows the meshes and re-enables firing. Gun recoil is queued
 * with DoGunKickback and applied when UpdateGunKickback is called, and HandleIKs pins both hands
 * to the weapon handles. OnEnable must run before DoGunKickback, since it creates the pulse list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerRigManager : MonoBehaviour
{
    [SerializeField]
    Transform headTransform;
    [SerializeField]
    Transform chestTransform;
    [SerializeField]
    Transform rightHandTransform;
    [SerializeField]
    Transform leftHandTransform;
    [SerializeField]
    Transform rightArmTransform;
    [SerializeField]
    Transform leftArmTransform;
    [SerializeField]
    Transform rightFootTransform;
    [SerializeField]
    Transform leftFootTransform;
    [SerializeField]
    Transform centerPointTransform;
    [SerializeField]
    GameObject gun;
    [SerializeField]
    Renderer swordRenderer;
    [SerializeField]
    Renderer spearRenderer;
    [SerializeField]
    protected GameObject weaponHandles;
    [SerializeField]
    Transform rightHandHandle;
    [SerializeField]
    Transform leftHandHandle;

    private PlayerInputManager inputManager;
    private bool spearEnabled;
    private bool swordEnabled;
    private bool gunEnabled = true;
    /// <summary>
    /// Gun meshes, collected lazily on the first GunEnabled write and reused afterwards.
    /// </summary>
    private MeshRenderer[] gunRendereres;
    /// <summary>
    /// Active recoil pulses; finished ones are pruned by UpdateGunKickback.
    /// </summary>
    private List<Pulse> gunKickbackPulses;

    public Transform Head
    {
        get
        {
            return headTransform;
        }
    }

    public Transform Chest
    {
        get
        {
            return chestTransform;
        }
    }

    public Transform RightHand
    {
        get
        {
            return rightHandTransform;
        }
    }

    public Transform LeftHand
    {
        get
        {
            return leftHandTransform;
        }
    }

    public Transform RightArm
    {
        get
        {
            return rightArmTransform;
        }
    }

    public Transform LeftArm
    {
        get
        {
            return leftArmTransform;
        }
    }

    public Transform RightFoot
    {
        get
        {
            return rightFootTransform;
        }
    }

    public Transform LeftFoot
    {
        get
        {
            return leftFootTransform;
        }
    }

    public Transform CenterPoint
    {
        get
        {
            return centerPointTransform;
        }
    }

    public Transform Spear
    {
        get
        {
            return spearRenderer.transform;
        }
    }

    public Animator ConnectedAnimator
    {
        get
        {
            // Looked up once from this GameObject and cached; another lookup happens only if the
            // cached reference is null.
            if (privateAnimator == null)
                privateAnimator = GetComponent<Animator>();
            return privateAnimator;
        }
    }
    private Animator privateAnimator;

    private PlayerHealthManager healthManager
    {
        get
        {
            // Resolved from this object or a parent on first use and cached.
            if (privateHealthManager == null)
                privateHealthManager = GetComponentInParent<PlayerHealthManager>();
            return privateHealthManager;
        }
    }
    private PlayerHealthManager privateHealthManager;

    public Vector3 Position
    {
        get
        {
            // Casting through Vector2 drops z, so the returned point always has a z of 0.
            return (Vector2)CenterPoint.position;
        }
    }

    public bool GunEnabled
    {
        get
        {
            return gunEnabled;
        }

        set
        {
            // The cache is filled before any early return, so the first write always collects the
            // gun meshes.
            if (gunRendereres == null || gunRendereres.Length == 0)
                gunRendereres = gun.GetComponentsInChildren<MeshRenderer>();
            if (gunEnabled != value)
            {
                // Re-enabling is refused while the animator is outside its movement state; the
                // flag stays false and nothing changes, so the caller has to set it again later.
                if (value && !inputManager.IsAnimatorInMovementState)
                    return;
                gunEnabled = value;
                if (!gunEnabled)
                {
                    // Pooled objects still attached under the gun are returned to the pool before
                    // the gun is hidden.
                    PoolObject[] poolObjects = gun.GetComponentsInChildren<PoolObject>();
                    int i;
                    for (i = 0; i < poolObjects.Length; i++)
                    {
                        Singleton<PoolManager>.Instance.Despawn(poolObjects[i].gameObject, false);
                    }
                    MuzzleFlash[] flashes = gun.GetComponentsInChildren<MuzzleFlash>();
                    foreach (MuzzleFlash flash in flashes)
                        flash.Disable();
                    if (inputManager != null)
                        inputManager.DisableFiring();
                    foreach (MeshRenderer renderer in gunRendereres)
                        renderer.enabled = false;
                }
                else
                {
                    foreach (MeshRenderer renderer in gunRendereres)
                        renderer.enabled = true;
                    if (inputManager != null)
                        inputManager.EnableFiring();
                }
            }
        }
    }

    public bool SpearEnabled
    {
        get
        {
            return spearEnabled;
        }

        set
        {
            spearEnabled = value;
            spearRenderer.enabled = spearEnabled;
        }
    }

    public bool SwordEnabled
    {
        get
        {
            return swordEnabled;
        }

        set
        {
            swordEnabled = value;
            swordRenderer.enabled = swordEnabled;
        }
    }

    void Awake ()
    {
        inputManager = GetComponentInParent<PlayerInputManager>();
    }

    void OnEnable()
    {
        SwordEnabled = false;
        gunKickbackPulses = new List<Pulse>();
    }

    public void DoGunKickback (float force = 0.25f, float duration = 0.1f)
    {
        // Each call adds an independent pulse; overlapping pulses stack in UpdateGunKickback.
        gunKickbackPulses.Add(new Pulse(duration, force, false));
    }

    public void UpdateGunKickback()
    {
        // Blends each live pulse toward a 0.6 ceiling: one pulse at value 0.5 gives 0.3, and a
        // second at 0.5 lifts it to Lerp(0.3, 0.6, 0.5) = 0.45, so stacking never exceeds 0.6.
        float maxKickbackTotal = 0f;
        for (int i = 0; i < gunKickbackPulses.Count; i++)
        {
            if (gunKickbackPulses[i].IsDone)
            {
                gunKickbackPulses.RemoveAt(i);
                // Stepping the index back after RemoveAt keeps the next pulse, which has shifted
                // into slot i, from being skipped.
                i--;
                continue;
            }

            maxKickbackTotal = Mathf.Lerp(maxKickbackTotal, 0.6f, gunKickbackPulses[i].Value);
        }

        if (maxKickbackTotal > 0)
        {
            // Recoil offsets the gun along local x by the blended amount and tilts it up to -5
            // degrees about z; a total of 0.1 gives Clamp(0.5) × -5 = -2.5 degrees, and any total
            // of 0.2 or more reaches the full -5.
            gun.transform.localPosition = Vector3.right * maxKickbackTotal;
            gun.transform.localRotation = Quaternion.AngleAxis(Mathf.Clamp(maxKickbackTotal * 5f, 0f, 1f) * -5f, Vector3.forward);
        }
        else if (gun != null)
        {
            // With no live pulses the gun snaps back to its rest pose.
            gun.transform.localPosition = Vector3.zero;
            gun.transform.localRotation = Quaternion.identity;
        }

    }

    public void HandleIKs()
    {
        // Leaves IK untouched while the player is incapacitated.
        if (healthManager.IsIncapacitated)
            return;
        float weight = 1f;
        // Weight 0 lets the animation drive the hands whenever the handles are inactive in the
        // hierarchy or the gun is off; the targets below are still updated.
        if (!weaponHandles.activeInHierarchy || !gunEnabled)
            weight = 0f;
        // Animator IK setters take effect only during the animator's IK pass (OnAnimatorIK), so
        // this method has to be called from there.
        ConnectedAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, weight);
        ConnectedAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, weight);
        ConnectedAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, weight);
        ConnectedAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, weight);
        if (rightHandHandle != null)
        {
            ConnectedAnimator.SetIKPosition(AvatarIKGoal.RightHand, rightHandHandle.position);
            ConnectedAnimator.SetIKRotation(AvatarIKGoal.RightHand, rightHandHandle.rotation);
        }
        if (leftHandHandle != null)
        {
            ConnectedAnimator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandHandle.position);
            ConnectedAnimator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandHandle.rotation);
        }
    }
}
