/*
 * Runs a wall enemy that stretches a pulsing beam between the top and bottom camera bounds at its
 * own x. While its weapons fire, it moves 30 units right and left in turn for movementInterval *
 * movementCount seconds. It then heads past the left edge and shuts its weapons and beam off.
 */
using System.Collections;
using UnityEngine;

public class BeamWallBehaviour : EnemyBehaviour
{
	#region Enums

	public enum BeamMode
	{
		Outwards,
		Inwards
	}

	#endregion

	[SerializeField]
	private string beamSoundBank;
	[SerializeField]
	private float movementInterval;
	[SerializeField]
	private int movementCount;
	[Space]
	[SerializeField]
	private Color mainEffectColour;
	[SerializeField]
	private Color secondaryEffectColour;
	[Space]
	[SerializeField]
	private Transform topBeamPoint;
	[SerializeField]
	private Transform bottomBeamPoint;

	private LineVFX beam;

	#region Setup

	protected override void OnSpawn()
	{
		base.OnSpawn();

		topBeamPoint.position = new Vector3(transform.position.x, CameraManager.CameraBounds.top, 0f);
		bottomBeamPoint.position = new Vector3(transform.position.x, CameraManager.CameraBounds.bottom, 0f);
	}

	protected override void OnSetup()
	{
		base.OnSetup();

		movementManager.SetupWaypoint();

		// A zero or negative interval or count leaves the wall with no movement routine, weapons
		// or beam.
		if (movementInterval <= 0f || movementCount <= 0)
			return;

		StartCoroutine(MoveRoutine());
		weaponManager.StartAllWeaponSystems();

		beam = VisualManager.DoLineVFX(bottomBeamPoint.transform, topBeamPoint.transform,
			mainEffectColour / 2f, secondaryEffectColour / 2f, 2f);
		beam.StartPulsing(8f, 0.2f, 0.5f);
	}

	private void OnDisable()
	{
		if (beam != null)
		{
			beam.Despawn();
			beam = null;
		}

		// Stops MoveRoutine so that it cannot issue moves or stop weapons after the wall is
		// disabled.
		StopAllCoroutines();
	}

	#endregion

	#region Update

	private void Update()
	{
		if (!isActive || movementManager.UsePathToMove)
			return;

		movementManager.Move(1f, 0f);
	}

	#endregion

	#region Movement

	private IEnumerator MoveRoutine()
	{
		// Example: interval 1 s and count 4 give 4 s, about four moves (right, left, right, left)
		// that end near the starting x.
		float duration = movementInterval * movementCount;
		float startTime = Time.time;
		bool movingRight = true;

		while (Time.time - startTime < duration)
		{
			movementManager.waypoint.Move((movingRight ? Vector3.right : Vector3.left) * 30f, movementInterval, true);
			movingRight = !movingRight;
			yield return new WaitForSeconds(movementInterval);
		}

		// deactivate weapons and beam
		movementManager.waypoint.MoveTo(new Vector3(CameraManager.CameraBounds.left - 10f, 0f), movementInterval, true);
		// Weapons and beam stop when the exit move begins, not when it ends.
		weaponManager.StopAllWeaponSystems();

		if (beam != null)
		{
			beam.Despawn();
			beam = null;
		}
	}

	#endregion
}
