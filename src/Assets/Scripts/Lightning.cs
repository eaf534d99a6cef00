/*
 * Draws a bolt with a LineRenderer from a point just behind the object to an end point set by
 * SetEndPoint. Strike shows the line and starts three pulses of equal length: one fades the colour
 * and drives texture scrolling, one sets the width, and one shakes the texture vertically. Update
 * hides the line when the main pulse ends.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Lightning : MonoBehaviour {
	private LineRenderer myLine;
	private Pulse mainPulse;
	private Pulse sizePulse;
	private Pulse shakePulse;
	private float size = 1f;
	private float duration;
	private Color colour;
	private Material myMat;
	[SerializeField]
	private AnimationCurve sizeCurve;
	private void Awake() {
		myLine = GetComponent<LineRenderer>();
		myMat = myLine.material;
	}
	public void Setup() {
		myLine.enabled = false;
	}
	private void Update() {
		if (mainPulse == null)
			return;
		if (mainPulse.IsDone) {
			mainPulse = null;
			myLine.enabled = false;
		}
		else {
			myLine.SetWidth(sizePulse.Value * size, sizePulse.Value * size);
			myLine.SetColors(colour * mainPulse.Value, colour * mainPulse.Value);
			// Flipping the texture scale's sign every frame mirrors the texture back and forth.
			myMat.mainTextureScale *= -1f;
			// Scrolls faster while the main pulse is high, and offsets the texture vertically by a
			// fiftieth of the shake value.
			myLine.material.mainTextureOffset = new Vector2(myLine.material.mainTextureOffset.x - 10f * mainPulse.Value, shakePulse.Value / 50f);
		}
	}
	public void SetEndPoint(Vector3 point) {
		myLine.SetPosition(1, point);
	}
	public void Strike(Color flashColour, float flashSize, float flashDuration) {
		myLine.enabled = true;
		size = flashSize;
		duration = flashDuration;
		colour = flashColour;
		// The start point sits size/20 back along -Z.
		myLine.SetPosition(0, -Vector3.forward / 20f * size);
		mainPulse = new Pulse(duration, Curves.Instance.beamPulseCurve, false);
		sizePulse = new Pulse(duration, sizeCurve, false);
		shakePulse = new Pulse(duration, Curves.Instance.randomShakeCurve, false);
	}
}
