/*
 * Runs the credits screen. On start it fades in the foreground after a campaign, switches music to
 * the Credits playlist at the saved music volume, unmutes it, and sets the Credits game state.
 * Each frame it scrolls the container upward and returns to the menu on a skip input or when the
 * scrolling is done.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using InControl;

public class CreditsManager : MonoBehaviour
{
    public RectTransform creditsContainer;
	public Text creditsBody;
	public Text creditsCongratulation;
	public Text creditsYourScore;
	public Text creditsScores;
	
	string playlistName = "Credits";

	float scrollSpeed = 50f;

    private InputDevice masterDevice;

    // Use this for initialization
    void Start()
    {
        if (GameManager.CurrentGameMode == GameMode.Campaign)
        {
            FadeManager.foregroundFade = 1.0F;
            FadeManager.DoForegroundFade(2, 0);
        }

        masterDevice = InputManager.MasterDevice;

        AudioManager.Instance.TryChangePlaylist(AudioManager.PlaylistType.Music, playlistName);
		AudioManager.Instance.FadeMusicPlaylist(OptionsManager.Instance.AudioOptions.MusicVolume, 1);
		if (AudioManager.Instance.MusicController.isMuted)
		{
			AudioManager.Instance.MusicController.ToggleMutePlaylist();
		}
        SetCreditsText();

        GameManager.Instance.CurrentGameState = GameState.Credits;
    }

    void Update()
    {
        // Scrolls at 50 units per second, or 150 while Action1 is held.
        float speed = (masterDevice.Action1.IsPressed) ? scrollSpeed * 3 : scrollSpeed;

        // Once offsetMin.y rises above 0 the container has scrolled past its anchor, which ends
        // the credits without input.
        if(masterDevice.Action2.WasPressed || masterDevice.MenuWasPressed || creditsContainer.offsetMin.y > 0)
        {
            // No load is requested while the state is already LoadingScene.
            if(GameManager.Instance.CurrentGameState != GameState.LoadingScene)
            {
                StopAllCoroutines();
                GameManager.Instance.SetCurrentGameMode(GameMode.None);
                GameManager.Instance.LoadToScene(Scene.Menu);
                return;
            }
        }

        creditsContainer.Translate(Vector3.up * speed * UnityEngine.Time.deltaTime);  
    }

    void SetCreditsText()
    {
    }

	private IEnumerator BackToMenu(float delay)
	{
		yield return new WaitForSeconds(delay);
		GameManager.Instance.SetCurrentGameMode(GameMode.None);
		GameManager.Instance.LoadToScene(Scene.Menu);
	}
}
