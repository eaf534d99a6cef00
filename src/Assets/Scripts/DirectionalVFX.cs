/*
 * Plays a set of particle bursts and a sound at a point, oriented along a direction. The overloads
 * can also pass size, colour, lifetime and sound overrides. Each overload moves the object to the
 * point, fires every burst, plays the sound and then resets its local position to zero.
 */
using UnityEngine;

public class DirectionalVFX : MonoBehaviour {
	public const int RecoveryVFX = (int)VisualManager.DirectionalVFXType.OverlayGlow;
	public ParticleBurst[] particleBursts;
	private Transform myTrans;
	[SerializeField]
	private string soundBankName;
	private void Awake() {
		myTrans = transform;
	}
	public void Emit(Vector3 position, Vector3 direction) {
		myTrans.position = position;
		myTrans.forward = direction;
		foreach (ParticleBurst particleBurst in particleBursts)
			particleBurst.Emit();
		Utility.PlaySoundAt(soundBankName, position);
		myTrans.localPosition = Vector3.zero;
	}
	public void Emit(Vector3 position, Vector3 direction, float sizeMultiplier) {
		myTrans.position = position;
		myTrans.forward = direction;
		foreach (ParticleBurst particleBurst in particleBursts)
			particleBurst.Emit(sizeMultiplier);
		Utility.PlaySoundAt(soundBankName, position);
		myTrans.localPosition = Vector3.zero;
	}
	public void Emit(Vector3 position, Vector3 direction, float sizeMultiplier, Color colour, string sound, float lifetimeMultiplier = 1f) {
		myTrans.position = position;
		myTrans.forward = direction;
		foreach (ParticleBurst particleBurst in particleBursts)
			particleBurst.Emit(colour, sizeMultiplier, lifetimeMultiplier);
		// Only an empty string falls back to the serialized sound bank name; a null sound is
		// passed through unchanged.
		if (sound == string.Empty)
			sound = soundBankName;
		Utility.PlaySoundAt(sound, position);
		myTrans.localPosition = Vector3.zero;
	}
}
