using UnityEngine;

/// <summary>
/// A pooled piece of debris flung by an explosion: it flies, slows, falls and shrinks away over its duration, then despawns.
/// </summary>
public class Debris : MonoBehaviour
{
	private Transform myTrans;
	private MeshFilter meshFilter;
	private Vector3 velocity;
	private float scale;
	private float damping;
	private float gravityMultiplier;
	private Pulse life;
	private bool colourize;
	private Color primaryColour;
	private Color secondaryColour;

	private void Awake()
	{
		myTrans = transform;
		meshFilter = GetComponentInChildren<MeshFilter>();
	}

	public void Spawn(float force, float scale, float damping, float gravityMultiplier, float duration)
	{
		Spawn(Random.onUnitSphere, force, scale, damping, gravityMultiplier, duration);
	}

	public void Spawn(Vector3 direction, float force, float scale, float damping, float gravityMultiplier, float duration)
	{
		velocity = direction.normalized * force;
		this.scale = scale;
		this.damping = damping;
		this.gravityMultiplier = gravityMultiplier;
		life = new Pulse(duration, false);
		colourize = false;
		myTrans.localScale = Vector3.one * scale;
	}

	public void Spawn(Vector3 direction, float force, Color primaryColour, Color secondaryColour, float scale, float damping, float gravityMultiplier, float duration)
	{
		Spawn(direction, force, scale, damping, gravityMultiplier, duration);
		this.primaryColour = primaryColour;
		this.secondaryColour = secondaryColour;
		colourize = true;
		Utility.ColourizeMesh(ref meshFilter, primaryColour);
	}

	private void Update()
	{
		if (life.IsDone)
		{
			PoolManager.Instance.Despawn(gameObject);
			return;
		}
		float t = life.TimeFactor;

		velocity *= 1f - damping;
		velocity += (Vector3)ProjectileManager.ProjectileGravity * gravityMultiplier * Time.deltaTime;
		myTrans.position += velocity * Time.deltaTime;
		myTrans.localScale = Vector3.one * scale * (1f - t);
		if (colourize)
			Utility.ColourizeMesh(ref meshFilter, Color.Lerp(primaryColour, secondaryColour, t));
	}
}
