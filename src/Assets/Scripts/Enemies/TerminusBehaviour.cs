/*
 * Runs a boss centerpiece that roams to random points on a timer while its shield is up and its
 * hit box is disabled. When the shield drops, it enrages, enables the hit box and triggers the
 * spin phase. The spin regenerates the shield, fires weapon system 1, and halts roaming and wave
 * spawning for the regen time before restoring them and resetting the enrage. It also drives the
 * wave manager: the spawn cycle follows health, spawning stops when the formation fills, and it
 * resumes once four slots open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TerminusBehaviour : CenterPieceBehaviour
{
    [SerializeField] private AnimationCurve xSpeedCurve = null;
    [SerializeField] private float shields = 0f;
    [SerializeField] private float shieldRegenSpeed = 0f;
    [SerializeField] private Range spawnCycleRange;

    private TerminusShield shield;
    private TerminusTurret turret;
    private bool rotationDirectionHelper;
    private float originalWaveSpawnCycle;
    private Coroutine movementRoutine;
    private CircleFormation myFormation;

    protected override void Awake()
    {
        base.Awake();
        myFormation = GetComponent<CircleFormation>();
        shield = GetComponentInChildren<TerminusShield>();
        turret = GetComponentInChildren<TerminusTurret>();
        // Read once in Awake so each spawn can restore the cycle that HandleOnHealthUpdate
        // changes.
        originalWaveSpawnCycle = WaveManager.SpawnCycleDuration;

        attackPatterns = new CenterpiecePhase[] {
             new CenterpiecePhase(ChargeFiring, 8f, 0f, PhaseRequirement.EnragedOrCalm),
              new CenterpiecePhase(RapidFiring, 3f, 0f, PhaseRequirement.EnragedOrCalm),
              new CenterpiecePhase(Spin, shieldRegenSpeed, 0f, PhaseRequirement.TriggerOnly)
         };
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        shield.ShieldDown -= Enrage;
        healthManager.OnHealthUpdate -= HandleOnHealthUpdate;
        myFormation.FormationFull -= HandleFormationFull;
        myFormation.FormationChanged -= HandleFormationChanged;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        shield.Setup(shields, shieldRegenSpeed);
        shield.ShieldDown += Enrage;
        healthManager.OnHealthUpdate += HandleOnHealthUpdate;

        WaveManager.enabled = true;
        WaveManager.SpawnCycleDuration = originalWaveSpawnCycle;
    }

    private void HandleOnHealthUpdate(float healthPercentage, Damage damage)
    {
        // Lerp clamps its fraction: with a range of 2 to 6, a fraction of 0.5 gives a 4-second
        // cycle and anything at or above 1 gives 6.
        WaveManager.SpawnCycleDuration = Mathf.Lerp(spawnCycleRange.minimum, spawnCycleRange.maximum, healthPercentage);
    }

    protected override void OnSetup()
    {
        base.OnSetup();

        movementRoutine = StartCoroutine(MovementRoutine());
        healthManager.HitBox.enabled = false;

        myFormation.FormationFull += HandleFormationFull;
        myFormation.FormationChanged += HandleFormationChanged;
    }

    private void HandleFormationChanged(int openSlots)
    {
        // Spawning resumes only once at least four slots are open, so a formation missing one to
        // three members stays closed.
        if (openSlots < 4 || WaveManager.enabled)
            return;

        WaveManager.enabled = true;

    }

    private void HandleFormationFull()
    {
        WaveManager.enabled = false;
    }

    protected override void Update()
    {
        if (!isActive)
            return;

        base.Update();

        // Samples xSpeedCurve over a 4-second loop: at Time.time 9 the sample point is (9 / 4) % 1
        // = 0.25.
        movementManager.Move(1f, xSpeedCurve.Evaluate((Time.time / 4f) % 1f));
    }

    protected override void Enrage()
    {
        base.Enrage();

        TriggerPhaseChange(2, true);

        healthManager.HitBox.enabled = true;
    }

    protected override void ResetEnrage()
    {
        base.ResetEnrage();
    }

    private IEnumerator RapidFiring(float duration)
    {
        weaponManager.StopWeaponSystem(0);
        weaponManager.StartWeaponSystem(2);

        yield return new WaitForSeconds(duration);
    }

    private IEnumerator ChargeFiring(float duration)
    {
        weaponManager.StopWeaponSystem(2);
        weaponManager.StartWeaponSystem(0);

        yield return new WaitForSeconds(duration);
    }

    private IEnumerator Spin(float duration)
    {
        shield.TriggerShieldRegen();

        weaponManager.StopAllWeaponSystems();
        weaponManager.StartWeaponSystem(1);

        // Roaming stops so the spin happens in place; it restarts only if the object is still
        // active after the wait.
        StopCoroutine(movementRoutine);

        WaveManager.enabled = false;

        float rotationAmount = (rotationDirectionHelper ? 360f : -360f);
        rotationDirectionHelper = !rotationDirectionHelper;
        Pivot.AnimateRotation(ModelPivot.Rotation.Pitch, rotationAmount, shieldRegenSpeed);

        yield return new WaitForSeconds(duration);

        // A dying boss skips restarting roaming and spawning and keeps its hit box enabled.
        if (healthManager.IsDeadOrDying)
            yield break;

        weaponManager.StopAllWeaponSystems();

        if (gameObject.activeInHierarchy)
        {
            movementRoutine = StartCoroutine(MovementRoutine());
        }

        WaveManager.enabled = true;
        healthManager.HitBox.enabled = false;

        ResetEnrage();
    }

    private IEnumerator MovementRoutine()
    {
        float duration = 2f;

        while (true)
        {
            // Waits 2 s when enraged or 4 s when calm, then moves for half that time, resting for
            // the other half during the next wait.
            duration = enraged ? 2f : 4f;
            yield return new WaitForSeconds(duration);

            // x spans from 10 to 20 short of the right camera edge, and y spans from -10 to 10.
            float x = UnityEngine.Random.Range(10f, CameraManager.CameraBounds.right - 20f);
            float y = UnityEngine.Random.Range(-10f, 10f);

            bossMovementManager.waypoint.MoveTo(x, y, duration / 2f, false);
        }
    }
}
