/*
 * Lists saved campaigns as pooled labels under a container when the menu is enabled. Whenever a
 * campaign is deleted, the list is rebuilt by despawning every pooled child and spawning fresh
 * labels. Pressing Action4 while a non-dummy label is selected opens a confirmation box that is
 * handed DeleteCampaign as its action. The centering component is pointed back at the first child
 * on disable and after each rebuild.
 */
using MEC;
using UnityEngine;
using UnityEngine.EventSystems;

public class CampaignMenu : MenuView
{
    [SerializeField]
    private RectTransform saveGameContainer;

    private CenterToTargetTransform center;
    
    private SaveGameLabel selectedSaveGameLabel;
    
    public SaveGameLabel SelectedSaveGameLabel
    {
        get
        {
            return selectedSaveGameLabel;
        }
        set
        {
            selectedSaveGameLabel = value;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Pairs with the subscription in OnEnable so a hidden menu does not rebuild its labels.
        CampaignManager.CampaignDeleted -= HandleCampaignDeleted;
        center.TransformToCenter = transform.GetChild(0) as RectTransform;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetLabels();
        if(center == null)
        {
            center = GetComponent<CenterToTargetTransform>();
        }
        CampaignManager.CampaignDeleted += HandleCampaignDeleted;
    }

    private void HandleCampaignDeleted(Campaign campaign)
    {
        // Every PoolObject under this menu is despawned, not only the labels inside the container.
        var labels = GetComponentsInChildren<PoolObject>();
        foreach(var l in labels)
        {
            Singleton<PoolManager>.Instance.Despawn(l.gameObject, false);
        }
        SetLabels();
        center.TransformToCenter = transform.GetChild(0) as RectTransform;
    }

    private void SetLabels()
    {
        foreach(var c in Singleton<CampaignManager>.Instance.SavedCampaigns)
        {
            var label = Singleton<PoolManager>.Instance.Spawn("SaveGameLabel", Vector3.zero).GetComponent<SaveGameLabel>();
            label.transform.SetParent(saveGameContainer, false);
            label.Setup(c);
        }
    }

    protected override void Update()
    {
        base.Update();
        if(InControl.InputManager.MasterDevice.Action4.WasPressed && !selectedSaveGameLabel.UsedAsDummy)
        {
            MessageBox.Create("Confirm delete", "Are you sure you want to delete this campaign save data?",
            MessageBox.BoxType.Confirmation, saveGameContainer.GetChild(0).gameObject, Singleton<CampaignManager>.Instance.DeleteCampaign, 5f, false);
        }
    }
}
