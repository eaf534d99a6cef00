/*
 * Pins the object's local position, rotation and scale, each optionally, to their values at Awake
 * by rewriting them every LateUpdate, undoing changes made earlier in the frame.
 */
using UnityEngine;

public class LockTransform : MonoBehaviour
{
    [SerializeField] private bool lockPosition = true;
    [SerializeField] private bool lockRotation = true;
    [SerializeField] private bool lockScale = true;

    private Quaternion originalRotation;
    private Vector3 originalPosition;
    private Vector3 originalScale;

    // Use this for initialization
    private void Awake()
    {
        // Local values are stored, so the object still moves with its parent.
        originalPosition = transform.localPosition;
        originalRotation = transform.localRotation;
        originalScale = transform.localScale;
    }

    private void LateUpdate()
    {
        if(lockPosition)
            transform.localPosition = originalPosition;
        if(lockRotation)
            transform.localRotation = originalRotation;
        if(lockScale)
            transform.localScale = originalScale;
    }
}
