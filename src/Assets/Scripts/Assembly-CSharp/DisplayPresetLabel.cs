/*
 * A switchable label that lists the display presets by name and applies the chosen one when
 * stepped. Labels are built in the order of the manager's display options list, and the label
 * index is cast straight to the preset enum, so that list order must match the enum order.
 */
using System.Collections.Generic;

public class DisplayPresetLabel : SwitchableLabel
{
    protected override void Awake()
    {
        List<string> labelList = new List<string>();

        for (int i = 0; i < OptionsManager.Instance.DisplayOptionsList.Count; i++)
        {
            labelList.Add(OptionsManager.Instance.DisplayOptionsList[i].Name);
        }

        Labels = labelList.ToArray();
        base.Awake();
    }

    protected override void OnDisable()
    {
        OptionsManager.DisplayPresetChanged -= OnDisplayPresetChanged;
    }

    protected override void OnEnable()
    {
        // Selects the label by the preset's name text rather than by index.
        SetLabel(OptionsManager.Instance.CurrentDisplayOptions.GraphicsPreset.ToString());

        OptionsManager.DisplayPresetChanged += OnDisplayPresetChanged;
    }

    private void OnDisplayPresetChanged(OptionsManager om)
    {
        if (om.CurrentDisplayOptions.GraphicsPreset == DisplayOptions.Preset.Custom)
        {
            // A change to the custom preset moves the label to index 5; other preset changes leave
            // it where it is.
            SetLabel(5);
        }
    }

    public override void Next()
    {
        base.Next();

        OptionsManager.Instance.ChangeGraphicsQualityPreset((DisplayOptions.Preset)currentLabelIndex);
    }

    public override void Previous()
    {
        base.Previous();

        OptionsManager.Instance.ChangeGraphicsQualityPreset((DisplayOptions.Preset)currentLabelIndex);
    }
}
