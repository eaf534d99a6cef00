/*
 * Drives a drone that is first shoved 15 units along PushDirection over 0.3 s. When the shove
 * ends, the drone turns toward the nearest player, or toward the left camera bound if there is
 * none, shows a pulsing laser sight and arms. Update then drives forward speed from an
 * acceleration pulse and holds it at full speed once the pulse is done. A collision while armed
 * sets off an area explosion and returns the drone to the pool.
 */
using UnityEngine;

public class BerserkerDroneBehaviour : EnemyBehaviour
{
	[SerializeField]
	[Range(5f, 15f)]
	private float explosionRadius = 10f;
	[SerializeField]
	private Damage damage;
	[SerializeField]
	private AnimationCurve accelerationCurve;

	private Transform target;
	private PoolObject poolObject;

	public Vector3 PushDirection;
	private Pulse accelerationPulse;
	/// <summary>
	/// Set only at the end of the shove and cleared in OnDisable, so collisions during the shove
	/// are ignored and a reused pooled drone starts unarmed.
	/// </summary>
	private bool armed;
	[SerializeField]
	private string explosionSoundBank;

	[Space]
	[SerializeField]
	private Color mainEffectColour;
	[SerializeField]
	private Color secondaryEffectColour;
	[Space]
	[SerializeField]
	private Transform laserSightStart;
	[SerializeField]
	private Transform laserSightEnd;

	private LineVFX laserSight;

	#region Setup

	private void Awake()
	{
		poolObject = GetComponent<PoolObject>();
		
		// 0.75 s pulse whose value Update uses as forward speed until the pulse is done.
		accelerationPulse = new Pulse(0.75f, accelerationCurve);
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();

		target = Singleton<ActiveObjectManager>.Instance.GetClosestObjectByTag("Player", myTrans, true);
		OnSetup();
		
	}

	protected override void OnSetup()
	{
		base.OnSetup();

		// The aim point is fixed here, not when the shove ends; with no player it is the left
		// camera bound at y 0.
		Vector3 lookAtPosition = target == null ? new Vector3(CameraManager.CameraBounds.left, 0f, 0f) : target.position;

		movementManager.SetupWaypoint();
		movementManager.waypoint.MoveTo(myTrans.position + PushDirection * 15f, 0.3f, accelerationCurve, false, () => {

			StartTrail(0);
			myTrans.LookAt(lookAtPosition);

			// laser sight
			EnableLaserSight();

			accelerationPulse.Restart();
			Utility.PlaySoundAt("enemy_skeid_drone", myTrans.position);
			this.armed = true;
		});
	}

	private void EnableLaserSight()
	{
		// Places the sight's end CameraBounds.divider units ahead along the drone's local forward
		// axis.
		laserSightEnd.localPosition = Vector3.forward * CameraManager.CameraBounds.divider;
		// Despawns any earlier sight first, so each drone has at most one.
		CheckResetLaserSight();

		laserSight = VisualManager.DoLineVFX(laserSightStart, laserSightEnd,
			mainEffectColour / 2f, secondaryEffectColour / 2f, 0.4f);
		laserSight.StartPulsing(8f, 0.2f, 0.5f);
	}

	private void CheckResetLaserSight()
	{
		if (laserSight != null)
		{
			laserSight.Despawn();
			laserSight = null;
		}
	}

	private void OnDisable()
	{
		armed = false;
	}

	#endregion

	#region Update

	private void Update()
	{
		if (!isActive || movementManager.UsePathToMove)
			return;
		
		if (!accelerationPulse.IsDone)
		{
			movementManager.Move(accelerationPulse.Value, 0f);

			// The sight is removed once the pulse value passes 0.25, shortly after the drone
			// starts speeding up.
			if (accelerationPulse.Value > 0.25f)
				CheckResetLaserSight();
		}
		else
			movementManager.Move(1f, 0f);
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (!armed)
			return;

		damage.SetPosition(myTrans.position);
		// The explosion coroutine runs on the ProjectileManager singleton, so it continues after
		// this drone is despawned below.
		Singleton<ProjectileManager>.Instance.StartCoroutine(Projectile.AoEDamageExplosion(damage, myTrans.position,
			explosionRadius, mainEffectColour, mainEffectColour, 1, explosionSoundBank, 0));

		// remove the drone from the game
		Singleton<PoolManager>.Instance.Despawn(poolObject);
	}

	#endregion
}
