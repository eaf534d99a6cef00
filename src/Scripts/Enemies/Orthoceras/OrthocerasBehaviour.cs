/*
 * Fires in bursts driven by FiringRoutine: three shots at the base cycle, then three at one sixth
 * of it, repeating. Fire only sets the animator trigger. The second movement input follows the
 * animator's xMovement value.
 */
using UnityEngine;
using System.Collections;

public class OrthocerasBehaviour : EnemyBehaviour {
	
	private Transform			myModel;
	private Quaternion			modelStartRot;
	private Animator			animator;

	protected override void OnSetup()
	{
		// Base cycle 0.5 s divided by the enemy fire-rate option.
		StartCoroutine( FiringRoutine( 0.5f / Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier ) );
	}

	void Awake() {

		animator		= GetComponentInChildren<Animator>();
		myModel			= GetComponentInChildren<Collider>().transform;
		myModel.forward = new Vector3(-1, 0, 0);
		modelStartRot	= myModel.localRotation;
	}

	void OnDisable() {

		myModel.localRotation = modelStartRot;
		// Clears the formation on this object when disabled.
		GetComponent<Formation>().ClearFormation();
	}
	
	void Update() {

		if( isActive == false ) return;

		movementManager.Move( 0, animator.GetFloat("xMovement") / 4f );
	}

	/// <summary>
	/// With multiplier 1: first shot after 0.25 s, then shots 0.5 s apart until three have fired,
	/// then three shots about 0.083 s apart, and so on.
	/// </summary>
	private IEnumerator FiringRoutine( float cycleDuration ) {

		int		phaseTwoCounter		= 0;
		bool	phaseTwo			= false;

		yield return new WaitForSeconds(cycleDuration / 2f);

		while( true ) {

			if( phaseTwo == false ) {
				Fire();
				if( ++phaseTwoCounter == 3 ) {
					phaseTwo = true;
					phaseTwoCounter = 0;
				}

				yield return new WaitForSeconds( cycleDuration );
			}
			else {
				Fire();
				if( ++phaseTwoCounter == 3 ) {
					phaseTwo = false;
					phaseTwoCounter = 0;
				}

				yield return new WaitForSeconds( cycleDuration / 6 );
			}
		}
	}

	public void Fire() {
		Utility.AnimatorTrigger( animator, "firing" );
	}
}
