/*
 * Makes a stationary centrepiece boss that cycles through timed weapon phases from the base class.
 * Calm phases fire weapon systems 0 to 2 alone or in pairs. When the child shield falls, the boss
 * is enraged and jumps to phase 5. Phase 5 respawns the four guard phalanxes only if all of them
 * have despawned, and the next phase, weapon 3, runs for 10 s and then resets the enrage. A
 * despawn counter is kept through each phalanx's pool event. When the boss dies, every phalanx in
 * the array takes damage equal to its adjusted max health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RobotFactoryPowerSourceBehaviour : CenterPieceBehaviour
{
    [SerializeField] private float shields = 0f;
    [SerializeField] private GameObject phalanxPrefab = null;
    [SerializeField] private Transform lookAtTransform = null;

    private int phalanxesOnScreen;
    private TerminusShield shield;
    private bool rotationDirectionHelper;
    private CircleFormation myFormation;
    private PhalanxBehaviour[] phalanxes = new PhalanxBehaviour[4];

    protected override void Awake()
    {
        base.Awake();
        myFormation = GetComponent<CircleFormation>();
        shield = GetComponentInChildren<TerminusShield>();

        // Each phase pairs a coroutine with its duration and the state it may run in. Enrage
        // refers to SpawnNewPhalanxes by its index 5, so reordering this array changes what
        // enraging does.
        attackPatterns = new CenterpiecePhase[] {
              new CenterpiecePhase(BulletHellWeapon0, 5f, 0f, PhaseRequirement.Calm),
              new CenterpiecePhase(BulletHellWeapon1, 4f, 0f, PhaseRequirement.Calm),
              new CenterpiecePhase(BulletHellWeapon01, 5f, 0f, PhaseRequirement.EnragedOrCalm),
              new CenterpiecePhase(BulletHellWeapon2, 4f, 0f, PhaseRequirement.Calm),
              new CenterpiecePhase(BulletHellWeapon12, 5f, 0f, PhaseRequirement.EnragedOrCalm),
              new CenterpiecePhase(SpawnNewPhalanxes, 1f, 0f, PhaseRequirement.Enraged),
              new CenterpiecePhase(BulletHellWeapon3, 10f, 0f, PhaseRequirement.Enraged)
         };
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        shield.ShieldDown -= Enrage;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        // The shield is filled from the serialized shields value on every spawn. ShieldDown is
        // subscribed here and removed in OnDisable, so a pooled reuse holds a single subscription.
        shield.Setup(shields, 15f);
        shield.ShieldDown += Enrage;
    }

    protected override void OnSetup()
    {
        base.OnSetup();
        SpawnPhalanxes();
    }

    protected override void HandleOnDying(EnemyHealthManager sender, PlayerType killer)
    {
        base.HandleOnDying(sender, killer);

        foreach (PhalanxBehaviour phalanx in phalanxes)
        {
            // The damage amount equals each phalanx's AdjustedMaxHealth, so a single hit matches
            // its full health.
            HealthManager.DealDamage(phalanx.healthManager, new Damage(phalanx.healthManager.AdjustedMaxHealth, killer, DamageType.General, false, phalanx.myTrans.position));
        }
    }

    protected override void Update()
    {
        if (!isActive)
            return;

        movementManager.Move(0f, 0f);

        base.Update();
    }

    protected override void Enrage()
    {
        base.Enrage();

        // This forces the phalanx phase at once rather than waiting for the current phase to end.
        TriggerPhaseChange(5, true);
    }

    protected override void ResetEnrage()
    {
        base.ResetEnrage();

        if (healthManager.IsDeadOrDying)
            return;
    }

    private void SpawnPhalanxes()
    {
        CameraManager.Bounds cameraBounds = CameraManager.CameraBounds;
        // The counter is reset before spawning, and each despawn event lowers it by one, so zero
        // means the whole wave is gone.
        phalanxesOnScreen = 4;

        for (int i = 0; i < 4; i++)
        {
            // Bit 0 of i picks left or right and i > 1 picks top: i=0 is bottom-left, 1
            // bottom-right, 2 top-left and 3 top-right, each scaled by 1.1 away from the origin.
            Vector3 spawnPos = new Vector3(i % 2 == 0 ? cameraBounds.left : cameraBounds.right, i > 1 ? cameraBounds.top : cameraBounds.bottom) * 1.1f;
            PhalanxBehaviour phalanx = Singleton<PoolManager>.Instance.Spawn(phalanxPrefab, spawnPos).GetComponent<PhalanxBehaviour>();
            phalanxes[i] = phalanx;

            phalanx.Spawn(spawnPos + Vector3.left);
            phalanx.SetAsBossSpecial(lookAtTransform);
            phalanx.GetComponent<PoolObject>().ObjectDespawned += HandleObjectDespawned;
        }
    }

    private void HandleObjectDespawned(PoolObject poolObject)
    {
        // The handler unsubscribes itself, so each phalanx lowers the count only once per spawn.
        poolObject.ObjectDespawned -= HandleObjectDespawned;

        phalanxesOnScreen--;
    }

    private IEnumerator SpawnNewPhalanxes(float duration)
    {
        // With weapons stopped and phalanxes still alive, this phase only waits out its duration.
        weaponManager.StopAllWeaponSystems();

        if (phalanxesOnScreen == 0)
        {
            SpawnPhalanxes();
        }

        yield return new WaitForSeconds(duration);
    }

    private IEnumerator BulletHellWeapon0(float duration)
    {
        // Every weapon phase stops all systems first, so only the systems it starts fire during
        // it.
        weaponManager.StopAllWeaponSystems();

        weaponManager.StartWeaponSystem(0);

        yield return new WaitForSeconds(duration);
    }

    private IEnumerator BulletHellWeapon1(float duration)
    {
        weaponManager.StopAllWeaponSystems();

        weaponManager.StartWeaponSystem(1);


        yield return new WaitForSeconds(duration);
    }

    private IEnumerator BulletHellWeapon2(float duration)
    {
        weaponManager.StopAllWeaponSystems();

        weaponManager.StartWeaponSystem(2);

        yield return new WaitForSeconds(duration);
    }

    private IEnumerator BulletHellWeapon3(float duration)
    {
        weaponManager.StopAllWeaponSystems();

        weaponManager.StartWeaponSystem(3);

        yield return new WaitForSeconds(duration);

        // The enrage ends only after the full 10 s barrage, which returns the cycle to calm
        // phases.
        ResetEnrage();
    }

    private IEnumerator BulletHellWeapon01(float duration)
    {
        weaponManager.StopAllWeaponSystems();

        weaponManager.StartWeaponSystem(0);
        weaponManager.StartWeaponSystem(1);

        yield return new WaitForSeconds(duration);
    }

    private IEnumerator BulletHellWeapon12(float duration)
    {
        weaponManager.StopAllWeaponSystems();

        weaponManager.StartWeaponSystem(1);
        weaponManager.StartWeaponSystem(2);

        yield return new WaitForSeconds(duration);
    }
}
