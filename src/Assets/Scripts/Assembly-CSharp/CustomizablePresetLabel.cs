/*
 * Shows the presets held by OptionsManager as a selectable label and switches the active preset as
 * the user steps through them. Labels are rebuilt from CustomOptionsList on Awake, on enable, and
 * when a preset is created or deleted; a rename rewrites only the entry at the current index. The
 * label index is used directly as the preset index, so the label array must stay in the same order
 * as CustomOptionsList.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CustomizablePresetLabel : SwitchableLabel
{
    public bool alwaysShowTempPreset = false;

    private bool addOneToCompensateUneditedCustom = false;

    protected override void Awake()
    {
        UpdateLabels();

        base.Awake();
    }

    protected override void OnDisable()
    {
        OptionsManager.CustomizablePresetRenamed -= HandleCustomOptionsPresetRenamed;
        OptionsManager.CustomizablePresetDeleted -= HandleCustomizablePresetDeleted;
        OptionsManager.CustomOptionsPresetCreated -= OnCustomOptionsPresetCreated;
        OptionsManager.ChangedToCustomPreset -= OnChangedToCustomPreset;
    }

    protected override void OnEnable()
    {
        UpdateLabels();
        // Labels are rebuilt first, so CurrentPresetIndex points into the fresh array.
        SetLabel(OptionsManager.Instance.CurrentPresetIndex);

        OptionsManager.CustomizablePresetRenamed += HandleCustomOptionsPresetRenamed;
        OptionsManager.CustomizablePresetDeleted += HandleCustomizablePresetDeleted;
        OptionsManager.CustomOptionsPresetCreated += OnCustomOptionsPresetCreated;
        OptionsManager.ChangedToCustomPreset += OnChangedToCustomPreset;
    }

    private void HandleCustomOptionsPresetRenamed(OptionsManager om, CustomizableOptions renamed, string oldName)
    {
        LabelObject.gameObject.GetComponent<TextAlphaPump>().StopAndResetColor();

        // Assumes the renamed preset is the one currently shown, since only the entry at
        // currentLabelIndex is replaced.
        Labels[currentLabelIndex] = renamed.Label;
    }

    private void HandleCustomizablePresetDeleted(OptionsManager om, string deleted)
    {
        UpdateLabels();
        SetLabel(om.CurrentPresetIndex);
    }

    private void OnCustomOptionsPresetCreated(OptionsManager om, CustomizableOptions newOptions)
    {
        LabelObject.gameObject.GetComponent<TextAlphaPump>().StopAndResetColor();

        UpdateLabels();
        SetLabel(om.CurrentPresetIndex);
    }

    private void OnChangedToCustomPreset(OptionsManager om)
    {
        // Always selects entry 0 and does not rebuild the labels.
        SetLabel(0);
    }

    public override void SetLabel(int index)
    {
        base.SetLabel(index);
    }

    private void UpdateLabels()
    {
        List<string> labelList = new List<string>();
        bool thereIsAnUneditedCustomPreset = false;

        foreach (CustomizableOptions custom in OptionsManager.Instance.CustomOptionsList)
        {

            // Labels keep their case only while the options menu is the current view and are
            // lowercased otherwise. The view is checked when the labels are built, not when they
            // are shown.
            if (NewMenuManager.Instance.CurrentMenuView == NewMenuManager.Menu.Options)
            {
                labelList.Add(custom.Label);
            }
            else
            {
                labelList.Add(custom.Label.ToLower());
            }
        }

        Labels = labelList.ToArray();

        addOneToCompensateUneditedCustom = thereIsAnUneditedCustomPreset;
    }

    public override void Next()
    {
        base.Next();
        // The index left by base.Next is passed unchanged as the preset index.
        OptionsManager.Instance.SetCustomizablePreset(currentLabelIndex);
    }

    public override void Previous()
    {
        base.Previous();
        if (currentLabelIndex == 0 && addOneToCompensateUneditedCustom)
        {
            OptionsManager.Instance.SetCustomizablePreset(Labels.Length);
        }
        else
        {
            OptionsManager.Instance.SetCustomizablePreset(currentLabelIndex);
        }
    }
}
