/*
 * Singleton modal dialog that shows a title and text as a confirmation, an informational notice or
 * a timed toast. Create fills the texts, stores the return selection and the callback, then shows
 * the box. ShowCoroutine blocks input, fades in and then selects a default button; Answer or the
 * toast timer runs HideCoroutine to fade out and restore input. The static IsVisible and
 * AllowInput flags let other code, such as MenuView.Update, ignore input while the box is open.
 */
using System.Collections;
using System.Collections.Generic;
using InControl;

using UnityEngine;
using UnityEngine.UI;

public class MessageBox : Singleton<MessageBox>
{
    // Static Variables
    public static bool IsVisible = false;

    // Local Scene References
    public Text Title;
    public Text Content;
    public Button Confirm;
    public Button Cancel;
    public Button Ok;
	/// <summary>
	/// When set, any button on the active device confirms while the box is accepting input.
	/// </summary>
	public bool masterDeviceSpecial;
	public enum BoxType { Confirmation, Informational, Toast }

    // Properties
    ConfirmAnswer callback { get; set; }
    /// <summary>
    /// Object reselected after the box fades out; null leaves the selection unchanged.
    /// </summary>
    GameObject returnControl { get; set; }
    /// <summary>
    /// False from the start of showing until the fade-out finishes.
    /// </summary>
    public static bool AllowInput = true;
	public CanvasGroup myCanvasGroup;
	public Animation myAnimation;

    void Awake()
    {
    }

    void Update()
    {
		// Input is read only while the box is open and its fade-in has made the group
		// interactable; releasing Action2 on the master device cancels.
		if (!AllowInput && myCanvasGroup.interactable)
		{
			if(masterDeviceSpecial && InputManager.ActiveDevice.AnyButton.WasPressed) {Answer (true);}
			if (InputManager.MasterDevice != null && InputManager.MasterDevice.Action2.WasReleased)
			{
				Answer (false);
			}
		}
    }

    public void Show(float duration)
    {
        // A toast uses the Ok layout and queues its own hide after duration. The wait uses
        // unscaled time, so a 5 s toast still closes while the game is paused.
        Instance.StartCoroutine(ShowCoroutine(true));
        Instance.StartCoroutine(HideCoroutine(duration));
    }
    public void Show(bool isInformational)
    {
        Instance.StartCoroutine(ShowCoroutine(isInformational));
    }
    public void Hide()
    {
        Instance.StartCoroutine(HideCoroutine());
    }

    IEnumerator ShowCoroutine(bool isInformational)
    {
        IsVisible = true;
        AllowInput = false;
        GameManager.AllowInput = false;
		myCanvasGroup.interactable = false;
		// Confirmation boxes show Confirm and Cancel; informational ones show only Ok.
		Confirm.gameObject.SetActive (!isInformational);
		Cancel.gameObject.SetActive (!isInformational);
		Ok.gameObject.SetActive (isInformational);
		myCanvasGroup.blocksRaycasts = true;
        // Interaction and the default selection are enabled only after the fade-in clip finishes;
        // confirmations select Cancel.
        Instance.StartCoroutine(AnimationExtensions.Play(GetComponent<Animation>(), "menu_FadeIn", false, () =>
          {
			  myCanvasGroup.interactable = true;
              GameManager.AllowInput = true;
              if (isInformational) GameManager.GlobalEventSystem.SetSelectedGameObject(Ok.gameObject);
              else GameManager.GlobalEventSystem.SetSelectedGameObject(Cancel.gameObject);
          }));
        yield return new WaitForEndOfFrame();
    }
    IEnumerator HideCoroutine(float delay = 0f)
    {
        float startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime < delay)
        { yield return new WaitForEndOfFrame(); }
        // If the box has not yet become interactable, this component's coroutines are stopped
        // before the fade-out begins.
        if (myCanvasGroup.interactable == false)
        {
            StopAllCoroutines();
        }
		myCanvasGroup.interactable = false;
        GameManager.AllowInput = false;
        // Once faded out, raycasts stop being blocked, returnControl is reselected if set, and all
        // input flags are restored.
        Instance.StartCoroutine(AnimationExtensions.Play(Instance.GetComponent<Animation>(), "menu_FadeOut", false, () =>
          {
			  myCanvasGroup.blocksRaycasts = false;
              if (Instance.returnControl)
                  GameManager.GlobalEventSystem.SetSelectedGameObject(Instance.returnControl);
              IsVisible = false;
              AllowInput = true;
              GameManager.AllowInput = true;
          }));
        yield return new WaitForEndOfFrame();
    }

    public void Answer(bool answer)
    {
        Debug.Log("Confirmation answer was " + (answer ? "confirm" : "cancel") + ".");
        // The callback runs before the fade-out starts; with no callback only the hide happens.
        if (Instance.callback != null) Instance.callback(answer);
        Instance.StartCoroutine(HideCoroutine());
    }
    /// <summary>
    /// All settings are stored on the single instance, so a new Create replaces those of a box that
    /// is still open.
    /// </summary>
    public static void Create(string title, string content, BoxType type, GameObject returnControl = null, ConfirmAnswer callback = null, float duration = 5f, bool masterDeviceSpecial = false)
    {
        Instance.Title.text = title.ToUpper();
        Instance.Content.text = content;
        Instance.returnControl = returnControl;
        Instance.callback = callback;
		Instance.masterDeviceSpecial = masterDeviceSpecial;
        switch (type)
        {
            case BoxType.Confirmation:
                Instance.Show(false);
                if (callback != null)
                {
					Instance.callback = callback;
                }
                break;
            case BoxType.Informational:
                Instance.Show(true);
                if (callback != null)
                {
                    Instance.callback = callback;
                }
                break;
            // duration is used only by toasts.
            case BoxType.Toast:
                Instance.Show(duration);
                break;
        }
    }
    /// <summary>
    /// Uses MessageContent's title, content and type, with no return selection and no callback.
    /// </summary>
    public static void Create(MessageContent info)
    {
        Create(info.title, info.content, info.type, null, null);
    }

    public delegate void ConfirmAnswer(bool answer);
}
[System.Serializable]
public class MessageContent
{
    public string title;
    public string content;
    public MessageBox.BoxType type;
    public float toastDuration;
}
