/*
 * Merges many short hit flashes on one target into a single pooled light. DoFlash writes a
 * LightPulse into a 16-slot ring buffer, overwriting the oldest slot when full. Each Update,
 * HandlePulses averages the live pulses' offsets, colours, radii and weighted intensities and
 * places the light from the result. With a health manager, offsets are treated as directions and
 * projected onto the model's bounds; without one, they are averaged as raw offsets from the
 * parent. Setup must run before DoFlash, which reads parentTransform.
 */
using UnityEngine;

[RequireComponent(typeof(PoolObject))]
[RequireComponent(typeof(Light))]
public class HitFlash : MonoBehaviour {
	/// <summary>
	/// One flash: a fixed colour, radius and intensity plus an offset from the target, with its
	/// strength over time supplied by a Pulse.
	/// </summary>
	public class LightPulse {
		private Color colour;
		private Vector3 offset;
		private Pulse pulse;
		private float radius;
		private float intensity;
		// Constructor
		public LightPulse(Vector3 offset, float duration, Color colour, AnimationCurve curve, float radius, float intensity) {
			pulse = new Pulse(duration, curve, false);
			this.offset = offset;
			this.colour = colour;
			this.radius = radius;
			this.intensity = intensity;
		}
		public LightPulse(Vector3 offset, float duration, Color colour, float radius, float intensity) {
			pulse = new Pulse(duration, false);
			this.offset = offset;
			this.colour = colour;
			this.radius = radius;
			this.intensity = intensity;
		}
		// Properties
		public Vector3 Offset{
			get{ return offset; }
		}
		public Color Colour {
			get { return colour; }
		}
		public float Value {
			get { return pulse.Value; }
		}
		public float Radius {
			get { return radius; }
		}
		public float Intensity {
			get { return intensity; }
		}
		public bool IsDone {
			// Treats a missing pulse as finished.
			get { return pulse == null || pulse.IsDone; }
		}
	}
	[SerializeField]
	private AnimationCurve flashCurve;
	private int pulseIndex = 0;
	private int activePulseCount = 0;
	private Light myLight;
	private LightPulse[] pulses;
	private int pulseCount = 16;
	private float radius;
	private float intensity;
	private Vector3 offset;
	private Transform parentTransform;
	private EnemyHealthManager healthManager;
	private void Awake() {
		myLight = GetComponent<Light>();
	}
	private void OnEnable() {
		pulses = new LightPulse[pulseCount];
		// Starting at the last slot makes the first DoFlash wrap to slot 0.
		pulseIndex = pulseCount - 1;
		activePulseCount = 0;
		healthManager = null;
	}
	private void Update() {
		HandlePulses();
	}
	public void Setup(Transform parentTransform, EnemyHealthManager parentHealthManager) {
		healthManager = parentHealthManager;
		this.parentTransform = parentTransform;
		transform.parent = this.parentTransform;
		transform.position = Vector3.zero;
	}
	private void HandlePulses() {
		offset = Vector3.zero;
		radius = 0f;
		intensity = 0f;
		activePulseCount = 0;
		float r = 0;
		float g = 0;
		float b = 0;
		float f;
		// A pulse that finishes is still counted in the frame in which its slot is cleared.
		for (int i = 0; i < pulses.Length; i++) {
			if (pulses [i] != null) {
				f = pulses [i].Value * pulses [i].Intensity;
				if (healthManager != null)
					offset += pulses [i].Offset.normalized;
				else
					offset += pulses [i].Offset;
				r += pulses [i].Colour.r;
				g += pulses [i].Colour.g;
				b += pulses [i].Colour.b;
				radius += pulses [i].Radius;
				// Intensity is squared and weighted by the pulse value: intensity 0.8 at value 1
				// adds 0.8 × 12 × 0.8 = 7.68.
				intensity += pulses [i].Intensity * 12F * f;
				activePulseCount ++;
				if (pulses [i].IsDone)
					pulses [i] = null;
			}
		}
		if (activePulseCount == 0) {
			if (myLight.enabled)
				myLight.enabled = false;
			if (transform.localPosition != Vector3.zero)
				transform.localPosition = Vector3.zero;
		}
		else {
			if (!myLight.enabled)
				myLight.enabled = true;
			if (healthManager != null)
				offset = (offset / (float)activePulseCount).normalized;
			else
				offset /= (float)activePulseCount;
			// Colours are averaged without weighting, so only intensity fades with each pulse.
			r /= activePulseCount;
			g /= activePulseCount;
			b /= activePulseCount;
			radius /= activePulseCount;
			intensity /= activePulseCount;
			Vector3 worldOffset = offset;
			if (healthManager != null) {
				// Finds where the averaged direction leaves the model bounds from the parent's
				// position, then sets Z to minus the bounds' Z extent.
				offset = Utility.RaycastBoundsFromInside(healthManager.ModelBounds, worldOffset, parentTransform.position);
				offset.z = -healthManager.ModelBounds.extents.z;
			}
			else
				offset += parentTransform.position;
			// A NaN result skips positioning for this frame, leaving the light as it was.
			if (float.IsNaN(offset.x))
				return;
			// Aims the light along Utility.DirectionVector between the camera and the target minus
			// the averaged offset, then places it 5 units back from the flash point along that
			// axis.
			transform.forward = (Utility.DirectionVector(CameraManager.MainCamera.transform.position, parentTransform.position) - worldOffset) / 2f;
			transform.position = offset - transform.forward * 5f;
			myLight.color = new Color(r, g, b);
			// Range never drops below 64, and intensity is clamped to 0–8, whatever the averages
			// give.
			myLight.range = Mathf.Max(radius, 64f);
			myLight.intensity = Mathf.Clamp(intensity, 0f, 8f);
		}
	}
	public void DoFlash(Vector3 position, float duration, Color colour, float power = 1F) {
		// Advances the ring index with wraparound, so the 17th live flash replaces the first.
		pulseIndex ++;
		if (pulseIndex >= pulseCount)
			pulseIndex -= pulseCount;
		// Offsets are stored relative to the parent. Power sets both size and strength: power 0.1
		// gives radius 12.8 and intensity Clamp01(0.8) = 0.8, and any power of 0.125 or more
		// reaches full intensity.
		pulses [pulseIndex] = new LightPulse(position - parentTransform.position, duration, colour, flashCurve, power * 128F, Mathf.Clamp01(power * 8F));
	}
}
