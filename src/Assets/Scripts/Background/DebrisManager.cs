/*
 * Spawns debris prefabs as children of this object in one of four layouts: a random shell, a ring
 * around the Y axis, a band tilted around a centre, or a centre-weighted sphere. The inspector
 * count is kept as a ceiling and scaled by the WorldDetail display option. When that option
 * changes, all children are destroyed and the field is spawned again.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class DebrisManager : MonoBehaviour
{
	private enum Distribution
	{
		Default,
		RobotFactory,
		UnstableSun,
		Centered
	}

	[SerializeField]
	private Distribution distribution;
	[SerializeField]
	private GameObject[] debrisPrefabs;
	[SerializeField]
	private int debrisCount = 256;
	[SerializeField]
	private Range distanceRange;
	[SerializeField]
	private Range heightRange;
	[SerializeField]
	private Range sizeRange;
	[SerializeField]
	private Range sizeMultiplierRange;

	/// <summary>
	/// debrisCount is overwritten on every spawn, so the configured value is saved here.
	/// </summary>
	private int maxDebrisCount;
	private Transform myTrans;

	private void OnDisable()
	{
		OptionsManager.DisplayOptionChanged -= HandleDisplayOptionChanged;

	}

	private void OnEnable()
	{
		OptionsManager.DisplayOptionChanged += HandleDisplayOptionChanged;
	}

	private void HandleDisplayOptionChanged(DisplayOptions.Option option, DisplayOptions options)
	{
		if (option != DisplayOptions.Option.WorldDetail)
		{
			return;
		}

		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Destroy(myTrans.GetChild(i).gameObject);
		}

		SpawnDebris();
	}

	private void Awake()
	{
		myTrans = transform;

		maxDebrisCount = debrisCount;

		SpawnDebris();
	}

	private void SpawnDebris()
	{
		// As with the asteroid field, 256 becomes 256, 170 or 128 for High, Medium and Low.
		switch (Singleton<OptionsManager>.Instance.CurrentDisplayOptions.WorldDetail)
		{
			case DisplayOptions.TextureQualityLevel.High:
				{
					debrisCount = maxDebrisCount;
					break;
				}
			case DisplayOptions.TextureQualityLevel.Medium:
				{
					debrisCount = (int)(maxDebrisCount / 1.5f);
					break;
				}
			case DisplayOptions.TextureQualityLevel.Low:
				{
					debrisCount = (int)(maxDebrisCount / 2.0f);
					break;
				}
		}

		if (distribution == Distribution.Default)
		{
			for (int i = 0; i < debrisCount; ++i)
			{
				float weightedRandomSample = Random.value;

				Transform deb = (Instantiate(debrisPrefabs[Random.Range(0, debrisPrefabs.Length)], Random.onUnitSphere * distanceRange.Evaluate(weightedRandomSample) + myTrans.localPosition, Random.rotation) as GameObject).transform;

				// Height uses the same sample as distance, weighted, with a random sign, so pieces
				// sit above or below this object.
				deb.localPosition = new Vector3(deb.localPosition.x, myTrans.localPosition.y + heightRange.Evaluate(Utility.GetWeightedValue(weightedRandomSample, 2.0f)) * Utility.RandomSign, deb.localPosition.z);

				// The sample is replaced by the piece's distance from the local origin, so size
				// follows distance.
				weightedRandomSample = deb.localPosition.magnitude;

				deb.parent = myTrans;
				deb.localScale = Vector3.one * sizeRange.Evaluate(weightedRandomSample) * sizeMultiplierRange.Evaluate(Utility.GetWeightedRandomValue(1.0f));
			}
		}
		else if (distribution == Distribution.RobotFactory)
		{
			// This is twice the even angular spacing of 360 / count, so each piece is jittered by
			// about two slots. For example, 256 pieces give 1.40625 degrees per slot and a 2.8125
			// degree jitter scale.
			float randomExpansion = 720.0f / debrisCount;
			float randomRadius = 0.0f;
			for (int i = 0; i < debrisCount; ++i)
			{
				// randomRadius still holds the previous piece's height sample from below; values
				// of 0.5 or more drop to 0 and others grow by 0.125.
				randomRadius = randomRadius >= 0.5f ? 0.0f : randomRadius + 0.125f;

				// For example, a weighted value of 0.4 and a randomRadius of 0.125 give 1 - 0.3 -
				// 0.125 = 0.575.
				float weightedRandomSample = 1.0f - Utility.GetWeightedRandomValue(1.0f) * 0.75f - randomRadius;

				// i / count * 360 spaces the pieces evenly around the Y axis before the jitter.
				Quaternion rotation = Quaternion.AngleAxis((i / (float)debrisCount) * 360.0f + Utility.WeightedRandomValue * randomExpansion * Utility.RandomSign, Vector3.up);

				Transform deb = (Instantiate(debrisPrefabs[Random.Range(0, debrisPrefabs.Length)], rotation * Vector3.forward * distanceRange.Evaluate(weightedRandomSample) + myTrans.localPosition, rotation) as GameObject).transform;

				// The height sample mixes fresh randomness with the distance sample, so farther
				// pieces tend to sit differently in height.
				randomRadius = Utility.GetWeightedRandomValue(1.0f) / 2.0f + weightedRandomSample / 2.0f;

				deb.localPosition = new Vector3(deb.localPosition.x, myTrans.localPosition.y + heightRange.Evaluate(randomRadius), deb.localPosition.z);

				weightedRandomSample = deb.localPosition.magnitude;

				deb.parent = myTrans;
				// Multiplying keeps the prefab's own scale, unlike the Default and Centered
				// layouts, which overwrite it.
				deb.localScale *= sizeRange.Evaluate(weightedRandomSample) * sizeMultiplierRange.Evaluate(Utility.GetWeightedRandomValue(1.0f));
				deb.rotation *= Quaternion.AngleAxis(Utility.GetWeightedRandomValue(1.0f) * Utility.RandomSign * 45, Vector3.up);
			}
		}
		else if (distribution == Distribution.UnstableSun)
		{
			for (int i = 0; i < debrisCount; ++i)
			{
				float weightedRandomSample = Random.value;
				// The height shrinks toward the middle of the distance range: a sample of 0.5
				// gives 0, while 0 or 1 gives the full height. It is used below as a tilt angle in
				// degrees.
				float randomHeight = heightRange.Evaluate(Utility.GetMiddleWeightedRandomValue(3.0f)) * Mathf.Abs((weightedRandomSample - 0.5f) * 2.0f);

				Vector3 position = Quaternion.AngleAxis(Random.value * 360.0f, Vector3.up) * Quaternion.AngleAxis(randomHeight * Utility.RandomSign, Vector3.right) * Vector3.forward * distanceRange.Evaluate(weightedRandomSample);

				// This layout offsets from the world position, where the others use the local
				// position.
				Transform deb = (Instantiate(debrisPrefabs[Random.Range(0, debrisPrefabs.Length)], position + myTrans.position, Random.rotation) as GameObject).transform;

				deb.parent = myTrans;
				deb.localScale *= sizeRange.Evaluate(weightedRandomSample) * sizeMultiplierRange.Evaluate(Utility.GetWeightedRandomValue(1.0f));
			}
		}
		else if (distribution == Distribution.Centered)
		{
			for (int i = 0; i < debrisCount; ++i)
			{
				float weightedRandomSample = Random.value;

				float weightedDistance;
				Vector3 position;
				Transform deb;

				// A middle-weighted sample keeps most pieces near the middle of the distance
				// range.
				weightedDistance = Utility.GetMiddleWeightedValue(weightedRandomSample, 2.0f);
				position = Random.onUnitSphere * distanceRange.Evaluate(weightedDistance);

				deb = (Instantiate(debrisPrefabs[Random.Range(0, debrisPrefabs.Length)], position + myTrans.localPosition, Random.rotation) as GameObject).transform;

				deb.parent = myTrans;

				// After parenting, the absolute local y is remapped through heightRange with its
				// sign kept. For example, with a minimum of 10, a length of 20 and |y| = 15, the
				// range is evaluated at 0.25.
				deb.localPosition = new Vector3(deb.localPosition.x, Mathf.Sign(deb.localPosition.y) * heightRange.Evaluate((Mathf.Abs(deb.localPosition.y) - distanceRange.minimum) / distanceRange.length), deb.localPosition.z);

				// Size uses the raw sample, not the middle-weighted distance.
				deb.localScale = Vector3.one * sizeRange.Evaluate(weightedRandomSample) * sizeMultiplierRange.Evaluate(Utility.GetWeightedRandomValue(1.0f));
			}
		}
	}
}
