/*
 * Scales a non-UI object's mesh to fill the view each time it is enabled.
 */
using UnityEngine;

public class Background : MonoBehaviour
{

	private Transform myTrans;

	private void Awake()
	{
		myTrans = transform;
	}

	private void OnEnable()
	{
		if (myTrans as RectTransform == null)
		{
			// The static flag is cleared only around the scaling and then restored.
			bool wasStatic = gameObject.isStatic;
			gameObject.isStatic = false;
			Utility.ScaleMeshToFillView(myTrans, 1.0f);
			gameObject.isStatic = wasStatic;
		}
	}
}
