/*
 * Shows a muzzle flash attached to a weapon point. Setup parents and aims it. DoFlash enables its
 * renderers and starts length and width pulses, which Update feeds into the flash, glow and halo
 * meshes each frame until the length pulse ends and Disable hides them. An optional deviation
 * rolls the flash and adds a movement pulse that steers its facing while it plays.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve lengthCurve;

	[SerializeField]
	private AnimationCurve widthCurve;

	[SerializeField]
	private Mesh[] meshes;

	[SerializeField]
	private Transform halo;

	[SerializeField]
	private MeshFilter glowMeshFilter;

	private Transform myTrans;

	private Pulse lengthPulse;

	private Pulse widthPulse;

	private float duration;

	private Color mainColour;

	private Color glowColour;

	private MeshFilter meshFilter;

	private MeshFilter haloMeshFilter;

	private Vector3 forward;

	private MovementPulse forwardPulse;

	private Renderer[] rends;

	private int meshIndex;

	private float size = 1f;

	private void Awake()
	{
		myTrans = base.transform;
		meshFilter = GetComponent<MeshFilter>();
		haloMeshFilter = halo.GetComponent<MeshFilter>();
		rends = GetComponentsInChildren<Renderer>();
	}

	private void Update()
	{
		if (lengthPulse != null)
		{
			// Disable clears lengthPulse, so Update does nothing until the next DoFlash.
			if (lengthPulse.IsDone)
			{
				Disable();
			}
			else
			{
				UpdateState();
			}
		}
	}

	private void UpdateState()
	{
		SetMesh();
		// The halo grows with the width pulse, six units per unit of pulse value.
		halo.localScale = Vector3.one * 6f * widthPulse.Value;
		if (forwardPulse != null)
		{
			// forwardPulse.Position is used as a direction offset from the flash's own position.
			myTrans.LookAt(myTrans.position + forwardPulse.Position, Vector3.up);
		}
	}

	public void Disable()
	{
		foreach (Renderer renderer in rends)
		{
			renderer.enabled = false;
		}
		lengthPulse = null;
	}

	public void Setup(Transform originTransform, Vector3 offset, int index = 0)
	{
		meshIndex = index;
		myTrans.parent = originTransform;
		// offset is added in world space, and the flash stays parented so it follows the origin
		// afterwards.
		myTrans.position = originTransform.position + offset;
		myTrans.LookAt(myTrans.position + originTransform.forward, Vector3.up);
		// Stored and passed as the second direction of each deviation's movement pulse.
		forward = myTrans.forward;
		Disable();
	}

	public void SetColour(Color primaryColour, Color secondaryColour)
	{
		mainColour = primaryColour;
		glowColour = secondaryColour;
	}

	public void DoFlash(Color primaryColour, Color secondaryColour, float flashSize, float flashDuration, float deviation = 0f)
	{
		foreach (Renderer renderer in rends)
		{
			renderer.enabled = true;
		}
		// One random factor scales both size and duration, so a bigger flash also lasts longer.
		float randomScale = Random.Range(0.95f, 1.05f);
		// flashSize 3 clamps to 2, and a factor of 1.02 makes it 2.04.
		size = Mathf.Clamp(flashSize, 0.5f, 2f) * randomScale;
		myTrans.localScale = Vector3.one * size;
		SetColour(primaryColour, secondaryColour);
		if (deviation > 0f)
		{
			float angle = Utility.GetWeightedRandomValue(1f) * Utility.RandomSign * deviation;
			myTrans.Rotate(Vector3.forward, angle);
			forwardPulse = new MovementPulse(myTrans.forward, forward, flashDuration, Curves.Instance.warpInCurve);
		}
		else
		{
			forwardPulse = null;
		}
		// With the same 1.02 factor, a 0.1 s flash lasts 0.102 s.
		duration = flashDuration * randomScale;
		lengthPulse = new Pulse(duration, lengthCurve);
		widthPulse = new Pulse(duration, widthCurve);
		// Drawn at once so the flash appears on the frame it was fired.
		UpdateState();
	}

	private void SetMesh()
	{
		ProjectileManager.SetMuzzleFlashMesh(ref meshFilter, meshIndex, mainColour, widthPulse.Value, lengthPulse.Value);
		// The glow copy uses the same pulses with an extra 1.2 argument; the halo colour is scaled
		// by the width value, so it dims as the flash narrows.
		ProjectileManager.SetMuzzleFlashMesh(ref glowMeshFilter, meshIndex, glowColour, widthPulse.Value, lengthPulse.Value, 1.2f);
		ProjectileManager.SetQuadMesh(ref haloMeshFilter, glowColour * widthPulse.Value);
	}
}
