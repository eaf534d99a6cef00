/*
 * Makes a clump that bursts either when it dies or when it touches anything outside the Despawner
 * layer. Both paths run AoeExplosionRoutine. While the twitchOrLeech flag is set, Update drives
 * the spore scales from a Pulse. When the twitch ends, the clump fires weapon system 0 once and
 * then plays the organic death explosion. The health manager's death animation is set a little
 * longer than the twitch, so the burst can finish before the animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrganicCystClumpBehaviour : SimpleEnemyBehaviour
{
    [SerializeField] private AnimationCurve burstCurve = null;
    [SerializeField] private List<ModelPivot> spores = new List<ModelPivot>();
    [SerializeField] private Color meshTintColor;

    private bool twitchOrLeech;
    private Pulse burstPulse;
    private MeshRenderer[] renderers;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        foreach (ModelPivot pivot in spores)
        {
            // Each spore gets its own size between 1.6 and 3, for example 2.4 gives a localScale
            // of (2.4, 2.4, 2.4). The pulse later overrides this size.
            float scale = UnityEngine.Random.Range(1.6f, 3f);
            pivot.transform.localScale = Vector3.one * scale;
        }

        // The death animation lasts 0.2 s longer than the routine's twitch wait, which leaves room
        // for the shot and the explosion.
        healthManager.deathAnimationDuration = OrganicSporeBehaviour.twitchDuration + 0.2f;
        healthManager.OnDying += HandleOnDying;

        twitchOrLeech = false;
    }

    private void HandleOnDying(EnemyHealthManager sender, PlayerType killer)
    {
        StartCoroutine(AoeExplosionRoutine());
    }

    protected override void OnSetup()
    {
        base.OnSetup();
    }

    protected override void OnDisable()
    {
        healthManager.OnDying -= HandleOnDying;

        base.OnDisable();
    }

    protected override void Update()
    {
        base.Update();

        if (twitchOrLeech)
        {
            foreach (ModelPivot pivot in spores)
            {
                // Every spore takes the same scale from the curve, so the random spawn sizes are
                // lost once a burst starts.
                pivot.transform.localScale = Vector3.one * burstPulse.Value;
            }
        }
    }

    private IEnumerator AoeExplosionRoutine()
    {
        if (movementManager.waypoint.IsMoving)
        {
            // The clump lunges 10 units further along its current heading. For example, at (0,0)
            // heading for (3,4) the direction is (0.6,0.8), so it moves to (6,8) over 0.5 s.
            movementManager.waypoint.MoveTo(
                myTrans.position + (movementManager.waypoint.TargetPosition - myTrans.position).normalized * 10f,
                0.5f, true);
        }

        twitchOrLeech = true;
        burstPulse = new Pulse(OrganicSporeBehaviour.twitchDuration, burstCurve, false);
        yield return new WaitForSeconds(OrganicSporeBehaviour.twitchDuration);

        twitchOrLeech = false;
        weaponManager.weaponSystems[0].FireSingle();

        yield return new WaitForEndOfFrame();

        healthManager.DoDeathExplosion(myTrans.position, 1f, EnemyHealthManager.ExplosionType.Organic);
        // Only a contact-triggered burst, where the clump is not already dying, returns it to the
        // pool here.
        if (!healthManager.IsDeadOrDying)
            Singleton<PoolManager>.Instance.Despawn(GetComponent<PoolObject>(), false);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // The flag also guards against a second contact restarting the burst while one is running.
        if (twitchOrLeech || other.gameObject.layer == LayerMask.NameToLayer("Despawner"))
            return;

        // Unsubscribing first stops a death during the contact burst from starting a second
        // routine.
        healthManager.OnDying -= HandleOnDying;
        StartCoroutine(AoeExplosionRoutine());
    }
}
