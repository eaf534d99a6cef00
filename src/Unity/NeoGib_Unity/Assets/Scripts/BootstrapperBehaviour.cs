/*
 * Runs the start screen. It raises the low-pass offset by 0.2 and fades in music, then shows a
 * start prompt once the pools are initialized. When Action1 is released it loads scene index 2,
 * records the pressing device as the master device, and opens the filter fully.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;


public class BootstrapperBehaviour : MonoBehaviour 
{
    [SerializeField]
    private Text startPrompt;

	// Use this for initialization
    void Start()
    {
        PoolManager.PoolsInitialized += HandlePoolsInitialized;

        Singleton<AudioManager>.Instance.FadeMusicPlaylist(Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume, 1.0f);
        AudioManager.ModifyLowPass(0.2f, 0);

    }

    private void HandlePoolsInitialized()
    {
        // The green-A hint is used only when more than one input device is present.
        startPrompt.text = InputManager.Devices.Count > 1 ? "Press <color=green>A</color> or ENTER to start" : "Press ENTER to start";
        startPrompt.enabled = true;
    }

	void Update()
	{
        // The prompt is enabled only by HandlePoolsInitialized, so this check keeps input ignored
        // until pooling finishes.
        if (!startPrompt.enabled)
            return;
        InputDevice mainDevice = InputManager.ActiveDevice;
        if ((startPrompt.enabled && mainDevice.Action1.WasReleased) && !GameManager.BetaExpired)
		{
			print("Moving to main menu");
            Application.LoadLevel(2);
            InputManager.MasterDevice = mainDevice;
            Utility.PlaySound("ui_titlebutton");
			Singleton<AudioManager>.Instance.FadeAmbientPlaylist(0f, 0.1f);
            // Adding 1 to an offset near -0.8 lifts it above 0, so the clamped factor reaches 1
            // and the filter opens to 22000 Hz.
            AudioManager.ModifyLowPass(1, 0);
        }
	}
}
