using UnityEngine;

public class DirectionalPulse : Pulse
{
	private Vector3 direction;

	public DirectionalPulse(Vector3 direction, float duration, AnimationCurve curve) : base(duration, curve)
	{
		this.direction = direction;
	}

	public float FloatValue
	{
		get { return base.Value; }
	}

	public new Vector3 Value
	{
		get { return direction * base.Value; }
	}
}
