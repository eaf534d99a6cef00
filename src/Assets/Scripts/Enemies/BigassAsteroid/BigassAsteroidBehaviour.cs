/*
 * A centrepiece boss with one timed phase that holds still while damage builds up. Each time
 * enough damage has built up, it spawns an asteroid at the hit point, shrinks in step with its
 * health and is knocked back. OnSetup subscribes to health updates and starts a move toward a
 * point 30 units left of the camera's left edge, and death and disable unsubscribe again. When
 * isJunior is set, enraging turns the wave manager on and renames the health bar, and calming or
 * disabling turns it off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigassAsteroidBehaviour : CenterPieceBehaviour {
	[SerializeField] private float asteroidSpawnHealthInterval = 5000;
	[SerializeField] private GameObject asteroidPrefab;
	[SerializeField] private bool isJunior;

	private float accumulatedDamage;
	private Vector3 originalScale;

	protected override void Awake() {
		base.Awake();
		originalScale = Pivot.transform.localScale;
		attackPatterns = new[] { new CenterpiecePhase(Normal, 40, 0, PhaseRequirement.EnragedOrCalm) };
	}

	protected override void HandleOnHealthUpdate(float healthPercentage, Damage damage) {
		base.HandleOnHealthUpdate(healthPercentage, damage);
		accumulatedDamage += damage.Amount;
		// Enrage lowers the threshold by 10%, so with the default 5000 a spawn happens once more
		// than 4500 damage has built up. The counter then resets to zero and drops any excess.
		if (accumulatedDamage > asteroidSpawnHealthInterval * (enraged ? 0.9f : 1)) {
			accumulatedDamage = 0;
			SpawnAsteroid(damage);
		}
	}

	protected override void OnEnable() {
		base.OnEnable();
		Pivot.transform.localScale = originalScale;
	}

	protected override void OnDisable() {
		base.OnDisable();
		healthManager.OnHealthUpdate -= HandleOnHealthUpdate;
		if (isJunior) {
			WaveManager.enabled = false;
		}
	}

	protected override void OnSetup() {
		base.OnSetup();
		healthManager.OnHealthUpdate += HandleOnHealthUpdate;
		movementManager.MoveToAndLookAt(new Vector3(CameraManager.CameraBounds.left - 30, 0), new Vector3(CameraManager.CameraBounds.left - 30, 0), 120, Curves.Instance.linearTransitionCurve, true);
	}

	protected override void HandleOnDying(EnemyHealthManager sender, PlayerType killer) {
		base.HandleOnDying(sender, killer);
		healthManager.OnHealthUpdate -= HandleOnHealthUpdate;
	}

	protected override void Update() {
		if (!isActive) return;
		base.Update();
		movementManager.Move(0, 0);
	}

	protected override void Enrage() {
		base.Enrage();
		if (isJunior) {
			WaveManager.enabled = true;
			HUDManager.Instance.ChangeHealthBarName(uiName + " feat. The Turrets");
		}
	}

	protected override void ResetEnrage() {
		base.ResetEnrage();
		if (isJunior) {
			WaveManager.enabled = false;
		}
	}

	private void SpawnAsteroid(Damage damage) {
		PoolManager.Instance.Spawn(asteroidPrefab, damage.Position).GetComponent<AsteroidBehaviour>().Spawn(Vector3.left, false);
		VisualManager.DoDirectionalVFX(damage.Position, Vector3.forward, 1, VisualManager.AtmosphereTint, (int)VisualManager.DirectionalVFXType.AsteroidExplo);
		Pivot.Shake(0.33f, 1);
		// The scale tracks health: originalScale at full health and originalScale / 1.3 at zero.
		Pivot.transform.localScale = Vector3.Lerp(originalScale / 1.3f, originalScale, healthManager.HealthPercentage);
		movementManager.waypoint.Move(Vector3.right * 5, 0.5f, Curves.Instance.distanceFalloffCurve, false);
	}

	protected IEnumerator Normal(float duration) {
		yield return new WaitForSeconds(duration);
	}
}
