/*
 * Plays an explosion at a point: it shakes the camera, plays a sound group and emits a set count
 * of particles from each configured particle system. Awake records each system's start size so
 * that Explode can scale sizes by its argument.
 */
using System;
using UnityEngine;

[Serializable]
public class Explosion : MonoBehaviour {
	/// <summary>
	/// Pairs a particle system with the number of particles to emit from it per explosion.
	/// </summary>
	[Serializable]
	public struct ExplosionPart {
		[SerializeField]
		private ParticleSystem _particleSystem;
		[SerializeField]
		private int _emitCount;
		public ParticleSystem particleSystem {get{return this._particleSystem;} set{this._particleSystem = value;}}
		public int emitCount {get{return this._emitCount;} set{this._emitCount = value;}}
	}
	public Explosion.ExplosionPart[] explosionParts;
	public AnimationCurve myCurve;
	private float[] scales;
	private Transform myTrans;
	public float screenFlashBrightness;
	public float screenShakeAmount = 0.5f;
	public float screenShakeDuration = 1f;
	public string audioGroupName;
	public bool doLightFlash;
	public Color flashColour;
	public float flashRange;
	public float flashIntensity;
	public float flashDuration;
	private void Awake() {
		this.myTrans = base.transform;
		this.scales = new float[this.explosionParts.Length];
		// The stored base sizes let each Explode multiply from the original value. Writing
		// scales[i] * scale back without them would compound across calls, so two explosions at
		// scale 2 would give 4×.
		for (int i = 0; i < this.explosionParts.Length; i++)
			this.scales[i] = this.explosionParts[i].particleSystem.startSize;
	}
	public void Explode(Vector3 position, float scale = 1f) {
		myTrans.position = position;
		CameraManager.ScreenShake(position, myCurve, screenShakeAmount, screenShakeDuration);
		Utility.PlaySoundAt(audioGroupName, position);
		for (int i = 0; i < explosionParts.Length; i++) {
			explosionParts[i].particleSystem.startSize = scales[i] * scale;
			explosionParts[i].particleSystem.Emit(explosionParts[i].emitCount);
		}
	}
}
