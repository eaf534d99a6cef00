/*
 * Tracks a player mech's health and shields, turns incoming hits into shield loss and then health
 * loss, and decides whether a lethal hit kills the player, downs them for a later revive, or sets
 * off a scheduled one-shot revive. Damage drains shields first and carries any remainder into
 * health in the same call. It then restarts the shield regeneration delay and raises the instance
 * ShieldsChanged and HealthChanged events. RegenShields runs as a coroutine started from OnEnable
 * and Revive, and refills shields only while play is running and the delay flag allows it. Several
 * paths call StopAllCoroutines, which also halts regeneration, so Revive starts it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the health and shields of a player.
/// </summary>
[RequireComponent(typeof(PlayerMovementManager))]
public class PlayerHealthManager : HealthManager
{
    /// <summary>
    /// Raised from Die with the PlayerType credited for the kill, right after the static PlayerDied
    /// event.
    /// </summary>
    public delegate void DeathAction( PlayerType killer );
    public event DeathAction OnDeath;

    /// <summary>
    /// doFlash is true for changes from damage, recharge, enable and revive, and false only when
    /// regeneration first reaches full.
    /// </summary>
    public delegate void ShieldAction( PlayerHealthManager healthManager, bool doFlash, ShieldState state );
    public event ShieldAction ShieldsChanged;

    public delegate void HealthAction( PlayerHealthManager healthManager );
    public event HealthAction HealthChanged;

	/// <summary>
	/// Raised after SetupLeeching adds a leecher, and after a leecher's despawn removes it from the
	/// list.
	/// </summary>
	public event HealthAction LeecherAttached;
	public event HealthAction LeecherDetached;

	/// <summary>
	/// A static event triggered when a player has been killed.
	/// </summary>
	public static event System.Action< PlayerHealthManager > PlayerDied = a => { };

	/// <summary>
	/// A static event triggered when a player has been incapacitated.
	/// </summary>
	public static event System.Action< PlayerHealthManager > PlayerIncapacitated = a => { };

	/// <summary>
	/// A static event triggered when a player has been revived.
	/// </summary>
	public static event System.Action< PlayerHealthManager > PlayerRevived = a => { };

	/// <summary>
	/// Base values before the custom option multipliers; MaxHealth and MaxShields scale them, e.g.
	/// an ArmorMultiplier of 1.5 gives 750 health.
	/// </summary>
	public const int baseHealth = 500;
	public const int baseShields = 500;

	/// <summary>
	/// Score added when a player is incapacitated: the Campaign value in Campaign mode, otherwise
	/// the Gauntlet value when AvailablePlayerCount is above zero.
	/// </summary>
	public static int CampaignDeathPenalty = -1000;
	public static int GauntletDeathPenalty = -500;
	/// <summary>
	/// Multiplied by the HitboxRadius option in OnEnable, e.g. an option of 0.5 gives a radius of
	/// 0.6.
	/// </summary>
	private static float originalHitboxRadius = 1.2f;

	/// <summary>
	/// The amount of seconds the player remains incapacitated for in multiplayer Campaign.
	/// </summary>
	public static float IncapacitationDuration = 15f;

	/// <summary>
	/// Whether or not players must mash a button to revive themselves when incapacitated.
	/// </summary>
	public static bool ButtonMashRevive = true;

	public static bool AutomaticRevive;

	/// <summary>
	/// Whether or not the player is immune to collision damage.
	/// </summary>
	private bool immuneToCollisionDamage;

    // The prefab for a player's invulnerability shield.
    [SerializeField]
    private Collider2D invulnerabilityShield;

	[SerializeField]
	private Transform leechAttachmentTransform;

	/// <summary>
	/// Pool objects currently leeching; an entry leaves when its object despawns, and the whole
	/// list is cleared when this component is disabled.
	/// </summary>
	private List< PoolObject > leechers = new List< PoolObject >();

	/// <summary>
	/// The current state of the player's shields.
	/// </summary>
	public ShieldState currentShieldState;

    /// <summary>
    /// Determines the player's shield regeneration speed after it has been reduced.
    /// </summary>
    public float shieldRegenerationRate = 1f;

    /// <summary>
	/// Determines the delay before shields start regenerating after the player has taken damage.
	/// </summary>
	public float shieldRegenerationDelay = 1f;

	/// <summary>
	/// Determines the amount of damage taken when running into an object.
	/// </summary>
	private int CollisionDamage = 100;

	/// <summary>
	/// Handle to the running ShieldRegenCooldown, so that a new hit can cancel the countdown and
	/// restart it.
	/// </summary>
	private Coroutine shieldRegenRoutine;
	private int deathExplosionIndex = 4;
	private GameObject myObj;
	private float currentHealth;
	private float currentShields;
	/// <summary>
	/// Cleared while the post-hit delay runs; RegenShields adds shields only while this is true.
	/// </summary>
	private bool regenerateShields = true;
	private bool isIncapacitated;
	private Coroutine incapacitationRoutine;
	/// <summary>
	/// Health per second restored while reviving, a third of MaxHealth as read in Awake (about 165
	/// at 500 health).
	/// </summary>
	private float reviveSpeed;
	/// <summary>
	/// Set through SetReviveOnIncapacitation; while true, the next lethal hit schedules an
	/// automatic revive after reviveAfterSeconds instead of killing the player.
	/// </summary>
	private bool reviveOnIncapacitation;
	private float reviveAfterSeconds;
	private int reviveCount;
	private Pulse intangibilityPulse;
	private List< Coroutine > revivalRoutines = new List< Coroutine >( 3 );
	private Coroutine invulnerabilityRoutine;
	private PlayerManager privatePlayerManager;

	private Pulse invulnerabilityColorPulse;
	private MeshRenderer invulnerabilityShieldRenderer;
	private PlayerMovementManager movementManager;
	private Color shieldColor;

	private Material[] materials;
	private Renderer[] renderers;

    // Black Bear variables
    /// <summary>
    /// The Black Bear's special melee hitbox.
    /// </summary>
    public Collider2D blackBearMeleeShield;

    /// <summary>
    /// While true, shield damage is scaled by the Black Bear reduction and credited to the special
    /// ability, and hits do not restart the regeneration delay.
    /// </summary>
    private bool blackBearSpecialMelee;
    private Coroutine blackBearShieldMeleeRoutine;

	/// <summary>
	/// Layers whose bodies deal and take collision damage in OnCollisionEnter2D; OnEnable builds it
	/// from the Enemies and CollidingObjects layers.
	/// </summary>
	private int collidableTargetLayerMask;

    /// <summary>
    /// Enables or disabled the immunity to collisions.
    /// </summary>
    /// <param name="state">Whether the object is immune or not.</param>
    public void SetCollisionImmunity( bool state )
    {
        this.immuneToCollisionDamage = state;
    }

	/// <summary>
	/// The current health of the player as a percentage.
	/// </summary>
	public float HealthPercentage
	{
		get
		{
			// Gives 0..1 for health between 0 and MaxHealth, e.g. 250 of 500 gives 0.5.
			return currentHealth / MaxHealth;
		}
	}

	/// <summary>
	/// Overriding hitbox that allows the player's hitbox to change.
	/// </summary>
	public override Collider2D HitBox
	{
		set
		{
			hitBox = value;
		}

		get
		{
			// Caches the first Collider2D on the object when none has been assigned.
			if( hitBox == null )
			{
				hitBox = GetComponent< Collider2D >();
			}
			return hitBox;
		}
	}

	/// <summary>
	/// Accessor for the associated PlayerManager.
	/// </summary>
	public PlayerManager playerManager
	{
		get
		{
			// Looks up the PlayerManager on first access and caches it.
			if( privatePlayerManager == null )
			{
				privatePlayerManager = GetComponent< PlayerManager >();
			}
			return privatePlayerManager;
		}
	}

	protected override bool CheckIsHealthFull()
	{
		// Heal, RegenHealth and revive all clamp health at MaxHealth, so this compares against the
		// cap.
		return currentHealth >= MaxHealth;
	}

	protected override void Awake()
	{
		base.Awake();

		myObj = gameObject;

		invulnerabilityShieldRenderer = invulnerabilityShield.GetComponentInChildren< MeshRenderer >();
		movementManager = GetComponent< PlayerMovementManager >();

		// Read once here and not updated afterwards, even if the ArmorMultiplier option changes
		// later.
		reviveSpeed = MaxHealth * 0.33f;
	}

	public bool IsIncapacitated
	{
		get
		{
			return isIncapacitated;
		}
	}

	public int MaxHealth
	{
		get
		{
			// Read on every access, so a change to the option moves the cap at once; rounding
			// keeps it whole, e.g. 500 × 1.25 = 625.
			return Mathf.RoundToInt( baseHealth * Singleton< OptionsManager >.Instance.CurrentCustomOptions.ArmorMultiplier );
		}
	}

	public int MaxShields
	{
		get
		{
			return Mathf.RoundToInt( baseShields * Singleton< OptionsManager >.Instance.CurrentCustomOptions.ShieldMultiplier );
		}
	}

	public Transform LeechAttachmentTransform
	{
		get
		{
			return leechAttachmentTransform;
		}
	}

	public List< PoolObject > Leechers
	{
		get
		{
			return leechers;
		}
	}

	public float CurrentHealth
	{
		get
		{
			return currentHealth;
		}
	}

	public float CurrentShields
	{
		get
		{
			return currentShields;
		}
	}

    public bool BlackBearSpecialMelee
    {
        set
        {
            blackBearSpecialMelee = value;
            // Enabling doubles the reflection factor and sets a 0.4 self-damage multiplier, which
            // together make Damage credit the special ability with five times the absorbed shield
            // damage. Disabling restores a factor of 0 and a multiplier of 1.
            if( value )
            {
                reflectionFactor = 2f;
                reflectionSelfDamageMultiplier = 0.4f;
                BlocksBeams = true;
            }
            else
            {
                reflectionFactor = 0;
                reflectionSelfDamageMultiplier = 1f;
                BlocksBeams = false;
            }
            // Only an enable stops the previous shield routine before the new one starts.
            if( value && blackBearShieldMeleeRoutine != null )
                StopCoroutine( blackBearShieldMeleeRoutine );
            blackBearShieldMeleeRoutine = StartCoroutine( BlackBearMeleeShieldRoutine( value ) );
        }
        get
        {
            return blackBearSpecialMelee;
        }
    }

    private IEnumerator BlackBearMeleeShieldRoutine( bool enable )
    {
        float startTime = Time.unscaledTime;
        // Grows over one second on enable and fades over a quarter second on disable, timed with
        // unscaled time so the time scale does not stretch it.
        float duration = enable ? 1f : 0.25f;
        Pulse hideShowPulse = new Pulse( duration, Curves.Instance.distanceFalloffCurve, true );
        Renderer renderer = blackBearMeleeShield.GetComponentInChildren< Renderer >();
        Color32 blackBearShieldColor = new Color( 0.686f, 0.88f, 0.39f, 1f );
        // Collider and renderer switch on before the fade-in, so the shield collides from the
        // first frame; on disable they stay on until the fade-out ends.
        if( enable ) // enabling
        {
            blackBearMeleeShield.enabled = true;
            renderer.enabled = true;            
        }
        while( Time.unscaledTime - startTime < duration )
        {
            float colourPulseValue = enable ? hideShowPulse.Value : 1 - hideShowPulse.Value;
            renderer.material.SetColor( "_TintColor", Color.Lerp( Color.clear, blackBearShieldColor, colourPulseValue ) );
            // On enable the scale is Clamp01(2v) × 6.5, so it reaches full size halfway through
            // the pulse. On disable, with v' = 1 − pulse, it is v'² × 6.5, e.g. v' = 0.5 gives
            // about 1.6.
            renderer.transform.localScale = Vector3.one * Mathf.Clamp01( colourPulseValue * ( enable ? 2f : colourPulseValue ) ) * 6.5f;
            yield return new WaitForEndOfFrame();
        }
        if( !enable )
        {
            blackBearMeleeShield.enabled = false;
            renderer.enabled = false;
        }
    }

    private void OnDisable()
	{
		base.OnDisable();

		// Stops the regeneration, incapacitation, revive and invulnerability coroutines, so none
		// of them resume when the object is enabled again.
		StopAllCoroutines();

		revivalRoutines.Clear();
		intangibilityPulse = null;
		leechers.Clear();
		BlocksBeams = false;

		// Removes the static event handlers that OnEnable adds, so a disabled player no longer
		// reacts to them.
		PlayerManager.PlayerInitialized -= HandlePlayerInitialized;
		GameManager.GameStateChanged -= HandleGameStateChanged;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		PlayerManager.PlayerInitialized += HandlePlayerInitialized;
		GameManager.GameStateChanged += HandleGameStateChanged;

        // The Black Bear melee shield starts hidden and without collision until
        // BlackBearSpecialMelee turns it on.
        blackBearMeleeShield.GetComponentInChildren< Renderer >().enabled = false;
        blackBearMeleeShield.enabled = false;

        // Sets up the tint pulse only when the player and mech info already exist; otherwise
        // HandlePlayerInitialized does it.
        if( playerManager.MyPlayer != null && playerManager.MyPlayer.SelectedMech.mechInfo != null )
        {
            invulnerabilityColorPulse = new Pulse( 0.5f, Curves.Instance.warpInCurve );
            shieldColor = Singleton< Colours >.Instance.shieldColour;
            invulnerabilityShieldRenderer.material.SetColor( "_TintColor", shieldColor );
        }
        this.SetCollisionImmunity( false );

		isIncapacitated = false;
		// The hitbox is cast to CircleCollider2D, and its radius is recomputed from the fixed base
		// on each enable, so repeated enables do not compound the option.
		HitBox.enabled = true;
		( hitBox as CircleCollider2D ).radius = originalHitboxRadius * Singleton< OptionsManager >.Instance.CurrentCustomOptions.HitboxRadius;
		collidableTargetLayerMask = ( 1 << LayerMask.NameToLayer( "Enemies" ) );
		// The second layer index is masked to 0..31 before the shift; the two bits are added,
		// which gives their union when the layers differ.
		collidableTargetLayerMask += ( 1 << ( LayerMask.NameToLayer( "CollidingObjects" ) & 31 ) );

		for( int i = 0; i < revivalRoutines.Count; i++ )
		{
			revivalRoutines[ i ] = null;
		}
		revivalRoutines.Clear();

		reviveCount = 0;

		// Health and shields start full on each enable, so a re-enabled player comes back at full
		// strength.
		currentHealth = MaxHealth;
		currentShields = MaxShields;

		// A ShieldMultiplier of 0 gives MaxShields 0 and an Empty state, and the check below then
		// skips regeneration.
		currentShieldState = currentShields == 0 ? ShieldState.Empty : ShieldState.Full;

		if( ShieldsChanged != null )
		{
			ShieldsChanged( this, true, currentShieldState );
		}
		if( HealthChanged != null )
		{
			HealthChanged( this );
		}

		if( Singleton< OptionsManager >.Instance.CurrentCustomOptions.ShieldMultiplier > 0 )
		{
			StartCoroutine( RegenShields() );
		}
	}

	private void HandlePlayerInitialized( PlayerManager pm )
	{
		// Runs for every PlayerInitialized event, whichever PlayerManager is passed, and resets
		// the tint pulse and shield colour.
		invulnerabilityColorPulse = new Pulse( 0.25f, Curves.Instance.warpInCurve );
		shieldColor = Singleton< Colours >.Instance.shieldColour;
		invulnerabilityShieldRenderer.material.SetColor( "_TintColor", shieldColor );
	}

	private void HandleGameStateChanged( GameState newState, GameState oldState )
	{
		// Die after a random amount of time when the game is over.
		if( newState == GameState.GameOverEffect && Singleton< GameManager >.Instance.LevelFailed && isIncapacitated )
		{
			// Only a player who is still incapacitated when the level fails is killed, after a
			// random wait of 0.5 to 3 seconds.
			StartCoroutine( RandomTimedDeath() );
		}
		// Revive after the player has cleared a stage.
		else if( newState == GameState.BetweenStages || newState == GameState.CardShop || newState == GameState.CampaignLevelCleared )
		{
			// Clearing a stage revives a downed player unless the Revive option is NoRevive, and
			// makes the player invulnerable until play resumes.
			if( isIncapacitated && Singleton< OptionsManager >.Instance.CurrentCustomOptions.Revive != ReviveMode.NoRevive )
			{
				Revive();
			}
			IsInvulnerable = true;
		}
		// Remove temporary invulnerability when the game starts if the player just respawned between levels.
		else if( newState == GameState.InGame )
		{
			// Invulnerability set during pre-game or between stages is lifted only when play
			// resumes from one of those states.
			if( oldState == GameState.PreGame || oldState == GameState.BetweenStages )
			{
				IsInvulnerable = false;
				// Dim the colour when the game starts.
				invulnerabilityColorPulse = new Pulse( 0.25f, Curves.Instance.hitFlashCurve );
			}
		}
	}

	private IEnumerator RandomTimedDeath()
	{
		// Kills with PlayerType.Enemy passed as the killer.
		yield return new WaitForSeconds( UnityEngine.Random.Range( 0.5f, 3f ) );
		Die( PlayerType.Enemy );
	}

	private void Update()
	{
		// Each frame, fades the invulnerability shield tint from clear to shieldColor by the pulse
		// value; the pulse's curve decides whether it flashes, fades in or dims.
		if( invulnerabilityColorPulse != null )
		{
			invulnerabilityShieldRenderer.material.SetColor( "_TintColor", Color.Lerp( Color.clear, shieldColor, invulnerabilityColorPulse.Value ) );
		}
	}

	protected override float Damage( Damage damage, bool showDamageNumbers = true )
	{
		// If invulnerable or incapacitated, take no damage.
		if( isInvulnerable || isIncapacitated )
		{
			// The early return also skips the regeneration-delay reset and the lethal-hit checks.
			return 0;
		}

		float shieldDamage = 0;
		float healthDamage = 0;
		float totalDamage = damage.Amount;

		float damageTypeMultiplier;
		// First the per-type multiplier from the base class, then the Gauntlet difficulty, then a
		// 0.1 factor for any origin other than Enemy, so damage from players arrives at a tenth.
		if( damageTypeMultipliers.TryGetValue( damage.Type, out damageTypeMultiplier ) )
		{
			totalDamage *= damageTypeMultiplier;
		}

		if( GameManager.CurrentGameMode == GameMode.Gauntlet )
		{
			totalDamage *= GauntletManager.DifficultyEnemyDamageMultiplier;
		}

		if( damage.Origin != PlayerType.Enemy )
		{
			totalDamage *= 0.1f;
		}

		if( currentShields > 0 )
		{
			// Shields absorb up to their current value; e.g. 200 damage at ShieldMultiplier 1
			// against 150 shields removes 150 and leaves 50 to carry into health in this same
			// call.
			shieldDamage = Mathf.Min( totalDamage * damage.ShieldMultiplier * ( blackBearSpecialMelee ? BlackBearShield.SpecialMeleeDamageReduction : 1f ), currentShields );
			currentShields -= shieldDamage;
			totalDamage -= shieldDamage;
			currentShields = Mathf.Max( currentShields, 0 );
			// A hit on shields sets the state to Other or Empty, never Full; breaking the shields
			// also gives a short controller vibration.
			currentShieldState = currentShields == 0 ? ShieldState.Empty : ShieldState.Other;
			if( currentShieldState == ShieldState.Empty )
				playerManager.inputManager.Vibrate( Curves.Instance.kickBackCurve, 0.25f, true, 1f );
            // Normal shields flash the tint. During the Black Bear melee the absorbed amount is
            // divided by 0.4 and doubled, e.g. 40 absorbed credits 200 to the special ability.
            if( !blackBearSpecialMelee )
                invulnerabilityColorPulse.Restart( Curves.Instance.defaultPulseCurve );
            else
                playerManager.MyPlayer.SelectedMech.specialAbility.AccumulateDamage( shieldDamage / reflectionSelfDamageMultiplier * reflectionFactor );
			Utility.PlaySoundAt( "player_shieldhit", myTrans.position );
			if( ShieldsChanged != null )
			{
				ShieldsChanged( this, true, currentShieldState );
			}
		}

		// Runs only once shields are gone. Health loss is the leftover damage times
		// ArmorMultiplier, rounded up and capped at current health, e.g. 50 leftover at a
		// multiplier of 1 removes 50.
		if( currentShields <= 0 && currentHealth >= 0 )
		{
			healthDamage = Mathf.CeilToInt( Mathf.Min( totalDamage * damage.ArmorMultiplier, currentHealth ) );
			// Vibration strength is read before health drops and goes from 0.5 at full health to 1
			// at zero.
			playerManager.inputManager.Vibrate( Curves.Instance.kickBackCurve, 0.75f, true, Mathf.Lerp( 1f, 0.5f, HealthPercentage ) );
			currentHealth -= healthDamage;
			Utility.PlaySoundAt( "player_hit", myTrans.position );
			if( HealthChanged != null )
			{
				HealthChanged( this );
			}
		}

		// Computed after both pools have been reduced: the leftover damage after shields, capped
		// by the health and shields that remain.
		float totalDamageOut = currentHealth + currentShields < totalDamage ? currentHealth + currentShields : totalDamage;
		if( showDamageNumbers )
		{
			// The number shown is the shield loss plus the health loss, typed Default when health
			// was hit and Shield otherwise.
			VisualizeDamage( damage.Position, shieldDamage + healthDamage, damage.Direction, damage.IsCrit, healthDamage > 0 ? DamageNumber.Type.Default : DamageNumber.Type.Shield );
		}
		// Every hit that gets this far restarts the shield delay, except during the Black Bear
		// melee, where the reset returns early.
		ResetShieldRegenerationDelay();

		// If health is now 0 or lower, player has been killed.
		if( currentHealth <= 0 )
		{
			// A lethal hit takes one of three paths: a pending scheduled revive; incapacitation,
			// when more than one player is present and the Revive option is TemporaryDeath; or
			// knockback and death.
			if( reviveOnIncapacitation )
			{
				// StopAllCoroutines also ends shield regeneration and any invulnerability routine;
				// Revive restarts regeneration.
				StopAllCoroutines();
				StartCoroutine( IncapacitateAndRevive( reviveAfterSeconds ) );

				PlayerIncapacitated( this );
			}
			else if( Singleton< GameManager >.Instance.Info.CurrentPlayerAmount > 1 && Singleton< OptionsManager >.Instance.CurrentCustomOptions.Revive == ReviveMode.TemporaryDeath )
			{
				StopAllCoroutines();
				incapacitationRoutine = StartCoroutine( IncapacitatePlayer( damage.Origin ) );

				PlayerIncapacitated( this );
			}
			else
			{
				// Knockback is started just before Die despawns the object.
				Knockback( damage.Position, 0.2f );
				Die( damage.Origin );
			}
		}

		return totalDamageOut;
    }

	protected override int Heal( float healAmount )
	{
		// Gain is rounded and capped at the missing health, e.g. healing 50 at 480 of 500 adds 20;
		// the return value is the amount actually added.
		int healthHealed = Mathf.RoundToInt( Mathf.Min( MaxHealth - currentHealth, healAmount ) );
		currentHealth += healthHealed;
		if( HealthChanged != null )
		{
			HealthChanged( this );
		}
		return healthHealed;
	}

	private IEnumerator IncapacitatePlayer( PlayerType killer )
	{
		float startTime = Time.time;
		// The disabled hitbox, intangibility and invulnerability keep a downed player out of
		// collisions and make Damage return 0 until Revive clears these flags.
		isIncapacitated = true;
		hitBox.enabled = false;
		isIntangible = true;
		isInvulnerable = true;
		BlocksBeams = false;

		playerManager.inputManager.Vibrate( Curves.Instance.kickBackCurve, 0.75f, true, 0.75f );

		// Apply a score penalty for incapacitating yourself in campaign mode.
		if( GameManager.CurrentGameMode == GameMode.Campaign )
		{
			// The score index is PlayerType minus one.
			Singleton< ScoreManager >.Instance.AddScore( ( int )playerManager.MyPlayer.PlayerType - 1, CampaignDeathPenalty, RoundStats.ScoreOrigin.Death );
		}
		else if( GameManager.AvailablePlayerCount > 0 )
		{
			Singleton< ScoreManager >.Instance.AddScore( ( int )playerManager.MyPlayer.PlayerType - 1, GauntletDeathPenalty, RoundStats.ScoreOrigin.Death );
		}

		// Show damage flash VFX until revived.
		while( isIncapacitated )
		{
			// Flashes yellow directional VFX at random intervals under a second; the loop ends
			// when isIncapacitated turns false, and Revive's StopAllCoroutines also stops it.
			VisualManager.DoDirectionalVFX( myTrans.position, UnityEngine.Random.insideUnitSphere, UnityEngine.Random.value, Color.yellow, 0, string.Empty );
			yield return new WaitForSeconds( UnityEngine.Random.value );
		}
	}

	/// <summary>
	/// Arms a one-shot revive: the next lethal hit downs the player and revives them after
	/// reviveAfter seconds.
	/// </summary>
	public void SetReviveOnIncapacitation( bool revive, float reviveAfter = 0f )
	{
		reviveOnIncapacitation = revive;
		reviveAfterSeconds = reviveAfter;
	}

	private IEnumerator IncapacitateAndRevive( float delay )
	{
		isIncapacitated = true;
		hitBox.enabled = false;
		// Cleared at once, so a lethal hit after this revive follows the normal paths.
		reviveOnIncapacitation = false;

		yield return new WaitForSeconds( delay );

		Revive();
	}

	/// <summary>
	/// Refills health silently each physics step at reviveSpeed per second, then revives; from 0 to
	/// 500 health this takes about three seconds.
	/// </summary>
	private IEnumerator RevivalRoutine()
	{
		// The amount of health restored per second.
		while( currentHealth < MaxHealth )
		{
			RegenHealth( reviveSpeed * Time.fixedDeltaTime, true );
			yield return new WaitForFixedUpdate();
		}

		Revive();
	}

	public bool TryToRevive( float multiplier = 1 )
	{
		// Returns false for a player who is not downed, or who is already dead. Otherwise it adds
		// one physics step of revive health, scaled by multiplier, and returns true. Called once
		// per step at a multiplier of 1, a full refill takes about three seconds.
		if( !isIncapacitated || isDead )
		{
			return false;
		}

		RegenHealth( reviveSpeed * Time.fixedDeltaTime * multiplier, true );

		if( currentHealth >= MaxHealth )
		{
			Revive();
		}

		return true;
	}

	private void Revive()
	{
		// Stops every coroutine, including the incapacitation VFX and timed revives, before shield
		// regeneration starts again.
		StopAllCoroutines();
		if( Singleton< OptionsManager >.Instance.CurrentCustomOptions.ShieldMultiplier > 0 )
		{
			StartCoroutine( RegenShields() );
		}
		incapacitationRoutine = null;
		for( int i = 0; i < revivalRoutines.Count; i++ )
		{
			revivalRoutines[ i ] = null;
		}
		revivalRoutines.Clear();
		isIntangible = false;
		isInvulnerable = false;
		isIncapacitated = false;
		hitBox.enabled = true;

		// Reads the cached field, which the playerManager access in OnEnable has already filled.
		Color playerPrimaryColour = privatePlayerManager.MyPlayer.SelectedMech.mechInfo.primaryColour;
		Color playerSecondaryColour = privatePlayerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour;

		Utility.PlaySound( "blackbear_omnishield" );
		VisualManager.DoOutsideScreenRayVFX( Vector3.down, myTrans, 2f, Curves.Instance.bounceCurve, playerPrimaryColour, playerSecondaryColour, 30 );
		CameraManager.ScreenShake( myTrans.position, Curves.Instance.largeShakeCurve, 8, 0.5f );
		VisualManager.DoDirectionalVFX( ( Vector2 )myTrans.position, Vector3.forward, 12, playerPrimaryColour, DirectionalVFX.RecoveryVFX, 4, string.Empty );

		// Every revive is followed by three seconds of invulnerability.
		Invulnerability( 3f );

		// PlayerRevived listeners run before health is restored; afterwards the player has full
		// health and empty shields, which then regenerate.
		PlayerRevived?.Invoke( this );
		currentHealth = MaxHealth;
		HealthChanged( this );
		currentShields = 0;
		currentShieldState = ShieldState.Empty;
		ShieldsChanged?.Invoke( this, true, currentShieldState );
    }

    private void ResetShieldRegenerationDelay()
	{
		// Returning here keeps shields regenerating while the Black Bear melee is active.
		if( blackBearSpecialMelee )
			return;

		// Stop the delay if it is currently counting down.
		if( shieldRegenRoutine != null )
		{
			StopCoroutine( shieldRegenRoutine );
			shieldRegenRoutine = null;
		}
		// Do not start the count down if the gameobject is inactive.
		if( !gameObject.activeInHierarchy )
		{
			// Unity cannot start a coroutine on an inactive object, so the countdown is not
			// started.
			return;
		}

		// Scaled by the mech's ShieldRegen ReverseMultiplier, e.g. a delay of 1 with a reverse
		// multiplier of 0.8 waits 0.8 seconds.
		float regenDelay = shieldRegenerationDelay * playerManager.MyPlayer.SelectedMech.Stats[ ( int )MechStat.ShieldRegen ].ReverseMultiplier;
		shieldRegenRoutine = StartCoroutine( ShieldRegenCooldown( regenDelay ) );
	}

	/// <summary>
	/// Holds regenerateShields false for the delay; if a new hit stops it early, the flag stays
	/// false until the replacement countdown ends.
	/// </summary>
	private IEnumerator ShieldRegenCooldown( float delay )
	{
		regenerateShields = false;
		yield return new WaitForSeconds( delay );
		regenerateShields = true;
	}

	private IEnumerator RegenShields()
	{
		regenerateShields = true;
		// Loops until the game reaches GameOver; shields grow only in InGame, with no dialogue
		// showing and a player assigned.
		while( Singleton< GameManager >.Instance.CurrentGameState != GameState.GameOver )
		{
			if( regenerateShields && Singleton< GameManager >.Instance.CurrentGameState == GameState.InGame && !DialogueBox.IsVisible && playerManager.MyPlayer != null )
			{
				// Time the amount of shields the player is regenerating by the player's shield regen rate.
				float regenAmount = shieldRegenerationRate * playerManager.MyPlayer.SelectedMech.Stats[ ( int )MechStat.ShieldRegen ].Multiplier * Time.deltaTime;

				// Increment shield amount and clamp.
				currentShields = Mathf.Clamp( currentShields + regenAmount, 0, MaxShields );

				// Update shield UI on shields changed.
				if( currentShields < MaxShields )
				{
					// Below the cap, ShieldsChanged fires every frame with doFlash true; on
					// reaching the cap it fires once with doFlash false, and later frames at full
					// send nothing.
					currentShieldState = ShieldState.Other;
					if( ShieldsChanged != null )
					{
						ShieldsChanged( this, true, currentShieldState );
					}
				}
				else if( currentShieldState != ShieldState.Full )
				{
					currentShieldState = ShieldState.Full;
					if( ShieldsChanged != null )
					{
						ShieldsChanged( this, false, currentShieldState );
					}
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Compares the raw Amount, before the multipliers that Damage applies, with health plus
	/// shields; e.g. 300 health and 200 shields make any hit of 500 or more lethal.
	/// </summary>
	public override bool IsDamageLethal( Damage damage )
	{
		if( currentHealth + currentShields <= damage.Amount )
		{
			return true;
		}
		return false;
	}

	private void Die( PlayerType killer )
	{
		// The isDead guard makes repeat calls do nothing; the order is the static PlayerDied
		// event, then OnDeath, then sound, explosion, pool despawn and screen shake.
		if( !isDead )
		{
			isDead = true;
			playerManager.inputManager.Vibrate( Curves.Instance.kickBackCurve, 1, true, 1 );

			PlayerDied?.Invoke( this );
			OnDeath?.Invoke( killer );

			Utility.PlaySoundAt( "player_death", transform.position );
			VisualManager.DoExplosion( myTrans.position, 1f, deathExplosionIndex );
			Singleton< PoolManager >.Instance.Despawn( myObj );
			CameraManager.ScreenShake( Vector3.zero, 5, 0.3f );
		}
	}

	public void RegenHealth( float amount = 0, bool silent = false )
	{
		// An amount of 0 means a full refill. The result is clamped to 0..MaxHealth, so a negative
		// amount drains health but never below 0, and silent suppresses HealthChanged.
		amount = amount == 0 ? MaxHealth : amount;
		currentHealth = Mathf.Clamp( currentHealth + amount, 0, MaxHealth );
		if( HealthChanged != null && !silent )
		{
			HealthChanged( this );
		}
	}

	public void RechargeShields( int amount = 0 )
	{
		// Same rules for shields; the state becomes Full at the cap and Other otherwise, even when
		// the result is 0.
		amount = amount == 0 ? MaxShields : amount;
		currentShields = Mathf.Clamp( currentShields + amount, 0, MaxShields );
		currentShieldState = currentShields == MaxShields ? ShieldState.Full : ShieldState.Other;
		if( ShieldsChanged != null )
		{
			ShieldsChanged( this, true, currentShieldState );
		}
	}

	public void Intangibility( float duration = 1f )
	{
		// Only replaces the intangibility pulse with one of the given length on the burst curve.
		intangibilityPulse = new Pulse( duration, Curves.Instance.burstCurve );
	}

	public void Invulnerability( float duration = 1f )
	{
		// A duration of 0 makes the player invulnerable with no timer, until
		// RemoveInvulnerability. Any other duration blocks beams, switches shieldColor to the
		// Black Bear melee shield colour and runs InvulnerabilityRoutine.
		if( duration == 0f )
		{
			isInvulnerable = true;
			invulnerabilityShield.enabled = true;
		}
		else
		{
			BlocksBeams = true;
			shieldColor = new Color( 0.686f, 0.88f, 0.39f, 1f );
			invulnerabilityColorPulse.Restart( Curves.Instance.warpInCurve );
			invulnerabilityRoutine = StartCoroutine( InvulnerabilityRoutine( duration ) );
		}
	}

	public void RemoveInvulnerability()
	{
		// Stops a running timer before clearing the flags, so a manual removal does not leave the
		// routine to call this again later.
		if( invulnerabilityRoutine != null )
		{
			StopCoroutine( invulnerabilityRoutine );
		}

		BlocksBeams = false;
		isInvulnerable = false;
		invulnerabilityShield.enabled = false;
		invulnerabilityRoutine = null;
		shieldColor = Singleton< Colours >.Instance.shieldColour;
		// Restores the default shield colour and dims the tint with the hit-flash curve.
		invulnerabilityColorPulse.Restart( Curves.Instance.hitFlashCurve );
	}

	private IEnumerator InvulnerabilityRoutine( float duration )
	{
		isInvulnerable = true;
		invulnerabilityShield.enabled = true;
		Utility.PlaySoundAt( "blackbear_bubble", myTrans.position );
		// For a duration at least as long as the end-sound offset, the end sound plays that many
		// seconds before expiry; a shorter one just waits out the duration with no end sound.
		if( duration >= BlackBearShield.shieldEndSoundOffset )
		{
			yield return new WaitForSeconds( duration - BlackBearShield.shieldEndSoundOffset );
			Utility.PlaySoundAt( "blackbear_bubble_end", myTrans.position );
			yield return new WaitForSeconds( BlackBearShield.shieldEndSoundOffset );
		}
		else
		{
			yield return new WaitForSeconds( duration );
		}
		RemoveInvulnerability();
	}

	public void SetupLeeching( OrganicSporeBehaviour osb, Collider2D colliderToIgnore )
	{
		PoolObject po = osb.GetComponent<PoolObject>();
		leechers.Add( po );
		// The despawn handler later removes the leecher from the list; the leecher's collider is
		// also set to ignore both shield colliders.
		po.ObjectDespawned += HandleLeecherDespawned;

		// Ignore any internal collisions.
		Physics2D.IgnoreCollision( colliderToIgnore, blackBearMeleeShield );
		Physics2D.IgnoreCollision( colliderToIgnore, invulnerabilityShield );

		if( LeecherAttached != null )
		{
			LeecherAttached( this );
		}
	}

	private void HandleLeecherDespawned( PoolObject poolObject )
	{
		// Unsubscribing first stops a reused pool object from calling back into this player.
		poolObject.ObjectDespawned -= HandleLeecherDespawned;
		leechers.Remove( poolObject );
		if( LeecherDetached != null )
		{
			LeecherDetached( this );
		}
	}

	/// <summary>
	/// Knocks the player back while touching indestructible targets.
	/// </summary>
	private void OnCollisionStay2D( Collision2D collision )
	{
		// Intangible players skip all collision handling.
		if( isIntangible )
		{
			return;
		}

		// Always process knockback.
		if( Utility.IsTargetIndestructible( myBody, collision.rigidbody, Utility.GetValidTargetTags( "Player", Singleton< OptionsManager >.Instance.CurrentCustomOptions.FriendlyFire ) ) )
		{
			// While contact lasts, each physics step knocks the player away from the other body's
			// centre; the FriendlyFire option is passed in when the valid target tags are built.
			Knockback( collision.rigidbody.position, 0.2f );
		}
	}

	private void OnCollisionEnter2D( Collision2D collision )
	{
		if( isIntangible )
		{
			return;
		}

		// Uses the collider's attached body, so hits on child colliders count.
		Rigidbody2D otherRb = collision.collider.attachedRigidbody;

		// If the other object is valid cause impact damage.
		if( Utility.IsTargetValid( myBody, otherRb, collidableTargetLayerMask ) )
		{
		    // Both sides take the same CollisionDamage. The player takes it as Enemy-origin
		    // General damage unless invulnerable or collision-immune. An enemy health manager
		    // takes it as Impact damage from this player, whatever those flags are.
		    if( !isInvulnerable && !immuneToCollisionDamage )
				HealthManager.DealDamage( this, new Damage( CollisionDamage, PlayerType.Enemy, DamageType.General, false, collision.contacts[ 0 ].point ) );

			EnemyHealthManager healthManager = collision.gameObject.GetComponent< EnemyHealthManager >();
			if( healthManager != null && playerManager.MyPlayer != null )
			{
		        HealthManager.DealDamage( healthManager, new Damage( CollisionDamage, playerManager.MyPlayer.PlayerType, DamageType.Impact, false, healthManager.transform.position ) );
			}

			// Knockback happens only from enemies flagged CausesKnockBacks, away from the first
			// contact point.
			if( healthManager != null && healthManager.CausesKnockBacks )
			{
				Knockback( collision.contacts[ 0 ].point, 0.2f );
			}
		}
	}

	/// <summary>
	/// Returns the center point of the object that was collided with or the impact location depending on the proximity of the contact.
	/// </summary>
	/// <param name="collision">The 2D collision object.</param>
	private Vector3 GetKnockbackOriginPoint( Collision2D collision )
	{
		// Returns the other body's centre when this player's position lies inside that collider's
		// bounds, otherwise the first contact point.
		if( collision.collider.bounds.Contains( myTrans.position ) )
		{
			return collision.rigidbody.position;
		}

		return collision.contacts[ 0 ].point;
	}

	/// <summary>
	/// Knocks back the player's mech in a specified direction from a point of origin and duration.
	/// </summary>
	/// <param name="knockbackOrigin">The location from which the direction of the knock back originates.</param>
	/// <param name="duration">The duration of the knock back.</param>
	public void Knockback( Vector3 knockbackOrigin, float duration = 0.2f )
	{
		// Pushes along the direction from the origin to the player, doubled, for the given
		// duration, e.g. 0.2 seconds after collisions and lethal hits.
		movementManager.Knockback( Utility.DirectionVector2D( knockbackOrigin, myTrans.position ) * 2f, duration );
    }

    /// <summary>
    /// Other means partly filled; Damage, RegenShields and RechargeShields choose between the three
    /// states.
    /// </summary>
    public enum ShieldState
    {
        Full,
        Empty,
        Other
    }
}
