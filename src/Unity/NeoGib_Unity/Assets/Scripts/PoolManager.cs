using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : Singleton<PoolManager>
{
    [Serializable]
    public class Pool
    {
        public string name;
        public GameObject prefab;
        public int amount;
    }

    public static event Action PoolsInitialized = delegate { };

    [SerializeField]
    private List<Pool> pools = new List<Pool>();

    private Dictionary<GameObject, List<PoolObject>> available = new Dictionary<GameObject, List<PoolObject>>();
    private Dictionary<PoolObject, GameObject> prefabOf = new Dictionary<PoolObject, GameObject>();
    private List<PoolObject> spawned = new List<PoolObject>();

    private void Start()
    {
        foreach (Pool pool in pools)
        {
            List<PoolObject> list = GetAvailable(pool.prefab);
            for (int i = 0; i < pool.amount; i++)
                list.Add(CreateObject(pool.prefab));
        }
        StartCoroutine(RaisePoolsInitialized());
    }

    private IEnumerator RaisePoolsInitialized()
    {
        yield return null;
        PoolsInitialized();
    }

    private void OnEnable()
    {
        GameManager.SceneLoadStarted += HandleSceneLoadStarted;
    }

    private void OnDisable()
    {
        GameManager.SceneLoadStarted -= HandleSceneLoadStarted;
    }

    private void HandleSceneLoadStarted(GameManager gm, Scene scene)
    {
        foreach (PoolObject po in spawned.ToArray())
        {
            if (po != null)
                Despawn(po);
        }
    }

    public GameObject Spawn(string name, Vector3 position)
    {
        Pool pool = pools.Find(p => p.name == name);
        if (pool == null)
        {
            Debug.LogError("No pool named " + name);
            return null;
        }
        return Spawn(pool.prefab, position);
    }

    public GameObject Spawn(GameObject prefab, Vector3 position)
    {
        List<PoolObject> list = GetAvailable(prefab);
        PoolObject po = null;
        while (po == null && list.Count > 0)
        {
            po = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }
        if (po == null)
            po = CreateObject(prefab);

        spawned.Add(po);
        GameObject obj = po.gameObject;
        obj.transform.parent = transform;
        obj.transform.position = position;
        obj.SetActive(true);

        ActiveObjectManager activeObjects = Singleton<ActiveObjectManager>.Instance;
        if (activeObjects != null)
            activeObjects.AddObject(obj.transform);
        return obj;
    }

    public void Despawn(PoolObject poolObject, bool returnToPool = true)
    {
        Despawn(poolObject.gameObject, returnToPool);
    }

    public void Despawn(GameObject obj, bool returnToPool = true)
    {
        PoolObject po = obj.GetComponent<PoolObject>();
        GameObject prefab;
        if (po != null && prefabOf.TryGetValue(po, out prefab))
        {
            if (!spawned.Remove(po))
                return;

            po.StopAllCoroutines();
            ActiveObjectManager activeObjects = Singleton<ActiveObjectManager>.Instance;
            if (activeObjects != null && activeObjects.GetObjectsByTag(po.tag) != null)
                activeObjects.RemoveObject(obj.transform);

            if (returnToPool)
                obj.transform.parent = transform;
            obj.SetActive(false);
            GetAvailable(prefab).Add(po);
        }
        else
        {
            Destroy(obj);
        }

        if (po != null && po.ObjectDespawned != null)
            po.ObjectDespawned(po);
    }

    private List<PoolObject> GetAvailable(GameObject prefab)
    {
        List<PoolObject> list;
        if (!available.TryGetValue(prefab, out list))
        {
            list = new List<PoolObject>();
            available.Add(prefab, list);
        }
        return list;
    }

    private PoolObject CreateObject(GameObject prefab)
    {
        bool prefabActive = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject obj = Instantiate(prefab);
        prefab.SetActive(prefabActive);

        obj.transform.parent = transform;
        PoolObject po = obj.GetComponent<PoolObject>();
        if (po == null)
            po = obj.AddComponent<PoolObject>();
        prefabOf.Add(po, prefab);
        return po;
    }
}
