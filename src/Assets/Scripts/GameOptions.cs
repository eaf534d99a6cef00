/*
 * Serializable set of player settings: three volume levels that start at full (1), two display
 * toggles that start on, and a battery-saving flag that starts off.
 */
using UnityEngine;
using System;

[Serializable]
public class GameOptions {

	/// <summary>
	/// Has one value for each of the three volume fields below, named the same way.
	/// </summary>
	public enum AudioOption {
		MasterVolume,
		MusicVolume,
		SfxVolume

	}

	[Tooltip("Master volume")]
	public float MasterVolume = 1f;

	[Tooltip("Master volume")]
	public float MusicVolume = 1f;

	[Tooltip("Master volume")]
	public float SfxVolume = 1f;

	[Tooltip("Show damage numbers")]
	public bool ShowDamageNumbers = true;

	[Tooltip("Show damage numbers")]
	public bool ShowFPSCounter = true;
	/// <summary>
	/// Has no initializer, so it starts as false.
	/// </summary>
	public bool BatterySavingMode;

}
