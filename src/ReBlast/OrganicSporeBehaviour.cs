/*
 * Drives a pooled spore enemy that drifts toward a randomly chosen player. When its proximity
 * trigger touches a solid collider, it either explodes after a short pulsing twitch or attaches to
 * that player and drains health until the player is incapacitated. OnSetup resets state, picks a
 * target and starts a self-repeating random pivot rotation. Update then steers toward the target,
 * or only animates the pivot scale once twitchOrLeech is set. The stickWithPlayerAndLeech flag on
 * the prefab decides burst or leech, and OnDisable clears target, follower and coroutines so a
 * reused instance starts fresh.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OrganicSporeBehaviour : EnemyBehaviour 
{
    [SerializeField] private Collider2D myCollider;

    [SerializeField] private CircleCollider2D proximityTrigger;

    private PlayerHealthManager moveTarget;
    private Vector3 moveVector;
    private FollowTransformWithoutParenting follower;

	[SerializeField] private Damage damage;
	
	[SerializeField] private bool stickWithPlayerAndLeech;

	[SerializeField] private AnimationCurve burstOrLeechCurve;

	/// <summary>
	/// Set by the burst and leech coroutines; while true, Update only scales the pivot (and shakes
	/// the spore when bursting) instead of steering toward the target.
	/// </summary>
	private bool twitchOrLeech;
	/// <summary>
	/// Created in AoeExplosionRoutine just before twitchOrLeech is set, so Update only reads it
	/// after it exists.
	/// </summary>
	private Pulse burstPulse;

	/// <summary>
	/// Static, so changing it alters the twitch length of every spore at once.
	/// </summary>
	public static float twitchDuration = 0.6f; 

    private MeshFilter myMeshFilter;

    [SerializeField] private Color meshTintColor = Color.clear;

    protected override void OnSpawn ()
    {
        base.OnSpawn ();
    }

    protected override void OnSetup ()
    {
        base.OnSetup ();

        moveTarget = null;

        proximityTrigger.enabled = true;

        twitchOrLeech = false;

        FindNewMoveTarget();

        RandomRotation();
    }

    /// <summary>
    /// The rotation loops: the pitch animation's completion callback calls this method again, so a
    /// new random pose is chosen after every one-second animation until the object is deactivated;
    /// the active check keeps StartCoroutine from being called on an inactive object.
    /// </summary>
    private void RandomRotation()
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(RandomRotationHelper());
        }
    }

    private IEnumerator RandomRotationHelper()
    {
        yield return new WaitForEndOfFrame();

        // Each axis turns by a random 0–45° over one second; only the pitch call passes the
        // callback, so exactly one new cycle is queued per cycle.
        Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, UnityEngine.Random.value * 45f, 1f, RandomRotation);
        Pivot.AnimateRotation(ModelPivot.Rotation.Roll, UnityEngine.Random.value * 45f, 1f);
        Pivot.AnimateRotation(ModelPivot.Rotation.Yaw, UnityEngine.Random.value * 45f, 1f);
    }

    private void Awake ()
    {
        follower = GetComponent<FollowTransformWithoutParenting>();

        myMeshFilter = GetComponentInChildren<MeshFilter>();

        Pivot.transform.localScale = Vector3.one;

        // Color.clear means no tint; any other serialized colour is applied to the mesh once, when
        // the instance is created.
        if (meshTintColor != Color.clear)
        {
            Utility.ColourizeMesh(ref myMeshFilter, meshTintColor);
        }
    }

    private void OnDisable ()
    {
        moveTarget = null;

        twitchOrLeech = false;

        if (follower != null)
        {
            follower.enabled = false;
        }

        movementManager.StopWaypointMovement(Waypoint.StopStyle.FullReset);

        StopAllCoroutines();

        // Undoes the scale left by the twitch or leech pulsing so a reused pooled spore starts at
        // normal size.
        Pivot.transform.localScale = Vector3.one;
    }

    private void Update ()
    {
        if (!isActive)
        {
            return;
        }

        if (twitchOrLeech)
        {
            if (stickWithPlayerAndLeech)
            {
                // Leeching repeats the curve once per second: Time.time % 1 is the position within
                // the current second, e.g. 3.25 s evaluates the curve at 0.25.
                Pivot.transform.localScale = Vector3.one * burstOrLeechCurve.Evaluate(Time.time % 1f);
            }
            else
            {
                Pivot.transform.localScale = Vector3.one * burstPulse.Value;
            
                // Random inputs every frame make the spore shake while it twitches before
                // bursting.
                movementManager.Move(Utility.RandomValue, Utility.RandomValue);
            }

            return;
        }
        else if (moveTarget != null)
        {
            // Only the y component of this half-length direction is used: forward input stays at 1
            // and a time-based sine adds up to ±0.3 of vertical wobble.
            moveVector = (moveTarget.transform.position - myTrans.position).normalized * 0.5f;

            movementManager.Move(1f, moveVector.y + Utility.TimeSine(0.5f, 0f) * 0.3f);
        }
        else
        {
            movementManager.Move(0.5f, Utility.TimeSine(0.5f, 0f) * 0.3f);
        
            // Without a target the spore drifts at half input and retries the search every frame.
            FindNewMoveTarget();
        }
    }

    private void FindNewMoveTarget ()
    {
        moveTarget = Singleton<GameManager>.Instance.RandomPlayer.InGamePlayer.GetComponent<PlayerHealthManager>();
    }

    public void DoBurstOrLeech()
    {
        // Disabled first so further contacts cannot start a second burst or leech.
        this.proximityTrigger.enabled = false;

        if (stickWithPlayerAndLeech)
        {
            // Leech path: glide to the player's attachment point over 0.25 s, then hand
            // positioning to the follower with a random offset inside the unit circle, register
            // with the player's health manager and begin draining.
            movementManager.waypoint.MoveTo(moveTarget.LeechAttachmentTransform.position, 0.25f, true, delegate
            {
                this.follower.enabled = true;
                this.follower.SetTarget(moveTarget.LeechAttachmentTransform, UnityEngine.Random.insideUnitCircle);
                moveTarget.SetupLeeching(this, myCollider);

                StartCoroutine(BloodSuckRoutine(1f));
            });

            foreach (Player player in Singleton<GameManager>.Instance.Players)
            {
                if (player == null || player.InGamePlayer == null)
                {
                    continue;
                }

                // Collisions between this spore and every player's hitbox are ignored while it is
                // attached; empty player slots or players without an in-game object are skipped.
                Physics2D.IgnoreCollision(player.InGamePlayer.healthManager.HitBox, myCollider);
            }
        }
        else
        {
            StartCoroutine(AoeExplosionRoutine());
        }
    }

    private void OnTriggerEnter2D (Collider2D other)
    {
        // Other trigger colliders never set the spore off, and nothing happens until a target
        // exists.
        if (moveTarget == null || other.isTrigger)
        {
            return;
        }

        DoBurstOrLeech();
    }

    private IEnumerator BloodSuckRoutine (float cycleDuration)
    {
        // Waits half a cycle before the first drain, then drains once per full cycle.
        yield return new WaitForSeconds(cycleDuration / 2f);

        twitchOrLeech = true;

        while (!moveTarget.IsIncapacitated)
        {
            // The hit is numbered at the player's position, then the same Damage is moved back to
            // the spore with its number hidden and its Amount heals the spore, so each tick moves
            // the same amount of health.
            damage.ShowDamageNumber = true;

            damage.SetPosition(moveTarget.transform.position);

            HealthManager.DealDamage(moveTarget, damage);

            damage.SetPosition(transform.position);

            damage.ShowDamageNumber = false;

            HealthManager.Heal(healthManager, damage.Amount, true);
        
            yield return new WaitForSeconds(cycleDuration);
        }

		// Once the player is incapacitated, the spore kills itself with damage equal to its full
		// adjusted max health.
		HealthManager.DealDamage(healthManager, new Damage(healthManager.AdjustedMaxHealth, PlayerType.Player1, DamageType.General, false, myTrans.position));
    }

    private IEnumerator AoeExplosionRoutine ()
    {
        // A waypoint move in progress is redirected to a point 10 units farther along its current
        // heading over 0.5 s, so the spore keeps drifting while it twitches.
        if (movementManager.waypoint.IsMoving)
        {
            movementManager.waypoint.MoveTo(myTrans.position + ((movementManager.waypoint.TargetPosition - myTrans.position).normalized * 10f), 0.5f, true);
        }

        twitchOrLeech = true;

        burstPulse = new Pulse(twitchDuration, burstOrLeechCurve, false);

        yield return new WaitForSeconds(twitchDuration);

        twitchOrLeech = false;

        // The burst is a single shot from the first weapon system; after one frame the organic
        // death explosion plays and the object goes back to the pool.
        weaponManager.weaponSystems[0].FireSingle();
		
		yield return new WaitForEndOfFrame();

        healthManager.DoDeathExplosion(myTrans.position, 1f, EnemyHealthManager.ExplosionType.Organic);

        Singleton<PoolManager>.Instance.Despawn(GetComponent<PoolObject>(), false);
    }
}
