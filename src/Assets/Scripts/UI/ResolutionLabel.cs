/*
 * A SwitchableLabel that lists the screen's supported resolutions and applies the browsed one only
 * once it is confirmed. OnEnable builds the labels once and points them at the saved resolution.
 * Next and Previous mark a change as pending and show confirmPrompt. ChangeResolution applies the
 * change when Action1 is pressed or when the label is disabled, and a fullscreen change re-runs
 * OnEnable so the label resyncs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResolutionLabel : SwitchableLabel
{
    private int currentResolutionIndex = 0;
    private bool shouldResolutionChange = false;
    private List<Resolution> supportedResolutions;
    [SerializeField] private GameObject confirmPrompt;

    protected override void Awake()
    {
        // This is set before base.Awake runs, so browsing stops at the first and last resolution
        // instead of cycling.
        WrapAround = false;
        base.Awake();
    }

    protected override void OnEnable()
    {
        // Removing before adding keeps a single subscription, because OnEnable is also called from
        // HandleDisplayOptionChanged while the label is already enabled.
        OptionsManager.DisplayOptionChanged -= HandleDisplayOptionChanged;
        OptionsManager.DisplayOptionChanged += HandleDisplayOptionChanged;

        // The resolution list and labels are built only once and reused afterwards, so label index
        // i matches supportedResolutions[i].
        if (supportedResolutions == null || supportedResolutions.Count == 0)
        {
            supportedResolutions = new List<Resolution>(Screen.resolutions);

            List<string> formattedResolutions = new List<string>();

            foreach (Resolution res in supportedResolutions)
            {
                formattedResolutions.Add(GetFormattedResolution(res));
            }

            Labels = formattedResolutions.ToArray();            
        }

        // set the label
        shouldResolutionChange = false;
        // Clearing the pending flag just above discards any unconfirmed choice. FindIndex returns
        // -1 when no entry matches the saved width, height and refresh rate, and then
        // base.OnEnable chooses the label instead.
        currentResolutionIndex = supportedResolutions.FindIndex(r => r.width == Singleton<OptionsManager>.Instance.GlobalPreferences.LastUsedResolution.width
                                            && r.height == Singleton<OptionsManager>.Instance.GlobalPreferences.LastUsedResolution.height
                                            && r.refreshRate == Singleton<OptionsManager>.Instance.GlobalPreferences.LastUsedResolution.refreshRate);

        if (Labels.Length > 0 && currentResolutionIndex >= 0)
        {
            SetLabel(currentResolutionIndex);
        }
        else
        {
            base.OnEnable();
        }
    }

    protected override void OnDisable()
    {
        OptionsManager.DisplayOptionChanged -= HandleDisplayOptionChanged;
        // Disabling the label commits a pending selection, so leaving without pressing Action1
        // still applies it.
        ChangeResolution();
    }

    protected override void Update()
    {
        base.Update();

        if (InControl.InputManager.MasterDevice.Action1.WasPressed)
        {
            ChangeResolution();
        }
    }

    /// <summary>
    /// Change the screen resolution
    /// </summary>
    private void ChangeResolution()
    {
        if (!shouldResolutionChange)
        {
            return;
        }

        // The browsed label index picks the resolution, not currentResolutionIndex. It is saved to
        // preferences first and then applied with the stored fullscreen flag.
        Singleton<OptionsManager>.Instance.GlobalPreferences.LastUsedResolution = new ResolutionInfo(supportedResolutions[currentLabelIndex].width, supportedResolutions[currentLabelIndex].height, supportedResolutions[currentLabelIndex].refreshRate);

        Screen.SetResolution(supportedResolutions[currentLabelIndex].width, supportedResolutions[currentLabelIndex].height, Singleton<OptionsManager>.Instance.GlobalPreferences.FullScreen, supportedResolutions[currentLabelIndex].refreshRate);
        shouldResolutionChange = false;
        // Syncing the indices makes the new resolution the baseline that Next and Previous compare
        // against.
        currentResolutionIndex = currentLabelIndex;
        confirmPrompt.SetActive(false);
    }

    /// <summary>
    /// Check if the user changed the full screen
    /// </summary>
    /// <param name="option"></param>
    private void HandleDisplayOptionChanged(DisplayOptions.Option option, DisplayOptions options)
    {
        // Only fullscreen changes outside the Windows editor trigger a resync; every other option
        // is ignored.
        if (option != DisplayOptions.Option.FullScreen || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return;
        }
        OnEnable();
    }

    /// <summary>
    /// Format the resolution to include a the width, height and refresh rate
    /// </summary>
    /// <param name="resolution"></param>
    /// <returns></returns>
    private string GetFormattedResolution(Resolution resolution)
    {
        // For example, width 1920, height 1080 and 60 Hz give "1920 x 1080 @ 60Hz".
        return resolution.width + " x " + resolution.height + " @ " + resolution.refreshRate + "Hz";
    }

    public override void Next()
    {
        base.Next();
        // With resolution 2 applied, moving Next to 3 shows the prompt and moving Previous back to
        // 2 hides it, because returning to the applied entry needs no change.
        shouldResolutionChange = currentLabelIndex != currentResolutionIndex;
        confirmPrompt.SetActive(shouldResolutionChange);
    }

    public override void Previous()
    {
        base.Previous();
        shouldResolutionChange = currentLabelIndex != currentResolutionIndex;
        confirmPrompt.SetActive(shouldResolutionChange);
    }
}
