/*
 * Sways this object through two independent eased transitions. One turns the z rotation toward a
 * random angle and changes the UVScroll x speed at the same rate; the other moves local z toward a
 * random depth from zoomRange. Each new transition starts from the current state once the previous
 * pulse finishes, so motion continues without jumps.
 */
using UnityEngine;

[RequireComponent(typeof(UVScroll))]
public class Wind : MonoBehaviour
{
	[SerializeField]
	Range 	angleLimit;
	[SerializeField]
	Range 	speedLimit;
	
	[SerializeField]
	Range	pulseDuration;
	
	[SerializeField]
	Range	zoomRange;

	Transform myTrans;
	
	Pulse		mainPulse;
	Pulse		zoomPulse;
	
	Vector3		targetEulers;
	Vector3		originEulers;
	Vector3		startEulers;
	
	UVScroll	scroller;
	float		originSpeed;
	float		targetSpeed;
	
	float		originDepth;
	float		targetDepth;

	void Awake()
	{
		myTrans = transform;
		
		startEulers = myTrans.eulerAngles;
		
		scroller = GetComponent<UVScroll>();
		originSpeed = scroller.xSpeed;
		originDepth = myTrans.localPosition.z;
	}
	
	void Update()
	{
		if (mainPulse == null)
		{
			// The same r feeds both angleLimit and speedLimit, so angle and speed come from one
			// draw.
			float r = Random.value;
			
			originSpeed = scroller.xSpeed;
			originEulers = myTrans.eulerAngles;
			mainPulse = new Pulse(pulseDuration.RandomValue, Curves.Instance.smoothTransitionCurve, false);
			// x and y stay at their Awake values; only z rotates.
			targetEulers = new Vector3(startEulers.x, startEulers.y, angleLimit.Evaluate(r));
			targetSpeed = speedLimit.Evaluate(r);
		}
		
		myTrans.eulerAngles = Vector3.Lerp(originEulers, targetEulers, mainPulse.Value);
		scroller.SetXSpeed(Mathf.Lerp(originSpeed, targetSpeed, mainPulse.Value));
		
		if (mainPulse.IsDone)
			mainPulse = null;
		
		if (zoomPulse == null)
		{
			// Depth is read fresh here so the new zoom starts where the last one ended.
			originDepth = myTrans.localPosition.z;
			targetDepth = zoomRange.RandomValue;
			zoomPulse = new Pulse(pulseDuration.RandomValue, Curves.Instance.smoothTransitionCurve, false);
		}
		
		myTrans.localPosition = new Vector3(myTrans.localPosition.x, myTrans.localPosition.y, Mathf.Lerp(originDepth, targetDepth, zoomPulse.Value));
		
		if (zoomPulse.IsDone)
			zoomPulse = null;
	}
}
