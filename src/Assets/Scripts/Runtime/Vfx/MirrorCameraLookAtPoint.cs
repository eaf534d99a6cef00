/*
 * Each frame, moves to parentLookAtPoint's position mirrored across y = 0.
 */
using UnityEngine;

public class MirrorCameraLookAtPoint : MonoBehaviour
{
	[SerializeField]
	private Transform parentLookAtPoint;

	private void Update()
	{
		Vector3 position = parentLookAtPoint.position;
		position.y *= -1f;
		base.transform.position = position;
	}
}
