/*
 * A switchable label bound to one display setting, converting between the stored value and a label
 * index in both directions. It refreshes on enable and when the display preset changes to anything
 * but the custom preset. Each time the player steps it, the new value goes back through the option
 * manager. Antialiasing maps by halving and doubling, and texture quality and world detail are
 * reversed around 2.
 */
using UnityEngine;

public class DisplayOptionLabel : SwitchableLabel
{
    public DisplayOptions.Option MyOption;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDisable()
    {
        OptionsManager.DisplayPresetChanged -= OnDisplayPresetChanged;
    }

    protected override void OnEnable()
    {
        OptionsManager.DisplayPresetChanged += OnDisplayPresetChanged;
        UpdateLabels();
    }

    private void OnDisplayPresetChanged(OptionsManager om)
    {
        // A change to the custom preset leaves this label as it is; only other presets overwrite
        // the value shown.
        if (om.CurrentDisplayOptions.GraphicsPreset == DisplayOptions.Preset.Custom)
        {
            return;
        }

        UpdateLabels();
    }


    private void UpdateLabels()
    {
        switch (MyOption)
        {
            case DisplayOptions.Option.ShadowQuality:
                SetLabel(OptionsManager.Instance.CurrentDisplayOptions.ShadowQuality);

                break;

            case DisplayOptions.Option.Antialiasing:
                // MSAAx8 maps to index 3, and any other level to half its numeric value, so a
                // level whose value is 4 shows index 2.
                if (OptionsManager.Instance.CurrentDisplayOptions.AntiAliasing == DisplayOptions.AntiAliasingLevel.MSAAx8)
                {
                    SetLabel(3);
                }
                else
                {
                    SetLabel((int)OptionsManager.Instance.CurrentDisplayOptions.AntiAliasing / 2);
                }

                break;

            case DisplayOptions.Option.TextureQuality:

                // Reverses the scale around 2: value 0 shows index 2, 1 shows 1, and 2 shows 0.
                SetLabel(Mathf.Abs(2 - (int)OptionsManager.Instance.CurrentDisplayOptions.TextureQuality));
                break;

            case DisplayOptions.Option.WorldDetail:
                SetLabel(Mathf.Abs(2 - (int)OptionsManager.Instance.CurrentDisplayOptions.WorldDetail));
                break;

            case DisplayOptions.Option.AnisotropicFiltering:
                SetLabel(OptionsManager.Instance.CurrentDisplayOptions.AnisotropicFiltering ? 1 : 0);
                break;

            case DisplayOptions.Option.VSync:
                SetLabel(OptionsManager.Instance.CurrentDisplayOptions.VSync);
                break;

            case DisplayOptions.Option.FPSCounter:
                SetLabel(OptionsManager.Instance.CurrentDisplayOptions.FPSCounter ? 1 : 0);
                break;

            case DisplayOptions.Option.LightShafts:
                SetLabel(OptionsManager.Instance.CurrentDisplayOptions.LightShafts ? 1 : 0);
                break;

            case DisplayOptions.Option.Creasing:
                SetLabel(OptionsManager.Instance.CurrentDisplayOptions.Creasing ? 1 : 0);
                break;

            case DisplayOptions.Option.Bloom:
                SetLabel(OptionsManager.Instance.CurrentDisplayOptions.Bloom ? 1 : 0);
                break;

            case DisplayOptions.Option.FullScreen:

                // Full screen is read from the global preferences, not the display options, yet is
                // written through the same ChangeDisplayOption call.
                SetLabel(OptionsManager.Instance.GlobalPreferences.FullScreen ? 1 : 0);
                break;
        }
    }


    /// <summary>
    /// The inverse of UpdateLabels for each option, run after the base class has moved
    /// currentLabelIndex.
    /// </summary>
    private void ChangeOptionValue()
    {
        switch (MyOption)
        {
            case DisplayOptions.Option.Antialiasing:
                // Index 3 is sent as 8 and lower indices are doubled, so index 2 sends 4, matching
                // the halving on read.
                if (currentLabelIndex == 3)
                {
                    OptionsManager.Instance.ChangeDisplayOption(MyOption, 8);
                }
                else
                {
                    OptionsManager.Instance.ChangeDisplayOption(MyOption, currentLabelIndex * 2);
                }

                break;

            case DisplayOptions.Option.TextureQuality:
            case DisplayOptions.Option.WorldDetail:
                // The same reversal as on read: index 0 sends 2, 1 sends 1, and 2 sends 0.
                OptionsManager.Instance.ChangeDisplayOption(MyOption, Mathf.Abs(currentLabelIndex - 2));
                break;

            case DisplayOptions.Option.ShadowQuality:
            case DisplayOptions.Option.VSync:
                OptionsManager.Instance.ChangeDisplayOption(MyOption, currentLabelIndex);
                break;

            case DisplayOptions.Option.AnisotropicFiltering:
            case DisplayOptions.Option.FPSCounter:
            case DisplayOptions.Option.LightShafts:
            case DisplayOptions.Option.Creasing:
            case DisplayOptions.Option.Bloom:
            case DisplayOptions.Option.FullScreen:
                // On/off options send true only for index 1.
                OptionsManager.Instance.ChangeDisplayOption(MyOption, currentLabelIndex == 1);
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
}
