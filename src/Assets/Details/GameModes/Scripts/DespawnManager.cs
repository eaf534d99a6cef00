/*
 * Despawns a pooled object through PoolManager when its rigidbody's collider leaves this trigger
 * and the object has not opted out. Otherwise it makes physics ignore further contacts between the
 * two colliders.
 */
using UnityEngine;

/// <summary>
/// Handles despawning off-screen stuff.
/// </summary>
public class DespawnManager : MonoBehaviour
{
    Collider2D myCol;

	// Use this for initialization
	void Awake ()
    {
        myCol = GetComponent<Collider2D>();
	}

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.attachedRigidbody == null)
            return;
        
        PoolObject o = other.attachedRigidbody.GetComponent<PoolObject>();
        if(o != null && !o.ignoreOutsideScreenDespawn)
        {
            Singleton<PoolManager>.Instance.Despawn(o.gameObject);
        }
        else
        {
            // IgnoreCollision is only requested while both colliders are enabled.
            if(!myCol.enabled || !other.enabled) return;
            Physics2D.IgnoreCollision(myCol, other);
        }
    }
}
