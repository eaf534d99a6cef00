using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Menu calls these methods when loading.
/// </summary>
public class LoadingScreen : MonoBehaviour
{

    #region Fields

    /// <summary>
    /// Our loading screen image list. Assigned in the inspector.
    /// </summary>
    public Sprite[] LoadingScreenImages;

    /// <summary>
    /// This screens splash image.
    /// </summary>
    public Image Splash;

    public Text LoadingText;

    public Image Spinner;

    public Image LoadingBar;

    public CanvasGroup MyCanvasGroup;

    public Animation MyAnimation;

    #endregion

    #region Public Methods

    /// <summary>
    /// Show the loading screen already filled with the appropriate image.
    /// </summary>
    public void Show()
    {
        // Image 1 is used for the last campaign stage unless the next scene is the credits. Needs
        // at least two images.
        if (GameManager.CurrentGameMode == GameMode.Campaign && Singleton<CampaignManager>.Instance.CurrentCampaign.IsInLastStage && Singleton<GameManager>.Instance.CurrentScene != Scene.Credits)
        {
            Splash.sprite = LoadingScreenImages[1];
        }
        else
        {
            Splash.sprite = LoadingScreenImages[0];
        }

        MyAnimation.Play("menu_FadeIn");
    }

    public void Hide()
    {
        StartCoroutine(HideCoroutine());
    }

    #endregion

    #region Private Methods

    private IEnumerator HideCoroutine()
    {
        // The clip is assigned before Play so that clip.length below is the fade-out length.
        MyAnimation.clip = MyAnimation.GetClip("menu_FadeOut");
        MyAnimation.Play();

        // Waits 0.1 s past the fade before hiding. WaitForSeconds uses scaled time, so it never
        // finishes while Time.timeScale is 0.
        yield return new WaitForSeconds(MyAnimation.clip.length + 0.1f);

        gameObject.SetActive(false);
    }

    #endregion

}
