/*
 * Base for menu screens. While enabled it listens to NewMenuManager.MenuChanged and plays a
 * fade-in or fade-out clip when its own menu is entered or left. Update turns an Action2 press on
 * the master device into GoBack, which switches to a stored back route or a fixed target.
 * Overrides must call the base versions to keep the subscription and the back handling.
 */
using InControl;
using UnityEngine;

public class MenuView : MonoBehaviour
{
    public NewMenuManager.Menu MyMenu;
    public GameObject FirstActive;
    public bool UseBackButtonRoute;
    public GameObject GoHereOnBackPress;
    public int Order;
    private GameObject backButtonRoute;

    /// <summary>
    /// Where GoBack goes when UseBackButtonRoute is set; Update also requires it to be non-null
    /// before any back press on the main menu.
    /// </summary>
    public GameObject BackButtonRoute
    {
        get { return backButtonRoute; }
        set
        {
            backButtonRoute = value;
        }
    }

    protected virtual void OnDisable()
    {
        NewMenuManager.MenuChanged -= new System.Action<NewMenuManager.Menu, NewMenuManager.Menu>(this.OnMenuChanged);
    }

    protected virtual void OnEnable()
    {
        NewMenuManager.MenuChanged += new System.Action<NewMenuManager.Menu, NewMenuManager.Menu>(this.OnMenuChanged);
    }

    private void OnMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to)
    {
        // from is checked first, so if both ends name this menu it is hidden.
        if (from == this.MyMenu)
        {
            this.Hide();
            return;
        }
        if (to == this.MyMenu)
        {
            this.Show();
        }
    }

    protected void Show()
    {
        // In game with timeScale below 1, the fade runs through AnimationExtensions.Play on a
        // coroutine owned by GameManager instead of through Animation.Play, which advances with
        // scaled time.
        if ((Singleton<GameManager>.Instance.CurrentScene == Scene.InGame) && (Time.timeScale < 1f))
        {
            Singleton<GameManager>.Instance.StartCoroutine(AnimationExtensions.Play(base.GetComponent<Animation>(), "menu_FadeIn", false, null));
        }
        else
        {
            base.GetComponent<Animation>().Play("menu_FadeIn");
        }
    }

    protected void Hide()
    {
        if ((Singleton<GameManager>.Instance.CurrentScene == Scene.InGame) && (Time.timeScale < 1f))
        {
            Singleton<GameManager>.Instance.StartCoroutine(AnimationExtensions.Play(base.GetComponent<Animation>(), "menu_FadeOut", false, null));
        }
        else
        {
            base.GetComponent<Animation>().Play("menu_FadeOut");
        }
    }

    protected virtual void Update()
    {
        // Back input is ignored with no master device, for views whose menu is None, and while a
        // MessageBox holds input.
        if (InputManager.MasterDevice == null || this.MyMenu == NewMenuManager.Menu.None || !MessageBox.AllowInput)
        {
            return;
        }

        if (InputManager.MasterDevice.Action2.WasPressed)
        {
            if ((Singleton<GameManager>.Instance.CurrentGameState == GameState.InGameOptions) && GameManager.GlobalEventSystem.enabled)
            {
                return;
            }
            // On the main menu a back press goes back only when this view is the current menu and
            // a back route is set, even when GoHereOnBackPress would be the target.
            if ((Singleton<GameManager>.Instance.CurrentGameState == GameState.MainMenu) && GameManager.GlobalEventSystem.enabled && (Singleton<NewMenuManager>.Instance.CurrentMenuView == this.MyMenu) && (this.backButtonRoute != null) && (Singleton<NewMenuManager>.Instance.CurrentMenuView != NewMenuManager.Menu.None))
            {
                this.GoBack(true);
            }
        }
    }

    /// <summary>
    /// Takes a bool in the same shape as MessageBox.ConfirmAnswer. False keeps the menu and
    /// reselects FirstActive; true switches to the back route, or, with UseBackButtonRoute off, to
    /// GoHereOnBackPress when one is set.
    /// </summary>
    protected virtual void GoBack(bool answer)
    {
        if (!answer)
        {
            GameManager.GlobalEventSystem.SetSelectedGameObject(this.FirstActive);
            return;
        }
        if (this.UseBackButtonRoute)
        {
            Singleton<NewMenuManager>.Instance.SwitchMenu(this.backButtonRoute);
            return;
        }
        if (this.GoHereOnBackPress != null)
        {
            Singleton<NewMenuManager>.Instance.SwitchMenu(this.GoHereOnBackPress);
        }
    }
}
