/*
 * Draws a pulsing engine trail behind its object with a world-space LineRenderer. Each input event
 * from the parent MovementManager runs InputMovement. That call shifts a fixed array of
 * position/direction pairs one slot toward the tail, drifts older points along their stored
 * directions and offsets them by the object's own horizontal movement, then writes every point to
 * the line. Reset, run on enable and by Enable and Disable, rebuilds the array at the current
 * position so the trail starts collapsed.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class EngineTrail : MonoBehaviour
{
    public Color Colour
    {
        set
        {
            // The end colour is fixed to black, so the trail fades from the given colour toward
            // its tail.
            GetComponent<LineRenderer>().SetColors(value, Color.black);
        }
    }

    [SerializeField]
    private int pointCount = 16;
    [SerializeField]
    private float width = 1.0f;
    [SerializeField]
    private float speed = 32.0f;
    [SerializeField]
    private float ySpeedMultiplier = 1.0f;

    private LineRenderer myLine;
    private Transform myTrans;

    private VectorPair[] positions;
    private Vector3 previousPosition;
    private MovementManager myMovement;

    private void Awake()
    {
        myMovement = GetComponentInParent<MovementManager>();
        if (myMovement != null)
        {
            myMovement.OnInput += InputMovement;
        }

        myTrans = transform;
        myLine = GetComponent<LineRenderer>();

        if (!myLine.useWorldSpace)
        {
            myLine.useWorldSpace = true;
        }
    }

    private void OnEnable()
    {
        Reset();
    }

    public void Disable()
    {
        Reset();
        myLine.enabled = false;
    }

    public void Enable()
    {
        Reset();
        myLine.enabled = true;
    }

    public void Reset()
    {
        if (myTrans == null)
        {
            return;
        }

        positions = new VectorPair[pointCount];
        previousPosition = myTrans.position;
        ResetPositions();

        // Running one step immediately pushes the collapsed points and the width to the
        // LineRenderer instead of waiting for the next input event.
        InputMovement(0, 0);
    }
    
    private void ResetPositions()
    {
        for (int i = 0; i < positions.Length; ++i)
        {
            positions[i] = new VectorPair(myTrans.position, Vector3.zero);
        }
    }

    private void InputMovement(float x, float y)
    {
        // Time.time modulo 1 feeds the curve a value in [0, 1), so the width pulses once per
        // second; the end width of zero tapers the tail to a point.
        float curvePos = Curves.Instance.playerTrailCurve.Evaluate(Time.time % 1.0f);

        myLine.SetWidth(width * curvePos, 0.0f);

        x = Mathf.Clamp(x, -1.0f, 1.0f);
        y = Mathf.Clamp(y, -1.0f, 1.0f);

        // With the default multiplier of 1, a full input of y = 1 becomes 0.25 here and 0.0625
        // after the further division by 4 below.
        y /= 4.0f * ySpeedMultiplier;

        Vector3 diff = previousPosition - myTrans.position;

        // Walking from the tail to the head lets each slot copy its neighbour before that
        // neighbour is overwritten.
        for (int i = pointCount - 1; i >= 0; --i)
        {
            if (i == 0)
            {
                positions[i].a = myTrans.position;
                positions[i].b = (new Vector3(-x, -y, 0) / 4.0f) - Vector3.right + (Vector3.up * Curves.Instance.screenShakeCurve.Evaluate(Time.time % 1.0f) * 0.015f);
            }
            else
            {
                positions[i] = positions[i - 1];
                // diff.x is last step's horizontal movement of the object, so older points are
                // pushed back by the same amount and the trail stretches while it moves.
                positions[i].a = positions[i].a + (positions[i].b * speed * Time.deltaTime + (-Vector3.right * diff.x));
            }
        }

        for (int i = 0; i < positions.Length; ++i)
        {
            myLine.SetPosition(i, positions[i].a);
        }

        previousPosition = myTrans.position;
    }
}
