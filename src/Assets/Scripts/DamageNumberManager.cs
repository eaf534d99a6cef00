/*
 * Drives a pooled floating number that shows a hit amount. Setup splits the absolute value into
 * digits and enables one DamageNumber child per digit, with a colour chosen from the hit type and
 * crit flag. It also derives size, mass, damping and launch velocity from the amount, then starts
 * a size pulse and a speed pulse of equal length. Update moves, jitters and scales the object from
 * those pulses each frame. Once the size pulse finishes, Disable hides every digit and returns the
 * object to the pool.
 */
using UnityEngine;

[RequireComponent(typeof(PoolObject))]
public class DamageNumberManager : MonoBehaviour {
	[SerializeField]
	private Mesh[] numberMeshes;
	[SerializeField]
	private AnimationCurve sizeCurve;
	[SerializeField]
	private AnimationCurve speedCurve;
	private Transform myTrans;
	private GameObject myObj;
	private Pulse sizePulse;
	private Pulse speedPulse;
	private Vector3 direction;
	private Vector3 velocity;
	private DamageNumber[] damageNumbers;
	private int currentDamage;
	private int length;
	private float offset;
	private float rotationAmount;
	private float scale;
	private float scaleFactor;
	private float mass;
	private float damping;
	private void Awake() {
		myTrans = transform;
		myObj = gameObject;
		damageNumbers = GetComponentsInChildren<DamageNumber>();
	}
	private void Update() {
		// sizePulse doubles as the active flag; it is null before Setup and after despawn.
		if (sizePulse != null) {
			Vector3 additionalVelocity = Vector3.zero;
			// While the speed curve is above zero, a steady downward and forward pull plus the hit
			// direction accelerates the velocity, scaled by 1/mass, and damping drags it toward
			// zero each frame.
			if (speedPulse.Value > 0f) {
				velocity += (Vector3.down * 25f + Vector3.forward * 2f + direction) / mass * Time.deltaTime;
				velocity = Vector3.Lerp(velocity, Vector3.zero, damping);
				additionalVelocity = velocity;
			}
			myTrans.Translate((new Vector3(0f, 5f, 5f) * speedPulse.Value + additionalVelocity) * Time.deltaTime);
			// Random tilt of up to rotationAmount degrees grows as the speed pulse falls.
			myTrans.eulerAngles = Random.insideUnitSphere * rotationAmount * (1f - speedPulse.Value);
			myTrans.localScale = Vector3.one * scale * sizePulse.Value;
			if (sizePulse.IsDone) {
				sizePulse = null;
				Disable();
			}
		}
	}
	private void Disable() {
		currentDamage = 0;
		foreach (DamageNumber damageNumber in damageNumbers)
			damageNumber.Disable();
		PoolManager.Instance.Despawn(myObj);
	}
	public void Setup(int damage, bool crit = false, DamageNumber.Type damageType = DamageNumber.Type.Default) {
		Setup(damage, Vector3.zero, crit, damageType);
	}
	public void Setup(int damage, Vector3 direction, bool crit = false, DamageNumber.Type damageType = DamageNumber.Type.Default) {
		myTrans.eulerAngles = Vector3.zero;
		currentDamage = Mathf.Abs(damage);
		string damageString = currentDamage.ToString();
		length = damageString.Length;
		// Centres the digits, which sit a third of a unit apart: a three-digit number gets offset
		// 2/6 and positions -0.33, 0 and 0.33.
		offset = (length - 1) / 6f;
		Color colour = Colours.Instance.damageNumberColour;
		switch (damageType) {
			case DamageNumber.Type.Healing:
				colour = Colours.Instance.healingColour;
				break;
			case DamageNumber.Type.ShieldDamage:
				colour = Colours.Instance.shieldColour;
				break;
		}
		// Uses the signed damage, so amounts of 100 or less give 0. For 600, (500/1000)^1.5 ≈
		// 0.354, so mass ≈ 0.515 and the large-option scale ≈ 3 + 2 × 1.354 ≈ 5.71.
		scaleFactor = Mathf.Pow(Mathf.Clamp01((damage - 100) / 1000f), 1.5f);
		mass = 0.25f + scaleFactor * 0.75f;
		rotationAmount = 10f;
		if (OptionsManager.Instance.GlobalPreferences.DamageNumbers == GlobalPrefs.DamageNumberType.Small)
			scale = 2f + 1f * (1f + scaleFactor);
		else
			scale = 3f + 2f * (1f + scaleFactor);
		// Larger hits are shifted further along -Z, by up to one unit.
		myTrans.position += Vector3.back * scaleFactor;
		float secondsToLive = 0.5f;
		if (crit) {
			mass *= 1.5f;
			scale *= 1.25F;
			if (damageType == DamageNumber.Type.Default)
				colour = Colours.Instance.critColour;
			else if (damageType == DamageNumber.Type.ShieldDamage)
				colour = Colours.Instance.shieldCritColour;
			secondsToLive = 0.75f;
			// Rotation was zeroed at the start of Setup, so this local move is 2 units along world
			// -Z.
			myTrans.Translate(-Vector3.forward * 2f);
		}
		damping = 0.01f + mass * 0.02f;
		// Heavier numbers launch slower: the upward part is divided by 1 plus the mass above 0.5,
		// and the overall factor 1 + 1/(4·mass) shrinks as mass grows. The hit direction adds a
		// quarter of its length.
		velocity = (Vector3.up * (1f / (Mathf.Clamp01(mass - 0.5f) + 1f)) + direction / 4f) * (1f + 1f / (mass * 4f)) * 8f;
		this.direction = direction;
		// Children past the digit count are hidden, so a shorter number does not show digits left
		// from an earlier use of this pooled object.
		for (int i = 0; i < damageNumbers.Length; i++) {
			if (i < length)
				damageNumbers[i].Enable(VisualManager.Instance.GetNumberMesh(int.Parse(damageString[i].ToString())), -offset + (i / 3f), colour);
			else
				damageNumbers[i].Disable();
		}
		sizePulse = new Pulse(secondsToLive, sizeCurve, true);
		speedPulse = new Pulse(secondsToLive, speedCurve, true);
	}
}
