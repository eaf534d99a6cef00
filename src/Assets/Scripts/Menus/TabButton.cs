/*
 * Switches the TabbedMenuView to this button's tab when the UI selection moves onto the button,
 * and does nothing if that tab is already current.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TabButton : MonoBehaviour, ISelectHandler
{
    public TabbedMenuView MyTabbedView;
    public int MyTabIndex;

    public void OnSelect (BaseEventData data)
    {
        if (MyTabbedView.CurrentTab.Index == MyTabIndex)
            return;

        MyTabbedView.SwitchTab (MyTabIndex, false);
    }
}
