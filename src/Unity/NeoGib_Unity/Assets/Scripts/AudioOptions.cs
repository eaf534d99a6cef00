/*
 * Serializable volume settings, each defaulting to full volume (1), with an Option enum naming
 * each setting.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioOptions
{
    public enum Option
    {
        MasterVolume, MusicVolume, SfxVolume, AmbientVolume
    }

    [Tooltip("Master volume")]
    public float MasterVolume = 1; 

    [Tooltip("Music volume")]
    public float MusicVolume = 1;

    [Tooltip("SFX volume")]
    public float SfxVolume = 1;

	[Tooltip("Ambient volume")]
    public float AmbientVolume = 1;
}
