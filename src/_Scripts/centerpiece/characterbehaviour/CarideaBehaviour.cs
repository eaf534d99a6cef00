/*
 * Drives a shielded centerpiece boss that takes direct damage only while its hatch is open.
 * OnEnable zeroes four damage multipliers and turns on the child relay health manager. OpenHatch
 * and CloseHatch flip those settings together with the "hatch" animator flag. Damage reported
 * while the hatch is closed accumulates, and crossing 40% of max health queues the trigger-only
 * big-gun phase. Enraging speeds up movement and waves and queues the charge phase. The big-gun
 * phase runs a suction routine alongside its weapon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarideaBehaviour : CenterPieceBehaviour {
    [SerializeField] private float chargeDuration = 2f;
    [SerializeField] private float pullStrength = 1.5f;
    [SerializeField] private float pullDuration = 0.85f;

    [SerializeField] private AnimationCurve chargeCurve;
    [SerializeField] private AnimationCurve pullCurve;
    [SerializeField] private Damage clawDamage;

    [SerializeField] private ParticleSystem[] suckingSystems;

    private EnemyMeleeDestroyer meleeDestroyer;
    private Animator animator;

    /// <summary>
    /// Holds damage counted while the hatch is closed. OnSetup sets it to 1, and it resets to 0
    /// each time it crosses 40% of AdjustedMaxHealth.
    /// </summary>
    private float damageTaken;

    protected override void Awake() {
		base.Awake();
        this.animator = base.GetComponentInChildren<Animator>();
        this.meleeDestroyer = base.GetComponentInChildren<EnemyMeleeDestroyer>();
        // Entry order matters, because TriggerPhaseChange(1) and TriggerPhaseChange(3) below pick
        // OpenHatchBigGun and Charge by position. Each entry takes a routine, a duration, a start
        // delay and a requirement. OpenHatchBigGun is TriggerOnly, so the loop runs it only after
        // a trigger.
        this.attackPatterns = new CenterpiecePhase[] {
            new CenterpiecePhase(this.Normal, 5f, 2f, PhaseRequirement.EnragedOrCalm),
            new CenterpiecePhase(this.OpenHatchBigGun, 0f, 1f, PhaseRequirement.TriggerOnly),
            new CenterpiecePhase(this.Missiles, 8f, 0f, PhaseRequirement.Calm),
            new CenterpiecePhase(this.Charge, 7f, 2f, PhaseRequirement.Enraged)
        };
    }

    private MovementPulse movementPulse;

    protected override void OnEnable() {
        base.OnEnable();
        this.WaveManager.enabled = true;
        // The boss starts with the hatch closed, in the same state CloseHatch sets: these four
        // damage types are multiplied by 0 and the relay is on.
        this.healthManager.DamageTypeMultipliers[DamageType.General] = 0;
        this.healthManager.DamageTypeMultipliers[DamageType.Melee] = 0;
        this.healthManager.DamageTypeMultipliers[DamageType.AoE] = 0;
        this.healthManager.DamageTypeMultipliers[DamageType.SpecialAbility] = 0;
        base.GetComponentInChildren<RelayHealthManager>().relayEnabled = true;
    }

    protected override void OnDisable() {
        base.OnDisable();
        this.movementPulse = null;
        this.weaponManager.StopAllWeaponSystems();
        this.WaveManager.enabled = false;
        this.meleeDestroyer.OnEnemyMeleeZoneTrigger -= this.HandleOnEnemyMeleeZoneTrigger;
        this.healthManager.OnHealthUpdate -= this.HandleOnHealthUpdate;
        // The flags are reset only if the boss was disabled with the hatch open. The multipliers
        // stay as they were until OnEnable sets them again.
        if (this.animator.GetBool("hatch")) {
            this.animator.SetBool("hatch", false);
            this.animator.SetBool("chargestate", false);
        }
    }

    protected override void OnSetup() {
        base.OnSetup();
        this.damageTaken = 1f;
        // Both handlers are added on each setup and removed in OnDisable and in HandleOnDying.
        this.meleeDestroyer.OnEnemyMeleeZoneTrigger += this.HandleOnEnemyMeleeZoneTrigger;
        this.healthManager.OnHealthUpdate += this.HandleOnHealthUpdate;
    }

    /// <summary>
    /// Runs when a player enters the melee zone. The claw damage is placed at the player's position
    /// and dealt to that body, and a pooled melee arc is spawned at the same spot.
    /// </summary>
    private void HandleOnEnemyMeleeZoneTrigger(Rigidbody2D player) {
        Vector3 clawPosition = player.transform.position;
        this.clawDamage.SetPosition(clawPosition);
        Utility.PlaySoundAt("melee_3_swing", clawPosition);
        HealthManager.DealDamage(player, this.clawDamage);
        GameObject meleeVisual = Singleton<PoolManager>.Instance.Spawn("Melee Arc", clawPosition);
        meleeVisual.GetComponent<MeleeArc>().Setup(0.5f, this.myTrans, Color.white, false);
    }

    protected override void HandleOnDying(EnemyHealthManager sender, PlayerType killer) {
        base.HandleOnDying(sender, killer);
        this.animator.SetBool("chargestate", false);
        // Stops claw hits and damage counting, so no hatch trigger can fire during the death
        // sequence.
        this.meleeDestroyer.OnEnemyMeleeZoneTrigger -= this.HandleOnEnemyMeleeZoneTrigger;
        this.healthManager.OnHealthUpdate -= this.HandleOnHealthUpdate;
    }

    protected override void Update() {
        if (!this.isActive) return;
        base.Update();
        // Passes zero input to the movement manager every frame. Actual positioning comes from the
        // boss movement manager and the waypoint moves inside the phases.
        movementManager.Move(0, 0);
    }

    protected override void Enrage() {
        base.Enrage();
        // While enraged, waves spawn every 2 s instead of 4. Charge (index 3) is queued to run
        // after the current phase ends.
        this.bossMovementManager.speed = 3f;
        this.WaveManager.SpawnCycleDuration = 2f;
        this.TriggerPhaseChange(3, true);
    }

    protected override void ResetEnrage() {
        base.ResetEnrage();
        this.bossMovementManager.speed = 1f;
        this.WaveManager.SpawnCycleDuration = 4f;
    }

    protected IEnumerator Normal(float duration) {
        this.OpenHatch();
        // Standard movement and weapon 0 start in the callback of the move to the warp-in target.
        // The duration timer below starts right away, not at arrival.
        movementManager.waypoint.MoveTo(warpManager.WarpInTarget, 1, true, () => {
            bossMovementManager.StartStandardMovement(enraged ? 1 : 3);
            weaponManager.StartWeaponSystem(0);
        });

        yield return new WaitForSeconds(duration);

        weaponManager.StopWeaponSystem(0);
        this.CloseHatch();
    }

    protected IEnumerator OpenHatchBigGun(float duration) {
        // Waves are off while the hatch is open and come back on at the end of this routine.
        this.WaveManager.enabled = false;

        this.bossMovementManager.StopStandardMovement();

        movementManager.waypoint.MoveTo(warpManager.WarpInTarget, 1, true, () => {
            bossMovementManager.StartStandardMovement(enraged ? 1 : 3);
        });

        this.OpenHatch();

        weaponManager.StartWeaponSystem(2);

        // This wait scales inversely with the enemy fire-rate option, so a multiplier of 2 gives
        // 0.5 s. The pull is started on this behaviour rather than inside the phase, so stopping
        // the phase coroutine does not stop it; StopAllCoroutines does.
        yield return new WaitForSeconds((1f) / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);
        base.StartCoroutine(this.PullRoutine(weaponManager.weaponSystems[2].Cooldown - 1f));

        // Example: with a weapon cooldown of 4 s, the weapon fires for another 4 * 1.25 - 1 = 4 s,
        // and the pull lasts 3 s.
        yield return new WaitForSeconds(weaponManager.weaponSystems[2].Cooldown * 1.25f - 1f);

        weaponManager.StopWeaponSystem(2);
        // The hatch stays open, and damageable, for a further 4 s divided by the fire-rate
        // multiplier after firing stops.
        yield return new WaitForSeconds((4f) / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier);

        this.CloseHatch();

        this.WaveManager.enabled = true;
    }

    private void OpenHatch() {
        // Restores full damage for the four types and turns off the relay, so hits land on this
        // health manager. The "hatch" flag also pauses damage counting in HandleOnHealthUpdate.
        this.healthManager.DamageTypeMultipliers[DamageType.General] = 1;
        this.healthManager.DamageTypeMultipliers[DamageType.Melee] = 1;
        this.healthManager.DamageTypeMultipliers[DamageType.AoE] = 1;
        this.healthManager.DamageTypeMultipliers[DamageType.SpecialAbility] = 1;
        base.GetComponentInChildren<RelayHealthManager>().relayEnabled = false;
        this.animator.SetBool("hatch", true);
        Utility.PlaySoundAt("enemy_caridea_open", this.myTrans.position);
    }

    private void CloseHatch() {
        this.healthManager.DamageTypeMultipliers[DamageType.General] = 0;
        this.healthManager.DamageTypeMultipliers[DamageType.Melee] = 0;
        this.healthManager.DamageTypeMultipliers[DamageType.AoE] = 0;
        this.healthManager.DamageTypeMultipliers[DamageType.SpecialAbility] = 0;
        base.GetComponentInChildren<RelayHealthManager>().relayEnabled = true;
        this.animator.SetBool("hatch", false);
        Utility.PlaySoundAt("enemy_caridea_close", this.myTrans.position);
    }

    /// <summary>
    /// Every pullDuration seconds, knocks each available player toward the boss, with more force
    /// the closer they are to straight ahead of the hitbox's right axis and the closer they stand.
    /// </summary>
    private IEnumerator PullRoutine(float duration) {
        float startTime = Time.time;
        this.SetParticleSuction(true);
        while ((Time.time - startTime) < duration) {
            foreach (Player player in GameManager.Instance.Players) {
                if (player != null && player.InGamePlayer != null && player.InGamePlayer.IsAvailable) {
                    // Angle term: the relative angle difference between the hitbox's right axis
                    // and the direction to the player, with 75 passed as the limit. Below, it is
                    // clamped, squared and subtracted from 1, so 0 gives full pull and 1 or more
                    // gives none.
                    float suction = Utility.GetRelativeAngleDifference(this.healthManager.HitBox.transform.right, player.InGamePlayer.rigManager.CenterPoint.position - this.healthManager.HitBox.transform.position, 75);
                    suction = 1f - Mathf.Pow(Mathf.Clamp01(suction), 2f);
                    // Distance falloff across the camera width. A player half a screen width away
                    // keeps half the pull, and one a full width or more away gets none.
                    suction *= 1f - Mathf.Clamp01(Vector3.Distance(player.InGamePlayer.rigManager.CenterPoint.position, this.myTrans.position) / CameraManager.Instance.bounds.width);
                    // The enraged pull is 1.5 times stronger. Each knockback lasts 1.25 intervals,
                    // so with the default 0.85 s it runs about 1.06 s and overlaps the next pulse.
                    if (suction > 0f) player.InGamePlayer.movementManager.Knockback((this.myTrans.position - player.InGamePlayer.rigManager.CenterPoint.position).normalized * (this.enraged ? (this.pullStrength * suction) * 1.5f : (this.pullStrength * suction)), Curves.Instance.impulseCurve, this.pullDuration * 1.25f);
                }
            }
            yield return new WaitForSeconds(this.pullDuration);
        }
        this.SetParticleSuction(false);
    }

    protected override void HandleOnHealthUpdate(float healthPercentage, Damage damage) {
        base.HandleOnHealthUpdate(healthPercentage, damage);
        // Damage taken with the hatch open does not count toward reopening it.
        if (this.animator.GetBool("hatch")) return;
        this.damageTaken += damage.Amount;
        // Example: with 1000 max health, more than 400 closed-hatch damage queues phase 1
        // (OpenHatchBigGun) to follow the current phase.
        if (this.damageTaken > this.healthManager.AdjustedMaxHealth * 0.4f) {
            this.damageTaken = 0f;
            TriggerPhaseChange(1, true);
        }
    }

    protected IEnumerator Missiles(float duration) {
        movementManager.waypoint.MoveTo(warpManager.WarpInTarget, 1, true, () => {
            bossMovementManager.StartStandardMovement(enraged ? 1 : 3);
            weaponManager.StartWeaponSystem(1);
        });

        yield return new WaitForSeconds(duration);

        weaponManager.StopWeaponSystem(1);
    }

    protected IEnumerator Charge(float duration) {
        // Dash cycles repeat while the duration has not passed, and the check runs only between
        // cycles, so the last cycle can overrun. With the defaults, a cycle takes 0.5 + 0.75 + 2 =
        // 3.25 s, so a 7 s charge starts cycles at 0, 3.25 and 6.5 s and ends near 9.75 s.
        float chargeStartTime = Time.time;
        bossMovementManager.StopStandardMovement();
        this.animator.SetBool("chargestate", true);
        while ((Time.time - chargeStartTime) < duration) {
            // Picks a random height in the middle 60% of the viewport (0.2 to 0.8) for the next
            // dash.
            float yPosition = CameraManager.MainCamera.ViewportToWorldPoint(new Vector3(0, UnityEngine.Random.Range(0.2f, 0.8f), CameraManager.MainCamera.transform.position.z)).y;
            bossMovementManager.MoveToAndRotate(new Vector3(transform.position.x, yPosition, 0), 10, 0.5f, true);

            yield return new WaitForSeconds(0.5f);

            Pivot.Shake(0.75f, Curves.Instance.randomShakeCurve, 2f);

            yield return new WaitForSeconds(0.75f);

            // Dashes to 10 units right of the camera's left bound at the current height, following
            // chargeCurve.
            bossMovementManager.MoveToAndRotate(new Vector3(CameraManager.CameraBounds.left + 10, transform.position.y, 0), 0, 1f, chargeCurve);
            Utility.AnimatorTrigger(this.animator, "chargetailflap");

            yield return new WaitForSeconds(chargeDuration);
        }
        this.animator.SetBool("chargestate", false);
        // After the last dash, the boss returns to the warp-in target, with 2 s allowed for the
        // move.
        movementManager.MoveToAndRotate(warpManager.WarpInTarget, 0, 2, true);
        yield return new WaitForSeconds(2);
    }

    private void SetParticleSuction(bool newState) {
        foreach (ParticleSystem particleSystem in this.suckingSystems) {
            if (newState) particleSystem.Play();
            else particleSystem.Stop();
        }
    }
}
