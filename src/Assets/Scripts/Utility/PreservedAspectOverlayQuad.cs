/*
 * Scales this object's mesh to fill the view once, on Awake.
 */
using UnityEngine;

public class PreservedAspectOverlayQuad : MonoBehaviour
{
    void Awake()
    {
        Utility.ScaleMeshToFillView(transform, 1f);
    }
}
