// Stand-in for DarkTonic.MasterAudio (sound manager library, not available here): sound groups are a registry of names, volumes and variations; nothing is played, so there is nothing for the Stop calls to stop. Playlists keep their name, volume and mute state.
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
		public float Volume;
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

		static readonly Dictionary<string, AudioGroupInfo> groups = new Dictionary<string, AudioGroupInfo>();
		static MasterAudio instance;

		public static float MasterVolumeLevel = 1f;
		public static MasterAudio SafeInstance { get { return instance; } }

		static MasterAudio() { Engine.Resetting += () => { groups.Clear(); MasterVolumeLevel = 1f; }; }

		void Awake() { instance = this; }

		// Host-facing: registers a sound group and its variations.
		public static void AddSoundGroup(string name, float volume, params AudioSource[] variations)
		{
			AudioGroupInfo group = new AudioGroupInfo { Volume = volume };
			foreach (AudioSource source in variations) group.Sources.Add(new SoundGroupVariation { Source = source });
			groups[name] = group;
		}

		public static bool SoundGroupExists(string sType) { return groups.ContainsKey(sType); }

		public static AudioGroupInfo GetGroupInfo(string sType)
		{
			AudioGroupInfo group;
			groups.TryGetValue(sType, out group);
			return group;
		}

		static PlaySoundResult Play(string sType)
		{
			AudioGroupInfo group = GetGroupInfo(sType);
			if (group == null || group.Sources.Count == 0) return null;
			return new PlaySoundResult { ActingVariation = group.Sources[UnityEngine.Random.Range(0, group.Sources.Count)] };
		}

		public static void PlaySoundAndForget(string sType) { Play(sType); }
		public static void PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float pitch = 1f) { Play(sType); }
		public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float pitch = 1f) { Play(sType); }
		public static void PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float pitch = 1f) { Play(sType); }
		public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans) { return Play(sType); }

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
		Action fadeDone;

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
			fadeDone = callback;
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
			if (PlaylistVolume != fadeTarget) return;
			fading = false;
			if (fadeDone != null) fadeDone();
		}
	}
}
