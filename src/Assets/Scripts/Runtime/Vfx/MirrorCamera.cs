/*
 * Renders a reflection by placing this camera at the target camera's position mirrored across y =
 * 0, aiming it at lookAtTarget and flipping its projection vertically. Enabling or disabling the
 * component switches the camera with it.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MirrorCamera : MonoBehaviour
{
	[SerializeField]
	private Camera targetCamera;

	[SerializeField]
	private Transform lookAtTarget;

	private Camera myCamera;

	private void Awake()
	{
		myCamera = GetComponent<Camera>();
	}

	private void OnEnable()
	{
		myCamera.enabled = true;
	}

	private void OnDisable()
	{
		myCamera.enabled = false;
	}

	private void Update()
	{
		if (!(targetCamera == null) && targetCamera.enabled && myCamera.enabled)
		{
			Vector3 position = targetCamera.transform.position;
			position.y *= -1f;
			base.transform.position = position;
			base.transform.LookAt(lookAtTarget);
		}
	}

	private void OnPreCull()
	{
		myCamera.ResetWorldToCameraMatrix();
		myCamera.ResetProjectionMatrix();
		// The vertical flip reverses triangle winding, so OnPreRender inverts back-face culling
		// for this camera and OnPostRender restores it.
		myCamera.projectionMatrix *= Matrix4x4.Scale(new Vector3(1f, -1f, 1f));
	}

	private void OnPreRender()
	{
		GL.SetRevertBackfacing(true);
	}

	private void OnPostRender()
	{
		GL.SetRevertBackfacing(false);
	}
}
