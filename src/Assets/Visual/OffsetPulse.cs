using UnityEngine;

public class OffsetPulse : Pulse
{
	private Vector3 offset;
	private float size;
	private float endScale;

	// The offset shrinks (or grows) towards offset * endScale over the pulse.
	public OffsetPulse(Vector3 offset, float duration, AnimationCurve curve, float size, float endScale) : base(duration, curve, false)
	{
		this.offset = offset;
		this.size = size;
		this.endScale = endScale;
	}

	public Vector3 Offset
	{
		get { return offset * Mathf.Lerp(1f, endScale, TimeFactor); }
	}

	public float Size
	{
		get { return size; }
	}

	public float Power
	{
		get { return Value; }
	}
}
