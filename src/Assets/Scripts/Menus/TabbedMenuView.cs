/*
 * Builds one button and one content instance per Tab at Awake, and moves focus between the column
 * of tab buttons and the active tab's content. Moving onto a button switches tabs through
 * SwitchTab, and clicking it enters the content through ToContent. In the Options menu, Action2
 * returns focus to the buttons through ToButtons, asking for confirmation first when an edited
 * temporary custom preset would be left. Each change to inButtons is copied into the Animator's
 * inButtons bool, and lockTabSwitching blocks Update input while a tab is being hidden or shown.
 */
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabbedMenuView : MenuView
{
    public GameObject buttonPrefab;
    [SerializeField] private Transform contentParent;
    [SerializeField] private Transform buttonsParent;
    public List<Tab> Tabs = new List<Tab>();
    public Color ActiveColor;
    public Color InactiveColor;
    public bool WrapAround;

    private bool inButtons = true;
    private Tab currentTab;
    private bool lockTabSwitching;

    private Animator animator;

    public Tab CurrentTab { get { return currentTab; } }

    public bool LockTabSwitching { get { return lockTabSwitching; } set { lockTabSwitching = value; } }

    void Awake ()
    {
        // Returning here builds no buttons or content for any tab.
        if (!buttonPrefab.GetComponent<Button> ())
        {
            Debug.LogWarning ("A tab button needs a Button UI component!");
            return;
        }

        animator = GetComponent<Animator> ();

        for (int i = 0; i < Tabs.Count; i++)
        {
            int tabIndex = i;
            Tabs[i].Parent = this;

            // setup the button
            Button button = (Instantiate (buttonPrefab) as GameObject).GetComponent<Button> ();
            button.name = this.Tabs[i].name;
            // The button prefab's first child must hold the Text that shows the tab name in upper
            // case.
            button.transform.GetChild(0).GetComponent<Text> ().text = button.name.ToUpper();
            button.transform.SetParent (buttonsParent, false);

            TabButton thisTabButton = button.GetComponent<TabButton> ();
            thisTabButton.MyTabbedView = this;
            // MyTabIndex is the tab's position in Tabs, the same index SwitchTab takes.
            thisTabButton.MyTabIndex = i;

            Tabs[i].TabButton = button;

            SetButtonListener (Tabs[i].TabButton, tabIndex);
            Tabs[i].Index = tabIndex;

            // setup the content
            GameObject tabContent = Instantiate (Tabs[i].contentPrefab);
            tabContent.transform.SetParent (contentParent, false);
            Tabs[i].Content = tabContent;

            // All content starts inactive; OnEnable later activates tab 0 through SwitchTab.
            Tabs[i].Disable ();
        }

        SetExplicitNavigationForTabButtons ();
    }

    private void SetButtonListener(Button b, int index)
    {
        // The handler ignores which button was clicked and enters the current tab's content, which
        // is the tab chosen by moving onto its button.
        b.onClick.AddListener (delegate 
            {
                ToContent ();
            });
    }

    protected override void OnDisable ()
    {
        NewMenuManager.MenuChanged -= HandleMenuChanged;

        base.OnDisable();

        // Clearing currentTab makes the next OnEnable's SwitchTab(0) run in full instead of
        // returning early on the same tab.
        currentTab = null;
        inButtons = true;
        animator.SetBool ("inButtons", inButtons);
    }

    protected override void OnEnable ()
    {
        NewMenuManager.MenuChanged += HandleMenuChanged;

        // Forced off on every enable, whatever the inspector says.
        WrapAround = false;
        base.OnEnable();

        if (Singleton<GameManager>.Instance.CurrentGameState == GameState.InGameOptions)
        {
            Show ();
        }

        SwitchTab (0);
        // Selecting the first button also fires TabButton.OnSelect, which returns early because
        // tab 0 is already current.
        GameManager.GlobalEventSystem.SetSelectedGameObject(currentTab.TabButton.gameObject);

        lockTabSwitching = false;
    }

	public void DeactivateActiveTab()
	{
		StartCoroutine (HideTabHelper (currentTab.Content));
	}

    void HandleMenuChanged (NewMenuManager.Menu from, NewMenuManager.Menu to)
    {
        // Reacts only when leaving this view's own menu, and hides whichever tab is showing.
        if (from != MyMenu)
            return;
		
        StartCoroutine(HideTabHelper(currentTab.Content));
    }

	protected override void Update ()
	{
        // Input is ignored unless this view belongs to the Options menu, message boxes allow input
        // and no tab change is in progress.
        if (MyMenu != NewMenuManager.Menu.Options || !MessageBox.AllowInput || lockTabSwitching)
            return;

        if (InputManager.MasterDevice.Action2.WasPressed && !inButtons)
        {
            // Confirmation is asked only when the current preset is the temporary custom one, it
            // has been edited and the open tab's content name contains "ustom"; ToButtons receives
            // the answer.
            if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label == CustomizableOptions.TempCustomName && currentTab.Content.name.Contains ("ustom") &&
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.HasBeenEdited)
            {
                MessageBox.Create ("confirmation", "The \"Temporary Custom\" option preset is only for temporary changes and does not get saved unless named. Do you wish to continue without saving the preset?",
                        MessageBox.BoxType.Confirmation, currentTab.TabButton.gameObject, ToButtons, 5f);
            }
            else
                ToButtons (true);
        }
        else
            base.Update ();
    }

	public void ToButtons(bool answer)
	{
        // A declined confirmation leaves focus in the content.
        if (!answer)
            return;

        inButtons = true;
        animator.SetBool ("inButtons", inButtons);

        GameManager.GlobalEventSystem.SetSelectedGameObject(currentTab.TabButton.gameObject);

    }

    public void ToContent ()
	{
        inButtons = false;
        animator.SetBool ("inButtons", inButtons);

        // Needs a ListView component on the current tab's content.
        currentTab.Content.GetComponent<ListView>().SetFirstAsActive();
    }

	protected override void GoBack (bool answer)
    {
        // Declining the go-back confirmation puts focus on the first entry of the tab's
        // OptionsList instead of leaving the menu.
        if (!answer)
        {
            currentTab.Content.GetComponent<OptionsList>().SetFirstAsActive();
            return;
        }

        base.GoBack (answer);
    }

    void SetExplicitNavigationForTabButtons ()
    {
        for (int i = 0; i < Tabs.Count; i++)
        {
            Navigation n = new Navigation();
            n.mode = Navigation.Mode.Explicit;
            // Chains the buttons up and down in list order and stops at both ends; with 3 tabs the
            // first has no up target and the third has no down target.
            n.selectOnDown = i == Tabs.Count - 1 ? null : Tabs[i+1].TabButton;
            n.selectOnUp = i == 0 ? null : Tabs[i-1].TabButton;
            Tabs[i].TabButton.navigation = n;
        }
    }

    public void SwitchTab (int index, bool activateFirst = false)
    {
        Tab tab = Tabs[index];
        // Picking the current tab again does nothing.
        if (tab == this.currentTab)
            return;

        if (this.currentTab != null)
        {
            // With activateFirst the old tab is hidden at once through Deactivate; otherwise its
            // content is turned off and tab switching stays locked until the end of the frame.
            if (activateFirst)
                currentTab.Deactivate ();
            else
                StartCoroutine (HideTabHelper(this.currentTab.Content));
        }

        this.currentTab = tab;
        currentTab.Activate ();

        // Focus enters the content only when asked and when the content has a ListView; otherwise
        // the view goes back to button mode.
        if (activateFirst && currentTab.Content.GetComponent<ListView>())
        {
            ToContent ();
        }
        else
        {
            inButtons = true;
            animator.SetBool ("inButtons", inButtons);
        }
    }

    private IEnumerator HideTabHelper(GameObject content)
    {
        // The lock lasts until WaitForEndOfFrame, so Update ignores input for the rest of the
        // frame in which the tab was hidden.
        content.SetActive(false);

		this.lockTabSwitching = true;
		yield return new WaitForEndOfFrame();
		this.lockTabSwitching = false;
	}
}
