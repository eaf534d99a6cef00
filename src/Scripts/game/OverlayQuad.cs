using UnityEngine;

//Since the quad is now the child of the camera, the camera will always be 0, 0, 0 down the line, so any quad that is the child of the camera
//should be stretched to face the camera viewport.
public class OverlayQuad : MonoBehaviour
{
	private void Start()
	{
		// Runs once in Start, so later changes to the camera view are not reapplied.
		Utility.StretchMeshToFillView(transform);
	}
}
