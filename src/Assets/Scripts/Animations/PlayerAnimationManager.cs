/*
 * Drives a player's Animator from the rig and health state. While enabled it listens to the static
 * revive and incapacitate events and ignores those raised for other players. For its own player it
 * switches the gun and the "isIncapacitated" animator flag together. The rig, health and player
 * managers are looked up on first use and cached, and Awake caches the Animator and the parent
 * managers. Every frame Update advances gun kickback, and OnAnimatorIK hands inverse kinematics to
 * the rig.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PlayerAnimationManager : MonoBehaviour {
	#region Cached Components
	protected PlayerMovementManager myMovementManager;
	protected WeaponManager myWeaponManager;
	protected PlayerInputManager myInputManager;
	protected Animator myAnimator;
	protected Transform myTrans;
	protected Transform mainTrans;
	#endregion
	
	#region Encapsulated Variables
	/// <summary>
	/// Uses an "as" cast, so this is null when the health manager's hit box is not a
	/// CircleCollider2D.
	/// </summary>
	protected CircleCollider2D hitBox
	{
		get {
			return healthManager.HitBox as CircleCollider2D;
		}
	}

	public bool GunEnabled
	{
		get
		{
			return rigManager.GunEnabled;
		}
		set
		{
			rigManager.GunEnabled = value;
		}
	}

	public bool SwordEnabled
	{
		get
		{
			return rigManager.SwordEnabled;
		}
		set
		{
			rigManager.SwordEnabled = value;
		}
	}
	#endregion
	
	#region Cached Components
	PlayerRigManager privateRigManager;
	protected PlayerRigManager rigManager {
		get {
			if (privateRigManager == null) {
				privateRigManager = GetComponent<PlayerRigManager>();
			}
			return privateRigManager;
		}
	}

	PlayerHealthManager privateHealthManager;
	protected PlayerHealthManager healthManager
	{
		get {
			if (privateHealthManager == null) {
				// Found through the parent PlayerManager, so this depends on that lookup
				// succeeding.
				privateHealthManager = playerManager.GetComponent<PlayerHealthManager>();
			}
			return privateHealthManager;
		}
	}

	CircleCollider2D privateCollider;

	PlayerManager privatePlayerManager;
	protected PlayerManager playerManager
	{
		get
		{
			if (privatePlayerManager == null)
			{
				privatePlayerManager = GetComponentInParent<PlayerManager>();
			}
			return privatePlayerManager;
		}
	}

	#endregion
	
	#region Initialization and Cleanup
	void OnDisable()
	{
		PlayerHealthManager.PlayerRevived -= HandlePlayerRevived;
		PlayerHealthManager.PlayerIncapacitated -= HandlePlayerIncapacitated;
		// Unsubscribes first, then destroys this component unless no GameManager exists or the
		// game is on the title screen.
		if (Singleton<GameManager>.Instance == null || Singleton<GameManager>.Instance.CurrentGameState == GameState.Title) {
			return;
		}
		Destroy (this);
	}

	protected virtual void OnEnable()
	{
		PlayerHealthManager.PlayerRevived += HandlePlayerRevived;
		PlayerHealthManager.PlayerIncapacitated += HandlePlayerIncapacitated;
	}

	void HandlePlayerRevived (PlayerHealthManager phm)
	{
		// The events are static and fire for every player, so only this player's own health
		// manager is acted on.
		if (phm != healthManager)
		{
			return;
		}
		GunEnabled = true;
		myAnimator.SetBool ("isIncapacitated", false);
	}

	void HandlePlayerIncapacitated (PlayerHealthManager phm)
	{
		if (phm != healthManager)
		{
			return;
		}
		GunEnabled = false;
		myAnimator.SetBool ("isIncapacitated", true);
	}

	protected virtual void Awake() {
		myAnimator = GetComponent<Animator>();
		myTrans = transform;
		myMovementManager = GetComponentInParent<PlayerMovementManager>();
		myInputManager = GetComponentInParent<PlayerInputManager>();
		// Stays null when no input manager exists among the parents.
		if (myInputManager != null) {
			mainTrans = myInputManager.transform;
		}
		myWeaponManager = GetComponentInParent<WeaponManager>();
	}
	#endregion
	
	#region Updates
	protected virtual void Update() {
		// Without a rig manager, kickback is skipped, but OnAnimatorIK still calls it.
		if (rigManager != null) {
			rigManager.UpdateGunKickback();
		}
	}

	/// <summary>
	/// The base version has no effect and always reports success, so subclasses override it.
	/// </summary>
	public virtual bool StartSpecialMelee(float x, float y)
	{
		return true;
	}

	public virtual void StopSpecialMelee()
	{

	}

	public void TriggerSpecialAbility() {
		Utility.AnimatorTrigger (myAnimator, "specialability");
	}

	protected virtual void OnAnimatorIK() {
		rigManager.HandleIKs ();
	}
	#endregion
}
