using UnityEngine;

/// <summary>
/// Slides this transform so that TransformToCenter comes to where this transform rests, no further than its children reach.
/// </summary>
public class CenterToTargetTransform : MonoBehaviour
{
    public RectTransform TransformToCenter;

    private Vector3 restPosition;
    private Vector3 minOffset;
    private Vector3 maxOffset;

    private void Awake()
    {
        restPosition = transform.localPosition;
        CalculateLimits();
    }

    public void CalculateLimits()
    {
        minOffset = maxOffset = Vector3.zero;
        for (int i = 0; i < transform.childCount; i++)
        {
            Vector3 offset = transform.GetChild(i).localPosition;
            minOffset = new Vector3(Mathf.Min(minOffset.x, offset.x), Mathf.Min(minOffset.y, offset.y), 0f);
            maxOffset = new Vector3(Mathf.Max(maxOffset.x, offset.x), Mathf.Max(maxOffset.y, offset.y), 0f);
        }
    }

    private void Update()
    {
        if (TransformToCenter == null)
            return;

        Vector3 offset = transform.InverseTransformPoint(TransformToCenter.position);
        offset = new Vector3(Mathf.Clamp(offset.x, minOffset.x, maxOffset.x), Mathf.Clamp(offset.y, minOffset.y, maxOffset.y), 0f);
        transform.localPosition = Vector3.Lerp(transform.localPosition, restPosition - offset, Mathf.Clamp01(10f * Time.unscaledDeltaTime));
    }
}
