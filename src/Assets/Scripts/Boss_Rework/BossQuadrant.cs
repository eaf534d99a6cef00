using UnityEngine;

public class BossQuadrant : MonoBehaviour
{
	public BossPosition position;

	public void Spawn(Transform targetTransform)
	{
		transform.parent = targetTransform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		gameObject.SetActive(true);
	}

	public void Despawn()
	{
		gameObject.SetActive(false);
		transform.parent = null;
	}
}
