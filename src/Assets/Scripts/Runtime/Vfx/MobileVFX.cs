/*
 * Emits particles from one ParticleSystem at a given position and colour, and plays an optional
 * sound there. Each DoVFX overload overrides start lifetime or size for its burst, then restores
 * the values read in Awake so the settings do not carry into later bursts.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class MobileVFX : MonoBehaviour
{
	private Transform myTrans;

	private ParticleSystem vfxParticleSystem;

	private float baseLifeTime;

	private float baseSize;

	[SerializeField]
	private string soundbankName = string.Empty;

	private void Awake()
	{
		myTrans = base.transform;
		vfxParticleSystem = GetComponent<ParticleSystem>();
		// Captured once so each burst can restore the authored values.
		baseLifeTime = vfxParticleSystem.startLifetime;
		baseSize = vfxParticleSystem.startSize;
	}

	public void DoVFX(Vector3 position, Color colour, int emitCount = 1, string sfxName = "")
	{
		myTrans.position = position;
		vfxParticleSystem.startColor = colour;
		vfxParticleSystem.startLifetime = 0.3f;
		// Emits one particle per pass, emitCount in total; a count of zero or less emits nothing
		// but still plays the sound.
		for (int i = 0; i < emitCount; i++)
		{
			vfxParticleSystem.Emit(1);
		}
		vfxParticleSystem.startLifetime = baseLifeTime;
		// A non-empty sfxName overrides the serialized soundbankName; when both are empty, no
		// sound plays.
		string soundEventName = (sfxName != string.Empty ? sfxName : soundbankName);
		if (soundEventName != string.Empty)
		{
			Utility.PlaySoundAt(soundEventName, position);
		}
	}

	public void DoVFX(Vector3 position, float size, Color colour, int emitCount = 1, string sfxName = "")
	{
		myTrans.position = position;
		// Size scales the authored size, e.g. baseSize 0.5 with size 3 gives 1.5; lifetime stays
		// as authored.
		vfxParticleSystem.startSize = baseSize * size;
		vfxParticleSystem.startColor = colour;
		for (int i = 0; i < emitCount; i++)
		{
			vfxParticleSystem.Emit(1);
		}
		vfxParticleSystem.startSize = baseSize;
		string soundEventName = (sfxName != string.Empty ? sfxName : soundbankName);
		if (soundEventName != string.Empty)
		{
			Utility.PlaySoundAt(soundEventName, position);
		}
	}

	public void DoVFX(Vector3 position, float size, Color colour, int emitCount, float duration, string sfxName = "")
	{
		// Exactly size 1 and duration 0.3 match what the first overload does, so the call is
		// delegated; any other values, even very close ones, take the full path.
		if (size == 1f && duration == 0.3f)
		{
			DoVFX(position, colour, emitCount, sfxName);
			return;
		}
		string soundEventName = (sfxName != string.Empty ? sfxName : soundbankName);
		if (soundEventName != string.Empty)
		{
			Utility.PlaySoundAt(soundEventName, position);
		}
		myTrans.position = position;
		vfxParticleSystem.startSize = baseSize * size;
		vfxParticleSystem.startColor = colour;
		vfxParticleSystem.startLifetime = duration;
		for (int i = 0; i < emitCount; i++)
		{
			vfxParticleSystem.Emit(1);
		}
		vfxParticleSystem.startLifetime = baseLifeTime;
		vfxParticleSystem.startSize = baseSize;
	}
}
