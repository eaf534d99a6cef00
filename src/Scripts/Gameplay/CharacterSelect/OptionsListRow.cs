/*
 * A ListRow on the options screen that is selectable only while the current custom-options preset
 * can be edited. That is checked when the row is enabled and again on every preset-change event.
 * MyMenu and the three option fields choose which setting the row stands for.
 */
using UnityEngine;

public class OptionsListRow : ListRow {
    public enum OptionMenu { CustomizableOptions, DisplayOptions, AudioOptions }
    public OptionMenu MyMenu = OptionMenu.CustomizableOptions;
    public CustomizableOptions.Option MyCustomOption = CustomizableOptions.Option.PowerupMode;
    public DisplayOptions.Option MyDisplayOption = DisplayOptions.Option.LastUsedResolution;
    public AudioOptions.Option MyAudioOption = AudioOptions.Option.MasterVolume;

	protected override void Awake() {
        base.Awake();
    }

    protected override void OnDisable() {
        OptionsManager.CustomizablePresetChanged -= OnPresetChanged;
    }

    /// <summary>
    /// The state is re-read on enable because preset changes made while the row was disabled were
    /// never received.
    /// </summary>
    protected override void OnEnable() {
        OptionsManager.CustomizablePresetChanged += OnPresetChanged;
        if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.CanBeEdited) {
            EnableSelection();
        }
        else {
            DisableSelection();
        }
    }

    /// <summary>
    /// Virtual, so derived rows can react to preset changes in their own way.
    /// </summary>
    protected virtual void OnPresetChanged(OptionsManager optionsManager, CustomizableOptions newOptions) {
        if (newOptions.CanBeEdited) {
            EnableSelection();
        }
        else {
            DisableSelection();
        }
    }

    /// <summary>
    /// Passes the base result straight through.
    /// </summary>
    public override bool DisableSelection() {
        if (base.DisableSelection()) {
            return true;
        }
        return false;
    }

    public override void EnableSelection() {
        base.EnableSelection();
    }


}
