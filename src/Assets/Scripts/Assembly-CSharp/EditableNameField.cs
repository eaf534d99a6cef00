/*
 * Lets a player type a name into a UI Text with a game controller or the keyboard. StartEditing
 * adds a new instance to the target's object and sets it up. After a quarter-second delay, Update
 * edits a working string each frame and copies it into the text. Controller up/down cycles the
 * last letter through the localized alphabet and right/left add or drop a letter, while the
 * keyboard types digits and letters or deletes with Backspace. Confirm or cancel reports through
 * the callback, can return UI selection to a given object, and removes the component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using InControl;
using System.Collections;

public class EditableNameField : MonoBehaviour
{
    /// <summary>
    /// Set when left or right is released, so the next letter-cycle lock waits six slider intervals
    /// instead of one.
    /// </summary>
    private bool firstContinousSliderDelay = false;

    /// <summary>
    /// Index of the last character of the displayed text, refreshed each Update; it is -1 when the
    /// text is empty.
    /// </summary>
    private int currentIndex;
    private char currentLetter;

    private Text textToEdit { get; set; }

    private InputDevice controller { get; set; }

    private string editedString { get; set; }

    private string originalString { get; set; }

    private InputControlType cancelInput { get; set; }

    private InputControlType confirmInput { get; set; }

    private int maximumLength { get; set; }

    private int minimumLength { get; set; }

    private GameObject returnControlToThis { get; set; }

    private ReturnNameDelegate onEditingEndedCallback { get; set; }

    private bool allowInput { get; set; }

    /// <summary>
    /// True once keyboard typing has replaced the starting single letter; any controller direction
    /// turns it off again.
    /// </summary>
    private bool keyboardEditModeOn { get; set; }

    public delegate void ReturnNameDelegate(bool editingWasCanceled, string text);

    public static void StartEditing(
        Text target, bool useExistingTextAsBase,
        InputDevice controller,  
        ReturnNameDelegate callback,
        int maxLength,
        int minLength = 1,         
        GameObject returnControl = null,
        InputControlType confirm = InputControlType.Action1,
        InputControlType cancel = InputControlType.Action2)
    {
        EditableNameField editField = target.gameObject.AddComponent<EditableNameField>();

        editField.textToEdit = target;
        editField.originalString = target.text;
        // A fresh edit starts from the first letter of the localized alphabet.
        editField.editedString = useExistingTextAsBase ? target.text : LocalizationManager.Instance.GetAlphabet()[0].ToString();
        // A maximum of 0 is treated as 1.
        editField.maximumLength = maxLength == 0 ? 1 : maxLength;
        editField.minimumLength = minLength;
        editField.controller = controller;
        editField.confirmInput = confirm;
        editField.cancelInput = cancel;
        editField.onEditingEndedCallback = callback;

        editField.returnControlToThis = returnControl;

        // Input stays off for 0.25 s after this call; until then Update returns at once.
        editField.StartCoroutine(editField.EnableInputAfterDelay(0.25f));
        editField.keyboardEditModeOn = false;

        Debug.Log("Editing started");
    }

    public IEnumerator EnableInputAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        Debug.Log("Enabling name edit input");
        this.allowInput = true;
    }

    public void ConfirmEditing()
    {
        Debug.Log("Editing confirmed");


        textToEdit.text = editedString;
        onEditingEndedCallback.Invoke(false, editedString);

        if (returnControlToThis != null)
        {
            GameManager.GlobalEventSystem.SetSelectedGameObject(returnControlToThis);
        }

        // Removes only this component; the Text and its object remain.
        Destroy(this);
    }

    public void CancelEditing()
    {
        Debug.Log("Editing canceled");

        textToEdit.text = originalString;
        onEditingEndedCallback.Invoke(true, originalString);

        if (returnControlToThis != null)
        {
            GameManager.GlobalEventSystem.SetSelectedGameObject(returnControlToThis);
        }

        Destroy(this);
    }

    private bool QueryKeysAndUpdateNameField()
    {
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            this.RemoveLetter();
            return true;
        }

        // In Unity's KeyCode enum, 48–57 are the digit keys and 97–122 are the letters a–z. Digits
        // keep only the last character of the key name, so Alpha5 gives 5, and letters honour
        // shift. At most one key is taken per frame.
        bool retVal = LoopQuery(48, 57, false, true) || LoopQuery(97, 122, true, false);

        return retVal;
    }

    private bool LoopQuery(int start, int endInclusive, bool shiftUpperCase = false, bool takeOnlyLastIndex = false)
    {
        for (int i = start; i <= endInclusive; i++)
        {
            KeyCode key = (KeyCode)i;

            bool isUpper = shiftUpperCase && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));

            string originalEntry = string.Empty;

            if (Input.GetKeyDown(key))
            {
                // The first typed key replaces a one-letter starting string instead of appending
                // to it.
                if (editedString.Length == 1 && keyboardEditModeOn == false)
                {
                    editedString = string.Empty;
                    keyboardEditModeOn = true;
                }

                originalEntry = isUpper ? key.ToString().ToUpper() : key.ToString().ToLower();

                if (takeOnlyLastIndex)
                {
                    originalEntry = new string(originalEntry[originalEntry.Length - 1], 1);
                }

                editedString += originalEntry;

                return true;
            }
        }

        return false;
    }

    private void NextLetter()
    {
        this.allowInput = false;
        // Input is turned off here and turned back on by ReleaseLock, so a held direction cycles
        // once per lock interval rather than every frame.
        StartCoroutine(ReleaseLock());
        // Keeps everything before the last character and appends the letter after currentLetter.
        // So with text "AB", the result is "A" plus the letter that follows "B".
        editedString = editedString.Substring(0, Math.Min(Math.Max(currentIndex, 0), editedString.Length)) + LocalizationManager.Instance.GetNextLetter(currentLetter);
    }

    private void PreviousLetter()
    {
        this.allowInput = false;
        StartCoroutine(ReleaseLock());
        editedString = editedString.Substring(0, Math.Min(Math.Max(currentIndex, 0), editedString.Length)) + LocalizationManager.Instance.GetPreviousLetter(currentLetter);
    }

    private void AddLetter()
    {
        // currentIndex + 1 is the current length, so a letter is added only while that length is
        // below the maximum. The new letter copies the last one, or is the alphabet's first letter
        // when the string is empty.
        if (currentIndex < maximumLength - 1)
        {
            editedString += editedString.Length > 0 ? editedString[editedString.Length - 1].ToString() : LocalizationManager.Instance.GetAlphabet()[0].ToString();
        }
        else
        {
            Debug.Log("Maximum length reached.");
        }
    }

    private void RemoveLetter()
    {
        if (currentIndex > 0)
        {
            // Keeps the first currentIndex characters, dropping the last. With one character or
            // none, the string becomes empty.
            editedString = editedString.Substring(0, currentIndex);
        }
        else
        {
            editedString = string.Empty;
        }
    }

    private void Update()
    {
        if (allowInput == false) 
            return;

        // The position comes from the displayed text, which was set from editedString on the
        // previous frame.
        currentIndex = textToEdit.text.Length - 1;
        if (currentIndex >= 0) currentLetter = textToEdit.text[currentIndex];

        // Controller directions are read only in frames where no key was handled.
        if (!this.QueryKeysAndUpdateNameField())
        {
            if (controller.Direction.Down)
            {
                keyboardEditModeOn = false;
                this.NextLetter();
            }

            if (controller.Direction.Up)
            {
                keyboardEditModeOn = false;
                this.PreviousLetter();
            }

            if (controller.Direction.Right.WasReleased)
            {
                keyboardEditModeOn = false;
                this.AddLetter();
            }

            if (controller.Direction.Left.WasReleased)
            {
                keyboardEditModeOn = false;
                this.RemoveLetter();
            }
        }

        // Apply it to the text.
        textToEdit.text = editedString;

        // Checked after the text update, so confirming keeps this frame's edits.
        if (controller.GetControl(confirmInput).WasPressed)
        {
            this.ConfirmEditing();
        }

        if (controller.GetControl(cancelInput).WasPressed)
        {
            this.CancelEditing();
        }

        if (controller.Direction.Left.WasReleased || controller.Direction.Right.WasReleased)
        {
            firstContinousSliderDelay = true;
        }
    }

    private IEnumerator ReleaseLock()
    {
        if (firstContinousSliderDelay)
        {
            // After a left/right release, the next cycle waits six slider intervals; later cycles
            // wait one.
            yield return new WaitForSeconds(SliderRow.SliderUpdateInterval * 6f);
            firstContinousSliderDelay = false;
        }
        else
        {
            yield return new WaitForSeconds(SliderRow.SliderUpdateInterval);
        }

        this.allowInput = true;
    }
}
