using UnityEngine;

public class Pulse
{
	private float startTime;
	private float duration;
	private float amplitude;
	private AnimationCurve curve;
	private bool useUnscaledTime;
	private bool isPaused;

	// Without a curve the value falls off linearly from the amplitude to zero.
	public Pulse(float duration, bool useUnscaledTime = true) : this(duration, null, 1f, useUnscaledTime)
	{
	}

	public Pulse(float duration, float amplitude, bool useUnscaledTime = true) : this(duration, null, amplitude, useUnscaledTime)
	{
	}

	public Pulse(float duration, AnimationCurve curve, bool useUnscaledTime = true) : this(duration, curve, 1f, useUnscaledTime)
	{
	}

	public Pulse(float duration, AnimationCurve curve, float amplitude, bool useUnscaledTime = true)
	{
		this.duration = duration;
		this.curve = curve;
		this.amplitude = amplitude;
		this.useUnscaledTime = useUnscaledTime;
		Restart();
	}

	private float Now
	{
		get { return useUnscaledTime ? Time.unscaledTime : Time.time; }
	}

	public float Duration
	{
		get { return duration; }
	}

	public float Amplitude
	{
		get { return amplitude; }
	}

	public float TimeFactor
	{
		get { return duration > 0f ? Mathf.Clamp01((Now - startTime) / duration) : 1f; }
	}

	public bool IsDone
	{
		get { return TimeFactor >= 1f; }
	}

	public float Value
	{
		get { return amplitude * (curve != null ? curve.Evaluate(TimeFactor) : 1f - TimeFactor); }
	}

	public bool IsPaused
	{
		get { return isPaused; }
	}

	public void Restart()
	{
		startTime = Now;
	}

	public void Restart(AnimationCurve curve)
	{
		this.curve = curve;
		Restart();
	}

	// Pushes the start later, so that the pulse loses no progress over that time.
	public void AddTime(float time)
	{
		startTime += time;
	}

	public void Pause()
	{
		isPaused = true;
	}

	public void Resume()
	{
		isPaused = false;
	}
}
