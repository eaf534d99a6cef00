/*
 * Tracks progress through Gauntlet mode as a stage count and shows a "Stage N" banner when play
 * starts or resumes and when Advance moves on. The static difficulty multipliers read the stage
 * from the singleton instance and grow linearly with it. While enabled, the manager listens to
 * GameManager state and scene events. It resets the count when a run starts from PreGame or
 * GameOver. Advance raises NextGauntletStage after incrementing, so listeners see the new stage.
 * When loadAllWavesOnAwake is set, Awake fills GauntletLevel from wave prefabs under Resources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GauntletManager : Singleton<GauntletManager> {

	public bool loadAllWavesOnAwake;
	public WavePattern GauntletPattern;
	public GauntletLevel GauntletLevel;
	private bool showGui;

	public static float StartingSpawnInterval = 6;

	/// <summary>
	/// Grows by 1.5% per stage past the first. Stage 1 gives 1.0 and stage 11 gives 1 + 10 * 0.015
	/// = 1.15. It needs a live GauntletManager instance.
	/// </summary>
	public static float DifficultyFireRateMultiplier {
		get {
			return 1 + (Singleton<GauntletManager>.Instance.CurrentStage - 1) * 0.015f;
		}
	}

	/// <summary>
	/// Grows by 2% per stage past the first, so stage 11 gives 1.2.
	/// </summary>
	public static float DifficultyEnemyDamageMultiplier {
		get {
			return 1 + (Singleton<GauntletManager>.Instance.CurrentStage - 1) * 0.02f;
		}
	}

	/// <summary>
	/// Grows by 5% per stage past the first, so stage 11 gives 1.5.
	/// </summary>
	public static float DifficultyEnemyHealthMultiplier {
		get {
			return 1 + (Singleton<GauntletManager>.Instance.CurrentStage - 1) * 0.05f;
		}
	}

	/// <summary>
	/// Zero-based count of stages advanced in this run. CurrentStage adds one, so a count of 0
	/// reads as stage 1.
	/// </summary>
	private int stageCount;

	public int CurrentStage {
		get {
			return stageCount + 1;
		}
	}

	public static event System.Action NextGauntletStage;

	void Awake () {
		if (loadAllWavesOnAwake) {
			StartCoroutine(LoadAllWaves());
		}
	}

	/// <summary>
	/// Clears the list in place, so GauntletLevel.Waves must already be non-null. It keeps only
	/// prefabs whose EnemyWave has useInGauntlet set and waits one frame after each prefab,
	/// rejected ones included, which spreads the loading over several frames.
	/// </summary>
	IEnumerator LoadAllWaves() {
		GauntletLevel.Waves.Clear();
		GameObject[] waveGameObjects = Resources.LoadAll<GameObject>("Waves");
		foreach(GameObject waveGo in waveGameObjects){
			EnemyWave wave = waveGo.GetComponent<EnemyWave>();
			if (wave.useInGauntlet) {
				GauntletLevel.Waves.Add(wave);
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// A freshly built delegate removes the earlier subscription because delegate equality compares
	/// the target and the method.
	/// </summary>
	new void OnDisable() {
		GameManager.GameStateChanged -= new System.Action<GameState, GameState>(HandleGameStateChanged);
		GameManager.SceneLoadEnded -= new System.Action<GameManager, Scene>(HandleSceneLoadEnded);
	}

	new void OnEnable() {
		GameManager.GameStateChanged += new System.Action<GameState, GameState>(HandleGameStateChanged);
		GameManager.SceneLoadEnded += new System.Action<GameManager, Scene>(HandleSceneLoadEnded);
	}

	/// <summary>
	/// In Gauntlet mode, arriving back in the menu scene opens the Gauntlet menu.
	/// </summary>
	private void HandleSceneLoadEnded (GameManager gameManager, Scene scene)
	{
		if (GameManager.CurrentGameMode == GameMode.Gauntlet) {
			if (scene == Scene.Menu) {
				Singleton<NewMenuManager>.Instance.SwitchMenu(NewMenuManager.Menu.Gauntlet);
			}
		}
	}

	void HandleGameStateChanged (GameState newState, GameState oldState)
	{
		if (GameManager.CurrentGameMode != GameMode.Gauntlet)
			return;

		// A load that starts from PreGame or GameOver begins a new run. A load from BetweenStages
		// keeps stageCount, so progress carries over.
		if (newState == GameState.LoadingScene) {
			if (oldState == GameState.PreGame || oldState == GameState.GameOver) {
				stageCount = 0;
				GauntletPattern.Reset();
			}
		}

		// Entering play from PreGame zeroes the count first. From BetweenStages the banner shows
		// the advanced stage. For example, after two Advance calls stageCount is 2 and the banner
		// reads "Stage 3".
		if (newState == GameState.InGame) {
			if (oldState == GameState.PreGame || oldState == GameState.BetweenStages) {
				if (oldState == GameState.PreGame) {
					stageCount = 0;
				}

				//show banner

				string text = "Stage " + (stageCount + 1).ToString();
				PopupManager.CreateTextPopup(text, Vector3.zero, Vector3.one/15f, 2f, Color.white, Color.white/2f, 96, PopupAnimation.PopupGrowAndFadeOut);
			}
		}
	}

	/// <summary>
	/// Outside Gauntlet mode it does nothing. Otherwise it increments the count, notifies
	/// listeners, and shows a banner with a smaller scale and font size than the one used on
	/// entering play.
	/// </summary>
	public void Advance() {
		if (GameManager.CurrentGameMode != GameMode.Gauntlet) {
			return;
		}

		stageCount ++;

		NextGauntletStage();

		//show banner
		string text = "Stage " + (stageCount + 1).ToString();
		PopupManager.CreateTextPopup(text, Vector3.zero, Vector3.one/10f, 2f, Color.white, Color.white/2f, 64, PopupAnimation.PopupGrowAndFadeOut);
	}
}

/// <summary>
/// Serialized holder for the gauntlet's wave list and briefing dialogue. The Waves setter replaces
/// the whole list, while LoadAllWaves edits it in place.
/// </summary>
[System.Serializable]
public class GauntletLevel {
    [SerializeField]
    List<EnemyWave> waves;
    public List<EnemyWave> Waves {
    	get{return waves;}
    	set{waves = value;}
    }

    [SerializeField]
    DialogueLine[] briefing;
    public DialogueLine[] Briefing {
    	get {return briefing;}
    }
}
