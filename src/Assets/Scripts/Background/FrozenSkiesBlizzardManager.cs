/*
 * Blows recurring wind gusts at every in-game player while the game is in play. A coroutine starts
 * on each entry to InGame and is stopped by pause, between-stage, shop and game-over states. It
 * waits a random interval, knocks each player back for a random duration, then waits out that
 * duration plus a new interval.
 */
using System.Collections;

using UnityEngine;
using Random = UnityEngine.Random;

public class FrozenSkiesBlizzardManager : MonoBehaviour
{
	[SerializeField]
	private float windStrength;
	[SerializeField]
	private Range gustDurationRange;
	[SerializeField]
	private Range gustIntervalRange;

	private Pulse windPulse;

	private void OnDisable()
	{
		GameManager.GameStateChanged -= HandleGameStateChanged;
	}

	private void OnEnable()
	{
		GameManager.GameStateChanged += HandleGameStateChanged;
	}

	private void HandleGameStateChanged(GameState newState, GameState oldState)
	{
		if (newState == GameState.InGame)
		{
			// Each entry into InGame starts a fresh coroutine, which begins with a full interval
			// wait.
			StartCoroutine(DoWindGust());
		}
		else if (newState == GameState.Paused || newState == GameState.BetweenStages || newState == GameState.CardShop || newState == GameState.GameOverEffect)
		{
			StopAllCoroutines();
		}
	}

	private void Update() {

	}

	private IEnumerator DoWindGust()
	{
		float duration = 0.0f;

		// The first gust comes one random interval after play begins.
		yield return new WaitForSeconds(Random.Range(gustIntervalRange.minimum, gustIntervalRange.maximum));

		while(true)
		{
			duration = Random.Range(gustDurationRange.minimum, gustDurationRange.maximum);

			// The wind points left with an upward part of half of Utility.RandomValue.
			Vector3 windDirection = Vector3.left + Vector3.up * Utility.RandomValue * 0.5f;

			foreach(Player p in Singleton<GameManager>.Instance.Players)
			{
				// Empty slots and players with no in-game object are skipped.
				if (p == null || p.InGamePlayer == null)
				{
					continue;
				}

				p.InGamePlayer.movementManager.Knockback(windDirection * windStrength, duration);
			}

			// Waiting for the gust's duration before the next interval keeps gusts from
			// overlapping.
			yield return new WaitForSeconds(duration + Random.Range(gustIntervalRange.minimum, gustIntervalRange.maximum));
		}
	}
}
