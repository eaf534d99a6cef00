/*
 * Fades a renderer's material over a curve. Fade starts the pulse, and Update writes the pulse
 * value, scaled by FadeToColor and AlphaTarget, into the shader's InvertFactor float and the
 * _TintColor alpha. The last values stay on the material after the pulse ends.
 */
using UnityEngine;

public class GameOverEffect : MonoBehaviour {

	public MeshRenderer MyRenderer;

	public Color TintColor = Color.white;
	public float AlphaTarget = 1f;
	public float FadeToColor = 0.65f;
	public float InvertFactor = 0.8f;

	private Pulse gameOverPulse;

	public AnimationCurve EffectCurve;

	float startTimeStamp;

	public void Fade(float duration)
	{
		gameOverPulse = new Pulse(duration, EffectCurve, false);
	}
	
	void Update()
	{
		if (gameOverPulse != null) {
			MyRenderer.material.SetFloat ("InvertFactor", gameOverPulse.Value * FadeToColor);
			MyRenderer.material.SetColor ("_TintColor", new Color (TintColor.r, TintColor.g, TintColor.b, gameOverPulse.Value * AlphaTarget));
			if (gameOverPulse.IsDone) {
				gameOverPulse = null;
			} 
		}
	}

}
