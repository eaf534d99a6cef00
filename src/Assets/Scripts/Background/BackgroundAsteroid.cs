/*
 * Gives a background asteroid one random spin when it is enabled.
 */
using UnityEngine;

public class BackgroundAsteroid : MonoBehaviour
{
    [SerializeField]
    private float torque = 1f;

    private Transform myTrans;
    private Rigidbody myBody;

    private void Awake()
    {
        myTrans = transform;
        myBody = GetComponent<Rigidbody>();
    }

    public void OnEnable()
    {
        // The axis is random and the magnitude is at most torque, since both random factors are at
        // most 1; VelocityChange ignores the body's mass.
        myBody.AddTorque(Random.insideUnitSphere * torque * Random.value, ForceMode.VelocityChange);
    }
}
