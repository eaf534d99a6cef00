/*
 * Lets an enemy run its own list of enemy waves while it is alive, optionally locking the global
 * WaveManager for that time. OnEnable locks the manager when lockWaveManager is set or the game
 * mode is Hardcore, then starts the spawn loop. Death or a pool despawn unlocks it with an
 * argument of 1 second, and death also stops the loop. Waves are taken in order, wrapping around,
 * or at random.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(EnemyHealthManager))]
public class OverrideWaveManager : MonoBehaviour
{
    [SerializeField] private bool sequencedSpawning = true;
    [SerializeField] private float spawnCycleDuration = 3f;
    [SerializeField] private bool lockWaveManager = true;

    public float SpawnCycleDuration
    {
        get
        {
            return spawnCycleDuration;
        }
        set
        {
            spawnCycleDuration = value;
        }
    }

    [SerializeField] private EnemyWave[] waves;
    private int sequenceCounter;

    private EnemyHealthManager healthManager;

    private void Awake ()
    {
        healthManager = GetComponent<EnemyHealthManager>();

        // Subscribed in Awake, which runs once per component, so reusing the pooled object does
        // not add duplicate handlers.
        healthManager.OnDeath += OnDeath;

        GetComponent<PoolObject>().ObjectDespawned += HandleObjectDespawned;
    }

    private void OnDisable ()
    {
        StopAllCoroutines();
    }

    private void OnEnable ()
    {
        if (Singleton<WaveManager>.Instance != null)
        {
            if (lockWaveManager || GameManager.CurrentGameMode == GameMode.Hardcore)
            {
                Singleton<WaveManager>.Instance.Lock();
            }

            if (waves.Length > 0)
            {
                StartCoroutine(SpawnRoutine());
            }
        }

        // Reset on every enable so a reused instance restarts at the first wave; the coroutine
        // started above reads it only after its first wait.
        sequenceCounter = 0;
    }

    private void HandleObjectDespawned(PoolObject poolObject)
    {
        if (Singleton<WaveManager>.Instance != null)
        {
            if (lockWaveManager || GameManager.CurrentGameMode == GameMode.Hardcore)
            {
                Singleton<WaveManager>.Instance.Unlock(1f);
            }
        }
    }

    public void OnDeath(EnemyHealthManager sender, PlayerType killer)
    {
        if (Singleton<WaveManager>.Instance != null)
        {
            if (lockWaveManager || GameManager.CurrentGameMode == GameMode.Hardcore)
            {
                Singleton<WaveManager>.Instance.Unlock(1f);
            
                StopAllCoroutines();
            }
        }
    }

    private IEnumerator SpawnRoutine ()
    {
        // Half a cycle passes before the first wave.
        yield return new WaitForSeconds(spawnCycleDuration / 2f);

        while (true)
        {
            EnemyWave thisWave;
            
            if (sequencedSpawning)
            {
                thisWave = waves[sequenceCounter];

                // Advance and wrap; with three waves the order is 0, 1, 2, 0, 1, …
                sequenceCounter++;

                if (sequenceCounter >= waves.Length)
                {
                    sequenceCounter = 0;
                }
            }
            else
            {
                thisWave = waves[UnityEngine.Random.Range(0, waves.Length)];
            }
            
            thisWave.Activate(Singleton<WaveManager>.Instance);

            // The next wave waits for this wave's exclusivity time plus the cycle, e.g. 2 + 3 = 5
            // seconds.
            yield return new WaitForSeconds(thisWave.exclusivityDuration + spawnCycleDuration);
        }
    }
}
