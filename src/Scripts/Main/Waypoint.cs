using UnityEngine;

/// <summary>
/// Moves and turns its owner to a target over a duration, one step for each frame
/// its movement manager asks (so a stunned, frozen or warping owner waits).
/// </summary>
public class Waypoint : MonoBehaviour
{
    public enum StopStyle
    {
        FullReset
    }

    private Transform owner;
    private Quaternion baseRotation;
    private int lastStepFrame = -1;

    private bool isMoving;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private float moveDuration;
    private float moveTime;
    private AnimationCurve moveCurve;
    private System.Action moveCallback;

    private bool isRotating;
    private float angle;
    private float startAngle;
    private float targetAngle;
    private float rotateDuration;
    private float rotateTime;
    private AnimationCurve rotateCurve;
    private System.Action rotateCallback;

    public bool IsMoving
    {
        get
        {
            return isMoving;
        }
    }

    public Vector3 TargetPosition
    {
        get
        {
            return targetPosition;
        }
    }

    public void Setup(Transform owner)
    {
        this.owner = owner;
        baseRotation = owner.rotation;
    }

    public void MoveTo(Vector3 target, float duration, AnimationCurve curve, bool interruptMovement = false, System.Action callback = null)
    {
        if (isMoving && !interruptMovement)
            return;

        startPosition = owner.position;
        targetPosition = target;
        moveDuration = duration;
        moveTime = 0;
        moveCurve = curve;
        moveCallback = callback;
        isMoving = true;
    }

    public void MoveTo(Vector3 target, float duration, bool interruptMovement = false, System.Action callback = null)
    {
        MoveTo(target, duration, Curves.Instance.smoothTransitionCurve, interruptMovement, callback);
    }

    public void MoveTo(float x, float y, float duration, bool interruptMovement = false, System.Action callback = null)
    {
        MoveTo(new Vector3(x, y, owner.position.z), duration, interruptMovement, callback);
    }

    public void Move(Vector3 offset, float duration, AnimationCurve curve, bool interruptMovement = false)
    {
        MoveTo(owner.position + offset, duration, curve, interruptMovement);
    }

    public void Move(Vector3 offset, float duration, bool interruptMovement = false)
    {
        MoveTo(owner.position + offset, duration, interruptMovement);
    }

    /// <summary>
    /// Turns the owner in the screen plane; 0 is its facing when set up, positive turns counterclockwise.
    /// </summary>
    public void RotateTo(float targetAngle, float duration, AnimationCurve curve, bool interruptMovement = false, System.Action callback = null)
    {
        if (isRotating && !interruptMovement)
            return;

        startAngle = angle;
        this.targetAngle = targetAngle;
        rotateDuration = duration;
        rotateTime = 0;
        rotateCurve = curve;
        rotateCallback = callback;
        isRotating = true;
    }

    public void RotateTo(float targetAngle, float duration)
    {
        RotateTo(targetAngle, duration, Curves.Instance.smoothTransitionCurve);
    }

    public void LookAt(Vector3 target, float duration, AnimationCurve curve, bool interruptMovement = false, System.Action callback = null)
    {
        Vector3 direction = target - owner.position;
        Vector3 baseForward = baseRotation * Vector3.forward;
        float lookAngle = (Mathf.Atan2(direction.y, direction.x) - Mathf.Atan2(baseForward.y, baseForward.x)) * Mathf.Rad2Deg;
        RotateTo(angle + Mathf.DeltaAngle(angle, lookAngle), duration, curve, interruptMovement, callback);
    }

    public void LookAt(Vector3 target, float duration, bool interruptMovement = false, System.Action callback = null)
    {
        LookAt(target, duration, Curves.Instance.smoothTransitionCurve, interruptMovement, callback);
    }

    public void StopWaypointMovement(StopStyle stopStyle)
    {
        isMoving = false;
        isRotating = false;
        moveCallback = null;
        rotateCallback = null;
        angle = 0;
        owner.rotation = baseRotation;
    }

    /// <summary>
    /// Advances the movement by this frame's time (once a frame) and returns the direction moved
    /// as movement input (x along the owner's forward, y along its up).
    /// </summary>
    public Vector3 HandleWaypointMovement()
    {
        if (lastStepFrame == Time.frameCount)
            return Vector3.zero;
        lastStepFrame = Time.frameCount;

        Vector3 input = Vector3.zero;
        if (isRotating)
        {
            rotateTime += Time.deltaTime;
            float t = rotateDuration > 0 ? Mathf.Clamp01(rotateTime / rotateDuration) : 1f;
            angle = startAngle + (targetAngle - startAngle) * rotateCurve.Evaluate(t);
            owner.rotation = Quaternion.AngleAxis(angle, Vector3.forward) * baseRotation;
            if (t >= 1f)
            {
                isRotating = false;
                System.Action callback = rotateCallback;
                rotateCallback = null;
                if (callback != null)
                    callback();
            }
        }
        if (isMoving)
        {
            moveTime += Time.deltaTime;
            float t = moveDuration > 0 ? Mathf.Clamp01(moveTime / moveDuration) : 1f;
            Vector3 previousPosition = owner.position;
            owner.position = startPosition + (targetPosition - startPosition) * moveCurve.Evaluate(t);
            Vector3 localMovement = owner.InverseTransformDirection(owner.position - previousPosition);
            input = new Vector3(localMovement.z, localMovement.y, 0).normalized;
            if (t >= 1f)
            {
                isMoving = false;
                System.Action callback = moveCallback;
                moveCallback = null;
                if (callback != null)
                    callback();
            }
        }
        return input;
    }
}
