/*
 * Each LateUpdate rebuilds a four-vertex quad covering the lower half of the parent camera's view.
 * The quad sits at a depth equal to the camera's distance from its own parent, and its corners are
 * written into this object's mesh in local space.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class FakeDepthFog : MonoBehaviour {
	private MeshFilter meshFilter;
	private Camera parentCamera;
	private void Awake() {
		meshFilter = GetComponent<MeshFilter>();
		parentCamera = GetComponentInParent<Camera>();
	}
	private void LateUpdate() {
		UpdateMesh();
	}
	private void UpdateMesh() {
		Vector3[] newVertices = new Vector3[4];
		// Requires the camera to have a parent transform.
		float distance = Vector3.Distance(parentCamera.transform.position, parentCamera.transform.parent.position);
		// Corner order is bottom-left, mid-right, bottom-right, mid-left, and it must match the
		// triangle indices already stored in the mesh.
		newVertices[0] = transform.InverseTransformPoint(parentCamera.ViewportToWorldPoint(new Vector3(0f, 0f, distance)));
		newVertices[1] = transform.InverseTransformPoint(parentCamera.ViewportToWorldPoint(new Vector3(1f, 0.5f, distance)));
		newVertices[2] = transform.InverseTransformPoint(parentCamera.ViewportToWorldPoint(new Vector3(1f, 0f, distance)));
		newVertices[3] = transform.InverseTransformPoint(parentCamera.ViewportToWorldPoint(new Vector3(0f, 0.5f, distance)));
		meshFilter.mesh.vertices = newVertices;
	}
}
