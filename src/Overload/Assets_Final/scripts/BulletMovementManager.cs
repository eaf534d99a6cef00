/*
 * Moves a bullet along its local axes each physics step and can ramp its speed from a start value
 * up by totalAcceleration over accelerationTime, shaped by a curve. Setup must run before Move so
 * the start speed and the ramp exist.
 */
using UnityEngine;

[RequireComponent(typeof(Bullet))]
public class BulletMovementManager : MovementManager {
    [HideInInspector]
    public bool isActive = true;


    float currentSpeed;

    [SerializeField]
    float totalAcceleration;
    [SerializeField]
    float accelerationTime;
    [SerializeField]
    AnimationCurve accelerationCurve;
    Pulse accelerationPulse;

    float startSpeed;







    public void Setup(float speedModifier)
    {
        // speed comes from MovementManager and the modifier is added to it, e.g. 10 + 2 gives 12.
        startSpeed = speed + speedModifier;
        currentSpeed = startSpeed;
        // With an accelerationTime of zero or less no ramp is built and the speed stays constant.
        if (accelerationTime > 0.0f)
        {
            accelerationPulse = new Pulse(accelerationTime, accelerationCurve);
        }
    }



    public override void Move(float horizontalInput = 0, float verticalInput = 0)
    {
        if (!isActive)
            return;
        Vector3 input = new Vector3(0, verticalInput, horizontalInput);
        // Moves only when horizontal input is nonzero; vertical input then adds y motion, but
        // vertical input alone does nothing.
        if (input.z != 0.0f)
        {
            // Scaled by fixedDeltaTime, so one call per physics step gives speed in units per
            // second.
            myTrans.Translate(input * currentSpeed * Time.fixedDeltaTime);
            if (accelerationPulse != null)
            {
                // Speed is updated after the translate, so each step moves at the previous step's
                // speed.
                currentSpeed = Mathf.Lerp(startSpeed, startSpeed + totalAcceleration, accelerationPulse.Value);
            }

        }
    }
}
