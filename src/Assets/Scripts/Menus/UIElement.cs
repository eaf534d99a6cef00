/*
 * Plays a named UI sound when the event system selects this element, except during gameplay or
 * while no menu view is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

public class UIElement : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private bool dontPlaySoundOnFirstActivate;
    [SerializeField] private string onSelectSoundName = "ui_beep4";
    private bool isSelected;
    private bool firstSelectDone;

    public virtual void OnSelect(BaseEventData eventData)
    {
        if (Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame)
            return;

        // isSelected stops repeated selects with no deselect in between from replaying the sound.
        // With dontPlaySoundOnFirstActivate, the first counted selection is silent.
        if (isSelected || (Singleton<NewMenuManager>.Instance != null && Singleton<NewMenuManager>.Instance.CurrentMenuView == NewMenuManager.Menu.None))
            return;

        isSelected = true;

        if (dontPlaySoundOnFirstActivate && !firstSelectDone)
        {
            firstSelectDone = true;
            return;
        }

        Utility.PlaySound(onSelectSoundName);
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        // Deselects during gameplay are ignored, so an element selected before play still counts
        // as selected later, and its next select stays silent.
        if (Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame)
            return;

        isSelected = false;
    }
}
