/*
 * Each time this object is enabled, waits 2 seconds, then creates one WaterSplash for every object
 * tagged Player that the active object manager reports. Each splash is parented under this object
 * and linked to its player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaterSplashManager : MonoBehaviour {

    public WaterSplash waterSplashPrefab;

    private Transform myTrans;


    private Transform[] players;






	// Use this for initialization
	void Awake () {
        myTrans = transform;
	
	}

    void OnEnable()
    {
        StartCoroutine(SetupRoutine(2f));
    }

    private IEnumerator SetupRoutine(float delay)
    {
        // The delay gives the players time to be registered before the lookup.
        yield return new WaitForSeconds(delay);

        players = Singleton<ActiveObjectManager>.Instance.GetObjectsByTag("Player");

        for(int i = 0; i < players.Length; i++)
        {
            // Spawned at the prefab's own position; each splash then follows its player's x.
            WaterSplash splash = Instantiate(waterSplashPrefab, waterSplashPrefab.transform.position, Quaternion.identity) as WaterSplash;
            splash.Setup(players[i]);
            splash.transform.parent = myTrans;
        }
    }



}
