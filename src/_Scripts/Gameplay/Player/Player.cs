using System;
using System.Collections.Generic;
using InControl;

/// <summary>
/// A joined player: device, loadout, mech, card upgrades and credits. Lives across scenes; InGamePlayer is its mech in a level.
/// </summary>
public class Player
{
    public class InputSettings
    {
        public InputDevice Controller { get; set; }
        public bool AutoFire { get; set; }

        public InputSettings(InputDevice controller)
        {
            Controller = controller;
        }

        public void SetController(InputDevice controller)
        {
            Controller = controller;
        }
    }

    public static int statBaseCap = 50;
    public static event Action<Player> ResourceAmountChanged = delegate { };

    private Campaign.PlayerCampaignInfo campaignInfo;
    private int currentResources;

    public string NameTag { get; private set; }
    public int PlayerIndex { get; private set; }
    public InputSettings PlayerInputSettings { get; set; }
    public Mech SelectedMech { get; set; }
    public WeaponData PrimaryWeapon { get; set; }
    public WeaponData SecondaryWeapon { get; set; }
    public WeaponType PrimaryWeaponType { get; set; }
    public WeaponType SecondaryWeaponType { get; set; }
    public List<int> cardUpgrades;
    public int TotalResources { get; set; }
    public PlayerManager InGamePlayer { get; set; }

    public PlayerType PlayerType { get { return (PlayerType)(PlayerIndex + 1); } }

    public int CurrentResources
    {
        get { return currentResources; }
        set
        {
            currentResources = value;
            ResourceAmountChanged(this);
        }
    }

    public float MeleeDamageMultiplier { get { return SelectedMech.MeleeDamageMultiplier; } }
    public float AttackSpeedMultiplier { get { return SelectedMech.AttackSpeedMultiplier; } }
    public float WeaponCooldownMultiplier { get { return SelectedMech.WeaponCooldownMultiplier; } }

    public Player(string nameTag, int playerIndex)
    {
        NameTag = nameTag;
        PlayerIndex = playerIndex;
    }

    public Player(string nameTag, int playerIndex, Campaign.PlayerCampaignInfo campaignInfo) : this(nameTag, playerIndex)
    {
        this.campaignInfo = campaignInfo;
    }

    /// <summary>
    /// Gives the player its loadout: the one saved in the campaign, or the first mech and weapons.
    /// </summary>
    public void Initialize()
    {
        if (campaignInfo != null)
        {
            SelectedMech = new Mech(campaignInfo.mechClass);
            SelectedMech.Stats = campaignInfo.mechStats;
            PrimaryWeaponType = campaignInfo.primaryWeaponInUse;
            SecondaryWeaponType = campaignInfo.secondaryWeaponInUse;
            cardUpgrades = campaignInfo.upgradeCards;
            TotalResources = campaignInfo.totalResources;
            CurrentResources = campaignInfo.resources;
        }
        else
        {
            SelectedMech = new Mech((MechClass)0);
            PrimaryWeaponType = WeaponType.Primary_Cannon;
            SecondaryWeaponType = WeaponType.Secondary_Beam;
            cardUpgrades = new List<int>();
        }
        PrimaryWeapon = new WeaponData(PlayerType, PrimaryWeaponType);
        SecondaryWeapon = new WeaponData(PlayerType, SecondaryWeaponType);
    }

    /// <summary>
    /// Takes the player's mech out of the level, if it is in one.
    /// </summary>
    public void Destroy()
    {
        if (InGamePlayer != null)
        {
            Singleton<PoolManager>.Instance.Despawn(InGamePlayer.gameObject);
        }
        InGamePlayer = null;
    }

    public bool HasCard(int cardId)
    {
        return cardUpgrades.Contains(cardId);
    }

    /// <summary>
    /// Pays for the card and gives it to the player; false if it is owned already or too dear.
    /// </summary>
    public bool TryToBuyCard(CardUpgrade card)
    {
        if (card == null || (card.Category == CardUpgrade.UpgradeCategory.PassiveBehaviour && HasCard(card.Id)))
        {
            return false;
        }
        int cost = card.AdjustedCost(this);
        if (cost > CurrentResources)
        {
            return false;
        }
        CurrentResources -= cost;
        card.AddToPlayer(this);
        return true;
    }
}
