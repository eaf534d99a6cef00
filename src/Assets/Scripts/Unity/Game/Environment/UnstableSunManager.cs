/*
 * Runs periodic solar flares. A coroutine, started from Update, waits a random time drawn from
 * flareFrequency and then starts a 10-second Pulse. While that pulse exists, Update recolours the
 * overlay mesh in front of the background camera from the gradient and sets camera rumble from the
 * pulse value. When the pulse is done, the overlay is hidden and the pulse cleared so the next
 * flare can begin.
 */
using UnityEngine;
using System.Collections;

public class UnstableSunManager : MonoBehaviour
{
	[SerializeField]
	private Camera backgroundCamera;
	[SerializeField]
	private Gradient flareFlashGradient;
	[SerializeField]
	private AnimationCurve flashCurve;
	[SerializeField]
	private float rumbleAmount;
	[SerializeField]
	private Transform flareOverlay;
	[SerializeField]
	private Range flareFrequency;
	[SerializeField]
	private float flareDistance;
	
	private MeshFilter flareMeshFilter;
	private Renderer flareRenderer;
	
	private Pulse flarePulse;
	private Coroutine flareRoutine;
	
	void Awake()
	{
		flareMeshFilter = flareOverlay.GetComponent<MeshFilter>();
		flareRenderer = flareOverlay.GetComponent<Renderer>();
		
		flareRenderer.enabled = true;
		// The overlay starts black and stays enabled until the first flare ends.
		Utility.SetOverlayMesh(ref flareMeshFilter, backgroundCamera, flareDistance, Color.black);
	}
	
	void Update()
	{
		CheckStartFlareRoutine();
		if (flarePulse != null)
		{
			Utility.SetOverlayMesh(ref flareMeshFilter, backgroundCamera, flareDistance, flareFlashGradient.Evaluate(flarePulse.Value));
			CameraManager.Rumble = flarePulse.Value * rumbleAmount;
			if (flarePulse.IsDone)
			{
				flareRenderer.enabled = false;
				flarePulse = null;
			}
		}
	}
	
	void DoFlare(float duration)
	{
		// A flare that fires while another is running is dropped, not queued.
		if (flarePulse == null)
		{
			flareRenderer.enabled = true;
			flarePulse = new Pulse(duration, flashCurve);
			Utility.PlaySound("UnstableEffect");
		}
	}
	
	void CheckStartFlareRoutine()
	{
		// The stored handle keeps Update from starting a second loop.
		if (flareRoutine == null)
			flareRoutine = StartCoroutine(FlareRoutine());
	}
	
	IEnumerator FlareRoutine()
	{
		while(true)
		{
			yield return new WaitForSeconds(flareFrequency.RandomValue);
			DoFlare(10f);
		}
	}
}
