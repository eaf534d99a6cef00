/*
 * Shows one dialogue line with the speaker's name and portrait, and animates the box in and out
 * through the animator's visible flag. The static IsVisible flag lags the animation by the
 * coroutine delay: it turns true one second after Show and false one second after Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DialogueBox : MonoBehaviour
{
    [SerializeField]
    private Text dialogueLine;
    [SerializeField]
    private Text characterName;
    [SerializeField]
    private Image characterPortrait;
    [SerializeField]
    private Image aPrompt;

    private Animator myAnim;

    /// <summary>
    /// Static, so it is shared by every dialogue box and reflects the most recent Show or Hide to
    /// finish its delay.
    /// </summary>
    public static bool IsVisible = false;

    public Image APrompt
    {
        get
        {
            return aPrompt;
        }
    }

    private void OnDisable()
    {

    }

    private void OnEnable()
    {
        if (myAnim == null)
        {
            myAnim = GetComponent<Animator>();
        }

        // Each enable starts hidden, whatever state the box was left in.
        myAnim.SetBool("visible", false);
    }

    public void Show()
    {
        Utility.PlaySound("ui_message_on");

        myAnim.SetBool("visible", true);
        StartCoroutine(ShowRoutine(1f));
    }

    public void Switch()
    {
    }

    public void Hide()
    {
        // Returns early on an inactive object, where Unity cannot start the hide coroutine.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        myAnim.SetBool("visible", false);

        Utility.PlaySound("ui_message_off");

        StartCoroutine(HideRoutine(1f));
    }

    public void Setup(DialogueLine line)
    {
        DialogueCharacterInfo characterInfo = DialogueManager.Instance.GetDialogueCharacter(line.character);

        dialogueLine.text = line.line;
        characterName.text = characterInfo.name;

        // Falls back to face 0 when the emotion index is past the end of the faces array or that
        // slot is empty; for example, emotion 4 with three faces shows face 0.
        int emotion = characterInfo.faces.Length <= (int)line.emotion || characterInfo.faces[(int)line.emotion] == null ? 0 : (int)line.emotion;

        characterPortrait.sprite = characterInfo.faces[emotion];
    }

    private IEnumerator ShowRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        IsVisible = true;
    }

    private IEnumerator HideRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        IsVisible = false;
    }
}
