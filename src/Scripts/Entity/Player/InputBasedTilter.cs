/*
 * Awake subscribes Tilt to MovementManager.OnInput, which points forward at (x, y, -1) scaled by
 * tiltAmount. For example, input (1, 0) at tilt 1 leans the transform 45 degrees.
 */
using UnityEngine;

[RequireComponent(typeof(MovementManager))]
public class InputBasedTilter : MonoBehaviour
{
    [SerializeField]
    private Transform transformToTilt;
    private MovementManager movementManager;

    [SerializeField]
    private float tiltAmount = 1;

    private void Awake()
    {
        movementManager = GetComponent<MovementManager>();
        movementManager.OnInput += Tilt;
    }

    public void Tilt(float xInput, float yInput)
    {
        transformToTilt.forward = new Vector3(xInput * tiltAmount, yInput * tiltAmount, -1);
    }
}
