using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// List entry for one saved campaign. Selecting it marks the campaign as selected, and clicking
/// loads it and opens the briefing.
/// </summary>
public class SaveGameLabel : MonoBehaviour, ISelectHandler
{
    /// <summary>
    /// The day the game was saved
    /// </summary>
    [SerializeField] private Text saveText;
    /// <summary>
    /// Used as dummy save
    /// </summary>
    [SerializeField] private bool useAsDummy = false;

    public bool UsedAsDummy
    {
        get { return useAsDummy; }
    }

    private Button button;

    /// <summary>
    /// The campaign that is linked to this save game
    /// </summary>
    private Campaign myCampaign;

    private void OnDisable()
    {
        // prevent auto switching menus, when this is a dummy save
        if (useAsDummy)
        {
            return;
        }

        GameManager.SceneLoadStarted -= HandleSceneLoadStarted;
        NewMenuManager.MenuChanged -= HandleMenuChanged;
    }
    private void OnEnable()
    {
        // prevent auto switching menus, when this is a dummy save
        if(useAsDummy)
        {
            return;
        }

        GameManager.SceneLoadStarted += HandleSceneLoadStarted;
        NewMenuManager.MenuChanged += HandleMenuChanged;
    }

    /// <summary>
    /// Destroy this when the game scene is loaded
    /// </summary>
    /// <param name="gameManager"></param>
    /// <param name="scene"></param>
    void HandleSceneLoadStarted(GameManager gameManager, Scene scene)
    {
        // Only loading the in-game scene returns the label to the pool.
        if (scene != Scene.InGame)
            return;

        Singleton<PoolManager>.Instance.Despawn(gameObject);
    }

    /// <summary>
    /// Destroy this when another menu is loaded
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    void HandleMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to)
    {
        // Labels return to the pool only when leaving the campaign menu.
        if (from != NewMenuManager.Menu.Campaign)
            return;

        Singleton<PoolManager>.Instance.Despawn(gameObject);
    }

    public void Setup(Campaign campaign)
    {
        myCampaign = campaign;

        // Scale is reset because labels come from the pool.
        transform.localScale = Vector3.one;

        // Dummy labels keep the campaign but get no click handlers and no text.
        if (useAsDummy)
        {
            return;
        }

        if (button == null)
        {
            button = GetComponent<Button>();
        }

        // Clearing first stops a reused label from also acting on the campaign it held before.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => Singleton<CampaignManager>.Instance.LoadCampaign(campaign));
        button.onClick.AddListener(() => Singleton<NewMenuManager>.Instance.SwitchMenu(NewMenuManager.Menu.Briefing));
        // levelNames is indexed by the GameLevel enum value.
        saveText.text = "Operation " + campaign.CurrentLevel.operationName + " - " + Singleton<GameManager>.Instance.levelNames[(int)campaign.CurrentLevel.GameLevel] + "\n" +
                        campaign.TimeStamp.ToShortDateString() + " - " + campaign.TimeStamp.ToLongTimeString() + "\n";
        // Gives e.g. "1 player" or "3 players".
        saveText.text += campaign.PlayerInfo.Count.ToString() + ((campaign.PlayerInfo.Count == 1) ? " player" : " players");
    }

    public void OnSelect(BaseEventData data)
    {
        if(data.selectedObject != gameObject)
        {
            return;
        }

        Singleton<CampaignManager>.Instance.SelectedCampaign = myCampaign;
        // Needs a CampaignMenu and a CenterToTargetTransform on a parent object.
        GetComponentInParent<CampaignMenu>().SelectedSaveGameLabel = this;
        GetComponentInParent<CenterToTargetTransform>().TransformToCenter = transform as RectTransform;
    }
}
