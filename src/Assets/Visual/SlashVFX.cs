using UnityEngine;

/// <summary>
/// A pooled slash streak: drawn along the direction with the given tail and width, fading over its duration.
/// </summary>
[RequireComponent(typeof(PoolObject))]
public class SlashVFX : MonoBehaviour
{
	private Transform myTrans;
	private Renderer myRend;
	private Pulse myPulse;
	private Color colour;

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
		myRend.material.SetColor("_TintColor", Color.Lerp(Color.clear, colour, myPulse.Value));
	}

	public void Setup(Vector3 direction, float tailLength, float width, Color colour, float duration)
	{
		this.colour = colour;
		myTrans.forward = direction;
		myTrans.localScale = new Vector3(width, width, tailLength);
		myRend.material.SetColor("_TintColor", colour);
		myRend.enabled = true;
		myPulse = new Pulse(duration, false);
	}
}
