/*
 * Keeps the options list's action rows in step with the current custom-options preset, listening
 * to OptionsManager preset events only while enabled. rows[1] becomes a "Save preset" or "Rename
 * preset" row, and rows[2] is selectable only for presets that can be renamed. Update is
 * overridden as empty, which suppresses the base ListView's per-frame behaviour.
 */
using System.Collections;

public class OptionsList : ListView {
    public enum OptionsView { Gameplay, Display, Audio, Profiles, WhatElseDoWeNeedHere }

    protected override void Awake() {
        base.Awake();
    }

    protected override void OnDisable() {
        base.OnDisable();
        OptionsManager.CustomizablePresetDeleted -= OnCustomizablePresetDeleted;
        OptionsManager.CustomizablePresetChanged -= OnPresetChanged;
    }

    /// <summary>
    /// The row refresh is deferred to the end of the frame, so it applies after each row's own
    /// OnEnable has set its selectability.
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();
        StartCoroutine(UpdateRowsAfterFrame());
        OptionsManager.CustomizablePresetDeleted += OnCustomizablePresetDeleted;
        OptionsManager.CustomizablePresetChanged += OnPresetChanged;

    }

    /// <summary>
    /// After a deletion, focus jumps to the first row.
    /// </summary>
    void OnCustomizablePresetDeleted(OptionsManager om, string deleted) {
        GameManager.GlobalEventSystem.SetSelectedGameObject(rows[0].gameObject);
    }

    IEnumerator UpdateRowsAfterFrame() {
        yield return new UnityEngine.WaitForEndOfFrame();	// les go epic purkka style
        UpdateSaveRenameDeleteRows();
    }

    /// <summary>
    /// An editable preset first unlocks every row, then the action rows are narrowed to what the
    /// preset allows.
    /// </summary>
    void OnPresetChanged(OptionsManager om, CustomizableOptions newOptions) {
        if (newOptions.CanBeEdited) {
            EnableAllRows();
        }
        UpdateSaveRenameDeleteRows();
    }

    /// <summary>
    /// Empty on purpose here: the base ListView Update does not run for this list.
    /// </summary>
    protected override void Update() {
    }

    /// <summary>
    /// Three cases: a non-editable preset disables rows 1 and 2; an editable but fixed-name preset
    /// shows "Save preset" with row 2 disabled; an editable, renamable preset shows "Rename preset"
    /// with both rows enabled.
    /// </summary>
    private void UpdateSaveRenameDeleteRows() {
        if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.CanBeEdited) {
            UnityEngine.Debug.Log(Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label);
            if (!Singleton<OptionsManager>.Instance.CurrentCustomOptions.CanBeRenamed) {
                rows[1].gameObject.GetComponentInChildren<UnityEngine.UI.Text>().text = "Save preset";
                rows[1].EnableSelection();
                rows[2].DisableSelection();
            }
            else {
                rows[1].gameObject.GetComponentInChildren<UnityEngine.UI.Text>().text = "Rename preset";
                rows[1].EnableSelection();
                rows[2].EnableSelection();
            }
        }
        else {
            rows[1].DisableSelection();
            rows[2].DisableSelection();
        }
    }

    /// <summary>
    /// Rows flagged AlwaysActive stay selectable.
    /// </summary>
    void DisableAllRows() {
        for (int i = 0; i < rows.Count; i++) {
            if (!rows[i].AlwaysActive) {
                rows[i].DisableSelection();
            }
        }
    }

    void EnableAllRows() {
        for (int i = rows.Count - 1; i >= 0; i--) {
            rows[i].EnableSelection();
        }
    }

    public override void NextRow() {
        base.NextRow();
    }

    public override void PreviousRow() {
        base.PreviousRow();
    }
}
