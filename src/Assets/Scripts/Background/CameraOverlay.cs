/*
 * Rebuilds a coloured overlay mesh in front of the target camera every frame, so it follows
 * changes to the camera.
 */
using UnityEngine;

public class CameraOverlay : MonoBehaviour
{
	[SerializeField]
	private Camera targetCamera;
	[SerializeField]
	private UnityEngine.Vector2[] corners;
	[SerializeField]
	private Color[] colours;

	private MeshFilter meshFilter;

	private void Awake()
	{
		meshFilter = GetComponent<MeshFilter>();
	}

	private void Update()
	{
		// Placing the mesh at 1.1 times the near clip distance keeps it just beyond the near
		// plane, so it is not clipped.
		Utility.SetOverlayMesh(ref meshFilter, targetCamera, targetCamera.nearClipPlane * 1.1f, colours, corners);
	}
}
