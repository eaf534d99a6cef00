/*
 * Fills a flattened sphere with randomly chosen asteroid prefabs parented to this object, sized by
 * how far each one lies from the centre. The inspector count is kept as a ceiling and scaled down
 * by the WorldDetail display option. When that option changes, all children are destroyed and the
 * field is spawned again.
 */
using UnityEngine;

public class AsteroidFieldManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] asteroidPrefabs;
    [SerializeField]
    private int asteroidCount = 256;
    [SerializeField]
    private float maximumDistance;
    [SerializeField]
    private float thickness = 0.5f;
    [SerializeField]
    private Range sizeRange;
    [SerializeField]
    private Range sizeMultiplierRange;

    private Transform myTrans;

    private int maxAsteroidCount;

    private void Awake()
    {
        myTrans = transform;

        // asteroidCount is overwritten on every spawn, so the configured value is saved here as
        // the High-detail count.
        maxAsteroidCount = asteroidCount;

        SpawnAsteroids();
    }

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

        // Destroy is deferred until the end of the frame, so childCount stays the same while this
        // loop walks the children.
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Destroy(myTrans.GetChild(i).gameObject);
        }

        SpawnAsteroids();
    }

    private void SpawnAsteroids()
    {
        // With the default 256 this gives 256 on High, 170 on Medium (256 / 1.5 = 170.67,
        // truncated) and 128 on Low; any other level keeps the previous count.
        switch (Singleton<OptionsManager>.Instance.CurrentDisplayOptions.WorldDetail)
        {
            case DisplayOptions.TextureQualityLevel.High:
                {
                    asteroidCount = maxAsteroidCount;
                    break;
                }
            case DisplayOptions.TextureQualityLevel.Medium:
                {
                    asteroidCount =(int)(maxAsteroidCount / 1.5f);
                    break;
                }
            case DisplayOptions.TextureQualityLevel.Low:
                {
                    asteroidCount = (int)(maxAsteroidCount / 2.0f);
                    break;
                }
        }

        for (int i = 0; i < asteroidCount; ++i)
        {
            // Before parenting, the new object's local position is its world position, so it is
            // spread within maximumDistance of the world origin.
            Transform at = (Instantiate(asteroidPrefabs[Random.Range(0, asteroidPrefabs.Length)], Random.insideUnitSphere * maximumDistance, Random.rotation) as GameObject).transform;

            // The distance is measured before the flattening below, so size follows the
            // unflattened 3D distance.
            float distance = at.localPosition.magnitude;

            at.localPosition = new Vector3(at.localPosition.x, at.localPosition.y * thickness, at.localPosition.z);
            at.parent = myTrans;
            // distance / maximumDistance lies in [0, 1], so sizeRange maps the centre to its start
            // and the rim to its end.
            at.localScale = Vector3.one * sizeRange.Evaluate(distance / maximumDistance) * sizeMultiplierRange.Evaluate(Utility.GetWeightedRandomValue(1.0f));
        }
    }

}
