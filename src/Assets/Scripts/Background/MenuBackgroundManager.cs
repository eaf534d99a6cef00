/*
 * Switches the menu backdrop camera off on entering the loadout and back on when leaving it for
 * the gauntlet, campaign or briefing menus.
 */
using UnityEngine;

public class MenuBackgroundManager : MonoBehaviour
{

    [SerializeField]
    private Camera backdropCamera;
    [SerializeField]
    private GameObject playerReflectionsContainer;

    private Color fogColor;

    private void Awake()
    {
        fogColor = RenderSettings.fogColor;
    }

    private void OnDisable()
    {
        NewMenuManager.MenuChanged -= HandleMenuChanged;
    }

    private void OnEnable()
    {
        NewMenuManager.MenuChanged += HandleMenuChanged;
    }

    private void HandleMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to)
    {
        if (to == NewMenuManager.Menu.Loadout)
        {
            // Both the camera component and its object are switched off, so the backdrop stops
            // rendering.
            backdropCamera.enabled = false;
            backdropCamera.gameObject.SetActive(false);
        }
        else if (to == NewMenuManager.Menu.Gauntlet || to == NewMenuManager.Menu.Campaign || to == NewMenuManager.Menu.Briefing)
        {
            // Only a transition out of the loadout re-enables the camera; moves between other
            // menus leave it as it is.
            if (from == NewMenuManager.Menu.Loadout)
            {
                backdropCamera.gameObject.SetActive(true);
                backdropCamera.enabled = true;
            }
        }
    }
    
}
