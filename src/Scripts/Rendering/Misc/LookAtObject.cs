using UnityEngine;

public class LookAtObject : MonoBehaviour
{
	[SerializeField] Transform targetTransform;

	// Update is called once per frame
	void Update () {
		// Without a target, the rotation is left unchanged.
		if(targetTransform != null)
			transform.LookAt(targetTransform);
	}
}
