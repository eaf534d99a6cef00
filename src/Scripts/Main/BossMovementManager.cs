using UnityEngine;

/// <summary>
/// A boss's movement manager: besides the enemy moves, a standard movement that keeps drifting
/// to random points around where the boss was set up, one move per interval.
/// </summary>
public class BossMovementManager : EnemyMovementManager
{
    private Vector3 origin;
    private float standardMovementInterval;
    private bool standardMovement;

    public void Setup()
    {
        origin = transform.position;
        StopStandardMovement();
    }

    public void StartStandardMovement(float interval)
    {
        standardMovementInterval = interval;
        standardMovement = true;
    }

    public void StopStandardMovement()
    {
        standardMovement = false;
    }

    private void Update()
    {
        if (!standardMovement || waypoint == null || waypoint.IsMoving)
            return;

        Vector3 offset = Random.insideUnitCircle * speed * standardMovementInterval;
        waypoint.MoveTo(origin + offset, standardMovementInterval, true);
    }
}
