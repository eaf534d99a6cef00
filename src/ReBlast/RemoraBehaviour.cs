/*
 * An enemy that starts all its weapon systems at setup and then moves forward at full input until
 * it is dead or dying, or while its movement follows a path.
 */
using UnityEngine;

public class RemoraBehaviour : EnemyBehaviour 
{
    protected override void OnSpawn ()
    {
        base.OnSpawn ();
    }

    protected override void OnSetup ()
    {
        base.OnSetup ();

        weaponManager.StartAllWeaponSystems();
    }

    private void OnDisable ()
    {
    }

    private void Update ()
    {
		if (!isActive || movementManager.UsePathToMove || healthManager.IsDeadOrDying)
		{
			return;
		}

        movementManager.Move(1f, 0f);
    }
}
