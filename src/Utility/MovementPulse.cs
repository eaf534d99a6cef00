using UnityEngine;

public class MovementPulse : Pulse
{
	private Vector3 origin;
	private Vector3 target;

	public MovementPulse(Vector3 origin, Vector3 target, float duration, AnimationCurve curve) : base(duration, curve)
	{
		this.origin = origin;
		this.target = target;
	}

	public Vector3 Position
	{
		get { return origin + (target - origin) * Value; }
	}
}
