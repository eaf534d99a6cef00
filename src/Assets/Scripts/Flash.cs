/*
 * A pooled point light that fades out over a curve. DoFlash places it and sets its colour, peak
 * intensity and range. Update scales intensity and colour by the pulse value, and once the pulse
 * is finished and cleared, the next Update despawns the object. DoFlash must be called before the
 * first Update after spawning, or the null pulse despawns the object at once.
 */
using UnityEngine;

[RequireComponent(typeof(PoolObject))]
[RequireComponent(typeof(Light))]
public class Flash : MonoBehaviour {
	private GameObject myObj;
	private Transform myTrans;
	private Light myLight;
	private Pulse pulse;
	private Color colour;
	private float intensity;
	private void Awake() {
		myObj = gameObject;
		myTrans = transform;
		myLight = GetComponent<Light>();
	}
	private void Update() {
		if (pulse != null) {
			if (pulse.IsDone)
				pulse = null;
			else {
				myLight.intensity = pulse.Value * intensity;
				myLight.color = pulse.Value * colour;
			}
		}
		else
			PoolManager.Instance.Despawn(myObj);
	}
	public void DoFlash(Vector3 flashPosition, Color flashColour, float flashSize, float flashDuration, float flashIntensity, AnimationCurve flashCurve) {
		myTrans.position = flashPosition;
		pulse = new Pulse(flashDuration, flashCurve, false);
		colour = flashColour;
		intensity = flashIntensity;
		myLight.range = flashSize;
	}
}
