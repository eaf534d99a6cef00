/*
 * Makes a formation that spawns up to eight phalanxes from the pool, one at each of eight points
 * around the camera edge, when it is set up. Each phalanx is told to look at a shared transform.
 * While active, the formation spins its pivot and moves forward. When the formation itself is
 * despawned, its own pool event stops the phalanxes that are still active and sends them off the
 * left side of the screen.
 */
using UnityEngine;

public class PhalanxFormationBehaviour : EnemyBehaviour
{
    [SerializeField] private GameObject phalanxPrefab = null;
    [SerializeField] private Transform lookAtTransform = null;

    [SerializeField] private int phalanxCount = 8;

    /// <summary>
    /// Holds the phalanxes by spawn index so the despawn handler can reach them later. Slots that
    /// were never filled stay null.
    /// </summary>
    private PhalanxBehaviour[] phalanxes = new PhalanxBehaviour[8];

    protected override void OnSetup()
    {
        SpawnPhalanxes();
        // The handler removes itself when it runs, so adding it on each setup leaves one
        // subscription per pooled use.
        GetComponent<PoolObject>().ObjectDespawned += HandleObjectDespawned;
    }

    private void Update()
    {
        if (!isActive)
            return;

        // Pitch grows by 90 degrees per second, for example 45 degrees after half a second.
        Pivot.Pitch += 90f * Time.deltaTime;
        movementManager.Move(1f, 0f);
    }

    private void HandleObjectDespawned(PoolObject poolObject)
    {
        foreach (PhalanxBehaviour phalanx in phalanxes)
        {
            // Null slots were never spawned, and inactive ones have already gone back to the pool,
            // so both are skipped.
            if (phalanx == null || !phalanx.gameObject.activeSelf)
                continue;

            // Stopping coroutines before the exit move keeps a running phalanx routine from
            // overriding the move.
            phalanx.StopAllCoroutines();
            // The target is 20 units past the camera's left edge at the phalanx's current height,
            // reached over 2 s.
            phalanx.movementManager.waypoint.MoveTo(
                new Vector3(CameraManager.CameraBounds.left - 20f, phalanx.myTrans.position.y),
                2f, true);
        }

        poolObject.ObjectDespawned -= HandleObjectDespawned;
    }

    private void SpawnPhalanxes()
    {
        CameraManager.Bounds cameraBounds = CameraManager.CameraBounds;

        for (int i = 0; i < phalanxCount; i++)
        {
            Vector3 spawnPos = Vector3.zero;

            // Cases 0 to 3 are the corners, 4 and 5 are the top and bottom at x 0, and 6 and 7 are
            // the left and right sides at y 0. Any other index keeps Vector3.zero.
            switch (i)
            {
                case 0:
                    spawnPos = new Vector3(cameraBounds.right, cameraBounds.top);
                    break;
                case 1:
                    spawnPos = new Vector3(cameraBounds.left, cameraBounds.bottom);
                    break;
                case 2:
                    spawnPos = new Vector3(cameraBounds.left, cameraBounds.top);
                    break;
                case 3:
                    spawnPos = new Vector3(cameraBounds.right, cameraBounds.bottom);
                    break;
                case 4:
                    spawnPos = new Vector3(0f, cameraBounds.top);
                    break;
                case 5:
                    spawnPos = new Vector3(0f, cameraBounds.bottom);
                    break;
                case 6:
                    spawnPos = new Vector3(cameraBounds.left, 0f);
                    break;
                case 7:
                    spawnPos = new Vector3(cameraBounds.right, 0f);
                    break;
            }
            // Scaling moves the point away from the world origin. For example, case 0 with right
            // 10 and top 6 gives (11, 6.6).
            spawnPos *= 1.1f;

            PhalanxBehaviour phalanx = Singleton<PoolManager>.Instance.Spawn(phalanxPrefab,
                spawnPos).GetComponent<PhalanxBehaviour>();
            phalanxes[i] = phalanx;

            // The phalanx starts from the pooled position and is given a point one unit to its
            // left.
            phalanx.Spawn(spawnPos + Vector3.left);
            phalanx.SetAsBossSpecial(lookAtTransform);
        }
    }
}
