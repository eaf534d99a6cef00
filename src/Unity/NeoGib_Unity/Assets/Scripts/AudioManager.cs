/*
 * Drives the game's music and ambience playlists and a global low-pass filter on the audio mixer.
 * Volumes are scaled by the master volume from OptionsManager. Playlist switches either change the
 * playlist or restart it when it is already active. The filter is recomputed every frame from a
 * persistent offset plus any running Pulse values, and finished pulses are folded into that
 * offset. Game-state events ignore the first change, then save the music position when leaving the
 * menus and restore it on return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using InControl;


public class AudioManager : Singleton<AudioManager>
{
	public enum PlaylistType
	{
		Music,
		Ambience,
		None
	}

	public AudioMixer audioMixer;

	[SerializeField]
	private DarkTonic.MasterAudio.PlaylistController musicController;
	[SerializeField]
	private DarkTonic.MasterAudio.PlaylistController ambientController;

	public DarkTonic.MasterAudio.PlaylistController MusicController { get { return this.musicController; } }
	public DarkTonic.MasterAudio.PlaylistController AmbientController { get { return this.ambientController; } }

    /// <summary>
    /// Active timed pulses. Each one contributes its current Value until IsDone, after which its
    /// last Value moves permanently into lowPassFactorOffset.
    /// </summary>
    private List<Pulse> lowPassPulses;
    protected float lowPassFactorOffset;
    protected float lowPassFactor;
    public float lowPassMinimum = 400;

	private float lastMenuMusicTime;

    /// <summary>
    /// Swallows the first GameStateChanged event after Start.
    /// </summary>
    private bool fromBootstrapper = true;

    void Awake()
    {
        lowPassPulses = new List<Pulse>();
        // An offset of -1 makes the factor 0 at startup, so the mixer begins at lowPassMinimum
        // until something raises the offset.
        lowPassFactorOffset = -1;
        lowPassFactor = 1;
    }

    // Use this for initialization
    void Start()
    {

        ChangeAmbience("Menu");
		ChangeMusic("Main Menu");

        GameManager.GameStateChanged += HandleGameStateChanged;



    }

    void Update()
    {
        UpdateLowPass();
    }

    private void UpdateLowPass()
    {
        // Factor = clamp01(1 + live pulse values + offset), mapped linearly from lowPassMinimum to
        // 22000 Hz. For example, an offset of -0.8 gives 0.2, which is 400 + 0.2·21600 = 4720 Hz.
        lowPassFactor = 1;
        for (int i = lowPassPulses.Count - 1; i >= 0; i--)
        {
            if (lowPassPulses[i].IsDone)
            {
                lowPassFactorOffset += lowPassPulses[i].Value;
                lowPassPulses.RemoveAt(i);
            }
            else
            {
                lowPassFactor += lowPassPulses[i].Value;
            }
        }
        lowPassFactor = Mathf.Clamp01(lowPassFactor + lowPassFactorOffset);
        AudioManager.Instance.audioMixer.SetFloat("LowPassFreq", Mathf.Lerp(lowPassMinimum, 22000, lowPassFactor));

    }
    public void ResetLowPass()
    {
        // Dropping all pulses and zeroing the offset gives a factor of 1, which sets the filter
        // fully open at 22000 Hz.
        lowPassPulses = new List<Pulse>();
        this.lowPassFactorOffset = 0;
    }


    private void HandleGameStateChanged(GameState newState, GameState oldState)
    {
        if (fromBootstrapper)
        {
            fromBootstrapper = false;
            return;
        }

        // Transitions to or from EditingPresetName are excluded in both branches, so the menu
        // music is not faded or rewound by that state change.
        if (newState == GameState.Menus && oldState != GameState.EditingPresetName)
        {
            this.FadeMusicPlaylist(Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume, 1.0f);
            musicController.ActiveAudioSource.time = lastMenuMusicTime;
			ChangeAmbience("Menu");
        }
        else if (oldState == GameState.Menus && newState != GameState.EditingPresetName)
        {
            lastMenuMusicTime = musicController.ActiveAudioSource.time;
        }
    }

	public void FadeMusicPlaylist(float fadeTo, float duration)
	{
		// The target is scaled by master volume, so music at 0.8 with master at 0.5 fades to 0.4.
		this.musicController.FadeToVolume(fadeTo * Singleton<OptionsManager>.Instance.AudioOptions.MasterVolume, duration, null);
	}

	public void FadeAmbientPlaylist(float fadeTo, float duration)
	{
		this.ambientController.FadeToVolume(fadeTo * Singleton<OptionsManager>.Instance.AudioOptions.MasterVolume, duration, null);
	}

    public void ChangeAtmospherePlaylist(string playlistName)
    {
        this.TryChangePlaylist(PlaylistType.Music, playlistName);
        this.TryChangePlaylist(PlaylistType.Ambience, playlistName);
    }

	public void TryChangePlaylist(PlaylistType playlistType, string playlistName)
	{
		if (playlistType == PlaylistType.None)
		{
			return;
		}

		if (playlistType == PlaylistType.Ambience)
		{
			// Ambience playlists are stored under the "Ambience: " prefix, so callers pass the
			// bare name. If the named playlist is already active, it is restarted instead of
			// changed.
			playlistName = "Ambience: " + playlistName;
			if (this.ambientController.PlaylistName != playlistName)
			{
                this.ambientController.ChangePlaylist(playlistName, true);
			}
			else
			{
                this.ambientController.RestartPlaylist();
			}
		}
		else if (playlistType == PlaylistType.Music)
		{
			if (this.musicController.PlaylistName != playlistName)
			{
                this.musicController.ChangePlaylist(playlistName, true);
			}
			else
			{
                this.musicController.RestartPlaylist();
			}
		}
	}

    public static void ModifyLowPass(float normalizedLowPassChange, float changeDuration = 0)
    {
        // A zero duration shifts the offset immediately. Otherwise a linear pulse is added, and
        // UpdateLowPass moves its final value into the offset once it finishes.
        if (Mathf.Approximately(changeDuration, 0))
            Singleton<AudioManager>.Instance.lowPassFactorOffset += normalizedLowPassChange;
        else
            Singleton<AudioManager>.instance.AddLowPassPulse(normalizedLowPassChange, changeDuration, Curves.Instance.linearTransitionCurve);
    }
    public static void DoLowPassPulse(float normalizedLowPassAmount, float duration)
    {
        Singleton<AudioManager>.instance.AddLowPassPulse(normalizedLowPassAmount, duration);
    }
    public static void DoLowPassPulse(float normalizedLowPassAmount, float duration, AnimationCurve pulseCurve)
    {

        Singleton<AudioManager>.instance.AddLowPassPulse(normalizedLowPassAmount, duration, pulseCurve);
    }
    protected void AddLowPassPulse(float amount, float duration)
    {
        lowPassPulses.Add(new Pulse(duration, amount, false));
    }
    protected void AddLowPassPulse(float amount, float duration, AnimationCurve pulseCurve)
    {
        lowPassPulses.Add(new Pulse(duration, pulseCurve, amount, false));
    }

    /// <summary>
    /// Changes the current playlist. Must match name in Master Audio.
    /// </summary>
    public static void ChangeMusic(string playlistName)
    {
        AudioManager.Instance.TryChangePlaylist(PlaylistType.Music, playlistName);
    }

    /// <summary>
    /// Changes the current playlist. Must match name in Master Audio.
    /// </summary>
    public static void ChangeAmbience(string playlistName)
    {
        AudioManager.Instance.TryChangePlaylist(PlaylistType.Ambience, playlistName);
    }


}

/// <summary>
/// Serializable holder for a sound-group name so that it can be edited in the inspector.
/// </summary>
[Serializable]
public class MasterAudioSoundGroupField
{
	public string soundGroupName;
}
