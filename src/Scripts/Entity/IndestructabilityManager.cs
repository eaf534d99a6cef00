/*
 * Decides whether a hit from a world point gets through. Without invulnerability every point
 * passes; when invulnerable, a range of 360 or more blocks every point. Otherwise the 2D angle
 * from forward to the point is tested: inside the range, the hit passes only if the range is the
 * weak spot, and outside only if it is not. Each test draws a green or red debug ray that lasts 10
 * seconds.
 */
using UnityEngine;

[RequireComponent(typeof(HealthManager))]
public class IndestructabilityManager : MonoBehaviour
{
    [Header("If this is false, the range determines the invulnerable area.")]
    [SerializeField]
    private bool rangeIsWeakspot;
    [SerializeField]
    private Range angleRange;
    private Transform myTrans;
    public bool isInvulnerable = true;

    private void Awake()
    {
        myTrans = transform;
    }

    public void SetInvulnerability(bool invulnerabilityState)
    {
        isInvulnerable = invulnerabilityState;
    }

    public bool CanBeHitFromAPoint(Vector3 point)
    {
        if (!isInvulnerable)
            return true;

        if (angleRange.length >= 360)
            return false;

        if (angleRange.Contains(GetAngle(point)))
        {
            Debug.DrawRay(point, point - myTrans.position, Color.green, 10);
            return rangeIsWeakspot;
        }

        Debug.DrawRay(point, point - myTrans.position, Color.red, 10);
        return !rangeIsWeakspot;
    }

    private float GetAngle(Vector3 point) => Utility.Angle2D(myTrans.forward, Utility.DirectionVector(myTrans.position, point));
}
