/*
 * Animates a sun over periods of random length. Each period sweeps the sun light, background
 * light, ambient sky and a prop rim colour through lightGradient, while the sun scrolls its
 * textures, rolls its up vector and faces away from the camera. Near the end of a period it fires
 * a flare flash, a particle burst and a screen shake. A new period length is drawn on enable and
 * at every wrap.
 */
using System;
using UnityEngine;

public class MobileSun : MonoBehaviour
{
	[SerializeField]
	private Gradient lightGradient;

	[SerializeField]
	private float rotationSpeed = 5f;

	[SerializeField]
	private Range periodLengthRange;

	[SerializeField]
	private Vector2 mainTextureScroll;

	[SerializeField]
	private Vector2 detailTextureScroll;

	[SerializeField]
	private Light backgroundLight;

	[SerializeField]
	private AnimationCurve burstShakeCurve;

	[SerializeField]
	private AnimationCurve flareFlashCurve;

	[SerializeField]
	private ParticleSystem fireBurst;

	[SerializeField]
	private Renderer flareOverlay;

	[SerializeField]
	private Material propMaterial;

	private Light sunLight;

	private Material myMat;

	private Material flareMat;

	private Transform myTrans;

	private Transform camTrans;

	private Vector3 up;

	private float periodLength;

	private float timeInPeriod;

	private Pulse flarePulse;

	private void Awake()
	{
		sunLight = GetComponentInChildren<Light>();
		myMat = GetComponent<Renderer>().material;
		flareMat = flareOverlay.material;
		myTrans = base.transform;
		camTrans = CameraManager.MainCamera.transform;
		up = Vector3.up;
	}

	private void OnEnable()
	{
		periodLength = periodLengthRange.RandomValue;
		timeInPeriod = 0f;
		flarePulse = null;
		flareOverlay.enabled = false;
	}

	private void Update()
	{
		float periodProgress = timeInPeriod / periodLength;
		// A flare starts once progress passes 0.95 and no flare is running; with a 40 s period,
		// that is at 38 s. The 2 s flare can run on into the next period.
		if (periodProgress > 0.95f && flarePulse == null)
		{
			flareOverlay.enabled = true;
			flarePulse = new Pulse(2f, flareFlashCurve);
			fireBurst.Emit(32);
			CameraManager.ScreenShake(myTrans.position, burstShakeCurve, 1f, 2f);
		}
		if (flarePulse != null)
		{
			flareMat.SetFloat("_Edge", flarePulse.Value / 2f);
			if (flarePulse.IsDone)
			{
				flareOverlay.enabled = false;
				flarePulse = null;
			}
		}
		Color lightColour = lightGradient.Evaluate(periodProgress);
		sunLight.color = lightColour;
		backgroundLight.color = lightColour;
		RenderSettings.ambientSkyColor = Color.Lerp(lightColour, Color.gray, 0.5f);
		myMat.SetTextureOffset("_MainTex", myMat.GetTextureOffset("_MainTex") + mainTextureScroll * Time.deltaTime);
		myMat.SetTextureOffset("_DetailTex", myMat.GetTextureOffset("_DetailTex") + detailTextureScroll * Time.deltaTime);
		// propMaterial is the referenced material itself, not a per-renderer copy like myMat and
		// flareMat, so every renderer that shares it gets this rim colour.
		propMaterial.SetColor("_RimColor", Color.Lerp(lightColour, Color.yellow, 0.5f));
		// up turns rotationSpeed degrees per second about world forward, which rolls the sun
		// around its view axis.
		up = Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, Vector3.forward) * up;
		// Looks at the camera's position reflected through the sun, so its forward points along
		// the camera-to-sun direction.
		myTrans.LookAt(myTrans.position + (myTrans.position - camTrans.position), up);
		timeInPeriod += Time.deltaTime;
		if (timeInPeriod >= periodLength)
		{
			// Subtracting keeps the overshoot, so the next period starts slightly in rather than
			// at 0.
			timeInPeriod -= periodLength;
			periodLength = periodLengthRange.RandomValue;
		}
	}
}
