/*
 * Billboards the object every frame so that its forward points directly away from the main camera.
 * It can also turn the object so its right axis follows the parent's forward, flattened onto the
 * XY plane.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    public bool rotateOnXYPlane;

    private Transform myTrans;
    private Transform myCamTrans;
    private Transform myParent;

	// Use this for initialization
	private void OnEnable ()
	{
	    myTrans = transform;
        myParent = myTrans.parent;
	    // A null reference here is ignored; Update then falls back to Camera.main and skips aiming
	    // for that frame.
	    try
	    {
            myCamTrans = CameraManager.MainCamera.transform;
	    }
        catch (System.NullReferenceException)
	    {
	    }
	}

    // Update is called once per frame
    private void Update ()
    {
	    if(myCamTrans == null)
        {
            myCamTrans = Camera.main.transform;
            Debug.LogWarning(gameObject.name + "'s myCamTrans was null, fixing");
            return;
		}
		myTrans.LookAt(myTrans.position + (myTrans.position - myCamTrans.position));

	    if (rotateOnXYPlane && myParent != null)
	        myTrans.right = new Vector3(myParent.forward.x, myParent.forward.y, 0f);
    }
}
