/*
 * Spins this object every frame about rotationAxis in rotationSpace. Speed and axis can be
 * randomized once on Awake, and a looping curve can modulate the speed.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public bool randomizeSpeed;
	public bool randomizeAxis;
	public float rotationSpeed = 1f;
	public Space rotationSpace = Space.World;
	public Vector3 rotationAxis = Vector3.one;
	
	[SerializeField]
	private bool useCurve;
	[SerializeField]
	private float curvePeriod = 1f;
	[SerializeField]
	private float curveWeight = 1f;
	[SerializeField]
	private AnimationCurve rotationCurve;
	
	private Transform myTrans;
	
	void Awake()
	{
		myTrans = transform;
		
		if (randomizeSpeed)
			rotationSpeed = Mathf.Lerp(-rotationSpeed, rotationSpeed, Random.value);
		
		if (randomizeAxis)
			rotationAxis = new Vector3(Mathf.Lerp(-rotationAxis.x, rotationAxis.x, Random.value), 
										Mathf.Lerp(-rotationAxis.y, rotationAxis.y, Random.value), 
										Mathf.Lerp(-rotationAxis.z, rotationAxis.z, Random.value));
	}
	
	void Update()
	{
		float a = rotationSpeed;
		
		if (useCurve)
		{
			// The curve is sampled at the elapsed fraction of the period (0 to 1) and scales the
			// base speed; a curve value of 0.5 with weight 1 gives 1.5 times the speed.
			a += a * rotationCurve.Evaluate((Time.time % curvePeriod) / curvePeriod) * curveWeight;
		}
		
		myTrans.Rotate(rotationAxis, a * Time.deltaTime, rotationSpace);
	}
}
