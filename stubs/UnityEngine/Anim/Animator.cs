// Stand-in for UnityEngine.Animator, AnimatorStateInfo, StateMachineBehaviour, RuntimeAnimatorController and AvatarIKGoal (Unity engine, not available here):
// parameters, and a small state machine (states with tags, lengths, behaviours, events and parameter curves; transitions on conditions or exit time) that the host builds in place of the editor's controller asset. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftHand = 2, RightHand = 3 }

	public enum AnimatorConditionMode { If, IfNot, Greater, Less, Equals, NotEqual }

	public class AnimatorCondition
	{
		public string parameter;
		public AnimatorConditionMode mode;
		public float threshold;

		public AnimatorCondition(string parameter, AnimatorConditionMode mode, float threshold = 0f)
		{
			this.parameter = parameter;
			this.mode = mode;
			this.threshold = threshold;
		}
	}

	public class AnimatorTransition
	{
		public string destination;
		public float exitTime = -1f, duration;
		public AnimatorCondition[] conditions;

		// exitTime: normalized time after which it may fire (negative: any time); duration in seconds.
		public AnimatorTransition(string destination, float exitTime, float duration, params AnimatorCondition[] conditions)
		{
			this.destination = destination;
			this.exitTime = exitTime;
			this.duration = duration;
			this.conditions = conditions;
		}
	}

	public class AnimatorState
	{
		public string name, tag;
		public float length, speed = 1f;
		public bool loop;
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
		public List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
		public Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();
		public Dictionary<string, object> eventParameters = new Dictionary<string, object>();

		// events: (normalized time, message sent to the animator's object); eventParameters: the argument a message takes (AnimationEvent parameter); curves: parameter driven by the state's time in seconds.
		public AnimatorState(string name, string tag = "", float length = 1f, bool loop = false)
		{
			this.name = name;
			this.tag = tag;
			this.length = length;
			this.loop = loop;
		}
	}

	// The controller asset: states[0] is the default state; anyState transitions are checked first.
	public class RuntimeAnimatorController : Object
	{
		public List<AnimatorState> states = new List<AnimatorState>();
		public List<AnimatorTransition> anyState = new List<AnimatorTransition>();
		public Dictionary<string, float> defaults = new Dictionary<string, float>();

		internal AnimatorState Find(string name) { return states.Find(s => s.name == name); }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Tag;
		internal float m_NormalizedTime;

		public float normalizedTime { get { return m_NormalizedTime; } }
		public bool IsTag(string tag) { return m_Tag == tag; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public sealed class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		[NonSerialized] Dictionary<string, float> m_Params = new Dictionary<string, float>();
		[NonSerialized] HashSet<string> m_Triggers = new HashSet<string>();
		[NonSerialized] Dictionary<AnimatorState, StateMachineBehaviour[]> m_Behaviours = new Dictionary<AnimatorState, StateMachineBehaviour[]>();
		[NonSerialized] AnimatorState m_State, m_Next;
		[NonSerialized] float m_Time, m_NextTime, m_TransitionTime, m_TransitionDuration;

		float Param(string name)
		{
			float v;
			if (m_Params.TryGetValue(name, out v)) return v;
			return runtimeAnimatorController != null && runtimeAnimatorController.defaults.TryGetValue(name, out v) ? v : 0f;
		}

		public bool GetBool(string name) { return Param(name) != 0f; }
		public float GetFloat(string name) { return Param(name); }
		public void SetBool(string name, bool value) { m_Params[name] = value ? 1f : 0f; }
		public void SetFloat(string name, float value) { m_Params[name] = value; }
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		public void SetTrigger(string name)
		{
			m_Params[name] = 1f;
			m_Triggers.Add(name);
		}

		// IK and look-at would only pose the drawn model.
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
		public void SetLookAtPosition(Vector3 lookAtPosition) { }
		public void SetLookAtWeight(float weight) { }

		static AnimatorStateInfo Info(AnimatorState s, float time)
		{
			return s == null ? new AnimatorStateInfo() : new AnimatorStateInfo { m_Tag = s.tag, m_NormalizedTime = s.length > 0f ? time / s.length : 0f };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return layerIndex == 0 ? Info(m_State, m_Time) : new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return layerIndex == 0 && m_Next != null; }

		// Like Unity, a deactivated animator starts over from the default state and default parameters.
		void OnDisable()
		{
			m_State = m_Next = null;
			m_Params.Clear();
			m_Triggers.Clear();
		}

		void Update()
		{
			RuntimeAnimatorController c = runtimeAnimatorController;
			if (c == null || c.states.Count == 0) return;
			float step = Time.deltaTime * speed;
			if (m_State == null)
			{
				m_State = c.states[0];
				m_Time = 0f;
				Call(m_State, "OnStateEnter", m_Time);
				Advance(m_State, -1f, 0f);
			}
			float old = m_Time;
			m_Time += step * m_State.speed;
			Advance(m_State, old, m_Time);
			if (m_Next != null)
			{
				old = m_NextTime;
				m_NextTime += step * m_Next.speed;
				Advance(m_Next, old, m_NextTime);
				m_TransitionTime += step;
				if (m_TransitionTime >= m_TransitionDuration) Finish();
			}
			else
			{
				AnimatorTransition t = Pick(c.anyState, true) ?? Pick(m_State.transitions, false);
				if (t != null) Begin(t);
			}
			if (m_State != null) Call(m_State, "OnStateUpdate", m_Time);
			if (m_Next != null) Call(m_Next, "OnStateUpdate", m_NextTime);
		}

		AnimatorTransition Pick(List<AnimatorTransition> list, bool any)
		{
			foreach (AnimatorTransition t in list)
			{
				if (any && t.destination == m_State.name) continue;
				if (t.exitTime >= 0f && Info(m_State, m_Time).m_NormalizedTime < t.exitTime) continue;
				bool ok = runtimeAnimatorController.Find(t.destination) != null;
				foreach (AnimatorCondition k in t.conditions)
				{
					float v = Param(k.parameter);
					switch (k.mode)
					{
						case AnimatorConditionMode.If: ok &= v != 0f; break;
						case AnimatorConditionMode.IfNot: ok &= v == 0f; break;
						case AnimatorConditionMode.Greater: ok &= v > k.threshold; break;
						case AnimatorConditionMode.Less: ok &= v < k.threshold; break;
						case AnimatorConditionMode.Equals: ok &= v == k.threshold; break;
						case AnimatorConditionMode.NotEqual: ok &= v != k.threshold; break;
					}
				}
				if (ok) return t;
			}
			return null;
		}

		void Begin(AnimatorTransition t)
		{
			foreach (AnimatorCondition k in t.conditions)
				if (m_Triggers.Remove(k.parameter)) m_Params[k.parameter] = 0f;
			m_Next = runtimeAnimatorController.Find(t.destination);
			m_NextTime = 0f;
			m_TransitionTime = 0f;
			m_TransitionDuration = t.duration;
			Call(m_Next, "OnStateEnter", 0f);
			Advance(m_Next, -1f, 0f);
			if (m_TransitionDuration <= 0f) Finish();
		}

		void Finish()
		{
			AnimatorState old = m_State;
			float oldTime = m_Time;
			m_State = m_Next;
			m_Time = m_NextTime;
			m_Next = null;
			Call(old, "OnStateExit", oldTime);
		}

		// Fires the state's events passed in (from, to] seconds and sets its curve-driven parameters.
		void Advance(AnimatorState s, float from, float to)
		{
			if (s.length <= 0f) return;
			float cycle = s.loop ? to % s.length : Math.Min(to, s.length);
			foreach (KeyValuePair<string, AnimationCurve> curve in s.curves) m_Params[curve.Key] = curve.Value.Evaluate(cycle);
			foreach (KeyValuePair<float, string> e in s.events)
				for (float k = s.loop && from > 0f ? (float)Math.Floor(from / s.length) : 0f; ; k++)
				{
					float at = (k + e.Key) * s.length;
					if (at > to) break;
					if (at > from)
					{
						object arg;
						if (s.eventParameters.TryGetValue(e.Value, out arg)) Engine.SendAll(m_GameObject, e.Value, arg);
						else Engine.SendAll(m_GameObject, e.Value);
					}
					if (!s.loop) break;
				}
		}

		void Call(AnimatorState s, string message, float time)
		{
			StateMachineBehaviour[] list;
			if (!m_Behaviours.TryGetValue(s, out list))
				m_Behaviours[s] = list = s.behaviours.ConvertAll(b => Object.Instantiate(b)).ToArray();
			object[] args = { this, Info(s, time), 0 };
			foreach (StateMachineBehaviour b in list)
				Engine.Invoke(Engine.Find(b.GetType(), message, 3), b, args);
		}
	}
}
