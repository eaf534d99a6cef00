using UnityEngine;

/// <summary>
/// Where a bullet was at one moment, for drawing its trail in the bullet's local space.
/// </summary>
public class TrailPoint
{
    private Vector3 position;
    private Vector3 side;

    public TrailPoint(Transform transform, float size)
    {
        position = transform.position;
        side = transform.up * size;
    }

    public Vector3 GetCenterVertex(Transform transform)
    {
        return transform.InverseTransformPoint(position);
    }

    public Vector3 GetRightVertex(Transform transform, float width)
    {
        return transform.InverseTransformPoint(position + side * width);
    }

    public Vector3 GetLeftVertex(Transform transform, float width)
    {
        return transform.InverseTransformPoint(position - side * width);
    }
}
