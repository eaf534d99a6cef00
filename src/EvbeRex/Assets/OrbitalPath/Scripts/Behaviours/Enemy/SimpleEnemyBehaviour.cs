/*
 * Configurable enemy that starts a set of weapon systems on setup and moves each frame. Its
 * vertical motion and model rotations can follow curves that repeat every chosen interval.
 */
using UnityEngine;

public class SimpleEnemyBehaviour : EnemyBehaviour
{
	#region Variables
	[SerializeField]
	int[] weaponSystemsToUse = null;
	[SerializeField]
	bool useRandomWeaponSystem = false;
	[SerializeField]
	protected UnityEngine.Vector2 movementValues = Vector2.zero;
	[SerializeField]
	protected bool useMovementCurve = false;
	[SerializeField]
	protected AnimationCurve movementCurve = null;
	[SerializeField]
	protected float movementCurveInterval = 0;
	[SerializeField]
	protected bool useRotationCurve = false;
	[SerializeField]
	protected AnimationCurve rotationCurve = null;
	[SerializeField]
	protected ModelPivot.Rotation[] curveRotations = new ModelPivot.Rotation[0];
	[SerializeField]
	protected float rotationCurveInterval = 0;
	[SerializeField]
	protected float rotationAmount = 0;
	#endregion Variables


	#region Functions
	protected override void OnSpawn()
	{
		base.OnSpawn();
	}

	protected override void OnSetup()
	{
		if (weaponSystemsToUse == null || weaponSystemsToUse.Length == 0)
		{
			if (useRandomWeaponSystem)
			{
				// The random pick is stored in the field. Because the array is then non-empty,
				// later setups of a pooled instance reuse the same weapon.
				weaponSystemsToUse = new int[] { UnityEngine.Random.Range(0, weaponManager.weaponSystems.Length) };
			}
		}

		for (int weaponSystemIndex = 0; weaponSystemIndex < weaponSystemsToUse.Length; ++weaponSystemIndex)
		{
			weaponManager.StartWeaponSystem(weaponSystemsToUse[weaponSystemIndex]);
		}

		// The chosen weapons start before the base setup runs.
		base.OnSetup();
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnDisable()
	{
		StopFiring();
		StopAllCoroutines();
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void Update()
	{
		if (!isActive)
		{
			return;
		}

		if (useMovementCurve)
		{
			// Time modulo the interval, divided by the interval, gives a repeating phase from 0 to
			// 1. With an interval of 4 and time 10, the curve is read at 0.5. Horizontal speed is
			// not curved.
			movementManager.SimpleMove(new Vector2(movementValues.x, movementCurve.Evaluate((Time.time % movementCurveInterval) / movementCurveInterval)));
		}
		else
		{
			movementManager.SimpleMove(movementValues);
		}

		if (useRotationCurve)
		{
			for (int i = 0; i < curveRotations.Length; ++i)
			{
				// Every listed axis gets the same curved amount, scaled by rotationAmount.
				Pivot.ChangeRotation(curveRotations[i], rotationAmount * rotationCurve.Evaluate((Time.time % rotationCurveInterval) / rotationCurveInterval));
			}
		}
	}
	#endregion Functions
}
