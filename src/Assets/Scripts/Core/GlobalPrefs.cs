using System;

/// <summary>
/// Preferences that are not part of any preset, saved in preferences.prf.
/// </summary>
[Serializable]
public class GlobalPrefs {
    public enum GlobalPrefOption { ControllerVibration, DamageNumberType }
    public enum DamageNumberType { Off, Small, Large }

    public bool FullScreen;
    public ResolutionInfo LastUsedResolution;
    public bool ControllerVibration = true;
    public DamageNumberType DamageNumbers = DamageNumberType.Large;
}
