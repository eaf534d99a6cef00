using UnityEngine;

public class RailGun : Weapon
{
    [SerializeField]
    private float pulseDuration = 0.5f;

    [SerializeField]
    private int sparkCount = 32;

    public float PulseDuration
    {
        get
        {
            return pulseDuration;
        }
    }

    public int SparkCount
    {
        get
        {
            return sparkCount;
        }
    }
}
