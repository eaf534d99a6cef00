/*
 * While a campaign runs, polls the music playlist once a second and, when its playback time is
 * between 36 and 37 seconds, spawns one theKiviPrefab object from the pool off the camera's
 * top-right corner and sends it drifting left. The kiviOnScreen flag blocks another spawn until
 * the pool reports that object despawned. Polling stops when an in-game level is cleared or moves
 * between stages, and restarts when a campaign goes from between stages into pre-game.
 */
using UnityEngine;
using System.Collections;

public class MiksiTuossaOnKiviManager : MonoBehaviour
{
    [SerializeField] private GameObject theKiviPrefab;
	private bool kiviOnScreen;

	void OnDisable()
	{
		StopAllCoroutines ();
        GameManager.GameStateChanged -= HandleGameStateChanged;
	}

	void OnEnable()
	{
        if (GameManager.CurrentGameMode == GameMode.Campaign)
		    StartCoroutine (CheckMiksiKivi ());
		GameManager.GameStateChanged += HandleGameStateChanged;
	}

    void HandleGameStateChanged (GameState newState, GameState oldState)
    {
        if (newState == GameState.CampaignLevelCleared || newState == GameState.BetweenStages)
        {
            if (oldState == GameState.InGame)
                StopAllCoroutines();
        }
        else if (GameManager.CurrentGameMode == GameMode.Campaign && newState == GameState.PreGame && oldState == GameState.BetweenStages)
            StartCoroutine (CheckMiksiKivi ());
    }

    private IEnumerator CheckMiksiKivi ()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            float playListTime = Singleton<AudioManager>.Instance.MusicController.CurrentPlaylistSource.time;

            if (!kiviOnScreen && playListTime > 36f && playListTime < 37f)
            {
                kiviOnScreen = true;
                // Placed 10 units right of and 10 below the camera's top-right corner; ab.Spawn
                // then aims it at a point 10 units further left.
                AsteroidBehaviour ab = Singleton<PoolManager>.Instance.Spawn (theKiviPrefab, new Vector3 (CameraManager.CameraBounds.right + 10f, CameraManager.CameraBounds.top - 10f)).GetComponent<AsteroidBehaviour> ();
                ab.Spawn (ab.myTrans.position + Vector3.left * 10f, false);
                ab.SetSpeed (Random.Range (0.5f, 3f));
                ab.SetParameters ();
                ab.RandomRotation ();
                ab.GetComponent<PoolObject> ().ObjectDespawned += HandleObjectDespawned;
            }
        }
    }

    void HandleObjectDespawned (PoolObject poolObject)
    {
        // Pooled objects are reused, so the handler is removed here; otherwise a later reuse of
        // the same object would clear the flag again.
        poolObject.ObjectDespawned -= HandleObjectDespawned;
        kiviOnScreen = false;
    }
}
