/*
 * Spinning debris enemy that shows one randomly picked debris model, uses that model's collider as
 * its hit box, and stays invulnerable. A shared static counter tracks how many are active.
 */
using UnityEngine;

public class ScrapyardScrapBehaviour : SimpleEnemyBehaviour
{
	#region Variables
	public static int DebrisOnScreen = 0;

	[SerializeField]
	GameObject[] debrisObjects = null;
	[SerializeField]
	Range rotationSpeedRange = new Range();

	float rotationSpeed = 0.0f;
	#endregion Variables


	#region Functions
	protected override void OnSpawn()
	{
		base.OnSpawn();

		// The integer overload of Random.Range excludes the upper bound, so the roll is always a
		// valid index from 0 to Length-1.
		int debrisRoll = (int)Random.Range(0, debrisObjects.Length);

		debrisObjects[debrisRoll].SetActive(true);
		healthManager.HitBox = debrisObjects[debrisRoll].GetComponentInChildren<Collider2D>();

		rotationSpeed = rotationSpeedRange.RandomValue;
		Pivot.Pitch = (int)Random.Range(0, 360);

		DebrisOnScreen++;
	}

	protected override void OnSetup()
	{
		base.OnSetup();
		healthManager.IsInvulnerable = true;
	}

	protected override void Update()
	{
		base.Update();

		Pivot.Pitch += rotationSpeed * Time.deltaTime;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// This guard keeps the shared count from going below zero.
		if (DebrisOnScreen > 0)
		{
			DebrisOnScreen--;
		}

		// Every model is hidden so that the next pooled spawn shows only its new pick.
		foreach (GameObject debris in debrisObjects)
		{
			debris.SetActive(false);
		}
	}
	#endregion Functions
}
