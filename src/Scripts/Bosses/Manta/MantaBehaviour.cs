/*
 * Drives a boss that cycles through three timed phases registered in attackPatterns: a normal
 * phase with side weapons and bone turrets, a hatch phase that spawns flatfish into a formation,
 * and a tail laser. Melee hits enrage it. Enrage adds a timed fire-rate multiplier to weapon
 * system 2 and starts that weapon. Update ends the enrage once that temporary property is gone.
 * OnSetup subscribes to health updates, and OnDisable removes the subscription and shuts down the
 * weapons, tail mount and formation.
 */
using UnityEngine;
using System.Collections;


public class MantaBehaviour : CenterPieceBehaviour {

	[SerializeField]
	private float			enrageDuration = 5f;

	[SerializeField]
	private float			flatfishSpawnInterval = 1.5f;

	[SerializeField]
	private TrackingWeaponMount tailMount;

	[SerializeField]
	private GameObject flatfishPrefab;

	private Animator		animator;
	private MovementPulse	movementPulse;
	private BoneTurret[]	trackingTurrets;
	private Formation		formation;


	protected override void Awake()
	{
		base.Awake();

		// Index 2 here is TailLaser, and Enrage checks CurrentPatternIndex == 2, so reordering
		// this array changes which phase gets the smaller enrage multiplier.
		attackPatterns = new CenterpiecePhase[] {
			new CenterpiecePhase( Normal, 4f, 0, PhaseRequirement.EnragedOrCalm ),
			new CenterpiecePhase( OpenHatchAndSpawnFlatfish, 10f, 0, PhaseRequirement.EnragedOrCalm ),
			new CenterpiecePhase( TailLaser, 8f, 0, PhaseRequirement.EnragedOrCalm ),
		};

		formation = GetComponent<Formation>();

		animator = GetComponentInChildren<Animator>();
	}

	protected override void HandleOnHealthUpdate( float healthPercentage, Damage damage )
	{
		// Only melee damage enrages, and a zero or negative enrageDuration turns enraging off.
		if( damage.Type == DamageType.Melee && enrageDuration > 0 )
			Enrage();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Undoes what OnSetup and the phases started, including the health subscription, so a
		// reused object does not get the handler added twice.
		tailMount.FiringEnabled = false;
		movementPulse = null;
		weaponManager.StopAllWeaponSystems();
		GetComponent<EnemyHealthManager>().OnHealthUpdate -= HandleOnHealthUpdate;
		formation.ClearFormation();
	}

	protected override void OnSetup()
	{
		// The turret and weapon start-up runs only while firstSetup is set; Normal clears that
		// flag on its first run, so later setups skip this block.
		if( firstSetup ) {
			tailMount.FiringEnabled = false;

			trackingTurrets = GetComponentsInChildren<BoneTurret>();

			foreach( BoneTurret bt in trackingTurrets ) {
				bt.enabled = true;
				bt.Setup();
			}

			weaponManager.StartWeaponSystem( 0 );
			weaponManager.StartWeaponSystem( 1 );
		}

		base.OnSetup();

		GetComponent<EnemyHealthManager>().OnHealthUpdate += HandleOnHealthUpdate;
	}

	protected override void HandleOnDying( EnemyHealthManager sender, PlayerType killer )
	{
		base.HandleOnDying( sender, killer );

		// Stops the enrage weapon and silences the turrets and tail so nothing keeps firing while
		// the boss dies.
		weaponManager.StopWeaponSystem( 2 );

		foreach( BoneTurret bt in trackingTurrets ) {
			bt.enabled = false;
		}

		tailMount.FiringEnabled = false;
	}

	protected override void Update()
	{
		if( isActive == false ) return;
		
		// Enrage is tied to the temporary FireRateMultiplier on weapon system 2: once that
		// property has expired, the boss leaves enrage here.
		if( enraged && weaponManager.weaponSystems[2].weaponData.HasProperty( "FireRateMultiplier" ) == false )
			ResetEnrage();

		base.Update();

		movementManager.Move(0, 0);
	}

	protected override void Enrage()
	{
		base.Enrage();

		// During TailLaser (index 2) the boost is 1.2x, otherwise 2x; e.g. a melee hit in the
		// hatch phase doubles weapon 2's fire rate for enrageDuration, 5 s by default.
		float fireRateMultiplier = CurrentPatternIndex == 2 ? 1.2f : 2.0f;

		weaponManager.weaponSystems[2].weaponData.AddTemporaryProperty( weaponManager, "FireRateMultiplier", fireRateMultiplier, enrageDuration );

		// Starts weapon 2 only if it is idle, so repeated melee hits do not restart it.
		if( weaponManager.weaponSystems[2].IsFiring == false )
			weaponManager.StartWeaponSystem( 2 );
	}

	protected override void ResetEnrage()
	{
		base.ResetEnrage();

		if( weaponManager.weaponSystems[2].IsFiring )
			weaponManager.StopWeaponSystem( 2 );
	}

	protected IEnumerator Normal( float duration ) {

		// The wave manager runs only for this phase; it is switched off again after the wait, and
		// TailLaser also switches it off.
		WaveManager.enabled = true;

		if( firstSetup ) {
			firstSetup = false;

			// Pitch is reset once, and clearing firstSetup also makes OnSetup skip its first-time
			// start-up later.
			Pivot.Pitch = 0;
		}

		weaponManager.StartWeaponSystem( 0 );
		weaponManager.StartWeaponSystem( 1 );
		
		bossMovementManager.StartStandardMovement( 2.0f );
		movementPulse = null;
		
		// Turrets are re-enabled here because TailLaser disables them.
		foreach( BoneTurret bt in trackingTurrets ) {
			bt.enabled = true;
			bt.Setup();
		}

		yield return new WaitForSeconds( duration );

		WaveManager.enabled = false;
	}

	protected IEnumerator TailLaser( float duration ) {

		// World y at 70% of the viewport height; the tail mount only starts firing from the
		// delegate passed to MoveToAndRotate.
		float yPosition = CameraManager.MainCamera.ViewportToWorldPoint( new Vector3( 0, 0.7f, CameraManager.MainCamera.transform.position.z ) ).y;

		animator.SetBool( "tail_up", true );
		bossMovementManager.StopStandardMovement();
		bossMovementManager.MoveToAndRotate( new Vector2( transform.position.x, yPosition ), 5, 2, true,
			delegate {
				tailMount.FiringEnabled = true;
			} );
		WaveManager.enabled = false;
		weaponManager.StopWeaponSystem( 0 );
		weaponManager.StopWeaponSystem( 1 );
		foreach( BoneTurret bt in trackingTurrets ) bt.enabled = false;

		yield return new WaitForSeconds( duration );

		animator.SetBool( "tail_up", false );
		tailMount.FiringEnabled = false;

		// The return to the warp-in point and the resumed standard movement run from the move's
		// delegate; the coroutine does not wait for them.
		bossMovementManager.MoveToAndRotate( warpManager.WarpInTarget, 0, 2, true, delegate {
			bossMovementManager.StartStandardMovement( 1 );
		} );
	}

	protected IEnumerator OpenHatchAndSpawnFlatfish(float duration) {

		animator.SetBool( "hatch", true );

		// Moves to half of the camera's right bound at warp-in height and waits 2.2 s before
		// spawning.
		float xPosition = CameraManager.CameraBounds.right / 2f;
		bossMovementManager.StopStandardMovement();
		bossMovementManager.MoveToAndRotate( new Vector2( xPosition, warpManager.WarpInTarget.y ), 0, 2, true );
		yield return new WaitForSeconds(2.2f);

		// The spawn count is duration / flatfishSpawnInterval truncated: with the phase's 10 s and
		// the default 1.5 s that is 6 flatfish, one every 1.5 s.
		for ( int i = 0; i < (int)(duration / flatfishSpawnInterval); i++ )
		{
			GameObject flatfish = Singleton<PoolManager>.Instance.Spawn(flatfishPrefab, transform.position);
			FlatfishBehaviour flatfishBehaviour = flatfish.GetComponent<FlatfishBehaviour>();
			// Each pooled flatfish is flagged MantaSpecial, spawned just left of the boss and
			// slotted into this boss's formation, which OnDisable clears.
			flatfishBehaviour.MantaSpecial = true;
			flatfishBehaviour.Spawn(transform.position + Vector3.left, false);
			formation.AssignUnitToClosestSlot( flatfish.GetComponent<FormationUnit>(), false );
			yield return new WaitForSeconds(flatfishSpawnInterval);
		}

		bossMovementManager.MoveToAndRotate( warpManager.WarpInTarget, 0, 2, true, delegate {
			bossMovementManager.StartStandardMovement( 1 );
			animator.SetBool( "hatch", false );
		} );
		// Waits 2 s so the return move can play before the phase ends.
		yield return new WaitForSeconds( 2 );
	}
}
