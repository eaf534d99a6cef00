// Stand-in for iTween (tweening library, not available here): MoveTo along a path or to a position, run by the iTween component's Update, sending "oncomplete" when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3[] points;
	float length, duration, elapsed, lookAhead;
	bool linear, orientToPath, paused, stopped, reverse;
	string loopType, onComplete;
	GameObject onCompleteTarget;

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Hashtable args = new Hashtable();
		args.Add("position", position);
		args.Add("time", time);
		MoveTo(target, args);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		foreach (iTween old in target.transform.GetComponents<iTween>())
		{
			old.stopped = true;
			Destroy(old);
		}
		Vector3[] nodes = args.Contains("path") ? (Vector3[])args["path"] : new Vector3[] { (Vector3)args["position"] };

		iTween tween = target.AddComponent<iTween>();
		tween.points = new Vector3[nodes.Length + 1];
		tween.points[0] = target.transform.position;
		nodes.CopyTo(tween.points, 1);
		for (int i = 1; i < tween.points.Length; i++) tween.length += Vector3.Distance(tween.points[i - 1], tween.points[i]);
		tween.duration = args.Contains("speed") ? tween.length / Convert.ToSingle(args["speed"]) : args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.linear = args.Contains("easetype") && args["easetype"].ToString().ToLowerInvariant() == "linear";
		tween.loopType = args.Contains("looptype") ? args["looptype"].ToString().ToLowerInvariant() : "none";
		tween.orientToPath = args.Contains("orienttopath") && Convert.ToBoolean(args["orienttopath"]);
		tween.lookAhead = args.Contains("lookahead") ? Convert.ToSingle(args["lookahead"]) : 0.05f;
		tween.onComplete = (string)args["oncomplete"];
		tween.onCompleteTarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween tween in target.transform.GetComponents<iTween>()) tween.paused = true;
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween tween in target.transform.GetComponents<iTween>()) tween.paused = false;
	}

	// Point at fraction t (0..1) of the path's length.
	Vector3 PointAt(float t)
	{
		float distance = Mathf.Clamp01(t) * length;
		for (int i = 1; i < points.Length; i++)
		{
			float segment = Vector3.Distance(points[i - 1], points[i]);
			if (distance <= segment && segment > 0f) return Vector3.Lerp(points[i - 1], points[i], distance / segment);
			distance -= segment;
		}
		return points[points.Length - 1];
	}

	float Ease(float t)
	{
		t = Mathf.Clamp01(t);
		if (reverse) t = 1f - t;
		return linear ? t : t * t * (3f - 2f * t);
	}

	void Update()
	{
		if (paused || stopped) return;
		elapsed += Time.deltaTime;
		float t = duration > 0f ? elapsed / duration : 1f;
		Vector3 position = PointAt(Ease(t));
		transform.position = position;
		if (orientToPath)
		{
			Vector3 ahead = PointAt(Ease(t + lookAhead));
			if (ahead != position) transform.LookAt(ahead);
		}
		if (t < 1f) return;
		if (onComplete != null && onCompleteTarget != null) onCompleteTarget.transform.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
		elapsed = 0f;
		if (loopType == "pingpong") reverse = !reverse;
		else if (loopType != "loop")
		{
			stopped = true;
			Destroy(this);
		}
	}
}
