/*
 * Drives a single on-screen health bar for one enemy. SetupHealthBar names the bar, fills it,
 * shows it and subscribes to that enemy's health, dying and despawn events. Each health update
 * sets the fill and restarts a short colour flash, which Update blends from the flash colour back
 * to the normal colour. The bar hides when the game goes to loading, game over, pre-game or
 * between stages, and when the tracked object despawns. Visibility is controlled only through the
 * Animator's "visible" bool.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDManager : Singleton<HUDManager> {

	[SerializeField]
	float flashDuration = 0.2f;

	[SerializeField]
	private Animator healthBar;

	[SerializeField]
	Text centerPieceName;

	[SerializeField]
	Image centerPieceHealthFill;

	[SerializeField]
	Image centerPieceDealtDamageFill;

	[SerializeField]
	Color healthBarColor, healthFlashColor;

	[SerializeField]
	Color damageBarColor, damageFlashColor;

	/// <summary>
	/// Non-null only while a flash is running; Update sets it back to null once the pulse is done.
	/// </summary>
	Pulse flashPulse;
	Pulse damageSlidePulse;

	float damageBarStartingFillAmount;

	float lastUpdateTime;
	EnemyHealthManager healthManager;

	MovementPulse healthBarSlidePulse;

	new void OnDisable() {
		GameManager.GameStateChanged -= new System.Action<GameState, GameState>(HandleGameStateChanged);
	}

	new void OnEnable() {
		GameManager.GameStateChanged += new System.Action<GameState, GameState>(HandleGameStateChanged);
	}

	void HandleGameStateChanged (GameState newState, GameState oldState)
	{
		// Resetting the fill here means the next bar starts full, even if the last enemy was never
		// finished.
		if (newState == GameState.LoadingScene || newState == GameState.GameOver || newState == GameState.PreGame || newState == GameState.BetweenStages) {
			centerPieceHealthFill.fillAmount = 1;
			HideHealthBar();
		}
	}

	public void ChangeHealthBarName(string newName) {
		centerPieceName.text = newName;
	}

	/// <summary>
	/// The enemy must carry a PoolObject component, because the despawn hook is taken from it. The
	/// manager is stored so that HandleOnDying can unsubscribe from it later.
	/// </summary>
	public void SetupHealthBar(EnemyHealthManager healthManager, string name) {
		centerPieceName.text = name;
		centerPieceHealthFill.fillAmount = 1;
		ShowHealthBar();
		healthManager.OnHealthUpdate += new EnemyHealthManager.HealthUpdateAction(UpdateHealthBar);
		healthManager.OnDying += new EnemyHealthManager.DeathAction(HandleOnDying);
		healthManager.GetComponent<PoolObject>().ObjectDespawned += new PoolObject.DespawnAction(HandleObjectDespawned);

		// When the enemy has no death animation, OnDeath is routed to the same cleanup as OnDying.
		if (healthManager.deathAnimationDuration == 0) {
			healthManager.OnDeath += new EnemyHealthManager.DeathAction(HandleOnDying);
		}

		this.healthManager = healthManager;
	}

	public void HideHealthBar() {
		healthBar.SetBool("visible", false);
	}

	public void ShowHealthBar() {
		healthBar.SetBool("visible", true);
	}

	/// <summary>
	/// Unsubscribes itself from that pool object before hiding, so reusing the pooled object does
	/// not hide a later bar.
	/// </summary>
	void HandleObjectDespawned (PoolObject poolObject)
	{
		poolObject.ObjectDespawned -= new PoolObject.DespawnAction(HandleObjectDespawned);
		HideHealthBar();
	}

	/// <summary>
	/// Unhooks from the stored healthManager field, not from sender. Removing a handler that was
	/// never added to an event has no effect.
	/// </summary>
	void HandleOnDying (EnemyHealthManager sender, PlayerType killer)
	{
		healthManager.OnHealthUpdate -= new EnemyHealthManager.HealthUpdateAction(UpdateHealthBar);
		healthManager.OnDying -= new EnemyHealthManager.DeathAction(HandleOnDying);
		healthManager.OnDeath -= new EnemyHealthManager.DeathAction(HandleOnDying);
	}

	/// <summary>
	/// Replacing flashPulse restarts the flash, so quick successive hits keep the bar at the flash
	/// colour.
	/// </summary>
	public void UpdateHealthBar(float healthPercentage, Damage damage) {

		flashPulse = new Pulse(flashDuration, Curves.Instance.distanceFalloffCurve, false);

		centerPieceHealthFill.fillAmount = healthPercentage;
	}
	
	void Update() {
		if (flashPulse != null) {
			// Color.Lerp gives healthFlashColor at Value 0 and healthBarColor at Value 1.
			centerPieceHealthFill.color = Color.Lerp(healthFlashColor, healthBarColor, flashPulse.Value);
			if (flashPulse.IsDone) {
				// The follow-up pulse runs for half the flash duration, 0.1 s with the default of
				// 0.2. Clearing flashPulse stops the colour from updating until the next hit.
				damageSlidePulse = new Pulse(flashDuration/2, Curves.Instance.distanceFalloffCurve, false);
				flashPulse = null;
			}
		}
	}
}
