/*
 * Plays the main and core particle systems and a sound, then stops both systems after the main
 * system's duration. OnDisable cancels the pending stop when the object is disabled.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class WeaponChargingVisual : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem main;
	[SerializeField]
	private string soundBankName;

	private Color colour;

	[SerializeField]
	private ParticleSystem core;

	public void Setup(Color effectColour)
	{
		main.startColor = effectColour;
		core.startColor = effectColour;
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	public void Charge()
	{
		main.Play();
		core.Play();

		// Only a null name skips the sound; an empty name is still passed on.
		if (soundBankName != null)
		{
			Utility.PlaySoundAt(soundBankName, transform.position);
		}

		StartCoroutine(StopRoutine(main.duration));
	}

	IEnumerator StopRoutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		core.Stop();
		main.Stop();
	}
}
