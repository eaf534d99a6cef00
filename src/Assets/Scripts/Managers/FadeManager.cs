using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Handles the fading in/out of a fullscreen color overlay.
/// </summary>
public class FadeManager : Singleton<FadeManager>
{
    /// <summary>
    /// 0 = fully transparent, 1 = fully black.
    /// </summary>
    public static float foregroundFade;

    /// <summary>
    /// 0 = fully transparent, 1 = fully black.
    /// </summary>
    public static float backgroundFade;

    /// <summary>
    /// Event for toggling the display of player health and lives.
    /// </summary>
    public static event Action<bool> PlayerHUDToggle = (dummy) => { };

    /// <summary>
    /// Should display of player's health and lives be enabled?
    /// </summary>
    public static bool PlayerHUDsEnabled
    {
        get
        {
            // Instance is the singleton from Singleton<FadeManager>, so this static property reads
            // and writes that object's field rather than a static one.
            return Instance.playerHUDsEnabled;
        }
        set
        {
            Instance.playerHUDsEnabled = value;
            // The event starts with an empty handler, so it can be raised without a null check
            // even when nothing has subscribed.
            PlayerHUDToggle(value);
        }
    }

    private float fgPulseFade; // 0 = fully transparent, 1 = fully black.
    private float bgPulseFade; // 0 = fully transparent, 1 = fully black.

    [SerializeField]
    private Renderer fgOverlay;
    [SerializeField]
    private Renderer bgOverlay;

    private MeshFilter fgMeshFilter;
    private MeshFilter bgMeshFilter;
    private List<Pulse> fgPulses;
    private List<Pulse> bgPulses;
    private List<Pulse> rumblePulses;
    private bool playerHUDsEnabled = false;

    private void Awake()
    {
        fgMeshFilter = fgOverlay.GetComponent<MeshFilter>();
        bgMeshFilter = bgOverlay.GetComponent<MeshFilter>();

        // Reset creates the three pulse lists. Update and the flash and rumble methods use them,
        // so they must exist before the first frame or the first pulse.
        Reset();
    }

    private void OnLevelWasLoaded(int level)
    {
        // From the second campaign stage on, a Hyperspace load keeps both overlays fully black and
        // the HUD hidden instead of resetting them.
        if (GameManager.CurrentGameMode == GameMode.Campaign
            && GameManager.Instance.Info.CurrentLevel == GameLevel.Hyperspace
            && CampaignManager.Instance.CurrentCampaign.CurrentStageIndex > 0)
        {
            // Prevent the fading in/out of the overlay.
            FadeManager.Instance.StopAllCoroutines();
            // Any running FadeRoutine is stopped first, so nothing overwrites these values on the
            // next frame.
            FadeManager.foregroundFade = 1f;
            FadeManager.backgroundFade = 1f;

            // Prevent the player seeing their health/lives sprites disappear mid transition.
            FadeManager.PlayerHUDsEnabled = false;
        }
        else
        {
            // Besides the fades, this drops all pending pulses and zeroes the camera rumble.
            Reset();

            // Re-enable the player HUDs.
            FadeManager.PlayerHUDsEnabled = true;
        }
    }

    private void Update()
    {
        UpdatePulseValues();

        if (CameraManager.Instance != null)
        {
            float newRumble = 0;
            // The loop runs backwards so RemoveAt does not shift pulses that have not been visited
            // yet. A finished pulse still adds its last value in the frame it is removed.
            for (int i = rumblePulses.Count - 1; i >= 0; i--)
            {
                newRumble += rumblePulses[i].Value;

                if (rumblePulses[i].IsDone)
                    rumblePulses.RemoveAt(i);
            }

            if (newRumble > 0) CameraManager.Rumble = newRumble;
        }
    }

    // This is called after Update and the last possible time to modify the fade amount without causing a frame delay when the change is visible.
    private void LateUpdate()
    {
        // The base fade and the pulses are summed before clamping, so 0.8 plus a pulse of 0.5
        // gives 1.3, which UpdateOverlay clamps to 1.
        UpdateOverlay(foregroundFade + fgPulseFade, fgOverlay, fgMeshFilter, CameraManager.MainCamera);

        // CameraManager.Instance must still be checked as this call can come after this object is destroyed (during application shutdown).
        if (CameraManager.Instance != null)
        {
            UpdateOverlay(backgroundFade + bgPulseFade, bgOverlay, bgMeshFilter, CameraManager.Instance.BackgroundCamera);
        }
    }

    /// <summary>
    /// Quickly decreases the background and foreground fade amounts by the given amount and then restores them over the given duration.
    /// </summary>
    /// <param name="duration">How long to restore the fade in seconds.</param>
    /// <param name="amount">How much to decrease visibility by.</param>
    public static void DoCombinedFlash(float duration, float amount)
    {
        DoForegroundFlash(duration, amount);
        DoBackgroundFlash(duration, amount);
    }

    /// <summary>
    /// Quickly decreases the background and foreground fade amounts by the given amount and then restores them over the given duration.
    /// </summary>
    /// <param name="fgDuration">How long to restore the foreground's fade in seconds.</param>
    /// <param name="fgAmount">How much to decrease foreground's visibility by.</param>
    /// <param name="bgDuration">How long to restore the background's fade in seconds.</param>
    /// <param name="bgAmount">How much to decrease background's visibility by.</param>
	public static void DoCombinedFlash(float fgDuration, float fgAmount, float bgDuration, float bgAmount)
	{
		DoForegroundFlash(fgDuration, fgAmount);
		DoBackgroundFlash(bgDuration, bgAmount);
	}

    /// <summary>
    /// Adds a rumble pulse to the camera of the given duration, amount and rumbleCurve.
    /// </summary>
    /// <param name="duration">Duration of the pulse.</param>
    /// <param name="amount">Amount of rumble in game units.</param>
    /// <param name="rumbleCurve">The animation curve of the pulse.</param>
    public static void DoCameraRumblePulse(float duration, float amount, AnimationCurve rumbleCurve)
    {
        Instance.rumblePulses.Add(new Pulse(duration, rumbleCurve, amount, false));
    }

    /// <summary>
    /// Quickly increases/decreases the foreground fade amount by the given amount and then restores them over the given duration.
    /// </summary>
    /// <param name="duration">How long to restore the fade in seconds.</param>
    /// <param name="amount">How much to change visibility by.</param>
	public static void DoForegroundFlash(float duration, float amount)
    {
        Instance.fgPulses.Add(new Pulse(duration, Curves.Instance.burstCurve, amount, false));
	}

    /// <summary>
    /// Quickly increases/decreases the background fade amount by the given amount and then restores them over the given duration.
    /// </summary>
    /// <param name="duration">How long to restore the fade in seconds.</param>
    /// <param name="amount">How much to change visibility by.</param>
    public static void DoBackgroundFlash(float duration, float amount)
    {
        Instance.bgPulses.Add(new Pulse(duration, Curves.Instance.burstCurve, amount, false));
    }

    /// <summary>
	/// Sets the fade amounts back to default.
	/// </summary>
    public static void Reset()
    {
        // This stops any FadeRoutine, which would otherwise write the fade back over the zeroed
        // value on its next step.
        Instance.StopAllCoroutines();
        foregroundFade = 0f;
        backgroundFade = 0f;
        Instance.fgPulseFade = 0f;
        Instance.bgPulseFade = 0f;

        // CameraManager.Instance may be null when called during application shutdown.
        if (CameraManager.Instance != null)
        {
            CameraManager.Rumble = 0f;
        }

        // New lists discard unfinished pulses instead of letting them run out.
        Instance. fgPulses = new List<Pulse>();
        Instance. bgPulses = new List<Pulse>();
        Instance. rumblePulses = new List<Pulse>();
    }

    /// <summary>
    /// Updates running pulse values.
    /// </summary>
    private void UpdatePulseValues()
    {
        float newValue = 0;
        for (int i = fgPulses.Count - 1; i >= 0; i--)
        {
            newValue += fgPulses[i].Value;
            if (fgPulses[i].IsDone)
                fgPulses.RemoveAt(i);
        }
        // The sum is rebuilt from zero each frame, so with no pulses the pulse fade drops straight
        // back to 0.
        fgPulseFade = newValue;

        newValue = 0;
        for (int i = bgPulses.Count - 1; i >= 0; i--)
        {
            newValue += bgPulses[i].Value;
            if (bgPulses[i].IsDone)
                bgPulses.RemoveAt(i);
        }
        bgPulseFade = newValue;
    }

    /// <summary>
    /// Enables/Disables and repositions/scales the overlay renderer to the given fade amount.
    /// </summary>
    /// <param name="fade">Fade amount between transparent and black.</param>
    /// <param name="renderer">Renderer for the overlay.</param>
    /// <param name="meshFilter">Mesh filter for the overlay.</param>
    /// <param name="camera">Camera the overlay is placed in front of.</param>
    private void UpdateOverlay(float fade, Renderer renderer, MeshFilter meshFilter, Camera camera)
    {
        // Make sure the camera still exists while the game is shutting down.
        if (camera == null)
        {
            return;
        }

        fade = Mathf.Clamp01(fade);
        if (fade <= 0)
        {
            // Disable the overlay renderer when it is fully transparent (blend mode would render it opaque otherwise).
            if (renderer.enabled)
            {
                renderer.enabled = false;
            }
        }
        else
        {
            // Makes sure the overlay is enabled.
            if (!renderer.enabled)
            {
                renderer.enabled = true;
            }

            // Placing the mesh at 1.1 times the near clip distance keeps it just past the clip
            // plane, for example 0.33 for a plane at 0.3. The fade becomes a grey level, so 0.25
            // gives RGB 0.25.
            Utility.SetOverlayMesh(ref meshFilter, camera, camera.nearClipPlane * 1.1f, Color.Lerp(Color.black, Color.white, fade));
        }
    }

    /// <summary>
    /// Fades the foreground overlay to the target fade amount over a given time
    /// </summary>
    /// <param name="duration">Time over which the transition takes place</param>
    /// <param name="targetValue">Target value after the transition is done</param>
    public static void DoForegroundFade(float duration, float targetValue)
    {
        // Each call starts a separate coroutine. Overlapping fades all write foregroundFade, and
        // whichever runs last in a frame wins.
        FadeManager.Instance.StartCoroutine(FadeManager.Instance.FadeRoutine(duration, Curves.Instance.smoothTransitionCurve, targetValue));
    }

    /// <summary>
    /// Fades the background overlay to the target fade amount over a given time
    /// </summary>
    /// <param name="duration">Time over which the transition takes place</param>
    /// <param name="targetValue">Target value after the transition is done</param>
    public static void DoBackgroundFade(float duration, float targetValue)
    {
        FadeManager.Instance.StartCoroutine(FadeManager.Instance.FadeRoutine(duration, Curves.Instance.smoothTransitionCurve, targetValue, true));
    }

    /// <summary>
    /// Transitions the overlay's opacity over a given time
    /// </summary>
    /// <param name="duration">Time in seconds that the fade should take.</param>
    /// <param name="curve">How the change should behave over time.</param>
    /// <param name="targetValue">The end value of the fade.</param>
    /// <param name="background">Whether or not the background should be the one affected.</param>
    private IEnumerator FadeRoutine(float duration, AnimationCurve curve, float targetValue, bool background = false)
    {
		float remainingTime = duration;
		// The start value is captured once, so changes made to the fade while this runs are
		// overwritten.
		float originvalue = FadeManager.foregroundFade;
		if(background)
			originvalue = FadeManager.backgroundFade;
		
		// The loop always waits at least one frame. Its last pass sees negative remaining time, so
		// progress becomes exactly 1 and the curve's end value is applied.
		while (remainingTime >= 0)
        {
            // The value is written after the frame has rendered, so LateUpdate applies it on the
            // next frame.
            yield return new WaitForEndOfFrame();
            remainingTime -= Time.deltaTime;
			
			// With duration 2 and a 0.5 second frame, remaining time 1.5 gives progress 0.25. A
			// zero or negative duration jumps straight to 1 and avoids dividing by zero.
			float progress = duration > 0 ? 1-Mathf.Max(remainingTime,0)/duration : 1f;
			float fadeAmt = curve.Evaluate(progress);
			// Mathf.Lerp clamps its factor to 0–1, so curve values outside that range do not
			// overshoot the target.
			fadeAmt = Mathf.Lerp(originvalue, targetValue, fadeAmt);
			if(!background)
				FadeManager.foregroundFade = fadeAmt;
			else
				FadeManager.backgroundFade = fadeAmt;
		}
    }
}
