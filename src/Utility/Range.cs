using UnityEngine;

[System.Serializable]
public struct Range
{
	public float minimum;
	public float maximum;

	public Range(float minimum, float maximum)
	{
		this.minimum = minimum;
		this.maximum = maximum;
	}

	public float length
	{
		get { return maximum - minimum; }
	}

	// Moving the midpoint keeps the length.
	public float midpoint
	{
		get { return (minimum + maximum) / 2f; }
		set
		{
			float halfLength = length / 2f;
			minimum = value - halfLength;
			maximum = value + halfLength;
		}
	}

	public float RandomValue
	{
		get { return Random.Range(minimum, maximum); }
	}

	public float Evaluate(float t)
	{
		return Mathf.Lerp(minimum, maximum, t);
	}

	public bool Contains(float value)
	{
		return value >= minimum && value <= maximum;
	}

	// Scales the length around the midpoint.
	public void Scale(float scale)
	{
		float mid = midpoint;
		float halfLength = length * scale / 2f;
		minimum = mid - halfLength;
		maximum = mid + halfLength;
	}
}
