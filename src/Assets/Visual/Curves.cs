using UnityEngine;

/// <summary>
/// Shared animation curves, set in the scene.
/// </summary>
public class Curves : Singleton<Curves>
{
	public AnimationCurve attractionCurve;
	public AnimationCurve beamPulseCurve;
	public AnimationCurve bounceCurve;
	public AnimationCurve bumpCurve;
	public AnimationCurve burstCurve;
	public AnimationCurve deathCurve;
	public AnimationCurve defaultPulseCurve;
	public AnimationCurve distanceFalloffCurve;
	public AnimationCurve flameSizeCurve;
	public AnimationCurve grenadeDecelerationCurve;
	public AnimationCurve hitFlashCurve;
	public AnimationCurve impulseCurve;
	public AnimationCurve itemQualityCurve;
	public AnimationCurve kickBackCurve;
	public AnimationCurve largeShakeCurve;
	public AnimationCurve linearFalloffCurve;
	public AnimationCurve linearTransitionCurve;
	public AnimationCurve playerTrailCurve;
	public AnimationCurve pulseRifleCurve;
	public AnimationCurve randomBlinkCurve;
	public AnimationCurve randomShakeCurve;
	public AnimationCurve rocketAccelerationCurve;
	public AnimationCurve roundFalloffCurve;
	public AnimationCurve screenRumbleCurve;
	public AnimationCurve screenShakeCurve;
	public AnimationCurve shortShakeCurve;
	public AnimationCurve smoothTransitionCurve;
	public AnimationCurve steepFalloffCurve;
	public AnimationCurve sunFlickerCurve;
	public AnimationCurve warpInCurve;
	public AnimationCurve zeroSumCurve;
}
