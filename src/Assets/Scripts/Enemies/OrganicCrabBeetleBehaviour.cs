/*
 * Flies forward at a constant rate and lunges at the first body with a rigidbody that enters its
 * trigger. It turns toward that body over 0.5 s, moves to where it then stands over 1 s, and fires
 * weapon system 0 once on arrival. The dashTarget field is shared between the trigger and the
 * callbacks, so only one lunge runs at a time.
 */
using UnityEngine;

public class OrganicCrabBeetleBehaviour : EnemyBehaviour
{
    [SerializeField] private AnimationCurve dashCurve = null;

    /// <summary>
    /// Non-null while a lunge is under way, and new trigger contacts are ignored until the arrival
    /// callback clears it.
    /// </summary>
    private Transform dashTarget;

    protected override void OnSpawn()
    {
        base.OnSpawn();
    }

    protected override void OnSetup()
    {
        base.OnSetup();
        weaponManager.StartWeaponSystem(0);
    }

    private void OnDisable()
    {
        dashTarget = null;
        // A full waypoint reset on disable keeps a pooled beetle from resuming a half-finished
        // lunge when it is reused.
        movementManager.waypoint.StopWaypointMovement(Waypoint.StopStyle.FullReset);
    }

    private void Update()
    {
        if (!isActive || movementManager.UsePathToMove || healthManager.IsDeadOrDying)
            return;

        movementManager.Move(1f, 0f);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (dashTarget == null && other.attachedRigidbody != null)
        {
            dashTarget = other.attachedRigidbody.transform;
            movementManager.waypoint.LookAt(dashTarget.position, 0.5f, true, () =>
            {
                // OnDisable can clear the target during the 0.5 s turn, and then the lunge is
                // dropped.
                if (dashTarget != null)
                {
                    // The destination is read when the turn ends, not when the trigger fired, so a
                    // moving target is met where it was after the turn.
                    movementManager.waypoint.MoveTo(dashTarget.position, 1f, Curves.Instance.distanceFalloffCurve, true, () =>
                    {
                        dashTarget = null;

                        weaponManager.weaponSystems[0].FireSingle();
                    });
                }
            });
        }
    }
}
