// Stand-in for DarkTonic.MasterAudio (sound manager library, not available here): no sound groups are set up, so none exists and nothing is played, and there is nothing for the Stop calls to stop. Playlists keep their name, volume and mute state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class SoundGroupVariation
	{
		public AudioSource Source;
		public void Stop(bool stopEndDetection) { }
	}

	public class AudioGroupInfo
	{
		public List<SoundGroupVariation> Sources = new List<SoundGroupVariation>();
	}

	public class PlaySoundResult
	{
		public SoundGroupVariation ActingVariation;
	}

	public class MasterAudio : MonoBehaviour
	{
		[Serializable]
		public class Playlist
		{
			public string playlistName;
		}

		static MasterAudio instance;

		public static float MasterVolumeLevel = 1f;
		public static MasterAudio SafeInstance { get { return instance; } }

		static MasterAudio() { Engine.Resetting += () => MasterVolumeLevel = 1f; }

		void Awake() { instance = this; }

		public static bool SoundGroupExists(string sType) { return false; }
		public static AudioGroupInfo GetGroupInfo(string sType) { return null; }

		public static void PlaySoundAndForget(string sType) { }
		public static void PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float pitch = 1f) { }
		public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float pitch = 1f) { }
		public static void PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float pitch = 1f) { }
		public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans) { return null; }

		public static void StopSoundGroupOfTransform(Transform sourceTrans, string sType) { }
		public static void StopMixer() { }
		public static void StopEverything() { }
	}

	public class PlaylistController : MonoBehaviour
	{
		public float PlaylistVolume = 1f;
		public bool isMuted;
		public MasterAudio.Playlist CurrentPlaylist;
		AudioSource audioSource;
		float fadeTarget, fadeSpeed;
		bool fading;

		public string PlaylistName { get { return CurrentPlaylist == null ? null : CurrentPlaylist.playlistName; } }

		public AudioSource ActiveAudioSource
		{
			get
			{
				if (audioSource == null) audioSource = GetComponent<AudioSource>();
				if (audioSource == null) audioSource = gameObject.AddComponent<AudioSource>();
				return audioSource;
			}
		}

		public AudioSource CurrentPlaylistSource { get { return ActiveAudioSource; } }

		public void ChangePlaylist(string playlistName, bool playFirstClip = true)
		{
			CurrentPlaylist = new MasterAudio.Playlist { playlistName = playlistName };
			ActiveAudioSource.time = 0f;
		}

		public void RestartPlaylist() { ActiveAudioSource.time = 0f; }
		public void StopPlaylist(bool onlyFadingClip = false) { }
		public void PausePlaylist() { }
		public void ResumePlaylist() { }
		public void ToggleMutePlaylist() { isMuted = !isMuted; }

		public void FadeToVolume(float targetVolume, float fadeTime, Action callback = null)
		{
			fadeTarget = targetVolume;
			fadeSpeed = fadeTime > 0f ? Mathf.Abs(targetVolume - PlaylistVolume) / fadeTime : 0f;
			fading = true;
			if (fadeTime <= 0f) Fade(1f);
		}

		void Update() { Fade(Time.unscaledDeltaTime); }

		void Fade(float deltaTime)
		{
			if (!fading) return;
			float step = fadeSpeed * deltaTime;
			if (fadeSpeed == 0f || Mathf.Abs(fadeTarget - PlaylistVolume) <= step) PlaylistVolume = fadeTarget;
			else PlaylistVolume += PlaylistVolume < fadeTarget ? step : -step;
			fading = PlaylistVolume != fadeTarget;
		}
	}
}
