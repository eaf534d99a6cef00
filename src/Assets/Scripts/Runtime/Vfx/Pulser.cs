/*
 * Scales the object around its starting scale with the default pulse curve, repeating frequency
 * times per second.
 */
using UnityEngine;

public class Pulser : MonoBehaviour
{
	public float pulseFrequency = 1f;

	public float pulseAmplitude = 1f;

	private Transform myTrans;

	private Vector3 startScale;

	private void Awake()
	{
		myTrans = base.transform;
		startScale = myTrans.localScale;
	}

	private void Update()
	{
		// The phase runs from 0 to 1 over each period: frequency 2 at time 1.3 s gives 1.3 % 0.5 =
		// 0.3, times 2 = 0.6. The curve value times amplitude is added to a factor of 1.
		myTrans.localScale = startScale * (1f + Curves.Instance.defaultPulseCurve.Evaluate(Time.time % (1f / pulseFrequency) * pulseFrequency) * pulseAmplitude);
	}
}
