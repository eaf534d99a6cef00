/*
 * Fills the briefing's text fields and image from the campaign's current level each time the view
 * is enabled. While this view is the active menu, pressing Action1 switches to the loadout menu.
 */
using InControl;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionBriefing : MenuView
{
    [SerializeField]
    private Text missionTitle;
    [SerializeField]
    private Text missionDate;
    [SerializeField]
    private Text missionTime;
    [SerializeField]
    private Text missionTimeStandard;
    [SerializeField]
    private Text missionLocation;
    [SerializeField]
    private Text missionDescription;
    [SerializeField]
    private RawImage missionImage;

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Level currentLevel = Singleton<CampaignManager>.Instance.CurrentCampaign.CurrentLevel;
        // Only the title is upper-cased; the other fields show the level's strings as stored.
        this.missionTitle.text = currentLevel.operationName.ToUpper();
        this.missionDate.text = currentLevel.operationDate;
        this.missionTime.text = currentLevel.operationTime;
        this.missionTimeStandard.text = currentLevel.operationTimeStandard;
        this.missionLocation.text = currentLevel.operationLocation;
        this.missionDescription.text = currentLevel.operationDescription;
        // When the level has no image, the texture from the previous enable, or the one set in the
        // scene, stays in place.
        if (currentLevel.operationImage != null)
        {
            this.missionImage.texture = currentLevel.operationImage;
        }
    }

    protected override void Update()
    {
        base.Update();
        // All four checks must pass, so input is ignored while a message box blocks it or another
        // menu is current.
        if (InputManager.MasterDevice != null && MessageBox.AllowInput && Singleton<NewMenuManager>.Instance.CurrentMenuView == this.MyMenu && InputManager.MasterDevice.Action1.WasPressed)
        {
            Singleton<NewMenuManager>.Instance.SwitchMenu(NewMenuManager.Menu.Loadout);
        }
    }
}
