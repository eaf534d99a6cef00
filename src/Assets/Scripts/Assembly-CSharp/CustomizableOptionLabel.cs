/*
 * Binds one selectable label to one field of the current customizable options preset, in both
 * directions. When Next or Previous steps the label, its index is turned into a value and passed
 * to the OptionsManager singleton. When a preset change is announced, or shortly after the label
 * is enabled, the preset's value is turned back into an index through SetLabel. While enabled, the
 * label stays subscribed to the preset-changed event and dims and locks its CanvasGroup when the
 * preset cannot be edited. The index-to-value mapping in ChangeOptionValue and its inverse in
 * UpdateCustomOptionUI must be kept in step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CustomizableOptionLabel : SwitchableLabel
{
    /// <summary>
    /// Chosen per instance; an option missing from both switches below leaves the label writing and
    /// showing nothing.
    /// </summary>
    public CustomizableOptions.Option MyCustomOption;

    /// <summary>
    /// Optional: it is fetched in Awake before base.Awake runs, and the null checks below let the
    /// label work without one.
    /// </summary>
    private CanvasGroup myCanvasGroup;

    protected override void Awake()
    {
        myCanvasGroup = GetComponent<CanvasGroup>();
        base.Awake();
    }

    protected override void OnDisable()
    {
        // Removes the static event handler, so a disabled label no longer reacts to preset
        // changes; this pairs with the subscription in OnEnable.
        OptionsManager.CustomizablePresetChanged -= OnCustomizablePresetChanged;
    }

    protected override void OnEnable()
    {
        OptionsManager.CustomizablePresetChanged += OnCustomizablePresetChanged;

        // The first refresh is deferred to a coroutine, which Unity stops if the GameObject is
        // deactivated before the 0.1 second wait ends.
        StartCoroutine(UpdateLabelAfterDelay());
    }

    private IEnumerator UpdateLabelAfterDelay()
    {
        yield return new WaitForSeconds(0.1f);
        UpdateCustomOptionUI(OptionsManager.Instance.CurrentCustomOptions);

        if (myCanvasGroup != null)
        {
            // Presets that cannot be edited show at 30% opacity and ignore input; editable ones
            // are fully opaque and interactive. The same rule is repeated in
            // OnCustomizablePresetChanged.
            myCanvasGroup.alpha = OptionsManager.Instance.CurrentCustomOptions.CanBeEdited ? 1f : 0.3f;
            myCanvasGroup.interactable = OptionsManager.Instance.CurrentCustomOptions.CanBeEdited;
        }
    }

    private void OnCustomizablePresetChanged(OptionsManager om, CustomizableOptions newOptions)
    {
        // Reads the options passed with the event rather than Instance.CurrentCustomOptions.
        UpdateCustomOptionUI(newOptions);

        if (myCanvasGroup != null)
        {
            myCanvasGroup.alpha = newOptions.CanBeEdited ? 1f : 0.3f;
            myCanvasGroup.interactable = newOptions.CanBeEdited;
        }
    }

    public override void Next()
    {
        base.Next();
        // Runs after base.Next, so the value sent uses whatever index the base class has just left
        // in currentLabelIndex.
        ChangeOptionValue();
    }

    public override void Previous()
    {
        base.Previous();

        ChangeOptionValue();
    }

    /// <summary>
    /// Enum-backed options cast the index straight to the enum, so label order must match the
    /// enum's order. EnemyAmount is the index plus one, so index 0 gives 1 and index 3 gives 4.
    /// BossSpawnFrequency takes the raw index.
    /// </summary>
    private void ChangeOptionValue()
    {
        switch (MyCustomOption)
        {
            case CustomizableOptions.Option.ReviveMode:
                OptionsManager.Instance.ChangeReviveMode((ReviveMode)currentLabelIndex);
                break;

            case CustomizableOptions.Option.WeaponRestrictions:
                OptionsManager.Instance.ChangeWeaponRestrictions((WeaponRestrictionMode)currentLabelIndex);
                break;

            case CustomizableOptions.Option.PowerupMode:
                OptionsManager.Instance.ChangePowerupMode((PowerupMode)currentLabelIndex);
                break;

            case CustomizableOptions.Option.FriendlyFire:
                OptionsManager.Instance.ChangeFriendlyFire((FriendlyFireMode)currentLabelIndex);
                break;

            case CustomizableOptions.Option.EnemyAmount:
                OptionsManager.Instance.ChangeEnemyAmount(currentLabelIndex + 1);
                break;

            case CustomizableOptions.Option.BossSpawnFrequency:
                OptionsManager.Instance.ChangeBossSpawnFrequency(currentLabelIndex);
                break;

            case CustomizableOptions.Option.ExplosionDamage:
                OptionsManager.Instance.ChangeExplosionDamage((ExplosionDamageMode)currentLabelIndex);
                break;

            case CustomizableOptions.Option.RandomEnemyWaves:
            case CustomizableOptions.Option.UpgradeStore:
            case CustomizableOptions.Option.EnemiesDropPowerUps:
            case CustomizableOptions.Option.EnemiesDropBoosts:
            case CustomizableOptions.Option.HardcoreMode:
            case CustomizableOptions.Option.IronManMode:
            case CustomizableOptions.Option.ScaleEnemyHealthByPlayerCount:
            case CustomizableOptions.Option.OnlySingleMechAllowed:
            case CustomizableOptions.Option.CampaignMechChangeAllowed:
            case CustomizableOptions.Option.NoMiss:
                // Index 1 means on and any other index means off, which matches the 1/0 mapping in
                // UpdateCustomOptionUI.
                OptionsManager.Instance.ChangeCustomizableOptionBool(MyCustomOption, currentLabelIndex == 1);
                break;
        }
    }

    /// <summary>
    /// Reverses ChangeOptionValue: it turns each stored option value back into the label index that
    /// produces it.
    /// </summary>
    private void UpdateCustomOptionUI(CustomizableOptions newOptions)
    {
        switch (MyCustomOption)
        {
            case CustomizableOptions.Option.WeaponRestrictions:
                SetLabel((int)newOptions.WeaponRestrictions);
                break;

            case CustomizableOptions.Option.ReviveMode:
                SetLabel((int)newOptions.Revive);
                break;

            case CustomizableOptions.Option.PowerupMode:
                SetLabel((int)newOptions.PowerupMode);
                break;

            case CustomizableOptions.Option.FriendlyFire:
                SetLabel((int)newOptions.FriendlyFire);
                break;

            case CustomizableOptions.Option.EnemyAmount:
                // Subtracts one to undo the +1 in ChangeOptionValue, so an EnemyAmount of 2
                // selects label index 1.
                SetLabel((int)newOptions.EnemyAmount - 1);
                break;

            case CustomizableOptions.Option.BossSpawnFrequency:
                SetLabel(newOptions.BossSpawnFrequency);
                break;

            case CustomizableOptions.Option.ExplosionDamage:
                SetLabel((int)newOptions.ExplosionDamage);
                break;

            case CustomizableOptions.Option.RandomEnemyWaves:
                // Each toggle shows index 1 when true and index 0 when false.
                SetLabel(newOptions.RandomEnemyWaves ? 1 : 0);
                break;

            case CustomizableOptions.Option.UpgradeStore:
                SetLabel(newOptions.UpgradeStore ? 1 : 0);
                break;

            case CustomizableOptions.Option.EnemiesDropPowerUps:
                SetLabel(newOptions.EnemiesDropPowerUps ? 1 : 0);
                break;

            case CustomizableOptions.Option.EnemiesDropBoosts:
                SetLabel(newOptions.EnemiesDropBoosts ? 1 : 0);
                break;

            case CustomizableOptions.Option.HardcoreMode:
                SetLabel(newOptions.HardcoreMode ? 1 : 0);
                break;

            case CustomizableOptions.Option.IronManMode:
                SetLabel(newOptions.IronManMode ? 1 : 0);
                break;

            case CustomizableOptions.Option.ScaleEnemyHealthByPlayerCount:
                SetLabel(newOptions.ScaleEnemyHealthByPlayerCount ? 1 : 0);
                break;

            case CustomizableOptions.Option.NoMiss:
                SetLabel(newOptions.NoMiss ? 1 : 0);
                break;

            case CustomizableOptions.Option.OnlySingleMechAllowed:
                SetLabel(newOptions.OnlySingleMechAllowed ? 1 : 0);
                break;

            case CustomizableOptions.Option.CampaignMechChangeAllowed:
                SetLabel(newOptions.CampaignMechChangeAllowed ? 1 : 0);
                break;
        }
    }
}
