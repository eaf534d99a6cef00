using UnityEngine;

/// <summary>
/// A pooled beam flash from a point along a direction; its width follows the curve, then it goes back to the pool.
/// </summary>
[RequireComponent(typeof(PoolObject))]
public class BeamVFX : MonoBehaviour
{
	private Transform myTrans;
	private Renderer myRend;
	private Pulse myPulse;
	private float width;

	private void Awake()
	{
		myTrans = transform;
		myRend = GetComponentInChildren<Renderer>();
	}

	private void Update()
	{
		if (myPulse == null)
		{
			return;
		}
		if (myPulse.IsDone)
		{
			myPulse = null;
			myRend.enabled = false;
			PoolManager.Instance.Despawn(gameObject);
			return;
		}
		myTrans.localScale = new Vector3(width * myPulse.Value, width * myPulse.Value, myTrans.localScale.z);
	}

	public void Setup(Vector3 position, Vector3 direction, float duration, AnimationCurve curve, float width, Color primaryColour, Color secondaryColour, int particleCount)
	{
		this.width = width;
		myTrans.position = position;
		myTrans.forward = direction;
		myTrans.localScale = new Vector3(0f, 0f, CameraManager.CameraBounds.divider);
		myRend.material.SetColor("_TintColor", Color.Lerp(primaryColour, secondaryColour, 0.5f));
		myRend.enabled = true;
		myPulse = new Pulse(duration, curve, false);
		if (particleCount > 0)
		{
			VisualManager.EmitSpark(position, secondaryColour, particleCount, width);
		}
	}
}
