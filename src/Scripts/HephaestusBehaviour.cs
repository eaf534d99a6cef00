/*
 * Enemy that drifts forward along a sine wave while firing its first two weapon systems. Once its
 * local x drops below zero, it also starts the third weapon and shows a pulsing, spinning,
 * colour-cycling glow. Its wave manager runs only when no scrapyard debris is on screen at setup.
 * Disabling hides both glows and turns the wave manager off.
 */
using UnityEngine;

public class HephaestusBehaviour : EnemyBehaviour {
	
	#region fields
	
	[SerializeField]
	private MeshFilter glow;
	
	[SerializeField]
	private Renderer secondaryGlow;
	
	[SerializeField]
	private Gradient glowGradient;
	
	float startTime;
	
	Vector2 movement;
	
	private OverrideWaveManager waveManager;
	
	private Renderer glowRend;
	
	#endregion
	
	protected override void OnSpawn() {
		base.OnSpawn();
	}
	
	protected override void OnSetup() {
		startTime = Time.time;
		StartFiring(0);
		StartFiring(1);
		StopFiring(2);
		base.OnSetup();
		
		waveManager.enabled = ScrapyardScrapBehaviour.DebrisOnScreen == 0;
	}
	
	#region monobehaviours
	
	void Awake() {
		waveManager = GetComponent<OverrideWaveManager>();
		
		glowRend = glow.GetComponent<MeshRenderer>();
	}
	
	void OnDisable() {
		waveManager.enabled = false;
		StopAllCoroutines();
		
		glowRend.enabled = false;
		secondaryGlow.enabled = false;
	}
	
	void Update () {
		
		if (!isActive || movementManager.IsStunned) {
			return;
		}
		
		if (myTrans.localPosition.x < 0f) {
			StartFiring(2);
			if (!glowRend.enabled) {
				glowRend.enabled = true;
				secondaryGlow.enabled = true;
			}
			// The colour loops through the gradient every half second: at 1.3 s the gradient is
			// read at 0.6.
			Utility.ColourizeMesh(ref glow, glowGradient.Evaluate((Time.time % 0.5f) / 0.5f));
			glow.transform.localScale = Vector3.one * 8f * (1f + Utility.TimeSine01(0.5f));
			glow.transform.Rotate(Vector3.forward, -90f * Time.deltaTime);
		}
		movementManager.SimpleMove(new Vector2(0.5f, Utility.TimeSine(8f)));
	}
	#endregion
}
