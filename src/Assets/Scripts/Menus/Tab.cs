/*
 * Describes one tab of a TabbedMenuView, serialized for the inspector. The inspector sets its name
 * and content prefab; the view fills in the button, the content instance, the index and the parent
 * during its Awake. Activate turns the content on, and only when the content has an Animation it
 * sets the parent's tab-switching lock, which Show clears again at once. Deactivate and Disable
 * both turn the content off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class Tab {

    public string name;
    public GameObject contentPrefab;

    private TabbedMenuView parent;
    private Button tabButton;
    private GameObject content;
    private int index;

    public TabbedMenuView Parent { get { return parent; } set { parent = value; } }
    public Button TabButton { get { return tabButton; } set { tabButton = value; } }
    public GameObject Content { get { return content; } set { content = value; } }
    public int Index { get { return index; } set { index = value; } }

    // Public methods

    public void Activate()
    {
        content.SetActive(true);
        Animation anim = content.GetComponent<Animation>();

        if (anim != null)
        {
            parent.LockTabSwitching = true;
            this.Show();
        }
    }

    public void Disable()
    {
        content.gameObject.SetActive(false);
    }

    public void Deactivate()
    {
        this.Hide();
    }

    // Private methods

    private void Show()
    {
        parent.LockTabSwitching = false;
        GameManager.GlobalEventSystem.enabled = true;
    }

    private void Hide ()
    {
        // Unlike Disable, hiding also clears the parent's tab lock and turns the global event
        // system back on.
        content.SetActive (false);

        parent.LockTabSwitching = false;
        GameManager.GlobalEventSystem.enabled = true;
    }
}
