/*
 * Runs a timed boss fight. Setup plays a scripted intro of fades, a music change and the health
 * bar, then gives players control and lets the base class run a list of eight attack-pattern
 * coroutines, each given a duration. Patterns switch weapon systems by index through StartFiring
 * and StopFiring. They also share currentRotationSpeed, which Update copies into the weapon bank's
 * Rotator every active frame, optionally driven by rotationSpeedPulse. The boss cannot die during
 * the fight. After enrageTimer seconds an end routine explodes the rig, fades out, protects the
 * players and deals the boss twice its maximum health.
 */
using UnityEngine;
using System.Collections;

public class FinalBossBehaviour : BossPhaseBehaviour
{
    [SerializeField] private float weaponRotationSpeed = 45f;
    [SerializeField] private float enrageTimer = 120;

    [SerializeField] private Transform mainWeaponBank = null;
	[SerializeField] private Transform[] beamOrigins = null;
	[SerializeField] private Transform chestBeamOrigin = null;
	[SerializeField] private AnimationCurve beamBroadcastCurve = null;
	[SerializeField] private AnimationCurve decelerationCurve = null;
	[SerializeField] private AnimationCurve accelerationCurve = null;

    [SerializeField] private string playlistName;

    /// <summary>
    /// Kept at +1 or -1 and multiplied into pulse-driven speed; Strobe flips its sign.
    /// </summary>
    private float rotationDirection;
    /// <summary>
    /// Copied to the Rotator on each active frame, so patterns change the bank's spin by writing
    /// here, not to the Rotator.
    /// </summary>
    private float currentRotationSpeed = 45f;
	private MovementPulse movementPulse;
	private Vector3 startPos;
    private Rotator mainWeaponBankRotator = null;
    private LineVFX line;
    private FinalBossRigManager rigManager;
    /// <summary>
    /// Non-null only while a speed ramp runs. While it is set, Update overwrites
    /// currentRotationSpeed every frame. It is cleared when done, so later direct writes take
    /// effect.
    /// </summary>
    private Pulse rotationSpeedPulse = null;

	protected override void Awake()
	{
		base.Awake();
        mainWeaponBankRotator = mainWeaponBank.GetComponent<Rotator>();
        rigManager = GetComponentInChildren<FinalBossRigManager>();

        // Each entry pairs a pattern coroutine with the duration passed to it. Normal and Laugh
        // appear more than once, and every entry uses EnragedOrCalm.
        attackPatterns = new CenterpiecePhase[]
            {
                new CenterpiecePhase(Normal, 8, requirement: PhaseRequirement.EnragedOrCalm),
                new CenterpiecePhase(Laugh, 4, requirement: PhaseRequirement.EnragedOrCalm),
                new CenterpiecePhase(BulletWall, 10, requirement: PhaseRequirement.EnragedOrCalm),
                new CenterpiecePhase(Normal, 8, requirement: PhaseRequirement.EnragedOrCalm),
                new CenterpiecePhase(ChestBeam, 10, requirement: PhaseRequirement.EnragedOrCalm),
                new CenterpiecePhase(Normal, 8, requirement: PhaseRequirement.EnragedOrCalm),
                new CenterpiecePhase(Strobe, 10, requirement: PhaseRequirement.EnragedOrCalm),
                new CenterpiecePhase(Laugh, 4, requirement: PhaseRequirement.EnragedOrCalm),
            };
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        // Only holds until the boss is active, after which Update writes currentRotationSpeed over
        // it each frame.
        mainWeaponBankRotator.rotationSpeed = 90;
    }

	protected override void OnDisable()
    {
        base.OnDisable();
        movementPulse = null;
        StopFiring();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        // Screen is left fully faded and HUDs hidden so StartupRoutine can fade the scene back in.
        FadeManager.foregroundFade = 1;
        FadeManager.backgroundFade = 1;
        FadeManager.PlayerHUDsEnabled = false;
        // ChestBeam scales the animator speed, so a respawn starts from normal speed.
        rigManager.ConnectedAnimator.speed = 1;
    }

    protected override void OnSetup()
    {
        base.OnSetup();
        currentRotationSpeed = weaponRotationSpeed;
        rotationDirection = 1;
        // Resets speed and direction so a direction flipped by Strobe does not carry into a new
        // fight.
        mainWeaponBankRotator.transform.forward = Vector3.back;

        rigManager.ConnectedAnimator.SetBool("Ultimate", false);

        StartCoroutine(StartupRoutine());
    }

    IEnumerator StartupRoutine()
    {
        rigManager.rightHandWeight = 0;
        // Invulnerable and with the pattern paused for the whole intro, until the final step of
        // this routine.
        healthManager.IsInvulnerable = true;
        FadeManager.DoForegroundFade(6, 0);
        rigManager.DoSecondPhadeIntro();
        // The enrage countdown starts at the beginning of the intro. The intro waits 4 + 0.5 + 0.5
        // + 2 + 2 = 9 s, so with the default 120 about 111 s of fighting remain.
        StartCoroutine(SecondPhaseEnrageRoutine(enrageTimer));
        PausePattern(true);

        yield return new WaitForSeconds(4);

        FadeManager.DoBackgroundFade(5, 0);

        yield return new WaitForSeconds(0.5f);

        if (Singleton<AudioManager>.Instance.MusicController.isMuted)
        {
            Singleton<AudioManager>.Instance.MusicController.ToggleMutePlaylist();
        }

        AudioManager.ChangeMusic(playlistName);
        Singleton<AudioManager>.Instance.MusicController.RestartPlaylist();

        yield return new WaitForSeconds(0.5f);

        SetupHealthBar();
        
        yield return new WaitForSeconds(2);
        FadeManager.PlayerHUDsEnabled = true;
        EnablePlayerControl();

        yield return new WaitForSeconds(2);

        // Unkillable is set before invulnerability is lifted, so hits land and show on the health
        // bar but cannot end the fight before the timed end routine.
        healthManager.IsUnkillable = true;
        healthManager.IsInvulnerable = false;
        // Systems 0 and 1 are the base fire that most patterns stop at their start and restart at
        // their end.
        StartFiring(0);
        StartFiring(1);
        ResumePattern();
    }

    /// <summary>
    /// fadeTimer grows by deltaTime/4, reaching 1 after about 4 s. The loop exits only once the
    /// curve's output makes rightHandWeight at least 1.
    /// </summary>
    IEnumerator RaiseHandRoutine()
    {
        float fadeTimer = 0;

        while(rigManager.rightHandWeight < 1)
        {
            yield return new WaitForEndOfFrame();
            fadeTimer = Mathf.Clamp01(fadeTimer + Time.deltaTime / 4);
            rigManager.rightHandWeight = Curves.Instance.smoothTransitionCurve.Evaluate(fadeTimer);
        }
    }

    IEnumerator SecondPhaseEnrageRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        // With no available players the routine ends without starting the end sequence.
        if (GameManager.AvailablePlayerCount > 0)
        {
            StopFiring();
            StartCoroutine(SecondPhaseEndRoutine());
        }
    }

    IEnumerator SecondPhaseEndRoutine()
    {
        rigManager.Explode();
        TriggerPhaseChange(1, false);
        PausePattern(true);
        StopFiring();

        // Timeline: rumble at once, health bar and HUDs hidden after 1 s, fades started at 4 s,
        // boss killed at 6 s.
        FadeManager.DoCameraRumblePulse(6, 3, Curves.Instance.screenRumbleCurve);
        yield return new WaitForSeconds(1);
        Singleton<HUDManager>.Instance.HideHealthBar();
        FadeManager.PlayerHUDsEnabled = false;
        yield return new WaitForSeconds(3);
        FadeManager.DoForegroundFade(2, 1);
        FadeManager.DoBackgroundFade(1, 1);
        yield return new WaitForSeconds(2);
        EndSecondPhase();
    }

    private void EndSecondPhase()
    {
        foreach (Player player in Singleton<GameManager>.Instance.Players)
        {
            if (player == null || player.InGamePlayer == null)
                continue;

            // Players are made invulnerable first so nothing still in flight can hurt them while
            // the boss dies.
            player.InGamePlayer.healthManager.IsInvulnerable = true;
        }
        // Unkillable must be cleared before the hit. Twice the adjusted maximum health kills in
        // one hit whatever health remains, and the hit is attributed to Player1 with no damage
        // number shown.
        healthManager.IsUnkillable = false;
        Damage suicideDamage = new Damage(healthManager.AdjustedMaxHealth * 2, PlayerType.Player1, DamageType.General, false, myTrans.position);
        suicideDamage.ShowDamageNumber = false;
        HealthManager.DealDamage(healthManager, suicideDamage);
    }

    protected override void HandleOnDying(EnemyHealthManager sender, PlayerType killer)
    {
        base.HandleOnDying(sender, killer);
    }

    protected override void Update()
    {
        // While inactive, neither the base Update nor the rotation and movement below run.
        if (!isActive)
            return;

        base.Update();

        if(rotationSpeedPulse != null)
        {
            // Example: weaponRotationSpeed 45, pulse value 0.5, direction -1 gives -22.5. Any
            // direct write to currentRotationSpeed by a pattern is overwritten while a pulse is
            // set.
            currentRotationSpeed = rotationSpeedPulse.Value * weaponRotationSpeed * rotationDirection;

            if (rotationSpeedPulse.IsDone)
                rotationSpeedPulse = null;
        }

        mainWeaponBankRotator.rotationSpeed = currentRotationSpeed;
        movementManager.Move(0, 0);
    }

    protected override void Enrage()
    {
        base.Enrage();
    }

    protected override void ResetEnrage()
    {
        base.ResetEnrage();
    }

	#region Attack Patterns
	/// <summary>
	/// Normal lets whatever weapons are running fire for its duration, then stops 0 and 1. The
	/// Laugh that follows it therefore runs with them off.
	/// </summary>
	protected IEnumerator Normal(float duration)
    {
		yield return new WaitForSeconds(duration);

		StopFiring(0);
		StopFiring(1);
    }

	/// <summary>
	/// With duration 10, the bank slows and beams telegraph over 0–4 s. System 3 starts at 2 s and
	/// system 2 at 4 s, and 3 stops at 5 s. At 6 s the direction flips, the bank speeds up over 4 s
	/// and 2 stops. Base fire resumes at 10 s, so the waits add up to exactly the duration.
	/// </summary>
	protected IEnumerator Strobe(float duration)
    {
        movementManager.MoveToAndRotate(warpManager.WarpInTarget, 0, duration * 0.4f);
        rotationSpeedPulse = new Pulse(duration * 0.4f, decelerationCurve);

        DoBeamBroadcast(duration * 0.4f);
		
		yield return new WaitForSeconds(duration * 0.2f);

		StartFiring(3);

		yield return new WaitForSeconds(duration * 0.2f);

		Utility.PlaySoundAt("shot_megalaser", myTrans.position);
        StartFiring(2);
		
		yield return new WaitForSeconds(duration * 0.1f);

		StopFiring(3);

		yield return new WaitForSeconds(duration * 0.1f);

		// The sign flips before the acceleration pulse is created, so the bank spins up the
		// opposite way.
		rotationDirection *= -1;
        rotationSpeedPulse = new Pulse(duration * 0.4f, accelerationCurve);
        movementManager.MoveToAndRotate(warpManager.WarpInTarget, 0, duration * 0.4f);
        StopFiring(2);
		StopFiring(3);

        yield return new WaitForSeconds(duration * 0.4f);
        
		StartFiring(0);
		StartFiring(1);
    }

    /// <summary>
    /// The charge and beam timings divide by EnemyFireRateMultiplier, and the recovery steps use
    /// the duration. With multiplier 1 and duration 10 this runs 3.5 + 0.5 + 2 + 1 + 1 = 8 s. With
    /// multiplier 2 the charge lasts 1.75 s and the beam 1 s.
    /// </summary>
    protected IEnumerator ChestBeam(float duration)
    {
        StopFiring(0);
        StopFiring(1);
        // This stop only holds if no rotationSpeedPulse is still running; Update writes
        // currentRotationSpeed to the Rotator.
        currentRotationSpeed = 0;
        movementManager.MoveToAndRotate(warpManager.WarpInTarget, 0, duration * 0.4f);
        // Animator speed matches the fire-rate multiplier so the Charge and Beam animations keep
        // pace with the scaled waits. It is reset to 1 once the beam stops.
        rigManager.ConnectedAnimator.speed = Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier;
        Debug.Log("Final Boss current animator speed: " + rigManager.ConnectedAnimator.speed);
        Utility.AnimatorTrigger(rigManager.ConnectedAnimator, "Charge");

        Utility.PlaySoundAt("enemy_endboss_charge", myTrans.position);

        StartFiring(4);
        // The telegraph line lasts 4/multiplier seconds, matching the 3.5 + 0.5 scaled waits
        // before beam system 6 starts.
        line = VisualManager.DoLineVFX(chestBeamOrigin, chestBeamOrigin.GetChild(0), 
            4 / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier, 
            beamBroadcastCurve, Color.red, Color.red, 3);
        line.StartPulsing(20, 0.75f, 0.75f);

        yield return new WaitForSeconds(3.5f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);

        Utility.AnimatorTrigger(rigManager.ConnectedAnimator, "Beam");

        yield return new WaitForSeconds(0.5f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);

        StopFiring(4);
        StartFiring(6);

        yield return new WaitForSeconds(2f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);
        StopFiring(6);
        rigManager.ConnectedAnimator.speed = 1;
        movementManager.MoveToAndRotate(warpManager.WarpInTarget, 0, duration * 0.2f);
        currentRotationSpeed = 45f;
        yield return new WaitForSeconds(duration * 0.1f);

        StartFiring(1);

        yield return new WaitForSeconds(duration * 0.1f);

        StartFiring(0);
    }

	/// <summary>
	/// The waits here are fixed at 0.65 + 8 + 0.75 + 0.25 = 9.65 s; duration only sets the
	/// move-back time. System 7 is fired once rather than started.
	/// </summary>
	protected IEnumerator BulletWall(float duration)
    {
		StopFiring(0);
        StopFiring(1);
        currentRotationSpeed = 0;
        movementManager.MoveToAndRotate(warpManager.WarpInTarget, 0, duration * 0.4f);

        Utility.AnimatorTrigger(rigManager.ConnectedAnimator, "Beam");
        yield return new WaitForSeconds(0.65f);
        FireWeapon(7);
        Utility.AnimatorTrigger(rigManager.ConnectedAnimator, "Laugh");
        yield return new WaitForSeconds(8);
        Utility.AnimatorTrigger(rigManager.ConnectedAnimator, "Idle");
        yield return new WaitForSeconds(0.75f);
        StartFiring(1);

        yield return new WaitForSeconds(0.25f);
        StartFiring(0);
    }

    /// <summary>
    /// With duration 4 this gives 3 s of laughing and 1 s idle.
    /// </summary>
    protected IEnumerator Laugh(float duration)
    {
        Utility.AnimatorTrigger(rigManager.ConnectedAnimator, "Laugh");
        yield return new WaitForSeconds(duration - 1);
        Utility.AnimatorTrigger(rigManager.ConnectedAnimator, "Idle");
        yield return new WaitForSeconds(1);
    }
    #endregion

	#region Behaviour Methods

	/// <summary>
	/// Draws one pulsing line from each origin to its first child, so every origin needs a child.
	/// The line field ends up holding the last one drawn.
	/// </summary>
	private void DoBeamBroadcast(float duration)
	{
		Utility.PlaySoundAt("enemy_terminus_charge", myTrans.position);

		foreach (Transform t in beamOrigins)
		{
			line = VisualManager.DoLineVFX(t, t.GetChild(0), duration, beamBroadcastCurve, Color.red, Color.red, 2);
			line.StartPulsing(3, 0.8f, 0.8f);
		}
	}
	#endregion
}
