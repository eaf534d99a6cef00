/*
 * Oscillates a light's range and intensity around their starting values. Both are multiplied by 1
 * plus Utility.TimeSine(1 / pulseFrequency) scaled by pulseAmplitude.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightPulser : MonoBehaviour {
	private Light myLight;
	public float pulseFrequency = 1f;
	public float pulseAmplitude = 1f;
	private float startRange;
	private float startIntensity;
	private void Awake() {
		myLight = GetComponent<Light>();
		startRange = myLight.range;
		startIntensity = myLight.intensity;
	}
	private void Update() {
		float value = Utility.TimeSine(1f / pulseFrequency, 0f) * pulseAmplitude;
		myLight.range = startRange * (1f + value);
		myLight.intensity = startIntensity * (1f + value);
	}
}
