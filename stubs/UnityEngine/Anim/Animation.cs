// Stand-in for UnityEngine.Animation, AnimationClip, AnimationState, WrapMode, AudioSource, AudioClip and UnityEngine.Audio.AudioMixer (Unity engine, not available here):
// they keep their clips and values and the clip being played; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Loop = 2 }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal string m_Name;
		internal AnimationClip m_Clip;

		public float length { get { return m_Clip.length; } }
		public float normalizedTime { get; set; }
		public WrapMode wrapMode { get { return m_Clip.wrapMode; } }
	}

	public sealed class Animation : Behaviour
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get; set; }

		// Host: gives the component a clip under a name (the Inspector's Animations list).
		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.RemoveAll(s => s.m_Name == newName);
			m_States.Add(new AnimationState { m_Name = newName, m_Clip = clip });
		}

		public AnimationState this[string name] { get { return m_States.Find(s => s.m_Name == name); } }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.m_Clip;
		}

		public bool Play() { return clip != null && Play(m_States.Find(s => s.m_Clip == clip)?.m_Name ?? clip.name); }

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			s.normalizedTime = 0f;
			return true;
		}

		// Applies the playing state's pose at its time; there is no pose to apply here.
		public void Sample() { }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_Time, m_Since;

		public AudioClip clip { get; set; }

		// Playback position in seconds; a playing source advances in real time, wrapping at the clip's end.
		public float time
		{
			get
			{
				float t = m_Playing ? m_Time + Time.unscaledTime - m_Since : m_Time;
				return clip != null && clip.length > 0f ? t % clip.length : t;
			}
			set
			{
				m_Time = value;
				m_Since = Time.unscaledTime;
			}
		}

		public void Play()
		{
			m_Playing = true;
			time = 0f;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			m_Values[name] = value;
			return true;
		}

		// Host/tests: reads back an exposed parameter.
		public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }
	}
}
