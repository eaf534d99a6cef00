/*
 * Animates a grenade's glow, ray and spinning model from one energy value. With an energy pulse
 * from Setup, energy rises as the pulse value falls. Without one, energy follows the parent
 * projectile's glow factor after a short grow-in. Update turns energy into animation speed, shader
 * edge, glow and ray scale, spin rate and, above 0.5 energy, shake.
 */
using UnityEngine;

public class GrenadeVisual : MonoBehaviour {
	private Transform myTrans;
	private Material rayMat;
	[SerializeField]
	private AnimationCurve pulseCurve;
	private float energy;
	[SerializeField]
	private Transform myModel;
	[SerializeField]
	private Transform myGlow;
	[SerializeField]
	private Renderer rayRenderer;
	private MeshFilter glowMeshFilter;
	private Transform rayTrans;
	private float timeValue;
	private float startTime;
	private float baseSize;
	private Vector3 glowScale;
	private Vector3 rayScale;
	private Pulse myPulse;
	private Projectile parentProjectile;
	private void Awake() {
		myTrans = transform;
		rayMat = rayRenderer.material;
		glowScale = myGlow.localScale;
		glowMeshFilter = myGlow.GetComponent<MeshFilter>();
		rayTrans = rayRenderer.transform;
		rayScale = rayTrans.localScale;
	}
	public void Setup(Pulse energyPulse, Color colour, Projectile projectile) {
		parentProjectile = projectile;
		baseSize = 0f;
		myPulse = energyPulse;
		startTime = Time.time;
		Utility.ColourizeMesh(ref glowMeshFilter, colour);
		rayMat.SetColor("_TintColor", colour);
		myModel.rotation = Random.rotation;
	}
	private void Update() {
		if (myPulse != null)
			energy = 1f - myPulse.Value;
		else {
			// With no pulse, baseSize ramps from 0 to 1 over 0.2 seconds, and parentProjectile
			// must be set.
			if (baseSize < 1f)
				baseSize = Mathf.Clamp01(baseSize + Time.deltaTime * 5f);
			energy = Mathf.Lerp(0.2f, 0.5f, parentProjectile.GlowPulseFactor) * baseSize;
		}
		// Loop phase in 0–1 that runs faster with more energy; at energy 1 it completes in half a
		// second.
		timeValue = (timeValue + Time.deltaTime * (1f + energy)) % 1f;
		float timeFactor = pulseCurve.Evaluate(timeValue);
		rayMat.SetFloat("_Edge", Mathf.Lerp(energy / 2f + 0.5f, energy / 4f + 0.25f, timeFactor * 0.9f + 0.1f));
		myGlow.localScale = Vector3.Lerp(glowScale * (1f + energy / 2f), glowScale * (1.2f + energy), timeFactor);
		rayTrans.localScale = Vector3.Lerp(rayScale * (0.4f + energy * 2f), rayScale * (0.5f + energy * 2f), timeFactor);
		// Spin speed in degrees per second: at energy 0.2 it is Lerp(90, 360, 0.2) = 144. A random
		// factor enters only above 0.5 energy, so at energy 1 the target ranges from 0 to 720.
		myModel.RotateAround(myTrans.position, Vector3.one, Mathf.Lerp(90f, 360f * (1f + Mathf.Max(0f, (energy - 0.5f) * 2f) * Random.Range(-1f, 1f)), energy) * Time.deltaTime);
		// Shake applies only while the visual is driven by a pulse.
		if (energy > 0.5f && myPulse != null)
			myModel.localPosition = Vector3.Lerp(Vector3.zero, Random.insideUnitSphere * (energy - 0.5f), (energy - 0.5f) * 2f);
	}
}
