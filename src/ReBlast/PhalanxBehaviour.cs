/*
 * Controls an enemy that loops through an attack cycle: open, fire a weapon alongside a pulsing
 * red beam, then pause. Every wait is divided by the custom enemy fire rate multiplier. Normally
 * it creeps forward at a speed shaped by the animator's "xMovement" value. SetAsBossSpecial
 * instead makes it unstunnable, keeps it facing a given transform and moves it to the next slot
 * near the screen edges after each attack cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhalanxBehaviour : EnemyBehaviour 
{
    private Animator myAnimator;

    private bool bossSpecial;

    private Transform lookAtTransform;

    [SerializeField] private Transform weaponMount;

    private void Awake ()
    {
        myAnimator = GetComponentInChildren<Animator>();

        // The first child of the weapon mount marks the far end of the beam.
        beamEndPoint = weaponMount.GetChild(0);
    }

    protected override void OnSpawn ()
    {
        base.OnSpawn ();

        // Turned back on at every spawn because SetAsBossSpecial switches it off.
        movementManager.CanBeStunned = true;

        myAnimator.speed = 1f;
    }

    protected override void OnSetup ()
    {
        base.OnSetup ();

        StartCoroutine(AttackRoutine(8f));

        healthManager.IsIntangible = false;
    }

    private void OnDisable ()
    {
        StopAllCoroutines();

        movementManager.StopWaypointMovement(Waypoint.StopStyle.FullReset);

        bossSpecial = false;
    }

    public void SetAsBossSpecial (Transform lookAtTransform)
    {
        bossSpecial = true;

        movementManager.CanBeStunned = false;

        this.lookAtTransform = lookAtTransform;

        movementManager.SetupWaypoint();

        // Starts the first 2-second move to the next slot right away, measured from the current
        // position.
        movementManager.waypoint.MoveTo(NextSlot, 2f, false);
    }

    private void Update ()
    {
        if (!isActive || movementManager.UsePathToMove)
        {
            return;
        }

        if (bossSpecial)
        {
            myTrans.LookAt(lookAtTransform.position);

            // Zero input so that only the waypoint moves change its position.
            movementManager.Move(0f, 0f);
        }
        else
        {
            // Base input 0.2 plus the animator's xMovement scaled by the fire rate multiplier, so
            // the animation shapes the forward surges.
            movementManager.Move(0.2f + (myAnimator.GetFloat("xMovement") * Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier), 0f);    
        }
    }

    [SerializeField] private AnimationCurve beamBroadcastCurve;

    private Transform beamEndPoint;

    private LineVFX line;

    private float screenEdgeOffset = 0.825f;

    private IEnumerator AttackRoutine (float cycleDuration)
    {
        // With a multiplier of 2 the first wait is 1 s, opening 0.75 s, beam and firing 1 s and
        // the pause 4 s.
        yield return new WaitForSeconds(2f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);

        while (true)
        {
            Utility.AnimatorTrigger(myAnimator, "open");
            
            // Animator speed follows the multiplier during the cycle and is put back to 1 at its
            // end.
            myAnimator.speed = Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier;

            yield return new WaitForSeconds(1.5f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);

            // The beam's duration matches the firing wait below, so beam and weapon stop together.
            line = VisualManager.DoLineVFX(weaponMount, beamEndPoint, 2f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier, beamBroadcastCurve, Color.red, Color.red, 0.5f);
            line.StartPulsing(10f, 0.75f, 0.75f);

            weaponManager.StartWeaponSystem(0);
            
            yield return new WaitForSeconds(2f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);
            
            weaponManager.StopWeaponSystem(0);

            Utility.AnimatorTrigger(myAnimator, "fire");

            yield return new WaitForSeconds(cycleDuration / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);

            if (bossSpecial)
            {
                movementManager.waypoint.MoveTo(NextSlot, 2f, true);
            }

            myAnimator.speed = 1f;
        }
    }

    /// <summary>
    /// Steps counter-clockwise through eight slots at 82.5% of the camera bounds, chosen from the
    /// current position: top centre → top-left → left centre → bottom-left → bottom centre →
    /// bottom-right → right centre → top-right → top centre; a position at the centre goes to
    /// bottom-right.
    /// </summary>
    private Vector3 NextSlot
    {
        get
        {
            CameraManager.Bounds camBounds = CameraManager.CameraBounds;

            if (Utility.GetIsAlmostZero(myTrans.position.x))
            {
                if (myTrans.position.y > 0f)
                {
                    return new Vector3(camBounds.left * screenEdgeOffset, camBounds.top * screenEdgeOffset);
                }

                return new Vector3(camBounds.right * screenEdgeOffset, camBounds.bottom * screenEdgeOffset);
            }
            else if (myTrans.position.x > 0f)
            {
                if (Utility.GetIsAlmostZero(myTrans.position.y))
                {
                    return new Vector3(camBounds.right * screenEdgeOffset, camBounds.top * screenEdgeOffset);
                }
                else if (myTrans.position.y > 0f)
                {
                    return new Vector3(0f, camBounds.top * screenEdgeOffset);
                }

                return new Vector3(camBounds.right * screenEdgeOffset, 0f);
            }
            else
            {
                if (Utility.GetIsAlmostZero(myTrans.position.y))
                {
                    return new Vector3(camBounds.left * screenEdgeOffset, camBounds.bottom * screenEdgeOffset);
                }
                else if (myTrans.position.y > 0f)
                {
                    return new Vector3(camBounds.left * screenEdgeOffset, 0f);
                }
            

                return new Vector3(0f, camBounds.bottom * screenEdgeOffset);
            }
        }
    }
}
