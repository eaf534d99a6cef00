/*
 * Moves an enemy along its first movement axis and fires from animation. A coroutine sets the
 * firing trigger each cycle, and OldMolaAnimationManager then calls Fire, which fires one shot and
 * sometimes plays a voice sound.
 */
using UnityEngine;
using System.Collections;

public class OldMolaBehaviour : EnemyBehaviour {

	private Transform			myModel;
	private EngineTrail			myTrail;
	private Quaternion			modelStartRot;
	private Animator			animator;

	[Range(0, 1)]
	[SerializeField]
	private float molaChance;

	protected override void OnSetup()
	{
		// The cycle shortens as the enemy fire-rate option grows: a multiplier of 2 gives 0.1 s.
		StartCoroutine( AIRoutine( 0.2f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier ) );
		myTrail.Reset();
	}

	void Awake() {

		animator		= GetComponentInChildren<Animator>();
		// The model transform is taken from the first child collider.
		myModel			= GetComponentInChildren<Collider>().transform;
		myTrail			= GetComponentInChildren<EngineTrail>();
		modelStartRot	= myModel.localRotation;
	}

	void OnDisable() {

		myModel.localRotation = modelStartRot;
		myTrail.Reset();
	}
	
	void Update() {

		if( isActive == false ) return;

		myModel.forward = new Vector3(0, 0, -1);
		movementManager.Move( 1, 0 );
	}

	private IEnumerator AIRoutine( float cycleDuration ) {

		yield return new WaitForSeconds(cycleDuration / 2f);

		while( true ) {

			Utility.AnimatorTrigger( animator, "firing" );
			yield return new WaitForSeconds( cycleDuration );
		}
	}

	public void Fire() {
		// molaChance is the probability of the voice sound, from 0 to 1.
		if ( Random.value <= molaChance )
			Utility.PlaySoundAt("enemy_mola_voice", myTrans.position);
		Utility.PlaySoundAt("enemy_mola_thrust", myTrans.position);
		weaponManager.weaponSystems[0].FireSingle();
	}
}
