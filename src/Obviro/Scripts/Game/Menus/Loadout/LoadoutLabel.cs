using System;
using UnityEngine;
using UnityEngine.UI;
using InControl;

/// <summary>
/// This label is meant to respond to switchlabel events and update the labels based on them. Unlike key binding labels this 
/// object should be activated when you want it active and the player should be able to edit it when this component is activated. 
/// This label should be able to be controlled by one player at a time due to the fact that profiles should have only one mech and weapon selected at a time.
/// Being active shouldn't mean just selected in the menu (in terms of navigation)
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class LoadoutLabel : SwitchableLabel
{

    #region Fields

    /// <summary>
    /// Chooses which list fills Labels and which player field a switch writes to.
    /// </summary>
    public LabelMode Mode;

    public LoadoutList MyList;

    [SerializeField]
    private Text classText;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private Image headerGraphic;

    [SerializeField]
    private Image backgroundGraphic;

    private PlayerBox myBox;

    #endregion

    #region Constructors

    #endregion

    #region Properties

    /// <summary>
    /// Static, so every enabled LoadoutLabel hears every change. The int is the sender's
    /// MyBox.zeroBasedIndex.
    /// </summary>
    public static event Action<LoadoutLabel, int> LoadoutChanged = delegate { };

    public PlayerBox MyBox
    {
        get
        {
            return myBox;
        }
        set
        {
            myBox = value;
        }
    }

    #endregion

    #region Unity Methods

    protected override void Awake()
    {
        // Labels is built before base.Awake. It stays unset while MyBox is null, which is why
        // OnEnable retries.
        InitLabelArray();
        base.Awake();
    }

    protected override void OnDisable()
    {
        LoadoutChanged -= HandleLoadoutChanged;
    }

    protected override void OnEnable()
    {
        if (Labels == null || Labels.Length == 0)
        {
            InitLabelArray();
        }

        UpdateLabels();
        
        // Switching is reopened on every enable; the campaign check below may close it again.
        AllowSwitching = true;

        if (GameManager.CurrentGameMode == GameMode.Campaign)
        {
            CheckCampaignRestrictions();
        }

        // Subscribed after UpdateLabels, so this label's own broadcast from OnEnable is not
        // delivered back to it.
        LoadoutChanged += HandleLoadoutChanged;
    }

    /// <summary>
    /// Handles the loadout changed event.
    /// If this object was involved in the other object changing this label is updated.
    /// </summary>
    /// <param name="label">Label.</param>
    /// <param name="index">Index.</param>
    private void HandleLoadoutChanged(LoadoutLabel label, int index)
    {
        // We are checking for weapon changing. I know this is confusing but its true.
        if (label != this && index == myBox.zeroBasedIndex && label.Mode == LabelMode.MechClass)
        {
            // Runs when another mech-class label for the same player changes. The refresh raises
            // LoadoutChanged again, and only mech-class senders cause further refreshes.
            UpdateLabels();
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    #endregion

    #region IChangeValue implementation

    /// <summary>
    /// Example: with 4 labels, index 3 goes to 0 when WrapAround is set and stays at 3 when it is
    /// not.
    /// </summary>
    public override void Next()
    {
        // If we are stopping at the end of the loop return.
        if (currentLabelIndex == Labels.Length - 1 && !WrapAround)
        {
            return;
        }

        // Increment the index by one. Mark it as 0 if we would index outside the arrays range.
        currentLabelIndex = (currentLabelIndex == Labels.Length - 1) ? 0 : currentLabelIndex + 1;

        // Player data is written before the labels, so UpdateLabels shows the new selection.
        UpdatePlayerAndProfile();

        UpdateLabels();
        Utility.PlaySound(switchAudioClipName);
    }

    public override void Previous()
    {
        // If we are stopping at the end of the loop return.
        if (currentLabelIndex == 0 && !WrapAround)
        {
            return;
        }

        // Decrement the index by one. Mark it as the last index of the array if we went into the negatives.
        currentLabelIndex = (currentLabelIndex == 0) ? Labels.Length - 1 : currentLabelIndex - 1;

        // Example: with 4 labels and WrapAround set, index 0 goes to 3.
        UpdatePlayerAndProfile();

        UpdateLabels();
        Utility.PlaySound(switchAudioClipName);
    }

    #endregion

    #region ISwitchableLabel implementation

    private void InitLabelArray()
    {
        if (myBox == null)
        {
            return;
        }

        switch (Mode)
        {
            case LabelMode.PrimaryWeapon:
                // Labels follow the order of ItemManager.PrimaryWeapons. UpdatePlayerAndProfile
                // casts the label index straight to WeaponType, so this order must match the enum
                // values.
                System.Collections.Generic.List<WeaponType> PrimarytWeapons = Singleton<ItemManager>.Instance.PrimaryWeapons;
                Labels = new string[PrimarytWeapons.Count];

                for (int i = 0; i < PrimarytWeapons.Count; ++i)
                {
                    Labels[i] = Singleton<ItemManager>.Instance.GetWeapon(PrimarytWeapons[i]).name.ToUpper();
                }

                break;
            case LabelMode.SecondaryWeapon:
                // Secondary labels map to WeaponType values offset by 100: label 2 becomes
                // WeaponType 102.
                System.Collections.Generic.List<WeaponType> SecondaryWeapons = Singleton<ItemManager>.Instance.SecondaryWeapons;
                Labels = new string[SecondaryWeapons.Count];

                for (int i = 0; i < SecondaryWeapons.Count; ++i)
                {
                    Labels[i] = Singleton<ItemManager>.Instance.GetWeapon(SecondaryWeapons[i]).name.ToUpper();
                }

                break;
            case LabelMode.MechClass:
                // Expects exactly four MechClass values, 0 to 3, each with a MechInfo prefab under
                // MechInfoPath.
                Labels = new string[4];
                
                for (int i = 0; i < 4; ++i)
                {
                    Labels[i] = Resources.Load<GameObject>(ItemManager.MechInfoPath + ((MechClass)i)).GetComponent<MechInfo>().uiName.ToUpper();
                }

                break;
        }
    }

    private void CheckCampaignRestrictions()
    {
        // Returns without restricting anything when the flag is set or the campaign has no entry
        // for this box.
        if (Singleton<GameManager>.Instance.Info.BostonDemo || Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo.Count <= myBox.zeroBasedIndex)
        {
            return;
        }

        // The mech is locked once this player's campaign entry records a mech selection.
        bool disallowMechChange = Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo.Count > myBox.Player.PlayerIndex && Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo[myBox.Player.PlayerIndex].mechSelected;

        switch (Mode)
        {
            case LabelMode.MechClass:

                AllowSwitching = Singleton<CampaignManager>.Instance.CurrentCampaign.MechChangeIsAllowed && !disallowMechChange;

                if(!AllowSwitching ){
                    // Only the mech-class label is restricted; weapon labels stay switchable in a
                    // campaign.
                    descriptionText.text = "LOCKED\n\nMech can only be selected in the beginning of the campaign.";
                }
                break;
        }
    }

    public void UpdatePlayerAndProfile()
    {
        switch (Mode)
        {
            case LabelMode.PrimaryWeapon:

                // PlayerType is PlayerIndex + 1, so player index 0 becomes PlayerType 1.
                myBox.Player.PrimaryWeapon = new WeaponData((PlayerType)(myBox.Player.PlayerIndex + 1), (WeaponType)currentLabelIndex);
                myBox.Player.PrimaryWeaponType = myBox.Player.PrimaryWeapon.WeaponType;

                myBox.UpdatePrimaryWeapon();

                break;
            case LabelMode.SecondaryWeapon:

                myBox.Player.SecondaryWeapon = new WeaponData((PlayerType)(myBox.Player.PlayerIndex + 1), (WeaponType)(currentLabelIndex + 100));
                myBox.Player.SecondaryWeaponType = myBox.Player.SecondaryWeapon.WeaponType;

                myBox.UpdateSecondaryWeapon();

                break;
            case LabelMode.MechClass:

                myBox.Player.SelectedMech = new Mech((MechClass)currentLabelIndex);

                if (GameManager.CurrentGameMode == GameMode.Campaign && Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo.Count > myBox.zeroBasedIndex)
                {
                    // In a campaign the new mech takes the stats stored for this player, so
                    // changing class does not reset them.
                    myBox.Player.SelectedMech.Stats = Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo[myBox.zeroBasedIndex].mechStats;
                }

                myBox.UpdatePlayerModel();

                break;
        }
    }
    
    private void SetWeaponInfoLabels(Weapon weapon, int weaponIndex)
    {
        if(myBox == null)
        {
            return;
        }

        // weaponIndex is the label position. For secondary weapons that is the enum value minus
        // 100.
        SetLabel(weaponIndex);
        classText.text = weapon.weaponClass;
        descriptionText.text = weapon.description;
    }

    private void SetMechInfoLabels(Mech mech)
    {
        if (mech == null)
        {
            // With no mech, label 0 is shown and both text fields are cleared.
            SetLabel(0);
            descriptionText.text = string.Empty;
            classText.text = string.Empty;
            
        }
        else
        {
            SetLabel((int)mech.MechClass);
            // Underscores in mech descriptions become line breaks.
            descriptionText.text = mech.mechInfo.description.Replace("_", "\n");
            classText.text = mech.mechInfo.classDescription.ToLower();
        }
    }

    private void UpdateLabels()
    {
        if (myBox == null)
        {
            return;
        }

        switch (Mode)
        {
            case LabelMode.PrimaryWeapon:

                if (myBox.Player == null)
                {
                    // With no player, the default Primary_Cannon is shown at label 0.
                    SetWeaponInfoLabels(Singleton<ItemManager>.Instance.GetWeapon(WeaponType.Primary_Cannon), 0);
                }
                else
                {
                    SetWeaponInfoLabels(Singleton<ItemManager>.Instance.GetWeapon(myBox.Player.PrimaryWeaponType), (int)myBox.Player.PrimaryWeaponType);
                }

                break;

            case LabelMode.SecondaryWeapon:

                if (myBox.Player == null)
                {
                    SetWeaponInfoLabels(Singleton<ItemManager>.Instance.GetWeapon(WeaponType.Secondary_Beam), 0);
                }
                else
                {
                    // Subtracting 100 turns a secondary WeaponType back into a label index.
                    SetWeaponInfoLabels(Singleton<ItemManager>.Instance.GetWeapon(myBox.Player.SecondaryWeaponType), (int)myBox.Player.SecondaryWeaponType - 100);
                }

                break;
            case LabelMode.MechClass:
                if (myBox.Player == null || myBox.Player.SelectedMech == null)
                {
                    SetMechInfoLabels(null);
                }
                else
                {
                    SetMechInfoLabels(myBox.Player.SelectedMech);
                }

                break;
        }

        // Raised on every refresh, including those from OnEnable and HandleLoadoutChanged.
        LoadoutChanged(this, myBox.zeroBasedIndex);
    }

    public enum LabelMode
    {
        PrimaryWeapon,
        SecondaryWeapon,
        MechClass,
    }
    #endregion
}
