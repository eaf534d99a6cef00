/*
 * Makes a selectable UI label that cycles through a fixed array of strings when the player presses
 * directions on the master input device while this object is the event system's selection. Right
 * or Down steps forward and Left or Up steps back, depending on direction; WrapAround decides
 * whether the ends loop. Each change rebuilds the text from prefix, optional newlines, the chosen
 * entry and suffix, plays a switch sound and refreshes two arrow indicators, which are lit only
 * while selected. Subclasses can override the lifecycle methods, Next, Previous and SetLabel(int).
 */
using InControl;
using DarkTonic.MasterAudio;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SwitchableLabel : MonoBehaviour, ISelectHandler, IDeselectHandler, ISwitchable
{
    public enum SwitchDirection {
        Horizontal, Vertical
    }

    public Text LabelObject;

    //This is represented as a string so that I have the freedom to create labels for things that have no unerlying system
    public string[] Labels;

    public string LabelPrefix = string.Empty;
    public string LabelSuffix = string.Empty;
    public bool AddLineChangeAfterPrefix;
    public bool AddLineChangeBeforeSuffix;
    public bool WrapAround = true;

    public bool AllowSwitching = true;

    public GameObject[] DirectionIndicators;

    [SerializeField] protected string switchAudioClipName = "ui_beep4";

    /// <summary>
    /// Never assigned in this class, so it stays Horizontal unless a subclass sets it.
    /// </summary>
    protected SwitchableLabel.SwitchDirection direction;
    protected int currentLabelIndex;
    /// <summary>
    /// Set by OnSelect and OnDeselect; the arrows are drawn white only while this is true.
    /// </summary>
    protected bool showDirectionIndicators;

    public int CurrentLabelIndex
    {
        get { return currentLabelIndex; }
    }

    protected virtual void Awake ()
    {
        if (LabelObject == null)
            LabelObject = GetComponentInChildren<Text> ();
    }

    protected virtual void OnDisable ()
    {
    }

    protected virtual void OnEnable ()
    {
        // Each enable resets to the first entry, so the label does not keep its choice across
        // being hidden and shown.
        SetLabel (0);
    }

    protected virtual void Update ()
    {
        if (!AllowSwitching)
            return;

        // Input is read only while the global event system is on and this object is its current
        // selection, so only the focused label reacts.
        if (!GameManager.GlobalEventSystem.enabled || GameManager.GlobalEventSystem.currentSelectedGameObject != this.gameObject)
            return;

        if (direction == SwitchDirection.Horizontal)
        {
            if (InputManager.MasterDevice.Direction.Right.WasPressed)
                Next ();
            else if (InputManager.MasterDevice.Direction.Left.WasPressed)
                Previous ();
        }
        else
        {
            if (InputManager.MasterDevice.Direction.Down.WasPressed)
                Next ();
            else if (InputManager.MasterDevice.Direction.Up.WasPressed)
                Previous ();
        }
    }

    // **PUBLIC**

    public void OnSelect (BaseEventData eventData)
    {
        // Selecting turns switching back on, even if AllowSwitching was set false in the
        // inspector.
        AllowSwitching = true;
        showDirectionIndicators = true;
        SetDirectionIndicators ();
    }

    public void OnDeselect (BaseEventData eventData)
    {
        AllowSwitching = false;
        showDirectionIndicators = false;
        SetDirectionIndicators ();
    }

    public virtual void Next ()
    {
        // At the last entry with WrapAround the label goes back to 0, e.g. 3 labels at index 2 go
        // to index 0. Without WrapAround the method returns before the sound, so a blocked press
        // is silent.
        if (currentLabelIndex == Labels.Length - 1)
        {
            if (WrapAround)
                SetLabel (0);
            else
                return;
        }
        else
            SetLabel (currentLabelIndex + 1);

        MasterAudio.PlaySoundAndForget (switchAudioClipName);
    }

    public virtual void Previous ()
    {
        if (currentLabelIndex == 0)
        {
            if (WrapAround)
                SetLabel (Labels.Length - 1);
            else
                return;
        }
        else
            SetLabel (currentLabelIndex - 1);

        MasterAudio.PlaySoundAndForget (switchAudioClipName);
    }

    public void SetLabel (string label)
    {
        // Finds the entry by exact string match and selects its index.
        SetLabel (Array.IndexOf(Labels, label));
    }

    public virtual void SetLabel (int labelIndex)
    {
        currentLabelIndex = labelIndex;
        LabelObject.text = ConstructLabel ();

        SetDirectionIndicators ();
    }

    /// <summary>
    /// Shows any text without changing currentLabelIndex, so a later Next or Previous moves from
    /// the last index that was set, not from this text.
    /// </summary>
    public void SetLabelExplicitly (string label)
    {
        LabelObject.text = label;

        SetDirectionIndicators ();
    }

    // **PRIVATE**

	private string ConstructLabel()
	{
		// With prefix A, entry B, suffix C and only AddLineChangeAfterPrefix on, the result is A,
		// a newline, then BC.
		string constructedLabel = string.Empty;

		constructedLabel += LabelPrefix;

		if (AddLineChangeAfterPrefix)
			constructedLabel += "\n";
				
		constructedLabel += this.Labels[currentLabelIndex];

		if (AddLineChangeBeforeSuffix)
			constructedLabel += "\n";

		constructedLabel += LabelSuffix;

		return constructedLabel;
	}

    protected void SetDirectionIndicators ()
    {
        // Needs at least two indicators. Index 0 is the back arrow and index 1 the forward arrow,
        // as shown by which one is cleared at each end.
        if (DirectionIndicators.Length < 2 || DirectionIndicators[0] == null || DirectionIndicators[1] == null)
            return;

        if (WrapAround)
        {
            DirectionIndicators[0].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
            DirectionIndicators[1].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
        }
        else
        {
            // Without wrapping, the arrow that points past an end is cleared even while selected.
            // A one-entry array counts as the last entry, so only indicator 0 can show.
            if (currentLabelIndex == Labels.Length - 1)
            {
                DirectionIndicators[0].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
                DirectionIndicators[1].GetComponent<Image>().color = Color.clear;    
            }
            else if (currentLabelIndex == 0)
            {
                DirectionIndicators[0].GetComponent<Image>().color = Color.clear;
                DirectionIndicators[1].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
            }
            else
            {
                DirectionIndicators[0].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
                DirectionIndicators[1].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
            }
        }
    }
}
