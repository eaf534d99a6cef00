/*
 * Runs a four-phase boss: Awake registers entry, turret, spin and missile coroutines with their
 * inspector durations as attackPatterns. Each phase pitches the model through Pivot, moves via
 * bossMovementManager.waypoint, and starts and stops weaponManager systems by index, checking
 * enraged to add extra systems. On each OnPhaseChange, CheckForStunTrigger compares health against
 * a falling threshold. When health is below it, CheckForStunTrigger stops weapons and path
 * movement, adds stunDuration to the next phase's start delay, flips flippingCore open and shut,
 * and then calls Enrage. entryPhaseFiringTime, entryPhasePartTime and spinDirection carry state
 * across frames and phases and are reset in OnEnable.
 */
using System.Collections;
using UnityEngine;

public class AchillesBehaviour : CenterPieceBehaviour
{
	[SerializeField]
	[Range(2f, 12f)]
	private float entryPhaseDuration = 5f;
	[SerializeField]
	[Range(1f, 12f)]
	private float turretsPhaseDuration = 3f;
	[SerializeField]
	[Range(2f, 12f)]
	private float spinPhaseDuration = 6f;
	[SerializeField]
	[Range(1f, 5f)]
	private float missilePhaseDuration = 2f;
	[Space]
	[SerializeField]
	private float healthIntervalToTriggerStun = 0.5f;
	[SerializeField]
	private float entryPhaseRotationAngle = 35f;
	[SerializeField]
	private float turretsPhaseRotationAngle = 70f;
	[SerializeField]
	private int turretsPhaseShotAmount = 14;
	[SerializeField]
	private float turretsPhaseShootingInterval = 0.1f;
	[SerializeField]
	private float turretsPhaseWaitTimeBeforeShooting = 0.1f;
	[SerializeField]
	private float turretsPhaseWaitTimeBeforeShootingAgain = 0.7f;
	[SerializeField]
	private float spinPhaseRotationAngle = 360f;
	[SerializeField]
	private float actionFlipDuration = 0.2f;
	[SerializeField]
	private float actionFlipAngle = 360f;
	[SerializeField]
	private float stunFlipDuration = 0.8f;
	[SerializeField]
	private float stunFlipAngle = 90f;
	[SerializeField]
	private float stunDuration = 4f;
	[SerializeField]
	private float stunRecoveryDuration = 0.3f;
	[Space]
	[SerializeField]
	private AnimationCurve entryPhaseMovementCurve;
	[SerializeField]
	private AnimationCurve entryPhaseRotationCurve;
	[SerializeField]
	private Vector2[] entryPhasePositions;
	[Space]
	[SerializeField]
	private AnimationCurve turretsPhaseRotationCurve;
	[Space]
	[SerializeField]
	private AnimationCurve spinPhaseMoveForthCurve;
	[SerializeField]
	private AnimationCurve spinPhaseMoveBackCurve;
	[SerializeField]
	private AnimationCurve spinPhaseRotationCurve;
	[SerializeField]
	private Vector2 spinPhasePosition;
	[Space]
	[SerializeField]
	private AnimationCurve missilePhaseMovementCurve;
	[Space]
	[SerializeField]
	private Transform flippingCore;
	[SerializeField]
	private AnimationCurve actionFlipCurve;
	[SerializeField]
	private AnimationCurve stunFlipCurve;
	[SerializeField]
	private AnimationCurve stunRecoveryCurve;
	[Space]
	[SerializeField]
	private Light[] lights; // flicker while enraged

	#region Variables

	/// <summary>
	/// Current stun threshold as a fraction of AdjustedMaxHealth; starts at 1 -
	/// healthIntervalToTriggerStun and drops by that interval each time a stun fires.
	/// </summary>
	private float healthPercentageToTriggerStun;
	/// <summary>
	/// Keeps a second stun from starting while the Stunned coroutine is still running.
	/// </summary>
	private bool stunned = false;

	/// <summary>
	/// Time at which EntryPhase issues its next waypoint move; NextEntryPathPart sets it a quarter
	/// of entryPhaseDuration ahead.
	/// </summary>
	private float entryPhasePartTime;
	/// <summary>
	/// End of the current entry burst; after it passes, EntryPhase stops weapon 0 (and 1 when
	/// enraged) every frame.
	/// </summary>
	private float entryPhaseFiringTime;

	/// <summary>
	/// Toggled at the start of each SpinPhase so consecutive spins turn opposite ways; OnEnable
	/// sets 1, so the first spin uses -1.
	/// </summary>
	private int spinDirection;

	#endregion

	#region Setup

	protected override void Awake()
	{
		base.Awake();

		// Each entry pairs a coroutine that takes its duration with the matching inspector
		// duration, in this order.
		attackPatterns = new CenterpiecePhase[]
		{
			new CenterpiecePhase(EntryPhase, entryPhaseDuration),
			new CenterpiecePhase(TurretsPhase, turretsPhaseDuration),
			new CenterpiecePhase(SpinPhase, spinPhaseDuration),
			new CenterpiecePhase(MissilePhase, missilePhaseDuration)
		};
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Paired with the unsubscribe in OnDisable so a re-enabled boss holds one handler rather
		// than one per enable.
		OnPhaseChange += CheckForStunTrigger;

		flippingCore.localRotation = Quaternion.identity;
		// With the default interval of 0.5 this gives 0.5, so the first stun needs health at or
		// below half.
		healthPercentageToTriggerStun = 1f - healthIntervalToTriggerStun;
		entryPhaseFiringTime = 0f;
		entryPhasePartTime = 0f;
		spinDirection = 1;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		OnPhaseChange -= CheckForStunTrigger;
	}

	protected override void OnSetup()
	{
		base.OnSetup();
	}

	#endregion

	#region Update

	protected override void Update()
	{
		if (!isActive)
			return;

		base.Update();

		// Zero input each frame; the boss changes position only through the waypoint moves the
		// phases issue.
		movementManager.Move(0f, 0f);

		// PingPong of Time.time * 5 with length 8 swings intensity from 0 to 8 and back, 1.6 s
		// each way.
		if (enraged)
			for (int i = 0; i < lights.Length; i++)
				if (lights[i] != null)
					lights[i].intensity = Mathf.PingPong(Time.time * 5f, 8f);
	}

	#endregion

	#region Movement

	private void CheckForStunTrigger()
	{
		// Example: AdjustedMaxHealth 1000 and threshold 0.5 stun once health is at or below 500 at
		// a phase change, and the threshold then falls to 0. Only one stun fires per phase change,
		// even if health has passed several thresholds.
		if (healthManager.CurrentHealth <= healthManager.AdjustedMaxHealth * healthPercentageToTriggerStun && !stunned)
		{
			AddExtraStartDelayToNextPhase(stunDuration);
			weaponManager.StopAllWeaponSystems();
			movementManager.PausePathMovement();

			// Clears any pitch left by the phase that was running.
			Pivot.Pitch = 0f;

			healthPercentageToTriggerStun -= healthIntervalToTriggerStun;
			stunned = true;
			StartCoroutine(Stunned());
		}
	}

	private IEnumerator Stunned()
	{
		float startTime = Time.time;

		// flip the core open, and flip it back when the stun is running out

		bool recoveringFromStun = false;

		// Opens the core; the negative flip below closes it, and because each flip is relative to
		// the current rotation the two cancel.
		StartCoroutine(CoreFlipping(stunFlipAngle, stunFlipDuration, new Pulse(stunFlipDuration, stunFlipCurve)));

		while (Time.time - startTime < stunDuration)
		{
			// Runs once, when the remaining stun time reaches stunRecoveryDuration: with 4 s and
			// 0.3 s the closing flip starts about 3.7 s in.
			if (stunDuration - (Time.time - startTime) <= stunRecoveryDuration && !recoveringFromStun)
			{
				StartCoroutine(CoreFlipping(-stunFlipAngle, stunRecoveryDuration, new Pulse(stunRecoveryDuration, stunRecoveryCurve)));
				recoveringFromStun = true;
			}

			yield return new WaitForEndOfFrame();
		}

		stunned = false;

		// Forces the core back to its rest rotation wherever the flips ended.
		flippingCore.localRotation = Quaternion.identity;

		// Each completed stun enrages the boss, which turns on the extra weapon systems the phases
		// check for.
		Enrage();
	}

	private IEnumerator CoreFlipping(float flipAngle, float flipDuration, Pulse flipPulse, System.Action callback = null)
	{
		// flip open (or close) for ... amount of time
		float startTime = Time.time;
		// The angle is applied on top of this starting rotation around local X, so a flip and its
		// negative return the core to where it began.
		Quaternion startRotation = flippingCore.localRotation;

		// Runs 0.05 s past flipDuration; each frame the angle is flipAngle scaled by the pulse's
		// current value.
		while (Time.time - startTime <= flipDuration + 0.05f)
		{
			flippingCore.localRotation = startRotation * Quaternion.AngleAxis((flipAngle) * flipPulse.Value, Vector3.right);
			yield return new WaitForEndOfFrame();
		}

		// Invoked only after the loop ends; EntryPhase passes StartFiring here so each burst
		// begins once its flip is done.
		callback?.Invoke();
	}

	#endregion

	#region Attack Patterns

	#region Phase 1 - Entry

	/// <summary>
	/// Moves the boss through entryPhasePositions, one move every quarter of entryPhaseDuration,
	/// flipping the core before each move and firing a short burst when each flip ends. With 5 s,
	/// moves start at about 0, 1.25, 2.5 and 3.75 s and use indexes 0 to 3, so the array needs at
	/// least that many entries. Pitch rises over the first half and swings back over the second.
	/// </summary>
	protected IEnumerator EntryPhase(float duration)
	{
		// starting actions
		// start moving to phase target
		// start flipping core
		// start rotating - starts firing when core flipping is done

		float startTime = Time.time;
		int entryPhasePart = 0;
		Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, entryPhaseRotationAngle, entryPhaseRotationCurve, duration / 2f);
		StartCoroutine(CoreFlipping(actionFlipAngle, actionFlipDuration, new Pulse(actionFlipDuration, actionFlipCurve), StartFiring));
		// Issues the move to index 0 and returns 1 as the next index.
		entryPhasePart = NextEntryPathPart(entryPhasePart);

		while (Time.time - startTime < duration)
		{
			// actions over time:
			// after delay stop weapons
			// rotate in opposite direction
			// stop moving/firing

			if (Time.time >= entryPhaseFiringTime)
			{
				// Because OnEnable sets the firing time to 0, this also holds the weapons off
				// until the first flip calls StartFiring.
				if (enraged)
					weaponManager.StopWeaponSystem(1);
				
				weaponManager.StopWeaponSystem(0);
			}

			if (Time.time >= entryPhasePartTime)
			{
				// Part 2 comes with the second timed move, about halfway through, once the first
				// pitch animation of duration / 2 has finished.
				if (entryPhasePart == 2)
					Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, -entryPhaseRotationAngle, entryPhaseRotationCurve, duration / 2f);

				StartCoroutine(CoreFlipping(actionFlipAngle, actionFlipDuration, new Pulse(actionFlipDuration, actionFlipCurve), StartFiring));
				entryPhasePart = NextEntryPathPart(entryPhasePart);
			}

			yield return new WaitForEndOfFrame();
		}

		// Only weapon 0 is stopped here; pitch is zeroed wherever the reverse animation had
		// reached.
		weaponManager.StopWeaponSystem(0);
		Pivot.Pitch = 0f;
	}

	private int NextEntryPathPart(int entryPhasePart)
	{
		// Each move lasts entryPhaseDuration divided by the number of positions: four positions
		// over 5 s give 1.25 s, matching the quarter-duration spacing set below.
		bossMovementManager.waypoint.MoveTo(entryPhasePositions[entryPhasePart], entryPhaseDuration / (entryPhasePositions.Length), entryPhaseMovementCurve);
		entryPhasePartTime = Time.time + entryPhaseDuration / 4f;
		return entryPhasePart + 1;
	}

	private void StartFiring()
	{
		// Clears any rotation the flip left before the burst starts.
		flippingCore.localRotation = Quaternion.identity;

		if (enraged)
			weaponManager.StartWeaponSystem(1);
		
		weaponManager.StartWeaponSystem(0);
		Utility.PlaySoundAt("enemy_achilles_turret", myTrans.position);
		// The burst lasts entryPhaseDuration / 15, about 0.33 s with the default 5 s.
		entryPhaseFiringTime = Time.time + entryPhaseDuration / 15f;
	}

	#endregion

	#region Phase 2 - Turrets

	/// <summary>
	/// Fires single shots along weapon systems 3 to 9 and back while pitching up, then down.
	/// Default trace: shots 1-7 hit turrets 3 to 9, shot 8 repeats turret 9, a 0.8 s pause follows,
	/// and shots 9-14 hit 8 down to 3. When enraged, weapon 1 fires once after half the duration.
	/// </summary>
	protected IEnumerator TurretsPhase(float duration)
	{
		// starting actions
		// rotate

		float startTime = Time.time;
		float rotationDuration = duration / 2f;

		// The first shot comes interval + wait after the start, 0.2 s with the defaults.
		float shootingTime = startTime + turretsPhaseShootingInterval + turretsPhaseWaitTimeBeforeShooting;
		int shootingTurretNumber = 3;
		int shootingIncrement = 0;
		int shotCount = 0;
		bool shoot = true;

		bool enragedShotFired = false;

		// actions over time
		// shoot turret after delay
		// increment fire delay to sync up with timing
		// end shooting after all turrets have fired once

		Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, turretsPhaseRotationAngle, turretsPhaseRotationCurve, rotationDuration);

		while (Time.time - startTime < duration)
		{
			if (enraged && Time.time - startTime > duration / 2f && !enragedShotFired)
			{
				weaponManager.weaponSystems[1].FireSingle();
				enragedShotFired = true;
			}

			if (Time.time >= shootingTime && shoot)
			{
				weaponManager.weaponSystems[shootingTurretNumber].FireSingle();
				shotCount++;

				if (shotCount == turretsPhaseShotAmount)
				{
					shoot = false;
					// No further shots are scheduled; shoot stays false, so later passes go
					// straight to the yield.
					continue;
				}

				shootingTime = Time.time + turretsPhaseShootingInterval;
				// May change the step and push back the next shot; the new step is added to the
				// turret index right after.
				UpdateShootingIncrement(ref shootingIncrement, shootingTurretNumber, shotCount, ref shootingTime, rotationDuration);

				shootingTurretNumber += shootingIncrement;
			}

			yield return new WaitForEndOfFrame();
		}

		Pivot.Pitch = 0f;
	}

	/// <summary>
	/// The first shot sets a step of +1. At turret 3 or 9, a shot count divisible by 7 sets the
	/// step to 0 so that turret fires again. Otherwise turret 3 turns the sweep upward, and turret
	/// 9 turns it downward, reverses the pitch and adds turretsPhaseWaitTimeBeforeShootingAgain.
	/// Between the ends the step is left unchanged.
	/// </summary>
	private void UpdateShootingIncrement(ref int increment, int shootingTurretNumber, int shotCount, ref float shootingTime, float rotationDuration)
	{
		if (shotCount == 1)
			increment = 1;
		else if (shootingTurretNumber == 3 && (shotCount % 7) == 0)
			increment = 0;
		else if (shootingTurretNumber == 3)
			increment = 1;
		else if (shootingTurretNumber == 9 && (shotCount % 7) == 0)
			increment = 0;
		else if (shootingTurretNumber == 9)
		{
			increment = -1;

			// The second pitch animation of this phase starts here, at the upper end of the sweep.
			Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, -turretsPhaseRotationAngle, turretsPhaseRotationCurve, rotationDuration);
			shootingTime = shootingTime + turretsPhaseWaitTimeBeforeShootingAgain;
		}
	}

	#endregion

	#region Phase 3 - Spin

	protected IEnumerator SpinPhase(float duration)
	{
		// starting actions
		// start moving to phase target
		// start rotation

		float startTime = Time.time;
		// Captured so that the second half of the phase can return the boss here.
		Vector2 startPosition = myTrans.position;

		bossMovementManager.waypoint.MoveTo(spinPhasePosition, duration / 2f, spinPhaseMoveForthCurve);

		if (spinDirection == -1) spinDirection = 1;
		else spinDirection = -1;

		bool movingBack = false;

		// One turn of spinPhaseRotationAngle over the whole phase, in the direction chosen just
		// above.
		Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, spinDirection * spinPhaseRotationAngle, spinPhaseRotationCurve, duration);

		weaponManager.StartWeaponSystem(2);

		if (enraged)
		{
			weaponManager.StartWeaponSystem(4);
			weaponManager.StartWeaponSystem(6);
			weaponManager.StartWeaponSystem(8);
		}

		// actions over time:
		// after delay start moving back
		// stop firing when done

		while (Time.time - startTime < duration)
		{
			// Runs once at half time; the return move takes the remaining half, so the moves out
			// and back each last duration / 2.
			if (Time.time - startTime > duration / 2f && !movingBack)
			{
				bossMovementManager.waypoint.MoveTo(startPosition, duration / 2f, spinPhaseMoveBackCurve);
				movingBack = true;
			}

			yield return new WaitForEndOfFrame();
		}

		weaponManager.StopWeaponSystem(2);

		// enraged is read again here, and the systems stopped are the same 4, 6 and 8 started
		// above.
		if (enraged)
		{
			weaponManager.StopWeaponSystem(4);
			weaponManager.StopWeaponSystem(6);
			weaponManager.StopWeaponSystem(8);
		}

		Pivot.Pitch = 0f;
	}

	#endregion

	#region Phase 4 - Missiles

	/// <summary>
	/// Moves the boss to warpManager.WarpInTarget over the whole phase while weapon system 1 fires;
	/// when enraged, weapon 0 adds short bursts.
	/// </summary>
	protected IEnumerator MissilePhase(float duration)
	{
		float startTime = Time.time;

		// starting actions:
		// start moving to center
		// start firing missiles
		
		bossMovementManager.waypoint.MoveTo(warpManager.WarpInTarget, duration, missilePhaseMovementCurve);
		weaponManager.StartWeaponSystem(1);

		float enragedShootingTime = startTime;
		// Used only once enragedShooting is true, and the first burst sets a new stop time before
		// that happens.
		float enragedShootingStopTime = startTime + 0.1f;
		bool enragedShooting = false;

		// actions over time:
		// stop firing when done

		while (Time.time - startTime < duration)
		{
			if (enraged)
			{
				// Stopping is checked before starting, so each burst ends before the next can
				// begin. Example: a burst starting at about 0 stops after 0.05 s, and the next
				// ones start at 0.65, 1.3 and 1.95 s in a 2 s phase.
				if (Time.time > enragedShootingStopTime && enragedShooting)
				{
					weaponManager.StopWeaponSystem(0);
					enragedShooting = false;
				}
				else if (Time.time > enragedShootingTime)
				{
					Utility.PlaySoundAt("enemy_achilles_turret", myTrans.position);
					weaponManager.StartWeaponSystem(0);
					enragedShootingTime = Time.time + 0.65f;
					enragedShootingStopTime = Time.time + 0.05f;
					enragedShooting = true;
				}
			}

			yield return new WaitForEndOfFrame();
		}

		weaponManager.StopWeaponSystem(1);

		if (enraged)
			weaponManager.StopWeaponSystem(0);
	}

	#endregion

	#endregion
}
