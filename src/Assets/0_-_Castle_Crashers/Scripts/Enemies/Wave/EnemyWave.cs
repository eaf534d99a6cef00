/*
 * A group of SpawnPoint components on one object, spawned together by Activate and repeated
 * repeatCount times at duration intervals. The spawn coroutines run on the WaveManager, so this
 * object's StopAllCoroutines does not cancel them. WaveManager.currentWaveIsSpawning stays true
 * for the largest spawn delay plus the repeat time. The wave also carries gauntlet selection data
 * and maps y values into its vertical range, shifted at random per batch when randomPosition is
 * on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyWave : MonoBehaviour, System.IComparable<EnemyWave>
{
    public delegate void ActivationEvent(WaveManager waveManager);
    public event ActivationEvent OnActivate;

    public List<SpawnPoint> SpawnPoints
    {
        get
        {
            return spawnPoints;
        }
    }

    public WaveType waveType;

    public bool randomPosition;
    public float exclusivityDuration;

    public Range yRange;

    private Range randomRange;

    public float heightScale = 1;

    public int repeatCount;
    public float duration = 2;
    private int currentLoopAmount;

	private List<SpawnPoint> spawnPoints = new List<SpawnPoint>();

    [SerializeField] private bool _useInGauntlet = true;
    public bool useInGauntlet { get { return _useInGauntlet; } }

    [SerializeField] private bool _appearsInAllLevels = true;
    public bool appearsInAllLevels { get { return _appearsInAllLevels; } }

    [Tooltip("Set level restrictions.")]
    [SerializeField] private List<GameLevel> _appearInLevels;

    public List<GameLevel> appearInLevels { get { return _appearInLevels; } }

    [Tooltip("Minimum gauntlet difficulty value this wave can appear in. Gauntlet difficulty increases always when a new part starts.")]
    [Range(1, 100)] [SerializeField] private int _minStage = 1;
    public int minStage { get { return _minStage; } }

    [Tooltip("Maximum gauntlet difficulty value this wave can appear in. Gauntlet difficulty increases always when a new part starts.")]
    [Range(1, 100)] [SerializeField] private int _maxStage = 100;
    public int maxStage { get { return _maxStage; } }

    private int _appearencesCount;
    public int appearencesCount { get { return _appearencesCount; } set { _appearencesCount = value; } }

    /// <summary>
    /// Sorts ascending by appearance count, so the least-used waves come first.
    /// </summary>
    public int CompareTo(EnemyWave wave)
    {
        return _appearencesCount - wave.appearencesCount;
    }
    
    private void OnDisable()
    {
        GameManager.SceneLoadStarted -= OnSceneLoadStarted;
    }

    private void OnEnable()
    {
        GameManager.SceneLoadStarted += OnSceneLoadStarted;
    }

    private void OnSceneLoadStarted(GameManager gm, Scene newScene)
    {
        this.StopAllCoroutines();
    }

    public void Activate(WaveManager waveManager)
    {
        // Filled on first activation only. It is used here just to find the largest spawn delay.
        if (spawnPoints.Count == 0)
        {
            this.gameObject.GetComponents<SpawnPoint>(spawnPoints);
        }

        waveManager.StartCoroutine(SpawnWave(waveManager, 0));

        // Runs from 1 to repeatCount inclusive: repeatCount 2 spawns at 0, duration and 2 ×
        // duration.
        for (int i = 1; i <= repeatCount; i++)
        {
            waveManager.StartCoroutine(SpawnWave(waveManager, duration * i));
        }

        float latestSpawn = 0;

        spawnPoints.ForEach((SpawnPoint sp) =>
            {
                if (sp != null)
                {
                    if (sp.spawnDelay > latestSpawn)
                    {
                        latestSpawn = sp.spawnDelay;
                    }
                }
            });

        // Example: delays 0 and 1.5, duration 2, repeatCount 2 give 1.5 + 4 = 5.5 s.
        latestSpawn += duration * repeatCount;

        waveManager.StartCoroutine(ToggleIsSpawningBasedOnWaveSpawnTime(latestSpawn));
    }

    IEnumerator ToggleIsSpawningBasedOnWaveSpawnTime(float delay)
    {
        // Sets the flag on the singleton, not on the waveManager argument.
        Singleton<WaveManager>.Instance.currentWaveIsSpawning = true;
        yield return new WaitForSeconds(delay);
        Singleton<WaveManager>.Instance.currentWaveIsSpawning = false;
    }

	private IEnumerator SpawnWave(WaveManager waveManager, float delay = 0)
	{
        yield return new WaitForSeconds(delay);

        if (randomPosition)
        {
            // One random offset per batch, shared by every point spawned in it.
            RandomizeRange();
        }

        // Rebuilt on every spawn, independent of the cached field it shadows.
        List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
        this.gameObject.GetComponents<SpawnPoint>(spawnPoints);

        spawnPoints.ForEach((SpawnPoint x) => 
            { 
                x.Spawn(waveManager);
            });
	}

    public Range ScaleRange(float scale)
    {
        // Discards any previous yRange, starting again from 0–1 before scaling.
        yRange = new Range(0, 1);
        yRange.Scale(scale);

        return yRange;
    }

    public float ConvertHeight(float height)
    {
        // Scales the distance from the midpoint. Midpoint 0.5, height 0.8 and heightScale 0.5 give
        // 0.3 × 0.5 + 0.5 = 0.65.
        float yAddon = height - yRange.midpoint;
        yAddon *= heightScale;

        return yAddon + yRange.midpoint;
    }

    public float GetRelativeY(float y)
    {
        float yAddon = y - yRange.midpoint;
        yAddon *= heightScale;

        // The same offset is re-centred on the batch's random midpoint when randomPosition is on.
        if (randomPosition)
        {
            return yAddon + randomRange.midpoint;
        }
        else
        {
            return yAddon + yRange.midpoint;
        }
    }

    private void RandomizeRange()
    {
        randomRange = yRange;

        // A range of length 1 or more keeps yRange's midpoint. A shorter one gets a midpoint that
        // keeps it inside 0–1: length 0.4 gives a midpoint between 0.2 and 0.8.
        if (randomRange.length < 1)
        {
            randomRange.midpoint = Random.Range(yRange.length / 2, 
                1 - yRange.length / 2);
        }
    }

    public bool IsWaveValidForPattern(WaveType waveType)
    {
        // The parameter shadows the field; the argument is compared with this.waveType.
        return waveType == this.waveType;
    }
}
