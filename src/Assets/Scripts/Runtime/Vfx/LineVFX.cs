/*
 * Draws a pooled beam mesh from an origin to a target transform and rebuilds the mesh every frame
 * from colour, length and width settings. A Spawn overload or SpawnAsRay picks the mode and resets
 * per-use state. Update then follows the ends, rebuilds the mesh through SetMesh, and returns the
 * object to the pool when an end is gone or inactive, a pulse finishes, or a timed despawn fires.
 * StartPulsing and SetWidthMultiplier feed extra width and opacity into SetMesh. OnDisable clears
 * references and coroutines so the next spawn starts clean.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(PoolObject))]
public class LineVFX : MonoBehaviour
{
	/// <summary>
	/// Chooses per-frame behaviour. Permanent and Temporary draw at full width, and Temporary also
	/// despawns on a timer. Pulse scales width by its Pulse value and despawns when the pulse ends.
	/// DirectionalRay does the same but stays anchored a fixed offset back from the target.
	/// </summary>
	private enum Type
	{
		Permanent,
		Temporary,
		Pulse,
		DirectionalRay
	}

	private Type type;

	private Transform originTransform;

	private Transform targetTransform;

	private MeshFilter meshFilter;

	private MeshRenderer meshRenderer;

	private Color primaryColour;

	private Color secondaryColour;

	/// <summary>
	/// Multiplies the origin-to-target distance to get the drawn length, so 0.5 draws a beam that
	/// reaches halfway.
	/// </summary>
	private float lengthFactor;

	private float width;

	private float widthMultiplier;

	/// <summary>
	/// Extra width that PulseRoutine adds to widthMultiplier; it is 0 when not pulsing.
	/// </summary>
	private float widthMulMod;

	private float opacity;

	/// <summary>
	/// Used only by DirectionalRay: the beam start sits this direction times the camera bounds
	/// divider behind the target.
	/// </summary>
	private Vector3 direction;

	/// <summary>
	/// Set only by the pulse and ray spawns; its Value scales width and alpha in SetMesh.
	/// </summary>
	private Pulse myPulse;

	private Coroutine pulseRoutine;

	/// <summary>
	/// Write-only toggle for the renderer, with the same effect as Show or Hide.
	/// </summary>
	public bool IsEnabled
	{
		set
		{
			meshRenderer.enabled = value;
		}
	}

	private void Awake()
	{
		meshFilter = GetComponentInChildren<MeshFilter>();
		meshRenderer = meshFilter.GetComponent<MeshRenderer>();
	}

	private void Update()
	{
		// A null or inactive end sends the beam back to the pool, so a beam never outlives its
		// endpoints.
		if (originTransform == null || !originTransform.gameObject.activeSelf || targetTransform == null || !targetTransform.gameObject.activeSelf)
		{
			Despawn();
			return;
		}
		// originTransform equals this transform only for the position and ray spawns, so this
		// branch is the case where the beam follows a moving origin.
		if (originTransform != transform)
		{
			transform.position = originTransform.position;
			transform.LookAt(targetTransform, Vector3.right);
		}
		else if (type == Type.DirectionalRay)
		{
			// Keeps the start a fixed offset back along direction from the moving target, so the
			// beam's length stays the same while the target moves.
			transform.position = targetTransform.position - direction * CameraManager.CameraBounds.divider;
		}
		else
		{
			// A fixed-position beam only re-aims at the target.
			transform.LookAt(targetTransform, Vector3.right);
		}
		if (type == Type.Pulse || type == Type.DirectionalRay)
		{
			// Width follows the pulse value; once the pulse reports done, it is dropped before
			// despawning.
			SetMesh(myPulse.Value);
			if (myPulse.IsDone)
			{
				myPulse = null;
				Despawn();
			}
		}
		else
		{
			SetMesh();
		}
	}

	/// <summary>
	/// StopAllCoroutines cancels any pending DespawnRoutine or PulseRoutine so they cannot act on
	/// the object's next use.
	/// </summary>
	private void OnDisable()
	{
		myPulse = null;
		StopAllCoroutines();
		originTransform = null;
		targetTransform = null;
	}

	private void SetMesh(float widthScale = 1f)
	{
		float alpha = opacity;
		if (myPulse != null)
		{
			// A pulse value of 0.5 or more leaves alpha untouched; below that, alpha fades in
			// step, e.g. 0.2 gives alpha times 0.4.
			alpha *= Mathf.Clamp01(myPulse.Value * 2f);
		}
		// The primary colour uses twice the alpha, so it stays solid until alpha falls below 0.5,
		// while the secondary fades linearly; alpha 0.3 lerps them from clear by 0.6 and 0.3.
		// Width is width × (widthMultiplier + widthMulMod) × widthScale, e.g. 1 × (1 + 0.2) × 0.5
		// = 0.6.
		ProjectileManager.SetBeamGlowMesh(ref meshFilter, Color.Lerp(Color.clear, primaryColour, Mathf.Clamp01(alpha * 2f)), Color.Lerp(Color.clear, secondaryColour, alpha), Vector3.Distance(transform.position, targetTransform.position) * lengthFactor, width * (widthMultiplier + widthMulMod) * widthScale);
	}

	public void Despawn()
	{
		Singleton<PoolManager>.Instance.Despawn(base.gameObject, false);
	}

	/// <summary>
	/// Permanent beam between two transforms; it lasts until either end is destroyed or
	/// deactivated, or until Despawn is called. Every field is reset because the object is reused
	/// from the pool.
	/// </summary>
	public void Spawn(Transform origin, Transform target, Color primaryColour, Color secondaryColour, float width = 1f, float lengthFactor = 1f)
	{
		type = Type.Permanent;
		this.width = width;
		this.lengthFactor = lengthFactor;
		this.primaryColour = primaryColour;
		this.secondaryColour = secondaryColour;
		originTransform = origin;
		targetTransform = target;
		opacity = 1f;
		widthMultiplier = 1f;
		widthMulMod = 0f;
		base.transform.position = originTransform.position;
		base.transform.LookAt(targetTransform);
		SetMesh();
	}

	/// <summary>
	/// Permanent beam from a fixed world position. originTransform is set to this transform, which
	/// tells Update not to move the start.
	/// </summary>
	public void Spawn(Vector3 position, Transform target, Color primaryColour, Color secondaryColour, float width = 1f, float lengthFactor = 1f)
	{
		type = Type.Permanent;
		this.width = width;
		this.lengthFactor = lengthFactor;
		this.primaryColour = primaryColour;
		this.secondaryColour = secondaryColour;
		originTransform = base.transform;
		targetTransform = target;
		opacity = 1f;
		widthMultiplier = 1f;
		widthMulMod = 0f;
		base.transform.position = position;
		base.transform.LookAt(targetTransform);
		SetMesh();
	}

	/// <summary>
	/// Like the permanent transform overload, but DespawnRoutine also returns the beam after
	/// duration seconds.
	/// </summary>
	public void Spawn(Transform origin, Transform target, float duration, Color primaryColour, Color secondaryColour, float width = 1f, float lengthFactor = 1f)
	{
		type = Type.Temporary;
		this.width = width;
		this.lengthFactor = lengthFactor;
		this.primaryColour = primaryColour;
		this.secondaryColour = secondaryColour;
		originTransform = origin;
		targetTransform = target;
		opacity = 1f;
		widthMultiplier = 1f;
		widthMulMod = 0f;
		base.transform.position = originTransform.position;
		base.transform.LookAt(targetTransform);
		SetMesh();
		StartCoroutine(DespawnRoutine(duration));
	}

	/// <summary>
	/// Fixed-position version of the timed beam.
	/// </summary>
	public void Spawn(Vector3 position, Transform target, float duration, Color primaryColour, Color secondaryColour, float width = 1f, float lengthFactor = 1f)
	{
		type = Type.Temporary;
		this.width = width;
		this.lengthFactor = lengthFactor;
		this.primaryColour = primaryColour;
		this.secondaryColour = secondaryColour;
		originTransform = base.transform;
		targetTransform = target;
		opacity = 1f;
		widthMultiplier = 1f;
		widthMulMod = 0f;
		base.transform.position = position;
		base.transform.LookAt(targetTransform);
		SetMesh();
		StartCoroutine(DespawnRoutine(duration));
	}

	/// <summary>
	/// Pulse beam: width and alpha follow a Pulse built from duration and widthCurve, and Update
	/// despawns the beam when the pulse finishes.
	/// </summary>
	public void Spawn(Transform origin, Transform target, float duration, AnimationCurve widthCurve, Color primaryColour, Color secondaryColour, float width = 1f, float lengthFactor = 1f)
	{
		type = Type.Pulse;
		this.width = width;
		this.lengthFactor = lengthFactor;
		this.primaryColour = primaryColour;
		this.secondaryColour = secondaryColour;
		originTransform = origin;
		targetTransform = target;
		opacity = 1f;
		widthMultiplier = 1f;
		widthMulMod = 0f;
		base.transform.position = originTransform.position;
		base.transform.LookAt(targetTransform);
		myPulse = new Pulse(duration, widthCurve);
		SetMesh();
	}

	/// <summary>
	/// Fixed-position pulse beam; this spawn's pulse is created only after the first SetMesh call.
	/// </summary>
	public void Spawn(Vector3 position, Transform target, float duration, AnimationCurve widthCurve, Color primaryColour, Color secondaryColour, float width = 1f, float lengthFactor = 1f)
	{
		type = Type.Pulse;
		this.width = width;
		this.lengthFactor = lengthFactor;
		this.primaryColour = primaryColour;
		this.secondaryColour = secondaryColour;
		originTransform = base.transform;
		targetTransform = target;
		opacity = 1f;
		widthMultiplier = 1f;
		widthMulMod = 0f;
		base.transform.position = position;
		base.transform.LookAt(targetTransform);
		SetMesh();
		myPulse = new Pulse(duration, widthCurve);
	}

	/// <summary>
	/// Ray form of the pulse beam. The start is placed direction times
	/// CameraManager.CameraBounds.divider back from target and kept there by Update, so direction
	/// sets the beam's angle and, together with the divider, its length.
	/// </summary>
	public void SpawnAsRay(Vector3 direction, Transform target, float duration, AnimationCurve widthCurve, Color primaryColour, Color secondaryColour, float width = 1f, float lengthFactor = 1f)
	{
		type = Type.DirectionalRay;
		this.width = width;
		this.lengthFactor = lengthFactor;
		this.primaryColour = primaryColour;
		this.secondaryColour = secondaryColour;
		this.direction = direction;
		originTransform = base.transform;
		targetTransform = target;
		opacity = 1f;
		widthMultiplier = 1f;
		widthMulMod = 0f;
		base.transform.position = target.position - direction * CameraManager.CameraBounds.divider;
		base.transform.LookAt(targetTransform);
		SetMesh();
		myPulse = new Pulse(duration, widthCurve);
	}

	public void Hide()
	{
		meshRenderer.enabled = false;
	}

	public void Show()
	{
		meshRenderer.enabled = true;
	}

	/// <summary>
	/// Replaces any running PulseRoutine, so repeated calls never stack modulations.
	/// </summary>
	public void StartPulsing(float frequency, float amount, float opacityPulseAmount = 0f)
	{
		if (pulseRoutine != null)
		{
			StopCoroutine(pulseRoutine);
		}
		pulseRoutine = StartCoroutine(PulseRoutine(frequency, amount, opacityPulseAmount));
	}

	/// <summary>
	/// Restores the unmodulated width and full opacity, then stops the routine.
	/// </summary>
	public void StopPulsing()
	{
		widthMulMod = 0f;
		opacity = 1f;
		if (pulseRoutine != null)
		{
			StopCoroutine(pulseRoutine);
			pulseRoutine = null;
		}
	}

	/// <summary>
	/// Base width multiplier; PulseRoutine adds widthMulMod on top of it rather than overwriting
	/// it.
	/// </summary>
	public void SetWidthMultiplier(float widthMultiplier)
	{
		this.widthMultiplier = widthMultiplier;
	}

	/// <summary>
	/// Runs until stopped. Frequency 2 gives a 0.5 s period, and each frame widthMulMod moves
	/// between 0 and amount with the sine value.
	/// </summary>
	private IEnumerator PulseRoutine(float frequency, float amount, float opacityPulseAmount = 0f)
	{
		float period = 1f / frequency;
		while (true)
		{
			widthMulMod = Mathf.Lerp(0f, amount, Utility.TimeSine01(period));
			if (opacityPulseAmount > 0f)
			{
				// For a sine value from 0 to 1, opacity swings between 1 - opacityPulseAmount and
				// 1; 0.4 gives 0.6 to 1. At 0, opacity is left alone.
				opacity = 1f - opacityPulseAmount + Utility.TimeSine01(period) * opacityPulseAmount;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Used by the timed spawns; OnDisable stops it if the beam is despawned earlier.
	/// </summary>
	private IEnumerator DespawnRoutine(float duration)
	{
		yield return new WaitForSeconds(duration);
		Despawn();
	}
}
