/*
 * Centerpiece boss that holds still while two timed phases move it through its waypoint. The lunge
 * fires once at its midpoint. The roll sweeps toward the top or bottom of the screen with a weapon
 * running. Setup hands the third weapon system to a child melee trigger. Enraging scales
 * projectile speed, fire rate and damage on its body, and resetting the enrage clears those
 * properties.
 */
using UnityEngine;
using System.Collections;

public class MolaBehaviour : CenterPieceBehaviour {
	#region fields

	[SerializeField]
	private AnimationCurve lungeCurve;
	[SerializeField]
	private AnimationCurve rollCurve;

	[SerializeField]
	private float rotationAngle;
	[SerializeField]
	private AnimationCurve rotationCurve;

	[SerializeField]
	private float lungePhaseLength = 1.5f;

	[SerializeField]
	private float rollPhaseLength = 5f;

	[SerializeField]
	private float enrageProjectileSpeedMultiplier = 1.5f;

	[SerializeField]
	private float enrageFireRateMultiplier = 1.5f;

	[SerializeField]
	private float enrageDamageMultiplier = 1.5f;

	[SerializeField]
	private string molaSoundName = "enemy_mola_voice";

	private Animator anim;

	private float rotationDirection = -1f;

	private bool lungePeakReached;
	#endregion

	#region monobehaviours
	protected override void Awake () {
		base.Awake();
		
		// Both phases use their configured lengths and are allowed whether enraged or calm.
		this.attackPatterns = new CenterpiecePhase[] {new CenterpiecePhase(LungePhase, lungePhaseLength, 0f, PhaseRequirement.EnragedOrCalm)
														, new CenterpiecePhase(RollPhase, rollPhaseLength, 0f, PhaseRequirement.EnragedOrCalm)
														};

		anim = GetComponentInChildren<Animator>();
	}
	
	protected override void OnEnable() {
		base.OnEnable();

		Utility.PlaySoundAt(this.molaSoundName, transform.position, 2f);
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable();
	}
	
	protected override void OnSetup() {
		base.OnSetup();

		this.lungePeakReached = false;

		GetComponentInChildren<EnemyMeleeDestroyer>().SetupFiring(weaponManager.weaponSystems[2]);
	}

	protected override void OnSpawn() {
		base.OnSpawn();
		// Objects whose name contains "Baby" get a different health bar title.
		if (gameObject.name.Contains("Baby")) {
			Singleton<HUDManager>.Instance.ChangeHealthBarName("Revenge of the Mola Mola");
		}
	}

	protected override void Update() {
		if (!isActive) {
			return;
		}
		base.Update();

		movementManager.Move(0f, 0f);
	}
	
	protected IEnumerator LungePhase(float duration) {
		float startTime = Time.time;
		float plasmaBurstTime = Time.time;
		
		movementManager.waypoint.MoveTo(warpManager.WarpInTarget + Vector3.left * 20f, duration, lungeCurve, true);
		
		while((Time.time - startTime) < duration) {

			// The flag limits the midpoint actions to once per lunge. Past half the duration, it
			// triggers the torpedo animation, fires the first weapon once and plays the voice. The
			// flag is cleared when the loop ends.
			if (((Time.time - startTime) > duration/2f) && !this.lungePeakReached) {
				anim.SetTrigger("trigger_torpedos");
				weaponManager.weaponSystems[0].FireSingle();
				Utility.PlaySoundAt(this.molaSoundName, transform.position, 2f);
				this.lungePeakReached = true;
			}
			
			yield return new WaitForEndOfFrame();
		}

		this.lungePeakReached = false;
	}

	public void FireTorpedos() {
		weaponManager.weaponSystems [3].FireSingle ();
	}
	
	protected IEnumerator RollPhase(float duration) {
		float startTime = Time.time;
		// The target is 5 units right of the warp-in point, at 85% of the camera top on
		// rotationDirection's side. That value is divided by the warp-in height when the height
		// exceeds 1. With top 10, direction -1 and warp-in y 0, the target y is -8.5.
		movementManager.waypoint.MoveTo(new Vector3(warpManager.WarpInTarget.x + 5f, (rotationDirection*CameraManager.CameraBounds.top)*0.85f / Mathf.Max(1f, Mathf.Abs(warpManager.WarpInTarget.y))), duration, rollCurve, true);
		weaponManager.StartWeaponSystem(1);
		Pivot.Roll = 0f;
		
		// The direction flips after the move target is set. The model roll therefore uses the new
		// sign, and the next roll moves to the other side.
		if  (rotationDirection == -1f) {
			rotationDirection = 1f;
		} else {
			rotationDirection = -1f;
		}
		
		Pivot.AnimateRotation(ModelPivot.Rotation.Roll, rotationDirection*rotationAngle, rotationCurve, duration);
		
		while((Time.time - startTime) < duration) {
			
			yield return new WaitForEndOfFrame();
		}
		weaponManager.StopWeaponSystem(1);
	}

	protected override void Enrage() {
		base.Enrage();
		Debug.Log("MOLA ENRAGE!");
		WeaponManager.ApplyTemporaryWeaponProperty(myBody, "ProjectileSpeedMultiplier", enrageProjectileSpeedMultiplier, 999f);
		WeaponManager.ApplyTemporaryWeaponProperty(myBody, "FireRateMultiplier", enrageFireRateMultiplier, 999f);
		WeaponManager.ApplyTemporaryWeaponProperty(myBody, "DamageMultiplier", enrageDamageMultiplier, 999f);
	}

	protected override void ResetEnrage() {
		WeaponManager.ResetTemporaryWeaponProperties(myBody);
		base.ResetEnrage();
	}
	#endregion
}
