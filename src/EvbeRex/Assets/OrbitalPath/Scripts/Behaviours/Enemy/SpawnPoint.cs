/*
 * Spawns one enemy when its EnemyWave activates. Awake subscribes Spawn to the wave's OnActivate
 * event. Spawn skips multiplayer-only points in single-player games, then spawns at once or after
 * a delay through a coroutine run on the WaveManager. SpawnNow works out a target position from
 * viewport coordinates, or from the first node of a named path, and a spawn position beyond the
 * right screen edge. It then takes an enemy from the PoolManager, sends it toward the target,
 * gives it its path and registers it with the WaveManager.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(EnemyWave))]
public class SpawnPoint : MonoBehaviour
{
    #region Variables
    public EnemyWave myWave;
    public GameObject enemyPrefab;
    /// <summary>
    /// Delay in seconds; zero or negative spawns immediately.
    /// </summary>
    public float spawnDelay = 0;
    public bool requireMultiplayer = false;
    public float size = 1;
    public float xPosition = 1;
    public float yPosition = 0;
    public string pathName = "";
    public bool spawnToPathStart = true;
    /// <summary>
    /// Stays -1 until InEditorSetup assigns an index.
    /// </summary>
    public int spawnPointIndex = -1;

    private MovementPath path;
    #endregion Variables


    #region Functions
    void Awake()
    {
        if (myWave == null)
        {
            myWave = GetComponent<EnemyWave>();
        }

        myWave.OnActivate += Spawn;
    }

    public void InEditorSetup(EnemyWave wave, int index)
    {
        myWave = wave;
        spawnPointIndex = index;
    }

    /// <summary>
    /// Copies spawn settings only; wave, index and spawnToPathStart are left unchanged.
    /// </summary>
    public void InEditorClone(SpawnPoint pointToCloneFrom)
    {
        enemyPrefab = pointToCloneFrom.enemyPrefab;
        size = pointToCloneFrom.size;
        spawnDelay = pointToCloneFrom.spawnDelay;
        requireMultiplayer = pointToCloneFrom.requireMultiplayer;
        xPosition = pointToCloneFrom.xPosition;
        yPosition = pointToCloneFrom.yPosition;
        pathName = pointToCloneFrom.pathName;
    }
    #endregion Functions


    void SpawnNow()
    {
        // GetTargetPosition needs the main camera, so nothing spawns without one.
        if (Camera.main == null)
        {
            return;
        }

        Vector3 targetPosition = GetTargetPosition();
        Vector3 spawnPosition = GetSpawnPosition(targetPosition);

        Transform newSpawn = Singleton<PoolManager>.Instance.Spawn(enemyPrefab, spawnPosition).transform;
        EnemyBehaviour enemyBehaviour = newSpawn.GetComponent<EnemyBehaviour>();
        enemyBehaviour.Spawn(targetPosition, true);
        enemyBehaviour.GetComponent<EnemyMovementManager>().SetMovementPath(pathName, 0.0f);
        Singleton<WaveManager>.Instance.AddPoolObjectToWaveList(newSpawn.GetComponent<PoolObject>());
    }

    Vector3 GetSpawnPosition(Vector3 target)
    {
        if (pathName.Length > 0 && spawnToPathStart)
        {
            if (Singleton<MovementPathManager>.Instance.TryGetMovementPath(pathName, out path))
            {
                // Starts one unit right of the path's first node.
                return path.nodes[0] + Vector3.right;
            }
        }

        // The half-size shift moves a size-2 enemy one more unit right, past the edge.
        return Utility.TranslatePositionToScreenRightEdge(target) + Vector3.right * size / 2;
    }

    private Vector3 GetTargetPosition()
    {
        Vector3 postion;
        // yPosition above 1 or below 0 snaps to the top or bottom viewport edge; values from 0 to
        // 1 are mapped through myWave.GetRelativeY.
        bool spawnTop = yPosition > 1;
        bool spawnBottom = yPosition < 0;
        float specifiedPosition = yPosition;
        postion = Camera.main.ViewportToWorldPoint(new Vector3(xPosition, (spawnTop || spawnBottom) ? (spawnTop ? 1 : 0) : myWave.GetRelativeY(specifiedPosition), CameraManager.Distance));
        if (pathName.Length > 0 && spawnToPathStart)
        {
            if (Singleton<MovementPathManager>.Instance.TryGetMovementPath(pathName, out path))
            {
                postion = path.nodes[0];
            }
        }
        else
        {
            // With no path start, edge spawns are pushed one size further outward, e.g. yPosition
            // 1.5 with size 2 lands 2 units above the top edge.
            if (spawnTop)
            {
                postion += Vector3.up * size;
            }
            else if (spawnBottom)
            {
                postion += Vector3.down * size;
            }
        }

        return postion;
    }

    public void Spawn(WaveManager waveManager)
    {
        if (myWave == null)
        {
            myWave = GetComponent<EnemyWave>();
        }

        if (requireMultiplayer && GameManager.PlayerCount == 1)
        {
            return;
        }

        if (spawnDelay <= 0.0f)
        {
            SpawnNow();
        }
        else
        {
            // The coroutine runs on waveManager rather than on this component.
            waveManager.StartCoroutine(WaitAndSpawn());
        }
    }

    IEnumerator WaitAndSpawn()
    {
        yield return new WaitForSeconds(spawnDelay);
        SpawnNow();
    }
}
