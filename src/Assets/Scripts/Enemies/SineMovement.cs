/*
 * Adds an oscillating motion each frame by passing the time-based sine of sineFrequency, scaled by
 * sineAmplitude, as the second axis of Move, with zero on the first.
 */
using UnityEngine;

[RequireComponent(typeof(MovementManager))]
public class SineMovement : MonoBehaviour
{
    [SerializeField] private float sineFrequency = 0f;
    [SerializeField] private float sineAmplitude = 0f;

    private MovementManager movementManager;

    private void Awake()
    {
        movementManager = GetComponent<MovementManager>();
    }

    private void Update()
    {
        movementManager.Move(0f, Utility.TimeSine(sineFrequency) * sineAmplitude);
    }
}
