using UnityEngine;

public class PulseRifle : Weapon
{
    [SerializeField]
    private float pulseDuration = 0.3f;

    public float PulseDuration
    {
        get
        {
            return pulseDuration;
        }
    }
}
