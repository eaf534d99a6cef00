/*
 * Runs a boss with five timed phases in attackPatterns, some only while calm and some only while
 * enraged: wave spawning, a spore swarm, a melee slash, a mouth laser and a charged heal. Health
 * updates drive two side mechanics. First, melee hits in the first two phases fire a three-second
 * vomit weapon. Second, during ChargeHealing, incoming non-heal damage accumulates until it passes
 * 3.5% of max health, which cancels the heal and changes phase. A melee trigger zone deals claw
 * damage on contact, and enrage halves the wave spawn cycle while it lasts.
 */
using UnityEngine;
using System.Collections;

public class HiveQueenBehaviour : CenterPieceBehaviour {

	[SerializeField]
	private	GameObject[]	sporePrefabs;
	[SerializeField]
	private Transform[]		spawnLocations;
	[SerializeField]
	private ModelPivot		laserPivot;
	[SerializeField]
	private TrackingWeaponMount trackingMount;
	[SerializeField]
	private Transform healingVfxParent;
	[SerializeField]
	private Damage clawDamage;
	[SerializeField]
	private Damage slashDamage;

	[SerializeField]
	private float			spawnInterval	= 1.5f;
	[SerializeField]
	private bool oneshotHeal = true;

	private Animator		animator;
	private MovementPulse	movementPulse;
	private BoneTurret[]	trackingTurrets;
	private RaycastHit2D[]	slashHits = new RaycastHit2D[4];
	private EnemyMeleeDestroyer meleeDestroyer;
	private WeaponChargeVFX healingChargeVfx;

	private int damageToCancelHealing;
	private int accumulatedDamage;
	private int timesHealed;
	private bool allowDamageAccumulation;

	protected override void Awake()
	{
		base.Awake();

		// Indices matter: HandleOnHealthUpdate and VomitShot treat index < 2 (Normal, SpawnSwarm)
		// as the phases where vomit shots and the tracking mount are allowed.
		attackPatterns = new CenterpiecePhase[] {
			new CenterpiecePhase( Normal, 10.0f, 0f, PhaseRequirement.Calm ),
			new CenterpiecePhase( SpawnSwarm, 10.0f, 2f, PhaseRequirement.EnragedOrCalm ),
			new CenterpiecePhase( MeleeSlash, 6f, 2f, PhaseRequirement.Enraged ),
			new CenterpiecePhase( MouthLaserFromBelow, 7f, 0f, PhaseRequirement.EnragedOrCalm ),
			new CenterpiecePhase( ChargeHealing, 5f, 2f, PhaseRequirement.Enraged ),
		};

		meleeDestroyer = GetComponentInChildren<EnemyMeleeDestroyer>();

		animator = GetComponentInChildren<Animator>();
		// One charge VFX instance is created per boss and reused by every ChargeHealing run.
		healingChargeVfx = ( Instantiate( Singleton<VisualManager>.Instance.weaponChargeVFXPrefab, myTrans.position, Quaternion.identity ) as GameObject ).GetComponent<WeaponChargeVFX>();
		healingChargeVfx.Setup( healingVfxParent );
	}

	protected override void HandleOnHealthUpdate( float healthPercentage, Damage damage )
	{
		base.HandleOnHealthUpdate( healthPercentage, damage );

		// Melee damage triggers a vomit shot only when the laser (system 2) is idle and the
		// current phase is 0 or 1.
		if( damage.Type == DamageType.Melee && weaponManager.weaponSystems[2].IsFiring == false ) {
			if( CurrentPatternIndex < 2 ) {
				StartCoroutine( VomitShot() );
			}
		}

		// Accumulation is on only from the start of ChargeHealing until it finishes or is
		// cancelled here.
		if( allowDamageAccumulation == false ) return;
		if( damage.Type != DamageType.Healing ) {
			accumulatedDamage += (int)damage.Amount;

			// Example: with AdjustedMaxHealth 10000 the threshold is 350, so 351 damage during the
			// heal cancels it. timesHealed is decremented so a cancelled heal does not shrink
			// later heals, which divide by timesHealed.
			if( accumulatedDamage > damageToCancelHealing ) {
				timesHealed--;
				accumulatedDamage = 0;
				allowDamageAccumulation = false;
				animator.SetTrigger( "trigger_cancelHealing" );
				healingChargeVfx.StopVFX();
				// Passes index 1, SpawnSwarm in attackPatterns, to TriggerPhaseChange.
				TriggerPhaseChange(1, false);
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Removes the subscription added in OnSetup so a reused object does not add the handler
		// twice.
		meleeDestroyer.OnEnemyMeleeZoneTrigger -= HandleOnEnemyMeleeZoneTrigger;
		trackingMount.FiringEnabled = false;
		movementPulse = null;
		weaponManager.StopAllWeaponSystems();
	}

	protected override void OnSetup()
	{
		weaponManager.StartWeaponSystem( 0 );
		trackingMount.FiringEnabled = true;
		meleeDestroyer.OnEnemyMeleeZoneTrigger += HandleOnEnemyMeleeZoneTrigger;

		base.OnSetup();

		// Recomputed on each setup: 3.5% of adjusted max health, rounded, e.g. 10000 gives 350.
		damageToCancelHealing = Mathf.RoundToInt( healthManager.AdjustedMaxHealth * 0.035f );
		allowDamageAccumulation = false;
		timesHealed = 0;
	}

	/// <summary>
	/// Called by the melee zone with the player's body; damage, sound and arc are all placed at the
	/// player's position.
	/// </summary>
	private void HandleOnEnemyMeleeZoneTrigger( Rigidbody2D player ) {
		Vector3 playerPosition = player.transform.position;
		clawDamage.SetPosition( playerPosition );
		Utility.PlaySoundAt( "melee_3_swing", playerPosition );
		PlayerHealthManager.DealDamage( player, clawDamage );
		Singleton<PoolManager>.Instance.Spawn( "Melee Arc", playerPosition ).GetComponent<MeleeArc>().Setup(0.5f, myTrans, Color.white, false );
	}
	
	protected override void HandleOnDying( EnemyHealthManager sender, PlayerType killer )
	{
		animator.SetTrigger( "death" );
		base.HandleOnDying( sender, killer );
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		if( isActive == false ) return;

		base.Update();

		movementManager.Move(0, 0);
	}

	protected override void Enrage()
	{
		base.Enrage();
		// Must stay paired with the doubling in ResetEnrage; e.g. a 6 s cycle becomes 3 s while
		// enraged and 6 s again afterwards.
		WaveManager.SpawnCycleDuration /= 2f;
	}

	protected override void ResetEnrage()
	{
		base.ResetEnrage();
		WaveManager.SpawnCycleDuration *= 2f;
	}

	private IEnumerator VomitShot() {
		// The tracking mount pauses while weapon 1 fires for 3 s.
		trackingMount.FiringEnabled = false;
		weaponManager.StartWeaponSystem( 1 );
		yield return new WaitForSeconds( 3f );
		weaponManager.StopWeaponSystem( 1 );
		// check index again so we can right the next mount if the attack pattern has shifted in the mean time
		if( CurrentPatternIndex < 2 ) {
			trackingMount.FiringEnabled = true;
		}
	}

	protected IEnumerator Normal( float duration ) {

		WaveManager.enabled = true;
		trackingMount.FiringEnabled = true;

		bossMovementManager.StartStandardMovement( 2.0f );
		movementPulse = null;
		
		yield return new WaitForSeconds( duration );
	
		WaveManager.enabled = false;
		trackingMount.FiringEnabled = false;
	}

	protected IEnumerator MouthLaserFromBelow( float duration )
	{
		// A heal cancelled in HandleOnHealthUpdate only sets the cancel trigger, so the healing
		// flag can still be set here.
		if( animator.GetBool( "healing" ) ) {
			animator.SetBool( "healing", false );
		}

		// World y at 40% of the viewport height.
		float yPosition = CameraManager.MainCamera.ViewportToWorldPoint( new Vector3( 0, 0.4f, CameraManager.MainCamera.transform.position.z ) ).y;

		weaponManager.StopAllWeaponSystems();
		bossMovementManager.StopStandardMovement();
		bossMovementManager.MoveToAndRotate( new Vector2( transform.position.x, yPosition ), 0, 2, true, delegate {
			animator.SetTrigger( "laserFromBelow" );
		} );

		// The two waits total 3.55 s, which the later wait subtracts from duration: with the
		// phase's 7 s, 3.45 s remain.
		yield return new WaitForSeconds( 2 );
		yield return new WaitForSeconds(1.55f);

		trackingMount.FiringEnabled = true;
		weaponManager.StartWeaponSystem( 2 );

		if( enraged ) {
			weaponManager.StartWeaponSystem( 1 );
		}
		
		// Sweeps the laser pivot to yaw -45 over 2 s; the laser and tracking mount stop in its
		// delegate, and the return move resets yaw to 0.
		laserPivot.AnimateRotation(ModelPivot.Rotation.Yaw, -45, 2.0f,
			delegate {
				trackingMount.FiringEnabled = false;
				weaponManager.StopWeaponSystem(2);
			} );

		yield return new WaitForSeconds( duration - 3.55f );

		if( enraged ) {
			weaponManager.StopWeaponSystem(1);
		}

		bossMovementManager.MoveToAndRotate( warpManager.WarpInTarget, 0, 2, true, delegate {
			bossMovementManager.StartStandardMovement( 1 );
			laserPivot.Yaw = 0;
		} );
	}

	protected IEnumerator MeleeSlash( float duration ) {

		if( animator.GetBool( "healing" ) ) {
			animator.SetBool( "healing", false );
		}
		
		weaponManager.StopAllWeaponSystems();
		bossMovementManager.StopStandardMovement();
		// Faces a random angle within ±15 degrees at the warp-in point and starts the slashing
		// animation from the move's delegate.
		bossMovementManager.MoveToAndRotate( warpManager.WarpInTarget, Random.Range( -15f, 15f ), 2, true, delegate {
			animator.SetBool( "slashing", true );
		} );

		yield return new WaitForSeconds( 4.3f );

		// Slash reach is the camera bounds divider value; dir is forward tipped slightly downward,
		// then normalized.
		float dist = CameraManager.CameraBounds.divider;
		Vector3 dir = ( myTrans.forward - myTrans.up * 0.1f ).normalized;

		VisualManager.DoSlashEffect( myTrans.position + dir * dist, dir, dist * 0.5f, 10f, weapons[1].weapon.GetSecondaryColour(), 0.4f );
		VisualManager.DoDashTrail( myTrans.position, myTrans.position + dir * dist * 0.5f, dir, weapons[1].weapon.GetSecondaryColour(), 20f, 0.4f );
		CameraManager.ScreenShake( myTrans.position, 10f, 0.4f );

		Debug.DrawLine( myTrans.position, myTrans.position + dir * dist, Color.red, 4.0f );

		// CircleCastNonAlloc fills only as many entries as it hits, so clearing keeps hits from an
		// earlier slash from being damaged again; at most 4 hits fit.
		System.Array.Clear( slashHits, 0, slashHits.Length );
		if( Physics2D.CircleCastNonAlloc( myTrans.position, 20, dir, slashHits, dist, Utility.GetBulletLayerMask( 11 ) ) > 0 ) {
			foreach( RaycastHit2D hit in slashHits ) {
				if( hit.collider == null ) continue;
				slashDamage.SetPosition( hit.point );
				PlayerHealthManager.DealDamage( hit.collider.attachedRigidbody.GetComponent<PlayerHealthManager>(), slashDamage );
				// One hit is damaged per fixed update.
				yield return new WaitForFixedUpdate();
			}
		}

		// Subtracts the 4.3 s wind-up plus one fixed step per array slot, whether hit or not; e.g.
		// 6 s with a 0.02 s step gives 6 - 4.3 - 0.08 = 1.62 s.
		yield return new WaitForSeconds( duration - 4.3f - ( slashHits == null ? 0f : slashHits.Length * Time.fixedDeltaTime ) );

		animator.SetBool( "slashing", false );
		bossMovementManager.MoveToAndRotate( warpManager.WarpInTarget, 0, 2, true, delegate {
			bossMovementManager.StartStandardMovement( 1 );
		} );
	}

	protected IEnumerator ChargeHealing( float duration ) {

		accumulatedDamage = 0;
		allowDamageAccumulation = true;

		animator.SetBool( "healing", true );
		healingChargeVfx.DoVFX(duration, Color.green, 128f, 30f, string.Empty );

		timesHealed++;
		// Oneshot mode heals in 5 ticks; otherwise two ticks per second, e.g. 5 s gives 10 ticks.
		int healCount = oneshotHeal ? 5 : Mathf.RoundToInt(duration * 2);
		// Each heal's total shrinks with timesHealed: the first restores AdjustedMaxHealth *
		// EnrageHealthPercentage, the second half of that, the third a third.
		float totalHealAmount = healthManager.AdjustedMaxHealth * EnrageHealthPercentage / timesHealed;
		float singleHealAmount = totalHealAmount / healCount;

		if( !oneshotHeal ) {
			for ( int i = 0; i < healCount; i++ ) {
				HealthManager.Heal( healthManager, singleHealAmount, true );
				VisualManager.DoDirectionalVFX( (Vector3)( (Vector2)myTrans.position + Random.insideUnitCircle * 20f ), Random.insideUnitCircle, Random.value * 5f, Color.green, 6 );
				yield return new WaitForSeconds( duration / healCount );
			}
		}
		else {
			// Oneshot mode waits out the whole charge first, while damage can still cancel it
			// through HandleOnHealthUpdate, then applies the ticks within about 1 s.
			yield return new WaitForSeconds( duration );
			VisualManager.DoOutsideScreenRayVFX( Vector3.down, myTrans, 2f, Curves.Instance.bounceCurve, Singleton<Colours>.Instance.healingColour, Singleton<Colours>.Instance.healingColour / 2f, 40f );
			CameraManager.ScreenShake( myTrans.position, Curves.Instance.largeShakeCurve, 3f, 0.5f );
			VisualManager.DoDirectionalVFX( (Vector3)(Vector2)myTrans.position, Vector3.forward, 12f, Singleton<Colours>.Instance.healingColour, 6, 4f );
			for ( int i = 0; i < healCount; i++ ) {
				HealthManager.Heal( healthManager, singleHealAmount, true );
				VisualManager.DoDirectionalVFX( (Vector3)( (Vector2)myTrans.position + Random.insideUnitCircle * 20f ), Random.insideUnitCircle, Random.value * 5f, Color.green, 6 );
				yield return new WaitForSeconds( 1f / healCount );
			}
		}

		healingChargeVfx.StopVFX();
		animator.SetBool( "healing", false );

		// Accumulation stops once the heal completes.
		accumulatedDamage = 0;
		allowDamageAccumulation = false;
	}

	protected IEnumerator SpawnSwarm( float duration ) {

		if( animator.GetBool( "healing" ) ) {
			animator.SetBool( "healing", false );
		}

		float	startTime			= Time.time;
		float xPosition = CameraManager.CameraBounds.right / 2f;

		bossMovementManager.StopStandardMovement();
		bossMovementManager.MoveToAndRotate( new Vector2( xPosition, warpManager.WarpInTarget.y ), 0.0f, 2.0f, true );

		int		spawnCount			= 0;
		// Waves between repositions: with spawnInterval 1.5, 1.1 / 1.5 truncates to 0 and is
		// clamped to 1, so the boss moves every wave when enraged and every second wave when calm.
		int moduloHelper = Mathf.Max( 1, (int)( 1.1f / spawnInterval ) ) * ( enraged ? 1 : 2 );

		// Each wave spawns one spore per spawn location from a random prefab, pushes it 10 to 20
		// units along the location's forward, then spawns it facing a point on the left camera
		// bound.
		while( Time.time - startTime < duration ) {

			for (int i = 0; i < spawnLocations.Length; i++)
			{
				Vector3 spawnForward = spawnLocations[i].forward;
				OrganicSporeBehaviour spawnedSpore = Singleton<PoolManager>.Instance.Spawn(sporePrefabs[ Random.Range( 0, sporePrefabs.Length)], spawnLocations[i].position).GetComponent<OrganicSporeBehaviour>();

				Vector3 spawnTarget = spawnLocations[i].position + spawnForward * Random.Range(10f, 20f);

				Vector3 lookAt = new Vector3(CameraManager.CameraBounds.left, 0, 0);
				spawnedSpore.movementManager.SetupWaypoint();
				spawnedSpore.isActive = true;
				spawnedSpore.movementManager.MoveToAndRotate(spawnTarget, 0.0f, 0.3f, Curves.Instance.distanceFalloffCurve, true, delegate {
					spawnedSpore.Spawn( lookAt, false );
				} );
			}

			spawnCount++;

			if( spawnCount % moduloHelper == 0 ) {
				// Random viewport point at 25–85% width and 35–75% height, converted to world
				// space; enraged moves take 1 s instead of 2.
				Vector3 randomPosition = new Vector3( Random.Range( 0.25f, 0.85f ), Random.Range( 0.35f, 0.75f ), -CameraManager.MainCamera.transform.position.z );
				randomPosition = CameraManager.MainCamera.ViewportToWorldPoint( randomPosition );
				bossMovementManager.MoveToAndRotate( randomPosition, Random.Range(-45, 45), enraged ? 1f : 2f, true );
			}

			yield return new WaitForSeconds( spawnInterval );
		}

		bossMovementManager.MoveToAndRotate( warpManager.WarpInTarget, 0, 2, true, delegate {
			bossMovementManager.StartStandardMovement( 1 );
		} );
		yield return new WaitForSeconds( 2 );
	}
}
