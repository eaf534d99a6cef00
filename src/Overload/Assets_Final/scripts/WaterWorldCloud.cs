/*
 * Background cloud that drifts left at a speed tied to its depth. A random curve sample picks a
 * depth between minDistance and maxDistance, and farther clouds are smaller, lower and slower.
 * Start scatters the cloud anywhere across the view. Each time it leaves view after having been
 * seen, Reset places it past the camera's right border so it drifts in again.
 */
using UnityEngine;

public class WaterWorldCloud : MonoBehaviour {
	
    public float minDistance = 60f;
    public float maxDistance = 160f;
	public float speed;

	private Transform myTrans;
	private Transform mainCam;
	private bool mbIsActive;

	private Vector3 startScale;
	private float currentSpeed;
	

	
	void Awake()
	{

		myTrans = transform; 
		// Needs a camera tagged MainCamera when the cloud wakes.
		mainCam = Camera.main.transform;
		startScale = myTrans.localScale;
		
	}
	
	void Start()
	{
		Randomize ();
	}
	
	// Moving the cloud to the left by its current speed
	void Update () 
    {
		if (currentSpeed != 0f) 
        {	
			myTrans.Translate(-Vector3.right*currentSpeed*Time.deltaTime);
		}
	}

	void OnBecameVisible()
	{
		if (!mbIsActive)
        {
			mbIsActive = true;
            // Only when active, because OnBecameInvisible also gets called when main camera is inactive
		}
	}
	
	void OnBecameInvisible()
    {
		// The Camera.main null check skips resets while there is no main camera.
		if (mbIsActive && myTrans.gameObject.activeSelf && Camera.main != null) 
        {
			Reset();
		}
	}


	void Reset()
	{
        float distance = Curves.Instance.distanceFalloffCurve.Evaluate(Random.Range(0f, 1f));
        // Lerp clamps the curve sample to 0–1: 0 keeps full scale at minDistance, and 1 gives 1%
        // scale at maxDistance.
        myTrans.localScale = startScale * Mathf.Lerp(1f, 0.01f, distance);
        float z = Mathf.Lerp(minDistance, maxDistance, distance);
        // Offset by half the cloud's width beyond the value GetCameraRightBorder returns for that
        // depth.
        float x = Utility.GetCameraRightBorder(z - mainCam.position.z) + (myTrans.localScale.x / 2f);
        myTrans.position = new Vector3(x, GetY(distance, z), z);
        // For example, speed 10 gives 14 at distance 0 and 5 at distance 1.
        currentSpeed = speed * (Mathf.Lerp(1f, 0.1f, distance)) + 4f;
	}


    Vector3 ResetPosition(float z)
    {
        return new Vector3(Utility.GetCameraRightBorder(z - mainCam.position.z) + (myTrans.localScale.x / 2f), Utility.GetCameraTopBorder(z - mainCam.position.z) * Random.Range(0.6f, 0.8f), z); 
    }
	
	void Randomize()
    {
        float distance = Curves.Instance.roundFalloffCurve.Evaluate(Random.Range(0f, 1f));	
        // Randomize shrinks the cloud to 10% at the far end, not to 1% as in Reset, and samples a
        // different curve.
        myTrans.localScale = startScale * Mathf.Lerp(1f, 0.1f, distance);
        float z = Mathf.Lerp(minDistance, maxDistance, distance);
        float x = Utility.GetCameraRightBorder(z - mainCam.position.z);
        // x is uniform between the negative and positive border values, so the first placement can
        // be anywhere across the view.
        myTrans.position = new Vector3(Random.Range(-x, x), GetY(distance, z), z);
		currentSpeed = speed * (Mathf.Lerp(1f, 0.1f, distance)) + 4f;
	}


    float GetY(float distance, float z)
    {
        // Height shrinks with depth: distance 0.4 gives half the top-border value, times a random
        // 0.75–1. At distance 0.8 the factor is 0, and above that it turns negative, which flips
        // the sign of y.
        float y = Utility.GetCameraTopBorder(z - mainCam.position.z) * (1f - (distance * 1.25f)) * Random.Range(0.75f, 1f);
        return y; 
    }
}
