using System.Collections;
using UnityEngine;

public class PoolObject : MonoBehaviour
{
    public delegate void DespawnAction(PoolObject poolObject);

    public DespawnAction ObjectDespawned;
    public bool ignoreOutsideScreenDespawn;

    public void StartDespawnTimer(float seconds)
    {
        StartCoroutine(DespawnTimer(seconds));
    }

    private IEnumerator DespawnTimer(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Singleton<PoolManager>.Instance.Despawn(this);
    }
}
