/*
 * Runs enemy spawning as coroutines for the campaign and gauntlet game modes. Awake sets the first
 * spawn interval for the mode, and OnEnable subscribes to boss, campaign, game-state and
 * scene-load events. A switch to InGame from PreGame or BetweenStages unlocks spawning and starts
 * CampaignStageRoutine or GauntletRoutine, while the other handlers stop coroutines. Spawned
 * enemies register through AddPoolObjectToWaveList and leave the list on despawn. That count, the
 * currentWaveIsSpawning flag and the isLocked flag set by Lock and Unlock decide when the next
 * wave or stage may start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveManager : Singleton<WaveManager>
{
    public EnemyWave cardShopNpcWave;
    #region TEMP
    private List<List<EnemyWave>> gauntletWaves = new List<List<EnemyWave>>();
    /// <summary>
    /// Position in StagePart.waves for sequential spawning; SpawnRoutine sets it to 0 at the start
    /// of each part.
    /// </summary>
    private int currentWaveIndex = -1;
    #endregion

    /// <summary>
    /// Enemies registered by waves and not yet despawned; their count gates boss waves, wave pacing
    /// and CanAdvance.
    /// </summary>
    private List<PoolObject> enemiesOnScreen = new List<PoolObject>();
    /// <summary>
    /// Both routines read this flag to wait while a wave is still emitting enemies; nothing in this
    /// class assigns it.
    /// </summary>
    public bool currentWaveIsSpawning = false;
    private bool isLocked = false;
    private bool lastWaveHasBeenSpawned = false;
    private WavePattern currentPattern;
    /// <summary>
    /// Handle of the running mode routine; a gauntlet routine starts only while this handle is
    /// null.
    /// </summary>
    private Coroutine spawningRoutine = null;
    private EnemyWave currentWave;

    /// <summary>
    /// Seconds between wave starts, always stored already multiplied by the EnemyAmount option; for
    /// example, 4 times 0.5 gives 2.
    /// </summary>
    private float spawnInterval;
    private bool showGui = true;

    /// <summary>
    /// Starts with a logging handler, so invoking the event never meets a null delegate, even with
    /// no subscribers.
    /// </summary>
    public static event Action SpawningRoutineEnded = delegate () {Debug.Log("Spawning routine ended.");};

    public bool LastWaveHasBeenSpawned { get { return lastWaveHasBeenSpawned; } }
    public int EnemiesOnScreen { get { return enemiesOnScreen.Count; } }

    #region Auxiliar Properties
    public Level currentCampaignLevel { get; private set; }
    public GauntletLevel currentGauntletLevel { get; private set; }
    public EnemyWave CurrentWave { get { return currentWave; } }
    #endregion

    #region Unity Messages
    private void Awake()
    {
        // Without a GameManager nothing is set up, and spawnInterval stays 0.
        if (Singleton<GameManager>.Instance == null)
            return;

        currentWaveIndex = -1;
        if(GameManager.CurrentGameMode == GameMode.Campaign)
        {
            spawnInterval = Singleton<CampaignManager>.Instance.CurrentStagePart.spawnInterval * Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyAmount;
        }
        else if(GameManager.CurrentGameMode == GameMode.Gauntlet)
        {
            currentGauntletLevel = Singleton<GauntletManager>.Instance.GauntletLevel;
            spawnInterval = GauntletManager.StartingSpawnInterval * Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyAmount;
        }
    }

    private void OnDisable()
    {
        BossPhaseBehaviour.BossPhaseEnded -= HandleBossPhaseEnded;
        CampaignManager.CampaignEnded -= HandleCampaignEnded;
        CampaignManager.NextLevel -= HandleNextLevel;
        CampaignManager.NextStage -= HandleNextStage;
        GameManager.GameStateChanged -= HandleGameStateChanged;
        GameManager.SceneLoadStarted -= OnSceneLoadStarted;
    }

    private void OnEnable()
    {
        //Set everything back to its initial state.
        StopAllCoroutines();
        lastWaveHasBeenSpawned = false;

        // Each subscription here has a matching removal in OnDisable, so a disabled manager stops
        // receiving these static events.
        BossPhaseBehaviour.BossPhaseEnded += HandleBossPhaseEnded;
        CampaignManager.CampaignEnded += HandleCampaignEnded;
        CampaignManager.NextLevel += HandleNextLevel;
        CampaignManager.NextStage += HandleNextStage;
        GameManager.GameStateChanged += HandleGameStateChanged;
        GameManager.SceneLoadStarted += OnSceneLoadStarted;
    }
    #endregion

    #region Event Handlers
    private void HandleBossPhaseEnded()
    {
        StopAllCoroutines();
    }

    public void StopSpawning()
    {
        StopAllCoroutines();
        // Clearing the handle lets the next InGame transition start a new gauntlet routine.
        spawningRoutine = null;
    }

    private void HandleCampaignEnded(Campaign campaign)
    {
        StopAllCoroutines();
        spawningRoutine = null;
    }

    private void HandleNextLevel(Level level)
    {
        // Stops only the top-level routine and leaves this object's other coroutines, such as
        // DelayedUnlock, running.
        StopCoroutine(spawningRoutine);
        spawningRoutine = null;
    }

    private void HandleNextStage(Stage stage)
    {
        StopAllCoroutines();
    }

    private void HandleGameStateChanged(GameState newState, GameState oldState)
    {
        // Loading a scene or playing the game-over effect halts all spawning.
        if (newState == GameState.LoadingScene || newState == GameState.GameOverEffect)
        {
            StopAllCoroutines();
            return;
        }

        // Spawning starts only on entering InGame from PreGame or BetweenStages, so resuming from
        // any other state leaves the routines as they were.
        if (newState != GameState.InGame || (oldState != GameState.PreGame && oldState != GameState.BetweenStages))
            return;

        Unlock();

        if (GameManager.CurrentGameMode == GameMode.Campaign)
        {
            // Campaign mode starts a fresh stage routine on every such transition; gauntlet mode
            // keeps a single routine and starts one only when the handle is null.
            spawningRoutine = StartCoroutine(CampaignStageRoutine());
        }
        else if (GameManager.CurrentGameMode == GameMode.Gauntlet && spawningRoutine == null)
        {
            spawningRoutine = StartCoroutine(GauntletRoutine());
        }
    }

    private void OnSceneLoadStarted(GameManager gm, Scene newScene)
    {
        StopAllCoroutines();
    }
    #endregion
    #region Handle Object Behaviour
    public void AddPoolObjectToWaveList(PoolObject po)
    {
        enemiesOnScreen.Add(po);
        // The despawn handler unsubscribes itself, so a pooled object that is reused must be
        // registered again to be counted.
        po.ObjectDespawned += HandleObjectDespawned;
    }

    private void HandleObjectDespawned(PoolObject poolObject)
    {
        poolObject.ObjectDespawned -= HandleObjectDespawned;
        enemiesOnScreen.Remove(poolObject);
    }

    public void Lock()
    {
        Debug.Log("Locked WaveManager");
        isLocked = true;
    }
    private void Unlock()
    {
        // An unlock is ignored outside InGame, including when DelayedUnlock fires later in another
        // state.
        if(Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame)
        {
            Debug.Log("Unlocked WaveManager");
            isLocked = false;
        }
    }
    public void Unlock(float delay)
    {
        StartCoroutine(DelayedUnlock(delay));
    }
    #endregion

    #region Card Shop NPC
    public void SpawnShopNPC(bool answer)
    {
        // Skips activation while a store NPC is reported on screen.
        if (HaltijaNPCBehaviour.StoreNPCOnScreen)
            return;

        cardShopNpcWave.Activate(this);
    }
    #endregion


    #region Auxiliar functions
    private IEnumerator DelayedUnlock(float delay)
    {
        yield return new WaitForSeconds(delay);
        Unlock();
    }

    private WavePattern GetRandomPattern()
    {
        StagePart part = Singleton<CampaignManager>.Instance.CurrentStagePart;
        // The integer Random.Range excludes its upper bound, and callers reach this only when the
        // array is not empty.
        return part.waveTypePatterns[UnityEngine.Random.Range(0, part.waveTypePatterns.Length)];
    }
    #endregion
    #region TEMP
    private IEnumerator GauntletRoutine()
    {
        currentPattern = Singleton<GauntletManager>.Instance.GauntletPattern;

        // Appearance counters restart each time this routine runs.
        foreach (EnemyWave wave in currentGauntletLevel.Waves)
        {
            wave.appearencesCount = 0;
        }

        yield return new WaitForSeconds(1);

        lastWaveHasBeenSpawned = false;
        Unlock();

        while (Singleton<GameManager>.Instance.CurrentGameState != GameState.GameOverEffect)
        {
            // Every stage whose number is a multiple of 3 gets a boss wave; other stages take the
            // next type from the gauntlet pattern.
            if ((Singleton<GauntletManager>.Instance.CurrentStage % 3 == 0))
            {
                currentWave = GetValidGauntletWave(WaveType.Boss);
            }
            else
            {
                currentWave = GetValidGauntletWave(currentPattern.GetNextWaveInPattern());
            }

            // A boss wave waits for the screen to be empty before it activates.
            while (currentWave.waveType == WaveType.Boss && enemiesOnScreen.Count > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            currentWave.Activate(this);
            currentWave.appearencesCount++;

            float spawnTime = Time.time;
            float intervalPlusWaveDuration = spawnInterval + currentWave.duration + currentWave.exclusivityDuration;
            // Waits while the wave is still spawning. After that, it waits until the interval plus
            // the wave's duration and exclusivity time have passed, but stops early once no
            // enemies remain.
            while (currentWaveIsSpawning || ((Time.time - spawnTime < intervalPlusWaveDuration) && enemiesOnScreen.Count > 0))
                yield return new WaitForEndOfFrame();

            while (isLocked || (currentWave.waveType == WaveType.Boss && enemiesOnScreen.Count > 0))
                yield return new WaitForEndOfFrame();

            if (currentWave.waveType == WaveType.Boss || currentPattern.IsInTheEnd)
            {
                // The interval is unscaled, reduced by 0.133 plus 0.03667 per stage, clamped
                // between 1 and StartingSpawnInterval, then rescaled. For example, interval 3 at
                // EnemyAmount 1 and stage 3 gives 3 - 0.133 - 0.110 = 2.757, if that value falls
                // within the clamp.
                spawnInterval = Mathf.Clamp(spawnInterval / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyAmount - 0.133f - Singleton<GauntletManager>.Instance.CurrentStage * 0.03667f, 1, GauntletManager.StartingSpawnInterval) * Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyAmount;
                Singleton<GauntletManager>.Instance.Advance();
            }
        }
    }
    #endregion

    #region Campaign mode
    private IEnumerator CampaignStageRoutine()
    {
        // Runs one SpawnRoutine per stage part until CurrentPartIndex reaches the part count; this
        // class never changes CurrentPartIndex itself.
        while (Singleton<CampaignManager>.Instance.CurrentCampaign.CurrentPartIndex < Singleton<CampaignManager>.Instance.CurrentStage.Parts.Length)
        {
            yield return new WaitForSeconds(1);

            lastWaveHasBeenSpawned = false;
            Unlock();
            spawnInterval = Singleton<CampaignManager>.Instance.CurrentStagePart.spawnInterval * Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyAmount;

            yield return StartCoroutine(SpawnRoutine(Singleton<CampaignManager>.Instance.CurrentStagePart));
        }
    }
    /// <summary>
    /// Spawns waves until the duration expires. After this, waits until the enemies are all cleared.
    /// </summary>
    private IEnumerator SpawnRoutine(StagePart currentPart)
    {
        WaveType waveType = WaveType.None;
        WavePattern currentPattern = null;

        float startTime = Time.time;
        currentWaveIndex = 0;
        if (!currentPart.spawnWavesInSequence && currentPart.waveTypePatterns.Length > 0)
        {
            currentPattern = GetRandomPattern();
        }

        
        int breaker = 0;
        // With duration 0, the part plays its wave list once (for 3 waves, indices 0, 1, 2);
        // otherwise waves keep coming until duration seconds have passed.
        while ((currentPart.duration == 0 && (currentWaveIndex < currentPart.waves.Count)) || (Time.time - startTime) < currentPart.duration)
        {
            // Caps the loop at 200 waves per part.
            if (++breaker > 200)
            {
                Debug.LogError("Spawning routine hit a 200 loop breaker");
                break;
            }
            /* Choose wave */
            if (currentPart.spawnWavesInSequence)
            {
                currentWave = currentPart.waves[currentWaveIndex];
            }
            else if (currentPart.waveTypePatterns.Length > 0)
            {
                // On the first pass waveType is still None, because the pattern is advanced only
                // after a wave.
                currentWave = GetValidCampaignWave(waveType);
            }
            else
            {
                currentWave = currentPart.waves[UnityEngine.Random.Range(0, currentPart.waves.Count)];
            }

            currentWave.Activate(this);

            float spawnTime = Time.time;
            // The next wave waits for the interval to pass and for the current wave to finish
            // spawning, unless simultaneous spawning is allowed. If the part asks for it, it also
            // waits for the screen to clear after spawning ends.
            while (((currentWaveIsSpawning && !currentPart.allowSimultaneousSpawning) || (Time.time - spawnTime) < spawnInterval) || (currentPart.spawnNextWaveWhenCurrentIsCleared && !currentWaveIsSpawning && EnemiesOnScreen > 0))
                yield return new WaitForFixedUpdate();

            /* Update wave spawning config */
            if (currentPart.spawnWavesInSequence)
            {
                // In timed parts the sequence loops back to the first wave; in untimed parts the
                // index runs past the end, and the loop condition stops.
                if (currentPart.duration > 0 && currentWaveIndex + 1 == currentPart.waves.Count)
                {
                    currentWaveIndex = 0;
                }
                else
                {
                    currentWaveIndex++;
                }
            }
            else if (currentPart.waveTypePatterns.Length > 0)
            {
                waveType = currentPattern.GetNextWaveInPattern();
                // None means a non-wrapping pattern ran out, so a new random pattern is picked;
                // the old pattern reset itself to -1, so it restarts if picked again.
                if (waveType == WaveType.None)
                {
                    currentPattern = GetRandomPattern();
                    waveType = currentPattern.GetNextWaveInPattern(); // (should never evaluate to None probably)
                }
            }
            else
            {
                currentWave = currentPart.waves[UnityEngine.Random.Range(0, currentPart.waves.Count)];
            }

            //If player moved against the spawning waves (Pacifism)
            if (spawnInterval == 0)
                break;

            // Wait for the end of frame to see if enemies went offscreen, not triggering wave completion
            yield return new WaitForEndOfFrame();
        }

        // After the spawn loop, the part ends only when CanAdvance allows it, and then
        // SpawningRoutineEnded fires.
        while (!CanAdvance(currentPart))
        {
            yield return new WaitForFixedUpdate();
        }
        SpawningRoutineEnded();
    }
    #endregion

    #region Misc
    /// <summary>
    /// A part may end when spawning is unlocked, no wave is spawning and, if the part requires it,
    /// no enemy remains.
    /// </summary>
    private bool CanAdvance(StagePart currentPart)
    {
        //game is locked
        if (isLocked)
            return false;
        //A wave is spawning
        if (currentWaveIsSpawning)
            return false;
        //advance only when screen is cleared
        if (currentPart.advanceOnlyWhenScreenIsCleared && Singleton<WaveManager>.Instance.EnemiesOnScreen > 0)
            return false;

        return true;
    }

    private void HandleOnLastEnemyDespawned(PoolObject enemy)
    {
        Debug.Log("Last enemy was despawned");
        if (lastWaveHasBeenSpawned)
        {
        }
        else
        {
            Unlock();
        }
    }

    private EnemyWave GetValidCampaignWave(WaveType waveType)
    {
        List<EnemyWave> validWaves = GetValidCampaignWaves(waveType);

        if (validWaves.Count > 0)
        {
            return validWaves[UnityEngine.Random.Range(0, validWaves.Count)];
        }
        else
        {
            // Falls back to any wave of the current part when none matches the type.
            return Singleton<CampaignManager>.Instance.CurrentStagePart.waves[UnityEngine.Random.Range(0, Singleton<CampaignManager>.Instance.CurrentStagePart.waves.Count)];
        }
    }
    private EnemyWave GetValidGauntletWave(WaveType waveType)
    {
        List<EnemyWave> validWaves = GetValidGauntletWaves(waveType);
        // Sorting uses EnemyWave's default ordering; a weighted random value scaled by Count - 1
        // then picks the index, so 0.5 with 5 waves rounds to index 2.
        validWaves.Sort();

        int index = Mathf.RoundToInt(Utility.GetWeightedRandomValue(2) * (validWaves.Count - 1));

        // The computed index is used only when the list is not empty; otherwise any wave of the
        // level is picked.
        if (validWaves.Count > 0)
        {
            return validWaves[index];
        }
        else
        {
            return currentGauntletLevel.Waves[UnityEngine.Random.Range(0, currentGauntletLevel.Waves.Count)];
        }
    }

    private List<EnemyWave> GetValidCampaignWaves(WaveType waveType)
    {
        List<EnemyWave> validWaves = Singleton<CampaignManager>.Instance.CurrentStagePart.waves.FindAll(wave => wave != null && wave.IsWaveValidForPattern(waveType));
        
        return validWaves;
    }
    private List<EnemyWave> GetValidGauntletWaves(WaveType waveType)
    {
        int stage = Singleton<GauntletManager>.Instance.CurrentStage;
        List<EnemyWave> validWaves;
        // The RandomEnemyWaves option drops the stage and level filters and keeps only the type
        // check.
        if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.RandomEnemyWaves)
        {
            validWaves = currentGauntletLevel.Waves.FindAll(gauntletWave => gauntletWave != null && gauntletWave.IsWaveValidForPattern(waveType));
        }
        else
        {
            // Otherwise a wave needs minStage <= stage <= maxStage, both inclusive, and must
            // either appear in all levels or list the current level.
            validWaves = currentGauntletLevel.Waves.FindAll(gauntletWave => gauntletWave != null && gauntletWave.IsWaveValidForPattern(waveType) && gauntletWave.minStage <= stage && gauntletWave.maxStage >= stage && (gauntletWave.appearsInAllLevels || gauntletWave.appearInLevels.Contains(GameManager.Instance.Info.CurrentLevel)));
        }
        return validWaves;
    }
    #endregion
}

/// <summary>
/// Serializable list of wave types read one at a time through GetNextWaveInPattern; wrapAround
/// decides what follows the last type.
/// </summary>
[Serializable]
public class WavePattern
{
    [SerializeField]
    private WaveType[] waves;
    [SerializeField]
    private bool wrapAround;

    private int currentWaveIndex = -1; //starts at -1 so the "first" wave is 0

    #region Auxiliar properties
    public bool InBeginning { get { return currentWaveIndex <= 0; } }
    /// <summary>
    /// True right after the last type was returned, which the gauntlet uses to end a stage.
    /// </summary>
    public bool IsInTheEnd { get { return currentWaveIndex == waves.Length - 1; } }
    public WaveType[] Waves { get { return waves; } set { waves = value; } }
    #endregion
    #region Auxiliar Functions
    public void Reset()
    {
        currentWaveIndex = -1;
    }

    public WaveType GetNextWaveInPattern()
    {
        WaveType nextWaveType = WaveType.None;

        // Trace for [A, B]: A, then B, then A again with wrapAround. Without wrapAround, None with
        // the cursor reset to -1, then A. An empty list without wrapAround returns None on every
        // call.
        if (currentWaveIndex + 1 == waves.Length)
        {
            if (wrapAround)
            {
                currentWaveIndex = 0;
                nextWaveType = waves[currentWaveIndex];
            }
            else
            {
                currentWaveIndex = -1;
            }
        }
        else
        {
            ++currentWaveIndex;
            nextWaveType = waves[currentWaveIndex];
        }
        return nextWaveType;
    }
    #endregion
}
