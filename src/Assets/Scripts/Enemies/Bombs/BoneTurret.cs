/*
 * Turns a turret toward the nearest target inside a clamped angle cone, with a capped rate of turn
 * on each physics step. Setup must run first: it finds the parent WeaponManager, targets "Enemy"
 * for player weapons and "Player" otherwise, and records the parent transform. Until then
 * FixedUpdate does nothing. If rotationSlowdownDuration is positive, each shot from the mount
 * starts a pulse whose value scales the turning speed.
 */
using UnityEngine;

public class BoneTurret : MonoBehaviour {
	[SerializeField] private Transform bulletOriginTransform;
	[SerializeField] private Range trackingCone;
	[SerializeField] private float rotationSpeed = 90;
	[SerializeField] private int weaponSystemNumber;
	[SerializeField] private bool kickback;
	[Range(0, 1)] [SerializeField] private float rotationSlowdownDuration;

	private Pulse rotationLimiterPulse;
	private Pulse kickbackPulse;
	private float rotationSpeedMultiplier = 1;
	private Transform myTrans;
	private Transform targetTrans;
	private Transform parentTrans;
	private WeaponManager myManager;
	private Vector3 forwardAxis;
	private string targetTag;
	private Vector3 startPos;
	private Quaternion startRot;

	private void Awake() {
		myTrans = transform;
		if (bulletOriginTransform == null) bulletOriginTransform = myTrans;
		startRot = myTrans.localRotation;
	}

	private void FixedUpdate() {
		if (myManager == null) return;
		// The cone's centre is captured on the first active step, in the parent's local space,
		// from the turret's -right direction. Later turning of the turret therefore does not move
		// it.
		if (forwardAxis == Vector3.zero) {
			forwardAxis = parentTrans.InverseTransformDirection(-myTrans.right);
			startPos = myTrans.localPosition;
		}
		if (kickbackPulse != null) {
			myTrans.localPosition = Vector3.Lerp(startPos, startPos + myTrans.right / 5, kickbackPulse.Value);
			if (kickbackPulse.IsDone) kickbackPulse = null;
		}
		if(rotationLimiterPulse != null) {
			rotationSpeedMultiplier = rotationLimiterPulse.Value;
			if(rotationLimiterPulse.IsDone) rotationLimiterPulse = null;
		}
		UpdateTarget();
		if (targetTrans != null) UpdateFacing(rotationSpeed * rotationSpeedMultiplier * Time.fixedDeltaTime);
	}

	private void UpdateFacing(float angularVelocity) {
		Vector3 localUp = parentTrans.TransformDirection(forwardAxis);
		Vector3 shootDirection = -myTrans.right;
		localUp.z = 0;
		shootDirection.z = 0;
		// The signed 2D angle from the cone centre to the target is clamped into trackingCone and
		// applied about -Z relative to the start rotation. RotateTowards caps each step: at 90
		// degrees per second and a 0.02 s step, that is at most 1.8 degrees.
		float angle = Mathf.Clamp(Utility.Angle2D(localUp, Utility.DirectionVector(myTrans.position, targetTrans.position)), trackingCone.minimum, trackingCone.maximum);
		Quaternion newRotation = Quaternion.RotateTowards(myTrans.rotation, startRot * Quaternion.AngleAxis(angle, Vector3.back), angularVelocity);
		myTrans.rotation = newRotation;
	}

	private void OnDisable() {
		if(rotationSlowdownDuration > 0) {
			bulletOriginTransform.GetComponent<EnemyWeaponMount>().OnFire -= HandleOnFire;
		}
	}

	public void Setup() {
		targetTag = GetTargetTag();
		if (weaponSystemNumber >= myManager.weaponSystems.Length || weaponSystemNumber < 0) Debug.LogError("BoneTurret " + name + " on " + myManager.name + " has an invalid weaponSystemNumber of " + weaponSystemNumber + "!");
		if (rotationSlowdownDuration > 0) {
			bulletOriginTransform.GetComponent<EnemyWeaponMount>().OnFire += HandleOnFire;
		}
		parentTrans = myManager.transform;
		myTrans.localRotation = startRot;
	}

	private void HandleOnFire(EnemyWeaponMount mount) {
		// The slowdown lasts the firing system's cooldown times rotationSlowdownDuration; 0.5 with
		// a 2 s cooldown gives 1 s.
		rotationLimiterPulse = new Pulse(myManager.weaponSystems[mount.WeaponSystemNumber].Cooldown * rotationSlowdownDuration, Curves.Instance.itemQualityCurve, false);
	}

	private void UpdateTarget() {
		targetTrans = ActiveObjectManager.Instance.GetClosestObjectByTagAndAngle(targetTag, myTrans, forwardAxis);
	}

	private string GetTargetTag() {
		if (myManager == null) myManager = GetComponentInParent<WeaponManager>();
		if (myManager.weaponSystems[weaponSystemNumber].weaponData.IsPlayerWeapon) return "Enemy";
		return "Player";
	}
}
