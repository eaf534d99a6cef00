/*
 * Drives one player's loadout preview camera from their controller: the right stick orbits a pivot
 * (lookAtTargets[0]) and the triggers zoom, each held as a 0..1 value that is interpolated between
 * extremes computed once in Awake. Scripted moves to fixed poses for each selection step run as
 * coroutines that can lock stick and trigger input while they play. The camera is switched on and
 * off through the menu-changed event, so it is only active on the loadout menu. LateUpdate aims
 * the camera at the current look-at target, blending from the previous one for a quarter second
 * after a switch. SetController attaches or detaches a player and shows or hides the mech meshes.
 */
using UnityEngine;

using System.Collections;
public class LoadoutPlayerController : MonoBehaviour {
	[SerializeField] Camera camera;

	[SerializeField] Transform actualLookAtTarget;

	[SerializeField] Transform[] lookAtTargets;
	[SerializeField] Range rotationXLimits;
	[SerializeField] Range rotationYLimits;
	[SerializeField] float zoomSpeed = 0.5f;
	[SerializeField] float rotationXSpeed = 0.5f;
	[SerializeField] float rotationYSpeed = 0.5f;
	[SerializeField] Animator canvasAnimator;

	/// <summary>
	/// Null until SetController receives a player; all stick and trigger reads are skipped while it
	/// is null.
	/// </summary>
	InControl.InputDevice input;


	Player player;

	/// <summary>
	/// Normalized 0..1 positions between the extreme poses, clamped every frame.
	/// </summary>
	float zoomValue;
	float rotationXValue;
	float rotationYValue;

	/// <summary>
	/// Eases zoom speed in after each trigger press or release; created on first loadout entry or
	/// first trigger change.
	/// </summary>
	Pulse zoomAccPulse;
	Pulse lookAtTargetSwitchPulse;

	float originalLightIntensity;
	float originalSideLightIntensity;
	Vector3 lookAtOriginalPosition;
	Quaternion originalRotation;

	Quaternion rotationXExtremeRight;
	Quaternion rotationXExtremeLeft;
	Quaternion rotationYExtremeTop;
	Quaternion rotationYExtremeBottom;
	Vector3 zoomExtremeNear;
	Vector3 zoomExtremeFar;

	Vector3 lookAtExtreme;

	public Player MyPlayer {
		get { return player; }
		set { player = value; }
	}

	int currentLookAtTarget;
	int previousLookAtTarget;

	/// <summary>
	/// While true, stick and trigger input is ignored, but values still clamp and apply every
	/// frame.
	/// </summary>
	bool lockInput;

	public int index;

	void Awake() {
		originalRotation = lookAtTargets[0].localRotation;
		// The pivot's zoom path runs from 2 units below its authored position to 2 units above it,
		// since lookAtExtreme adds 4 up.
		lookAtOriginalPosition = lookAtTargets[0].localPosition + Vector3.down * 2f;
		// Must come after the two lines above, because SetLimits reads lookAtOriginalPosition and
		// the pivot's up axis.
		SetLimits();
	}

	void OnDisable() {
		// Pairs with the subscription in OnEnable so a disabled controller is not called on menu
		// changes.
		NewMenuManager.MenuChanged -= HandleMenuChanged;
	}
	void OnEnable() {
		NewMenuManager.MenuChanged += HandleMenuChanged;
	}

	void HandleMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to) {
		if (to == NewMenuManager.Menu.Loadout) {
			if (zoomAccPulse == null)
				zoomAccPulse = new Pulse(0.25f, Curves.Instance.warpInCurve);
			camera.gameObject.SetActive(true);
			// Locks input while easing to the mech-view pose, then releases it.
			RotateAndZoomTo(PlayerBox.SelectionState.MechSelection, true, true);
		}
		else {
			camera.gameObject.SetActive(false);
		}
	}

	void Update() {

		UpdateRotations();
		UpdateZoom();

	}

	void LateUpdate() {
		if (lookAtTargetSwitchPulse != null) {
			// Blends between the world positions of the previous and current targets, then drops
			// the pulse once done so later frames track the target directly.
			Vector3 lookPos = Vector3.Lerp(lookAtTargets[previousLookAtTarget].position, lookAtTargets[currentLookAtTarget].position, lookAtTargetSwitchPulse.Value);
			camera.transform.LookAt(lookPos);
			actualLookAtTarget.position = lookPos;
			if (lookAtTargetSwitchPulse.IsDone)
				lookAtTargetSwitchPulse = null;
		}
		else {
			camera.transform.LookAt(lookAtTargets[currentLookAtTarget]);
			actualLookAtTarget.position = lookAtTargets[currentLookAtTarget].position;
		}
	}

	void UpdateRotations() {
		if (!lockInput && input != null) {
			// Axes inside the 0.2 dead zone are ignored; e.g. X = 0.5 with speed 0.5 moves
			// rotationXValue by 0.25 per second.
			float X = input.RightStick.X;
			float Y = input.RightStick.Y;
			if (Mathf.Abs(X) > 0.2f)
				rotationXValue += rotationXSpeed * X * Time.deltaTime;
			if (Mathf.Abs(input.RightStick.Y) > 0.2f)
				rotationYValue += rotationYSpeed * Y * Time.deltaTime;
		}

		rotationXValue = Mathf.Clamp(rotationXValue, 0f, 1f);
		rotationYValue = Mathf.Clamp(rotationYValue, 0f, 1f);
		// Combines the interpolated horizontal and vertical rotations into the pivot's local
		// rotation.
		lookAtTargets[0].localRotation = Quaternion.Lerp(rotationXExtremeLeft, rotationXExtremeRight, rotationXValue) * Quaternion.Lerp(rotationYExtremeTop, rotationYExtremeBottom, rotationYValue);
	}

	void UpdateZoom() {

		if (!lockInput && input != null) {
			// The acceleration pulse restarts on every press or release, so zoom speed ramps up
			// along the curve again each time the trigger changes.
			if (input.RightTrigger.WasPressed || input.RightTrigger.WasReleased) {
				if (zoomAccPulse == null)
					zoomAccPulse = new Pulse(0.25f, Curves.Instance.warpInCurve);
				zoomAccPulse.Restart();
			}

			// The right trigger zooms in and takes priority over the left trigger, which zooms
			// out.
			if (input.RightTrigger.IsPressed) {
				zoomValue += zoomSpeed * Time.deltaTime * zoomAccPulse.Value;
			}
			else if (input.LeftTrigger.IsPressed) {
				zoomValue -= zoomSpeed * Time.deltaTime * zoomAccPulse.Value;
			}

			zoomValue = Mathf.Clamp(zoomValue, 0f, 1f);
		}

		// zoomValue 0 puts the camera at zoomExtremeFar, 11 local units forward of its authored
		// spot, and 1 at the authored spot; the starting 0.33 gives 11 − 3.63 = 7.37 units
		// forward.
		camera.transform.localPosition = Vector3.Lerp(zoomExtremeFar, zoomExtremeNear, zoomValue);
		lookAtTargets[0].localPosition = Vector3.Lerp(lookAtOriginalPosition, lookAtExtreme, zoomValue);
		actualLookAtTarget.position = lookAtTargets[0].position;
	}

	void SetLimits() {
		// Horizontal extremes rotate about the pivot's up vector as it is at Awake; vertical
		// extremes rotate about Vector3.left.
		rotationXExtremeLeft = Quaternion.AngleAxis(rotationXLimits.minimum, lookAtTargets[0].up);
		rotationXExtremeRight = Quaternion.AngleAxis(rotationXLimits.maximum, lookAtTargets[0].up);
		// Both rotation values start at 0.5, midway between their limits.
		rotationXValue = 0.5f;

		rotationYExtremeBottom = Quaternion.AngleAxis(rotationYLimits.minimum, Vector3.left);
		rotationYExtremeTop = Quaternion.AngleAxis(rotationYLimits.maximum, Vector3.left);
		rotationYValue = 0.5f;

		// Read before the camera is moved below, so the authored camera position becomes the near
		// extreme.
		zoomExtremeNear = camera.transform.localPosition;
		zoomExtremeFar = camera.transform.localPosition + (Vector3.forward * 11);
		zoomValue = 0.33f;
		lookAtExtreme = lookAtOriginalPosition + Vector3.up * 4f;


		// Applies the starting pose at once instead of waiting for the first Update.
		camera.transform.localPosition = Vector3.Lerp(zoomExtremeFar, zoomExtremeNear, zoomValue);
		lookAtTargets[0].localPosition = Vector3.Lerp(lookAtOriginalPosition, lookAtExtreme, zoomValue);
		lookAtTargets[0].localRotation = Quaternion.Lerp(rotationXExtremeLeft, rotationXExtremeRight, rotationXValue) * Quaternion.Lerp(rotationYExtremeTop, rotationYExtremeBottom, rotationYValue);
	}

	public void SetLookAtTarget(LookAtTarget target) {
		// Keeps the old target so LateUpdate can blend from it over 0.25 s.
		previousLookAtTarget = currentLookAtTarget;
		currentLookAtTarget = (int)target;
		lookAtTargetSwitchPulse = new Pulse(0.25f, Curves.Instance.smoothTransitionCurve);
	}

	/// <summary>
	/// Eases the three values from their current levels to the targets over duration seconds,
	/// locking input meanwhile only when lockInput is true; earlier runs are not stopped.
	/// </summary>
	IEnumerator RotateAndZoomTo(float rotationXTarget, float rotationYTarget, float zoomTarget, float duration = 0.5f, bool lockInput = false, bool releaseInputAfterDone = true) {
		float startRotXValue = rotationXValue;
		float startRotYValue = rotationYValue;
		float startZoom = zoomValue;
		Pulse pulse = new Pulse(duration, Curves.Instance.smoothTransitionCurve);
		this.lockInput = lockInput;
		while (!pulse.IsDone) {
			// Waits for the end of the frame first, so each new value is applied by the next
			// frame's Update.
			yield return new WaitForEndOfFrame();
			rotationXValue = Mathf.Lerp(startRotXValue, rotationXTarget, pulse.Value);
			rotationYValue = Mathf.Lerp(startRotYValue, rotationYTarget, pulse.Value);
			zoomValue = Mathf.Lerp(startZoom, zoomTarget, pulse.Value);
		}

		// With releaseInputAfterDone false, input stays locked until a later call unlocks it.
		if (releaseInputAfterDone)
			this.lockInput = false;
	}

	/// <summary>
	/// Maps each selection step to fixed targets; e.g. PrimarySelection eases to X 0, Y 0.65, zoom
	/// 0.9 in 0.3 s. Any other state starts nothing.
	/// </summary>
	public void RotateAndZoomTo(PlayerBox.SelectionState state, bool lockInput = true, bool releaseInputAfterDone = true) {
		switch (state) {
			case PlayerBox.SelectionState.MechSelection:
				StartCoroutine(RotateAndZoomTo(0.5f, 0.9f, 0f, 0.3f, lockInput, releaseInputAfterDone));
				break;
			case PlayerBox.SelectionState.PrimarySelection:
				StartCoroutine(RotateAndZoomTo(0f, 0.65f, 0.9f, 0.3f, lockInput, releaseInputAfterDone));
				break;
			case PlayerBox.SelectionState.SecondarySelection:
				StartCoroutine(RotateAndZoomTo(0.3f, 0.95f, 0.9f, 0.3f, lockInput, releaseInputAfterDone));
				break;
			case PlayerBox.SelectionState.ReadyToGo:
				StartCoroutine(RotateAndZoomTo(0f, 1, 0.2f, 0.2f, lockInput, releaseInputAfterDone));
				break;
		}
	}

	public void SetController(Player player) {
		this.player = player;
		// A null player detaches the controller: input is cleared, the mech meshes are hidden and
		// the canvas flag is reset.
		if (this.player != null) {
			input = this.player.PlayerInputSettings.Controller;

			SetMechRenderer(true);
			canvasAnimator.SetBool("playerjoined", true);
		}
		else {
			input = null;
			SetMechRenderer(false);
			canvasAnimator.SetBool("playerjoined", false);
		}
	}

	void SetMechRenderer(bool state) {
		SkinnedMeshRenderer[] myRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < myRenderers.Length; i++)
			myRenderers[i].enabled = state;
	}

	/// <summary>
	/// Values index lookAtTargets, so that array's order must match: Mech at 0, PrimaryTip at 1,
	/// SecondaryTip at 2.
	/// </summary>
	public enum LookAtTarget {
		Mech,
		PrimaryTip,
		SecondaryTip
	}
}
