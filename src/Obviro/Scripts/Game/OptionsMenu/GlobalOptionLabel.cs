/*
 * Shows and edits global preferences that presets don't touch, keeping the label index and the
 * stored preference in step. OnEnable copies the stored value into the label. Next and Previous
 * let the base class move the index, then write it back.
 */
using UnityEngine;

/// <summary>
/// Meant to controll labels for settings which aren't affected by presets.
/// </summary>
public class GlobalOptionLabel : SwitchableLabel
{

    #region Fields

    public GlobalPrefs.GlobalPrefOption MyOption;

    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDisable()
    {
    }

    protected override void OnEnable()
    {
        UpdateLabels();
    }

    private void UpdateLabels()
    {
        switch (MyOption)
        {
            case GlobalPrefs.GlobalPrefOption.ControllerVibration:
                // Vibration maps on to index 1 and off to index 0, so the first label stands for
                // off.
                SetLabel((OptionsManager.Instance.GlobalPreferences.ControllerVibration ? 1 : 0));
                break;
            case GlobalPrefs.GlobalPrefOption.DamageNumberType:
                SetLabel((int)OptionsManager.Instance.GlobalPreferences.DamageNumbers);
                break;
        }
    }

    private void ChangeOptionValue()
    {
        switch (MyOption)
        {
            case GlobalPrefs.GlobalPrefOption.ControllerVibration:
                OptionsManager.Instance.GlobalPreferences.ControllerVibration = (currentLabelIndex == 1);
                break;
            case GlobalPrefs.GlobalPrefOption.DamageNumberType:
                // The index is cast straight to the enum, so label order must follow
                // DamageNumberType order.
                OptionsManager.Instance.GlobalPreferences.DamageNumbers = (GlobalPrefs.DamageNumberType)currentLabelIndex;
                break;
            default:
                break;
        }
    }

    public override void Next()
    {
        base.Next();
        ChangeOptionValue();
    }

    public override void Previous()
    {
        base.Previous();
        ChangeOptionValue();
    }

    #endregion
}
