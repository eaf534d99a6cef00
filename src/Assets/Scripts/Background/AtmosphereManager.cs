/*
 * Applies a level's atmosphere when enabled: effect tint, background camera, music and ambience
 * playlists, bloom and sun-shaft settings, and 2D gravity. The ambient light colours are applied
 * once, on the first frame the game is seen in PreGame. They are also reapplied when leaving the
 * Loadout menu, which turns this object's child lights off while open. Display option and preset
 * events re-run the bloom and sun-shaft toggles for as long as the component is enabled.
 */
using System;

using UnityEngine;
using Random = UnityEngine.Random;

public class AtmosphereManager : MonoBehaviour {

	#region Fields
	[SerializeField]
	private Camera backgroundCamera;
	[SerializeField]
	private Sprite overlaySprite;
	[SerializeField]
	private float overlayScrollSpeed;
	[SerializeField]
	private GameObject staticBatchContainer;

	public string playlistName;

	public Vector2 atmosphereGravity = new Vector2(0.0f, -9.81f);

	public UnityEngine.Rendering.AmbientMode AmbientLightMode = UnityEngine.Rendering.AmbientMode.Flat;
	public Color AmbientLightColour = Color.black;
	public Color AmbientSkyColour = Color.black;
	public Color AmbientEquatorColour = Color.black;
	public Color AmbientGroundColour = Color.black;

	public Color effectTint = Color.white;

	[SerializeField]
	private string gauntletPlaylistOverride = string.Empty;

	[SerializeField]
	private string ambiancePlaylistOverride = string.Empty;

	private bool lightingSet;
	#endregion

	#region Unity Functions
	private void Awake() {
		if (staticBatchContainer != null) {
			// Merges the container's children into static batches once, at load.
			StaticBatchingUtility.Combine(staticBatchContainer);
		}

		lightingSet = false;
	}

	private void OnDisable() {
		NewMenuManager.MenuChanged -= HandleMenuChanged;
		OptionsManager.DisplayOptionChanged -= HandleDisplayOptionChanged;
		OptionsManager.DisplayPresetChanged -= HandleDisplayPresetChanged;
	}

	private void OnEnable() {
		// Order matters here: handlers are subscribed before SetAudio and the effect toggles run,
		// and gravity is set last from this atmosphere's value.
		VisualManager.SetAtmosphereTint(effectTint);

		CameraManager.Instance.BackgroundCamera = backgroundCamera;

		NewMenuManager.MenuChanged += HandleMenuChanged;

		OptionsManager.DisplayOptionChanged += HandleDisplayOptionChanged;
		OptionsManager.DisplayPresetChanged += HandleDisplayPresetChanged;

		SetAudio();
		SetBloom();
		SetSunShafts();

		Physics2D.gravity = atmosphereGravity;
	}

	void HandleDisplayPresetChanged(OptionsManager obj) {
		SetBloom();
		SetSunShafts();
	}

	private void HandleGameStarted() {
		// lightingSet guards the one-time ambient setup, because Update calls this on every frame
		// spent in PreGame.
		if (!lightingSet) {
			SetAmbientLight();
			lightingSet = true;
		}
	}

	private void Update()
	{
		if (Singleton<GameManager>.Instance.CurrentGameState == GameState.PreGame)
		{
			HandleGameStarted();
		}
	}
	#endregion

	#region Functions
	private void HandleMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to) {
		if (to == NewMenuManager.Menu.Loadout) {
			// Child lights are turned off while the loadout is shown.
			foreach (Light l in GetComponentsInChildren<Light>()) {
				l.enabled = false;
			}

			// In the demo build, the loadout also uses a single ambient colour for sky, equator
			// and ground.
			if (Singleton<GameManager>.Instance.Info.BostonDemo) {
				RenderSettings.ambientSkyColor = Singleton<BostonMenuAtmoManager>.Instance.AmbientColorInLoadout;
				RenderSettings.ambientEquatorColor = Singleton<BostonMenuAtmoManager>.Instance.AmbientColorInLoadout;
				RenderSettings.ambientGroundColor = Singleton<BostonMenuAtmoManager>.Instance.AmbientColorInLoadout;
			}
		}
		else if (from == NewMenuManager.Menu.Loadout) {
			// Leaving the loadout turns the lights back on and reapplies the ambient colours
			// directly, without the lightingSet guard.
			foreach (Light l in GetComponentsInChildren<Light>()) {
				l.enabled = true;
			}

			SetAmbientLight();
		}
	}

	private void HandleDisplayOptionChanged(DisplayOptions.Option option, DisplayOptions options) {
		if (option == DisplayOptions.Option.Bloom) {
			SetBloom();
		}
		else if (option == DisplayOptions.Option.LightShafts) {
			SetSunShafts();
		}
	}

	private void SetAudio() {
		// Music volume is always faded to the option value; ambient volume is only restored
		// outside PreGame.
		Singleton<AudioManager>.Instance.FadeMusicPlaylist(Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume, 0.1f);

		if (Singleton<GameManager>.Instance.CurrentGameState != GameState.PreGame) {
			Singleton<AudioManager>.Instance.FadeAmbientPlaylist(Singleton<OptionsManager>.Instance.AudioOptions.AmbientVolume, 1.0f);
		}

		// Playlists are only switched when the current music playlist differs from this
		// atmosphere's and the game is past PreGame.
		if (Singleton<AudioManager>.Instance.MusicController.CurrentPlaylist.playlistName != playlistName && Singleton<GameManager>.Instance.CurrentGameState != GameState.PreGame) {
			// In Gauntlet mode with a gauntlet override set, music and ambience change separately
			// if an ambience override exists; otherwise the override is used as the whole
			// atmosphere playlist.
			if (gauntletPlaylistOverride != string.Empty && GameManager.CurrentGameMode == GameMode.Gauntlet) {
				if (ambiancePlaylistOverride != string.Empty) {
					AudioManager.ChangeAmbience(ambiancePlaylistOverride);
					AudioManager.ChangeMusic(gauntletPlaylistOverride);
				}
				else {
					Singleton<AudioManager>.Instance.ChangeAtmospherePlaylist(gauntletPlaylistOverride);
				}
			}
			else if (playlistName != string.Empty) {
				Singleton<AudioManager>.Instance.ChangeAtmospherePlaylist(playlistName);
			}
			else {
				// With no playlist name set, music stops and only the ambience changes, using the
				// ambience override when one is set.
				Singleton<AudioManager>.Instance.MusicController.StopPlaylist(false);

				if (ambiancePlaylistOverride == string.Empty) {
					AudioManager.ChangeAmbience(playlistName);
				}
				else {
					AudioManager.ChangeAmbience(ambiancePlaylistOverride);
				}
			}
		}
	}

	private void SetAmbientLight() {
		RenderSettings.ambientMode = AmbientLightMode;
		// Clearing the skybox before setting the colours leaves the ambient light to the colour
		// fields; AmbientLightMode decides which of them take effect.
		RenderSettings.skybox = null;
		
		RenderSettings.ambientLight = AmbientLightColour;
		RenderSettings.ambientSkyColor = AmbientSkyColour;
		RenderSettings.ambientEquatorColor = AmbientEquatorColour;
		RenderSettings.ambientGroundColor = AmbientGroundColour;
	}

	private void SetBloom() {
		// FindObjectsOfType returns only active components, so image effects on disabled cameras
		// are not updated here.
		UnityStandardAssets.ImageEffects.BloomOptimized [] blooms = FindObjectsOfType<UnityStandardAssets.ImageEffects.BloomOptimized>();

		for (int i = 0; i < blooms.Length; ++i) {
			blooms[i].enabled = Singleton<OptionsManager>.Instance.CurrentDisplayOptions.Bloom;
		}
	}

	private void SetSunShafts() {
		UnityStandardAssets.ImageEffects.SunShafts[] shafts = FindObjectsOfType<UnityStandardAssets.ImageEffects.SunShafts>();

		for (int i = 0; i < shafts.Length; ++i) {
			shafts[i].enabled = Singleton<OptionsManager>.Instance.CurrentDisplayOptions.LightShafts;
		}
	}
	#endregion
}
