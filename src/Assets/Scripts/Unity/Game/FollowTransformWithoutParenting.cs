/*
 * Copies a target's position plus an offset, and optionally its rotation, onto this object without
 * parenting it. This happens in Update or FixedUpdate, chosen by useFixedUpdate. The offset can be
 * captured from the starting layout in Awake or set through SetTarget.
 */
using UnityEngine;

public class FollowTransformWithoutParenting : MonoBehaviour
{
	[SerializeField]
	private Transform followTarget;
	[SerializeField]
	private bool updateRotation;
	[SerializeField]
	private bool updatePositon = true;
	[SerializeField]
	private bool useFixedUpdate = true;
	[SerializeField]
	private bool useInitialPositionOffset;
	[SerializeField]
	private Vector3 positionOffset;
	
	void Awake()
	{
		if (useInitialPositionOffset && followTarget != null)
		{
			positionOffset = transform.position - followTarget.position;
		}
	}
	
	public void SetTarget(Transform target)
	{
		// A zero offset places the object exactly on the target.
		SetTarget(target, Vector3.zero);
	}
	
	public void SetTarget(Transform target, Vector3 offset)
	{
		followTarget = target;
		positionOffset = offset;
	}
	
	void Update()
	{
		// Only one of Update or FixedUpdate calls Follow, and a null target skips both.
		if (useFixedUpdate || followTarget == null)
			return;
			
		Follow();
	}
	
	void FixedUpdate()
	{
		if (!useFixedUpdate || followTarget == null)
			return;
		
		Follow();
	}
	
	void Follow()
	{
		if (updatePositon)
		{
			transform.position = followTarget.position + positionOffset;
		}
		
		if (updateRotation)
		{
			transform.rotation = followTarget.rotation;
		}
	}
}
