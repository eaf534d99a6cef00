/*
 * Drives a centerpiece boss that cycles two timed phases, both registered in Awake. The normal
 * phase turns on the sway components and the swing and magnet weapons. The tilt phase stops them,
 * slides the body left while rotating it, then returns it. The normal phase's first run also
 * stores the warp-in target as the home position that the tilt phase moves from and back to. That
 * same run starts the backward weapon and unfreezes movement.
 */
using System.Collections;
using UnityEngine;

public partial class ScrapperBehaviour : CenterPieceBehaviour
{
	#region Variables
	MovementPulse movementPulse;
	Vector3 startPos;

	[SerializeField]
	Swayer[] phase1Swayers = null;
	#endregion Variables


	#region Functions
	protected override void Awake()
	{
		base.Awake();

		// Both phases can run whether or not the boss is enraged, and each is given a 12 second
		// duration.
		attackPatterns = new CenterPieceBehaviour.CenterpiecePhase[]
		{
			new CenterpiecePhase(Normal, 12.0f, 0.0f, PhaseRequirement.EnragedOrCalm),
			new CenterpiecePhase(TiltPhase, 12.0f, 0.0f, PhaseRequirement.EnragedOrCalm),
		};
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		movementPulse = null;
		weaponManager.StopAllWeaponSystems();
	}

	protected override void OnSetup()
	{
		base.OnSetup();
		weaponManager.StartWeaponSystem((int)WeaponSystem.AllWeaponSystems.Main);
	}

	protected override void HandleOnDying(EnemyHealthManager sender, PlayerType killer)
	{
		base.HandleOnDying(sender, killer);
	}

	protected override void Update()
	{
		if (!isActive)
		{
			return;
		}

		base.Update();

		movementManager.Move(0.0f, 0.0f);
	}

	protected override void Enrage()
	{
		base.Enrage();
	}

	protected override void ResetEnrage()
	{
		base.ResetEnrage();
	}

	void SetSway(bool state)
	{
		foreach (Swayer swayer in phase1Swayers)
		{
			swayer.enabled = state;
		}
	}
	#endregion

	#region Coroutines
	protected IEnumerator Normal(float duration)
	{
		WaveManager.enabled = false;
		float phaseDuration = duration;

		// This block runs only once. It adds 2 seconds to the first normal phase, so with 12
		// seconds that run lasts 14.
		if (firstSetup)
		{
			firstSetup = false;

			StartFiring((int)AllWeaponSystems.Backward);

			// The tilt phase moves relative to this position, so its targets come from whatever
			// this assignment last stored.
			startPos = warpManager.WarpInTarget;
			Pivot.Pitch = 0.0f;
			movementManager.IsFrozen = false;
			phaseDuration += 2.0f;
		}

		SetSway(true);
		StartFiring((int)AllWeaponSystems.Swing);
		StartFiring((int)AllWeaponSystems.Magnet);

		yield return new WaitForSeconds(phaseDuration);
	}

	protected IEnumerator TiltPhase(float duration)
	{
		StopFiring((int)AllWeaponSystems.Swing);
		StopFiring((int)AllWeaponSystems.Magnet);
		SetSway(false);

		// The duration is split into equal thirds. With 12 seconds, the boss spends 4 s moving 28
		// units left while turning to 90 degrees with the wave manager on. It then holds for 4 s
		// with the wave manager off. Finally it takes 4 s to return home at 0 degrees.
		movementManager.MoveToAndRotate(startPos + Vector3.left * 28.0f, 90.0f, duration / 3.0f, false);
		WaveManager.enabled = true;

		yield return new WaitForSeconds(duration / 3.0f);

		WaveManager.enabled = false;

		yield return new WaitForSeconds(duration / 3.0f);

		movementManager.MoveToAndRotate(startPos, 0.0f, duration / 3.0f, false);

		yield return new WaitForSeconds(duration / 3.0f);
	}
	#endregion
}
