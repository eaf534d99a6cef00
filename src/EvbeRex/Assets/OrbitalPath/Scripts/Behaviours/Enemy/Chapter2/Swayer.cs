using UnityEngine;

/// <summary>
/// Sways its transform back and forth around its resting rotation while enabled.
/// </summary>
public class Swayer : MonoBehaviour
{
	[SerializeField]
	Vector3 axis = Vector3.forward;
	[SerializeField]
	float angle = 15.0f;
	[SerializeField]
	float period = 2.0f;

	Quaternion restRotation;
	float startTime;

	void Awake()
	{
		restRotation = transform.localRotation;
	}

	void OnEnable()
	{
		startTime = Time.time;
	}

	void OnDisable()
	{
		transform.localRotation = restRotation;
	}

	void Update()
	{
		float sway = Utility.TimeSine(period, -startTime) * angle;
		transform.localRotation = restRotation * Quaternion.AngleAxis(sway, axis);
	}
}
