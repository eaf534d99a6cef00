/*
 * Scrolls a sprite left and, once it has been seen and then leaves view, places it just past the
 * right border of the camera at the sprite's own depth, so it loops.
 */
using UnityEngine;

public class BackgroundSprite : MonoBehaviour
{

	#region Fields
	public float speed;
	public int miSortingOrder = -16384;

	private Transform myTrans;
	private Transform mainCam;
	private bool mbIsActive;
	#endregion

	#region Unity Functions
	private void Awake()
	{
		myTrans = transform;
		mainCam = Camera.main.transform;
		// The default of -16384 draws this sprite behind ordinary sprites in the same sorting
		// layer.
		GetComponent<Renderer>().sortingOrder = miSortingOrder;
	}

	private void Update()
	{
		if (speed != 0.0f)
		{
			myTrans.Translate(-Vector3.right * speed * Time.deltaTime);
		}
	}

	private void OnBecameVisible()
	{
		if (!mbIsActive)
		{
			mbIsActive = true;
		}
	}

	private void OnBecameInvisible()
	{
		if (mbIsActive && myTrans.gameObject.activeSelf)
		{
			float zOffset = myTrans.position.z;

			if (Camera.main != null)
			{
				// The border is found at the sprite's depth relative to the camera, then half the
				// x scale is added. For example, a border at x = 10 and a scale of 4 gives x = 12,
				// putting a unit-wide sprite's left edge on the border.
				myTrans.position = new Vector3(Utility.GetCameraRightBorder(zOffset - mainCam.position.z) + myTrans.localScale.x / 2.0f, myTrans.position.y, zOffset);
			}
		}
	}
	#endregion
}
