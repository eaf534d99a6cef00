/*
 * Drives a charge-up effect over one timed Pulse from mainCurve. While the pulse is in its first
 * 90%, accumulated power spawns short spark pulses at random points around a sphere. Each frame
 * the live sparks and a fading intensity go to ProjectileManager, which rebuilds the charge mesh.
 * DoVFX starts a charge and StopVFX clears one; Setup attaches the effect to a mount and leaves it
 * hidden until DoVFX.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponChargeVFX : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve mainCurve;
	[SerializeField]
	private AnimationCurve sparkCurve;
	
	private Pulse myPulse;
	private List<OffsetPulse> offsetPulses;
	private float unusedTime;
	private float size;
	private float currentPower;
	private float emissionPower;
	private Color colour;
	private Renderer myRend;
	private MeshFilter meshFilter;

	private void Awake()
	{
		myRend = GetComponentInChildren<Renderer>();
		meshFilter = GetComponentInChildren<MeshFilter>();
	}

	void Update()
	{
		if (myPulse != null)
		{
			float fallOutFactor = 1;
			// Spark power builds at value × emissionPower per second; with emissionPower 30 and
			// value 0.5 that is 15 sparks a second. The while loop pays out several sparks in one
			// long frame.
			if (myPulse.TimeFactor <= 0.9f)
			{
				currentPower += myPulse.Value * emissionPower * Time.deltaTime;

				while (currentPower >= 1)
				{
					// Brighter moments give shorter sparks: value 0 gives duration/2 and value 1
					// gives duration/10.
					offsetPulses.Add(new OffsetPulse(Random.onUnitSphere * size, myPulse.Duration / Mathf.Lerp(2, 10, myPulse.Value), sparkCurve, (size / 32) * (1 + myPulse.Value * 2), 0f));
					currentPower--;
				}
			}
			else
			{
				// Holds near full brightness and then drops hard: time factor 0.95 gives 1 − 0.5⁶
				// ≈ 0.98, and 1.0 gives 0.
				fallOutFactor = 1 - Mathf.Pow(Mathf.Clamp((myPulse.TimeFactor - 0.9f) * 10, 0, 1), 6);
			}

			// Iterating backwards keeps RemoveAt from skipping the next entry.
			for (int i = offsetPulses.Count - 1; i >= 0; i--)
			{
				if (offsetPulses[i].IsDone)
				{
					offsetPulses.RemoveAt(i);
				}
			}
			ProjectileManager.SetWeaponMountChargeMesh(ref meshFilter, colour, offsetPulses.ToArray(), myPulse.Value * fallOutFactor * 2, size);

			if (myPulse.IsDone)
				Disable();
		}
	}

	private void Disable()
	{
		currentPower = 0;
		myRend.enabled = false;
		myPulse = null;
	}

	public void Setup(Transform originTransform)
	{
		transform.parent = originTransform;
		transform.localPosition = Vector3.zero;
		transform.LookAt(transform.position + originTransform.forward, Vector3.up);
		
		Disable();
	}

	public void DoVFX(float duration, Color colour, float emissionRate, float scale = 1, string soundBankName = "")
	{
		currentPower = 0;
		emissionPower = emissionRate;
		myRend.enabled = true;
		this.colour = colour;
		size = scale;

		myPulse = new Pulse(duration, mainCurve, false);
		offsetPulses = new List<OffsetPulse>();
		ProjectileManager.SetWeaponMountChargeMesh(ref meshFilter, Color.clear, offsetPulses.ToArray(), 1, 0);
		// Pushes the effect forward by scale/20 in local units; with scale 2 and a local z scale
		// of 1 that is 0.1.
		transform.localPosition = Vector3.forward * scale / 20 * transform.localScale.z;
		Utility.PlaySoundAt(soundBankName, transform.position);
	}

	public void StopVFX()
	{
		offsetPulses = new List<OffsetPulse>();
		ProjectileManager.SetWeaponMountChargeMesh(ref meshFilter, Color.clear, offsetPulses.ToArray(), 1, 0);
		Disable();
	}
}
