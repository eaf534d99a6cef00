/*
 * Periodically spawns pooled spores at random x positions across the camera width, at the
 * spawner's own height, and sends each one toward the mirrored height on the other side of y = 0
 * while the spawner moves forward. OnSpawn decides once whether spores drop (spawner above y = 0)
 * or launch (at or below), and picks a single spore prefab for this spawner's whole life. OnSetup
 * starts the endless spawn loop and OnDisable stops it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OrganicWaveSpawnerBehaviour : EnemyBehaviour 
{
    [SerializeField] private float sporeSpawnInterval = 0.5f;

    [SerializeField] private GameObject[] sporePrefabs;

    private bool dropFromAbove;
    private int currentSporePrefabIndex;

    private OrganicSporeBehaviour spawnedSpore;

    protected override void OnSpawn ()
    {
        base.OnSpawn ();

        dropFromAbove = myTrans.position.y > 0f;
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Length - 1.
        currentSporePrefabIndex = UnityEngine.Random.Range(0, sporePrefabs.Length);
    }

    protected override void OnSetup ()
    {
        base.OnSetup ();

        StartCoroutine(DropOrLaunchSpores());
    }

    private void OnDisable ()
    {
        StopAllCoroutines();
    }

	private void Update ()
	{
		if (!isActive || movementManager.UsePathToMove || healthManager.IsDeadOrDying)
		{
			return;
		}

		movementManager.Move(1f, 0f);
	}

    private IEnumerator DropOrLaunchSpores ()
    {
        while (true)
        {
            // The wait comes before each spawn, so the first spore appears one interval after
            // setup.
            yield return new WaitForSeconds(sporeSpawnInterval);

            if (dropFromAbove)
            {
                DropSpore();
            }
            else
            {
                LaunchSpore();
            }
        }
    }

    private void DropSpore ()
    {
        Vector3 spawnPos = new Vector3(UnityEngine.Random.Range(CameraManager.CameraBounds.left, CameraManager.CameraBounds.right), myTrans.position.y);
        // The target mirrors the spawn height across y = 0 and shifts 10 units left; e.g. a spawn
        // at (3, 12) heads for (-7, -12).
        Vector3 targetPos = new Vector3(spawnPos.x - 10f, spawnPos.y * -1f);

        spawnedSpore = Singleton<PoolManager>.Instance.Spawn(sporePrefabs[currentSporePrefabIndex], spawnPos).GetComponent<OrganicSporeBehaviour>();

        spawnedSpore.isActive = true;

        spawnedSpore.Spawn(Vector3.left, false);

        spawnedSpore.movementManager.MoveToAndRotate(targetPos, 90f, 2f, Curves.Instance.distanceFalloffCurve, true);
    }

    private void LaunchSpore()
    {
        Vector3 spawnPos = new Vector3(UnityEngine.Random.Range(CameraManager.CameraBounds.left, CameraManager.CameraBounds.right), myTrans.position.y);
        // No sideways shift here; e.g. a spawn at (3, -12) heads straight for (3, 12).
        Vector3 targetPos = new Vector3(spawnPos.x, spawnPos.y * -1f);

        spawnedSpore = Singleton<PoolManager>.Instance.Spawn(sporePrefabs[currentSporePrefabIndex], spawnPos).GetComponent<OrganicSporeBehaviour>();

        spawnedSpore.isActive = true;

        spawnedSpore.Spawn(Vector3.left, false);
        
        spawnedSpore.movementManager.MoveToAndRotate(targetPos, 90f, 2f, Curves.Instance.distanceFalloffCurve, true);
    }
}
