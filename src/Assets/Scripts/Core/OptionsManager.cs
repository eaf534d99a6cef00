/*
 * Loads, holds and saves the game's settings: gameplay rule presets, display quality presets,
 * audio volumes, and global preferences such as fullscreen and resolution. Awake creates the save
 * folder and reads each group from a binary file under GameManager.SaveLocation, falling back to
 * defaults when a read fails, and OnApplicationQuit writes all of them back. Gameplay presets
 * share one list: a temporary preset at index 0, then the editor-assigned defaults, then user
 * presets. CurrentCustomOptions picks from that list by index, except in Challenge mode, where it
 * returns the selected challenge's ruleset. The Change methods edit the current preset in place
 * and raise static events that other code subscribes to.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization;
using System.IO;
using UnityEngine.UI;
using InControl;
using DarkTonic.MasterAudio;

using UnityStandardAssets.ImageEffects;


/// <summary>
/// Loads and stores options values for gameplay, display and audio
/// </summary>
public class OptionsManager : Singleton<OptionsManager> {

    public static string GlobalPrefsRegistryKey = "GlobalPreferences";
    public static string DisplayOptionsRegistryKey = "DisplayOptions";
    public static string AudioOptionsRegistryKey = "AudioOptions";
    /// <summary>
    /// PlayerPrefs key that holds the index of the last selected gameplay preset in
    /// customOptionsList. SetCustomizablePreset and SaveCustomOptionsPresets write it, and
    /// FindLastUsedCustomizablePresetIndex reads it.
    /// </summary>
    public static string LastCustomOptionsRegistryKey = "LastCustomOptions";
    public static string CustomOptionsRegistryKey = "CustomOptions";

    /// <summary>
    /// Each file name is joined to GameManager.SaveLocation with Path.DirectorySeparatorChar.
    /// Global preferences are the exception: they use a fixed "/preferences.prf" suffix.
    /// </summary>
    public static string CustomPresetsFileName = "custompresets.sav";
    public static string AudioOptionsFileName = "audiooprefs.sav";
    public static string DisplayOptionsFileName = "displayprefs.prf";

    /// <summary>
    /// The event starts with a handler already attached, so invoking it never needs a null check.
    /// Multicast delegates run in the order they were combined, so this handler recomputes the
    /// static weapon flags before any subscriber added later sees the change. It reads the
    /// restrictions from the singleton's CurrentCustomOptions, not from the options argument.
    /// </summary>
    public static event System.Action<OptionsManager, CustomizableOptions> CustomizablePresetChanged = (manager, options) => {
        Debug.Log("Changing customizable preset to " + Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label);

        WeaponRestrictionMode restrictions = Singleton<OptionsManager>.Instance.CurrentCustomOptions.WeaponRestrictions;

        // Each flag is true for every restriction mode that includes that weapon. For example,
        // PrimaryAndMelee gives canFirePrimary true, canFireSecondary false and canMelee true,
        // while AllAvailable sets all three to true.
        canFirePrimary = restrictions == WeaponRestrictionMode.AllAvailable
            || restrictions == WeaponRestrictionMode.PrimaryAndMelee
            || restrictions == WeaponRestrictionMode.PrimaryAndSecondary
            || restrictions == WeaponRestrictionMode.PrimaryOnly;

        canFireSecondary = restrictions == WeaponRestrictionMode.AllAvailable
            || restrictions == WeaponRestrictionMode.SecondaryAndMelee
            || restrictions == WeaponRestrictionMode.PrimaryAndSecondary
            || restrictions == WeaponRestrictionMode.SecondaryOnly;

        canMelee = restrictions == WeaponRestrictionMode.AllAvailable
            || restrictions == WeaponRestrictionMode.PrimaryAndMelee
            || restrictions == WeaponRestrictionMode.SecondaryAndMelee
            || restrictions == WeaponRestrictionMode.MeleeOnly;
    };
    /// <summary>
    /// Each event starts with an empty delegate, so the raise sites can invoke it directly without
    /// a null check.
    /// </summary>
    public static event System.Action<OptionsManager> ChangedToCustomPreset = delegate { };
    public static event System.Action<OptionsManager, CustomizableOptions> CustomOptionsPresetCreated = delegate { };
    public static event System.Action<OptionsManager, CustomizableOptions> CustomOptionsPresetCreationCanceled = delegate { };
    public static event System.Action<OptionsManager> CustomOptionsRenameOrCreateStarted = delegate { };
    public static event System.Action<OptionsManager, string> CustomizablePresetDeleted = delegate { };
    public static event System.Action<OptionsManager, CustomizableOptions, string> CustomizablePresetRenamed = delegate { };
    public static event System.Action<OptionsManager, AudioOptions> AudioOptionsChanged = delegate { };
    public static event System.Action<DisplayOptions.Option, DisplayOptions> DisplayOptionChanged = delegate { };
    /// <summary>
    /// The initial handler logs the preset of the display options that are current when the event
    /// is raised.
    /// </summary>
    public static event System.Action<OptionsManager> DisplayPresetChanged = manager => {
        Debug.Log("Changing graphics preset to " + Singleton<OptionsManager>.Instance.CurrentDisplayOptions.GraphicsPreset.ToString());
    };


    /// <summary>
    /// LoadAudioOptions replaces this object, or gives it a new default AudioOptions if loading
    /// fails, so Awake's volume calculations always have an instance to read.
    /// </summary>
    public AudioOptions AudioOptions;
    /// <summary>
    /// LoadGlobalPreferences fills this from disk. If that fails, Awake builds a fresh one from the
    /// screen's current state.
    /// </summary>
    public GlobalPrefs GlobalPreferences;

    /// <summary>
    /// LoadDefaultPresets reads each object's CustomOptionPreset component. The presets are
    /// appended in this list's order, directly after the temporary preset.
    /// </summary>
    public List<GameObject> DefaultCustomOptions = new List<GameObject>();

    /// <summary>
    /// Every lookup indexes this list with a cast DisplayOptions.Preset value, so its entries must
    /// follow the enum's order, including an entry at the Custom position that holds the user's own
    /// values.
    /// </summary>
    public List<DisplayOptions> DisplayOptionsList = new List<DisplayOptions>();

    public GameObject InGameOptions;

    /// <summary>
    /// Index into customOptionsList; 0 is the temporary preset. It is ignored while in Challenge
    /// mode, because CurrentCustomOptions then returns the challenge ruleset instead.
    /// </summary>
    int currentCustomOptionsIndex;
    int currentDisplayOptionsIndex;

    /// <summary>
    /// Layout after Awake: index 0 is the temporary preset, followed by the editor defaults,
    /// followed by any user presets loaded from disk. User presets created later are appended at
    /// the end.
    /// </summary>
    List<CustomizableOptions> customOptionsList = new List<CustomizableOptions>();

    /// <summary>
    /// Set by WaitForPresetSave when a rename or create begins. The name-entry callbacks later use
    /// it to restore the label's appearance.
    /// </summary>
    SwitchableLabel myPresetLabel;

    /// <summary>
    /// All three flags start true, so every weapon is allowed until CustomizablePresetChanged first
    /// runs its handler.
    /// </summary>
    static bool canFirePrimary = true;
    static bool canFireSecondary = true;
    static bool canMelee = true;

    /// <summary>
    /// These static accessors read through the singleton's CurrentCustomOptions, so in Challenge
    /// mode they return the challenge ruleset's values, not those of the selected preset.
    /// </summary>
    public static float EnemyFireRateMultiplier {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier;
        }
    }
    public static float PlayerFireRateMultiplier {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.PlayerFireRateMultiplier;
        }
    }
    public static bool EnemiesDropPowerUps {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemiesDropPowerUps;
        }
    }
    public static float EnemyAmount {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyAmount;
        }
    }
    public static float EnemyDurability {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyDurability;
        }
    }
    public static float EnemyDropChance {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyDropChance;
        }
    }
    public static FriendlyFireMode FriendlyFire {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.FriendlyFire;
        }
    }
    public static bool HardcoreMode {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.HardcoreMode;
        }
    }
    public static bool IronManMode {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.IronManMode;
        }
    }
    public static float PlayerDamageMultiplier {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.PlayerDamageMultiplier;
        }
    }
    public static bool ScaleEnemyHealthByPlayerCount {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.ScaleEnemyHealthByPlayerCount;
        }
    }
    public static bool UpgradeStore {
        get {
            return Singleton<OptionsManager>.Instance.CurrentCustomOptions.UpgradeStore;
        }
    }

    /// <summary>
    /// Returns the list itself, so callers see, and can change, the same entries that the index
    /// fields point into.
    /// </summary>
    public List<CustomizableOptions> CustomOptionsList {
        get {
            return customOptionsList;
        }
    }

    /// <summary>
    /// Returns the temporary customizable options, which allows modifying sliders, etc., without actually saving them.
    /// </summary>
    public CustomizableOptions TempCustomOptions {
        // Relies on Awake adding the temporary preset before anything else, which keeps it at
        // index 0.
        get {
            return this.customOptionsList[0];
        }
    }

    public DisplayOptions CurrentDisplayOptions {
        get {
            return this.DisplayOptionsList[currentDisplayOptionsIndex];
        }
    }

    /// <summary>
    /// The getter looks up CurrentCustomOptions in the list, so in Challenge mode it returns -1
    /// when the challenge ruleset is not one of the entries. The setter only stores the index:
    /// unlike SetCustomizablePreset, it neither writes PlayerPrefs nor raises
    /// CustomizablePresetChanged.
    /// </summary>
    public int CurrentPresetIndex {
        get {
            return this.customOptionsList.IndexOf(this.CurrentCustomOptions);
        }
        set {
            this.currentCustomOptionsIndex = value;
        }
    }

    /// <summary>
    /// Setting this only stores the index. Nothing is applied to QualitySettings until
    /// ChangeGraphicsQualityPreset or SetGraphicsOptionsToMatchQualityPreset runs.
    /// </summary>
    public int CurrentDisplayOptionsIndex {
        get {
            return this.currentDisplayOptionsIndex;
        }
        set {
            this.currentDisplayOptionsIndex = value;
        }
    }

    public CustomizableOptions CurrentCustomOptions {
        get {
            // In Challenge mode the challenge's ruleset replaces the player's preset, so every
            // setter and accessor that goes through this property acts on that ruleset object.
            if (GameManager.CurrentGameMode == GameMode.Challenge) {
                return Singleton<ChallengeManager>.Instance.SelectedChallenge.CustomOptionsRuleset;
            } else {
                return this.customOptionsList[currentCustomOptionsIndex];
            }
        }
    }

    public static bool CanFirePrimary {
        get {
            return OptionsManager.canFirePrimary;
        }
    }

    public static bool CanFireSecondary {
        get {
            return OptionsManager.canFireSecondary;
        }
    }

    public static bool CanMelee {
        get {
            return OptionsManager.canMelee;
        }
    }

    /// <summary>
    /// Passed to the BinaryFormatter in each Load method before deserializing. The strings list the
    /// type names found in the saved option files.
    /// </summary>
    static readonly SaveFileBinder optionsBinder = new SaveFileBinder("options",
        "System.Collections.Generic.List`1",
        "DisplayOptionsInfo",
        "DisplayOptions",
        "DisplayOptions+Preset",
        "DisplayOptions+TextureQualityLevel",
        "DisplayOptions+AntiAliasingLevel",
        "AudioOptions",
        "CustomizableOptions",
        "PowerupMode",
        "FriendlyFireMode",
        "ExplosionDamageMode",
        "ReviveMode",
        "WeaponRestrictionMode",
        "GlobalPrefs",
        "GlobalPrefs+DamageNumberType",
        "ResolutionInfo");

    #region Initialization
    /// <summary>
    /// The order of steps matters. The temporary preset must be added before the defaults and user
    /// presets so that it sits at index 0. FindLastUsedCustomizablePresetIndex must run after all
    /// three are in the list, because the saved index refers to positions in the complete list.
    /// Audio volumes are pushed to the audio controllers right after loading, so they are already
    /// in effect before any preset is chosen.
    /// </summary>
    void Awake() {
        // Create save folder if it doesn't exist
        if (!Directory.Exists(GameManager.SaveLocation)) {
            // Creating the folder first lets the FileMode.Create writes in the save methods
            // succeed on a first run.
            Directory.CreateDirectory(GameManager.SaveLocation);
        }

        // Load display options, if something fails, specify values and apply to display
        if (!LoadDisplayOptions()) {
            // The fallback relies on the list following the enum order, so (int)Preset.Medium is
            // also Medium's position in DisplayOptionsList.
            currentDisplayOptionsIndex = (int)(DisplayOptions.Preset.Medium);
            ChangeGraphicsQualityPreset(currentDisplayOptionsIndex);
        }

        // Load audio options
        LoadAudioOptions();
        // Each effective volume is the channel value times the master value. For example,
        // SfxVolume 0.8 with MasterVolume 0.5 gives a MasterAudio level of 0.4.
        MasterAudio.MasterVolumeLevel = AudioOptions.SfxVolume * AudioOptions.MasterVolume;
        Singleton<AudioManager>.Instance.MusicController.PlaylistVolume = AudioOptions.MusicVolume * AudioOptions.MasterVolume;
        Singleton<AudioManager>.Instance.AmbientController.PlaylistVolume = AudioOptions.AmbientVolume * AudioOptions.MasterVolume;

        // Adding temporary preset so that it's always the first in list
        customOptionsList.Add(new CustomizableOptions(CustomizableOptions.TempCustomName, true, false, false));

        // Load default presets set from the editor
        LoadDefaultPresets();

        // Load user presets
        LoadCustomOptionsPresets();

        // Load global preferences and apply them (Fullscreen, resolution...)
        if (!LoadGlobalPreferences()) {
            // With no saved preferences, the last entry of Screen.resolutions is applied in
            // fullscreen and then recorded as the last used resolution, together with its refresh
            // rate.
            Resolution newRes = Screen.resolutions[Screen.resolutions.Length - 1];
            Screen.SetResolution(newRes.width, newRes.height, true);

            this.GlobalPreferences = new GlobalPrefs();
            this.GlobalPreferences.FullScreen = Screen.fullScreen;
            this.GlobalPreferences.LastUsedResolution = new ResolutionInfo(newRes.width, newRes.height, newRes.refreshRate);
        }

        // At this point currentCustomOptionsIndex is still 0. If the saved index is also 0,
        // SetCustomizablePreset returns early, no CustomizablePresetChanged event fires, and the
        // static weapon flags keep their initial true values.
        SetCustomizablePreset(this.FindLastUsedCustomizablePresetIndex());
    }
    #endregion

    #region OnDisable and OnEnable
    /// <summary>
    /// Unsubscribing here mirrors OnEnable, so a disabled manager stops reacting to campaign saves
    /// and loads.
    /// </summary>
    private void OnDisable() {
        CampaignManager.CampaignsSaved -= HandleCampaignsSaved;
        CampaignManager.CampaignLoaded -= HandleCampaignLoaded;
    }

    private void OnEnable() {
        CampaignManager.CampaignsSaved += HandleCampaignsSaved;
        CampaignManager.CampaignLoaded += HandleCampaignLoaded;
    }
    #endregion

    #region Campaign related event handlers
    /// <summary>
    /// Before campaigns are written, the current preset's label is stored on the current campaign.
    /// Campaigns therefore refer to presets by name, not by index.
    /// </summary>
    private void HandleCampaignsSaved(CampaignManager cm) {
        if (cm.CurrentCampaign == null || this.CurrentCustomOptions == null) return;
        cm.CurrentCampaign.CustomOptionName = this.CurrentCustomOptions.Label;
    }

    /// <summary>
    /// Matches the campaign's stored label against the preset labels. When no preset has that name
    /// (FindIndex gives -1), or that preset is already selected, nothing changes. Unlike
    /// SetCustomizablePreset, this path does not write the index to PlayerPrefs.
    /// </summary>
    private void HandleCampaignLoaded(Campaign campaign) {
        int index = this.customOptionsList.FindIndex(x => x.Label == campaign.CustomOptionName);
        if (index >= 0 && index != currentCustomOptionsIndex) {
            currentCustomOptionsIndex = index;
            CustomizablePresetChanged(this, this.CurrentCustomOptions);
        }
    }
    #endregion

    /// <summary>
    /// Writes all four option groups on quit. SaveCustomOptionsPresets also stores the current
    /// preset index in PlayerPrefs.
    /// </summary>
    void OnApplicationQuit() {

        SaveCustomOptionsPresets();
        SaveAudioOptions();
        SaveDisplayOptions();
        SaveGlobalPreferences();
    }


    #region Game options functions
    /// <summary>
    /// Opening only switches the game state and activates the menu. Closing goes through
    /// HideInGameOptions so that the fade-out can finish first.
    /// </summary>
    public void ToggleInGameOptions() {

        if (InGameOptions.activeInHierarchy) {
            HideInGameOptions();
        } else {
            GameManager.Instance.CurrentGameState = GameState.InGameOptions;
            InGameOptions.SetActive(true);
        }
    }

    /// <summary>
    /// Input is blocked for the length of the fade-out. The completion callback hides the active
    /// tab's content and the menu, then restores input and returns the game state to Paused.
    /// </summary>
    void HideInGameOptions() {
        TabbedMenuView ingameOptionsView = InGameOptions.GetComponentInChildren<TabbedMenuView>();
        ingameOptionsView.DeactivateActiveTab();
        GameManager.AllowInput = false;
        StartCoroutine(InGameOptions.GetComponentInChildren<Animation>().Play("menu_FadeOut", false, () => {
            ingameOptionsView.CurrentTab.Content.SetActive(false);
            InGameOptions.SetActive(false);
            GameManager.AllowInput = true;
            GameManager.Instance.CurrentGameState = GameState.Paused;
        }));
    }
    #endregion

    #region Display options functions

    #region Setting graphics based on preset
    /// <summary>
    /// Picking a named preset just moves the index to it. Picking Custom instead copies the current
    /// preset's values into the Custom slot, so the Custom values start out equal to the preset in
    /// use.
    /// </summary>
    public void ChangeGraphicsQualityPreset(DisplayOptions.Preset preset) {
        if (preset == DisplayOptions.Preset.Custom) {
            // If custom option (and usually shouldn't be) set directly (for example, from PlayerPrefs)
            // copy values of current preset to make sure values don't exceed them
            CloneDisplayPresetValuesToCustom();
        } else {
            currentDisplayOptionsIndex = (int)preset;
        }
        SetGraphicsOptionsToMatchQualityPreset();
        DisplayPresetChanged(this);
    }

    /// <summary>
    /// Unlike the enum overload, this sets the index directly with no Custom cloning. Awake uses it
    /// with the Medium fallback.
    /// </summary>
    public void ChangeGraphicsQualityPreset(int index) {
        currentDisplayOptionsIndex = index;
        SetGraphicsOptionsToMatchQualityPreset();
        DisplayPresetChanged(this);
    }

    // "Change back" to custom options is impossible, because it has to change to set the preset
    // which triggers SetGraphicsOptionsToMatchQualityPreset, which, in turn wouldn't set correct values
    // and change the actual preset value. Instead, we copy current preset's values to custom and set it
    public void CloneDisplayPresetValuesToCustom() {
        // Does nothing when Custom is already current, because copying the slot onto itself would
        // be pointless. Otherwise, if High is current, the Custom entry takes High's values and
        // the index moves to Custom, so later edits never touch High's own entry.
        if (CurrentDisplayOptions.GraphicsPreset == DisplayOptions.Preset.Custom) return;
        DisplayOptionsList[(int)DisplayOptions.Preset.Custom].SetValues(CurrentDisplayOptions);
        currentDisplayOptionsIndex = (int)DisplayOptions.Preset.Custom;
    }

    void SetGraphicsOptionsToMatchQualityPreset() {

        // Quality level 0 is selected without applying expensive changes. The specific settings
        // below then overwrite it, and any setting not listed here keeps level 0's value.
        QualitySettings.SetQualityLevel(0, false);

        // QualitySettings.antiAliasing takes a sample count (0, 2, 4 or 8), so the
        // AntiAliasingLevel enum's numeric values have to be those counts.
        QualitySettings.antiAliasing = (int)CurrentDisplayOptions.AntiAliasing;

        if (CurrentDisplayOptions.AnisotropicFiltering) {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        } else {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        }

        // masterTextureLimit drops that many top mip levels. For example, a TextureQuality value
        // of 1 renders textures at half resolution, and 0 at full resolution.
        QualitySettings.masterTextureLimit = (int)CurrentDisplayOptions.TextureQuality;
        // vSyncCount 0 turns vsync off, 1 syncs to every vertical blank, and 2 to every second
        // one.
        QualitySettings.vSyncCount = (int)CurrentDisplayOptions.VSync;
    }

    /// <summary>
    /// Applies the preset's ShadowQuality to every Light currently in the scene: any non-zero
    /// quality gives hard shadows, and 0 turns shadows off.
    /// </summary>
    void ToggleShadowsInLights() {

        List<Light> lights = new List<Light>(FindObjectsOfType<Light>());

        for (int i = 0; i < lights.Count; i++) {

            if (CurrentDisplayOptions.ShadowQuality != 0)
                lights[i].shadows = LightShadows.Hard;
            else
                lights[i].shadows = LightShadows.None;
        }
    }
    #endregion

    #region Changing individual options
    /// <summary>
    /// Generic function for changing int to enum values on the Display Options
    /// </summary>
    public void ChangeDisplayOption(DisplayOptions.Option option, int newValue) {

        // Captured before cloning, because the clone switches the current preset to Custom.
        // DisplayPresetChanged therefore fires only when this edit moves the player away from a
        // named preset.
        bool applyPreset = CurrentDisplayOptions.GraphicsPreset != DisplayOptions.Preset.Custom;

        // If user tries to change a preset (high, normal...), we clone the current preset to the Custom one and save it into list,
        // then the new changes are done to the Custom one
        CloneDisplayPresetValuesToCustom();

        switch (option) {

            case DisplayOptions.Option.Antialiasing:
                // After the clone, CurrentDisplayOptions is the Custom entry, so these writes
                // leave the named presets' values unchanged.
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.AntiAliasing = (DisplayOptions.AntiAliasingLevel)newValue;
                break;
            case DisplayOptions.Option.ShadowQuality:
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.ShadowQuality = newValue;
                break;
            case DisplayOptions.Option.VSync:
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.VSync = newValue;
                break;
            case DisplayOptions.Option.TextureQuality:
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.TextureQuality = (DisplayOptions.TextureQualityLevel)newValue;
                break;
            case DisplayOptions.Option.WorldDetail:
                // WorldDetail is stored with the TextureQualityLevel enum type.
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.WorldDetail = (DisplayOptions.TextureQualityLevel)newValue;
                break;
            default:
                break;
        }

        // Only antialiasing, anisotropic filtering, texture limit and vsync are pushed to
        // QualitySettings here. The other values are stored on the preset for other code to read.
        SetGraphicsOptionsToMatchQualityPreset();

        DisplayOptionChanged(option, CurrentDisplayOptions);
        if (applyPreset) {
            DisplayPresetChanged(this);
        }
    }

    /// <summary>
    /// Generic function for changing bool values on the Display Options
    /// </summary>
    public void ChangeDisplayOption(DisplayOptions.Option option, bool newValue) {

        // Same pattern as the int overload: note whether the edit leaves a named preset, clone it
        // to Custom, then change the Custom entry.
        bool applyPreset = CurrentDisplayOptions.GraphicsPreset != DisplayOptions.Preset.Custom;

        // If user tries to change a preset (high, normal...), we clone the current preset to the Custom one and save it into list,
        // then the new changes are done to the Custom one
        CloneDisplayPresetValuesToCustom();

        switch (option) {

            case DisplayOptions.Option.AnisotropicFiltering:
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.AnisotropicFiltering = newValue;
                break;
            case DisplayOptions.Option.FPSCounter:
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.FPSCounter = newValue;
                break;
            case DisplayOptions.Option.LightShafts:
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.LightShafts = newValue;
                break;
            case DisplayOptions.Option.Creasing:
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.Creasing = newValue;
                break;
            case DisplayOptions.Option.Bloom:
                Singleton<OptionsManager>.Instance.CurrentDisplayOptions.Bloom = newValue;
                // The bloom component on the scene is toggled only while in game. In other states,
                // only the stored flag changes.
                if (GameManager.Instance.CurrentGameState == GameState.Ingame) {
                    FindObjectOfType<BloomOptimized>().enabled = newValue;
                }
                break;
            // Fullscreen lives in GlobalPreferences rather than in the display preset. The screen
            // is reset at the last used resolution and refresh rate with the new fullscreen flag.
            case DisplayOptions.Option.FullScreen:
                Singleton<OptionsManager>.Instance.GlobalPreferences.FullScreen = newValue;
                Screen.SetResolution(Singleton<OptionsManager>.Instance.GlobalPreferences.LastUsedResolution.width,
                    Singleton<OptionsManager>.Instance.GlobalPreferences.LastUsedResolution.height,
                    (Singleton<OptionsManager>.Instance.GlobalPreferences.FullScreen),
                    Singleton<OptionsManager>.Instance.GlobalPreferences.LastUsedResolution.refreshRate);
                break;
            default:
                break;
        }

        SetGraphicsOptionsToMatchQualityPreset();

        DisplayOptionChanged(option, CurrentDisplayOptions);
        if (applyPreset) {
            DisplayPresetChanged(this);
        }
    }
    #endregion

    #region Loading and Saving
    /// <summary>
    /// The file holds the last used preset and the Custom slot's values. Only the Custom entry is
    /// overwritten, so named presets keep their editor-set values. Any exception, including a
    /// missing file, is logged and returns false, and Awake then falls back to Medium.
    /// </summary>
    public bool LoadDisplayOptions() {
        try {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = optionsBinder;
            FileStream file = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + OptionsManager.DisplayOptionsFileName, FileMode.Open);
            DisplayOptionsInfo loadedDisplayOptions = (DisplayOptionsInfo)bf.Deserialize(file);
            file.Close();

            // The saved enum becomes the list index, relying on the list following the enum order.
            currentDisplayOptionsIndex = (int)loadedDisplayOptions.LastUsedPreset;

            DisplayOptionsList[(int)DisplayOptions.Preset.Custom].SetValues(loadedDisplayOptions.LastDisplaySettings);

            SetGraphicsOptionsToMatchQualityPreset();

            Debug.Log("Loaded display options.");
            return true;

        } catch (System.Exception e) {
            Debug.LogWarning(e.Message);
            return false;
        }
    }

    /// <summary>
    /// FileMode.Create creates or truncates the file. What is written pairs the current preset's
    /// enum with the Custom entry's values, the same two parts LoadDisplayOptions reads back.
    /// </summary>
    void SaveDisplayOptions() {
        try {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + OptionsManager.DisplayOptionsFileName, FileMode.Create);

            bf.Serialize(
                file,
                new DisplayOptionsInfo(Singleton<OptionsManager>.Instance.CurrentDisplayOptions.GraphicsPreset, DisplayOptionsList[(int)DisplayOptions.Preset.Custom])
            );
            file.Close();

            Debug.Log("Display options saved.");
        } catch (SerializationException e) {
            Debug.LogError(e.Message);
        }
    }
    #endregion
    #endregion

    #region Audio options functions
    /// <summary>
    /// Stores the new master value, then re-runs each channel setter with its current value so that
    /// every effective volume is recomputed against the new master.
    /// </summary>
    public void ChangeMasterVolume(float newValue) {
        Singleton<OptionsManager>.Instance.AudioOptions.MasterVolume = newValue;
        ChangeMusicVolume(Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume);
        ChangeSfxVolume(Singleton<OptionsManager>.Instance.AudioOptions.SfxVolume);
        ChangeAmbientVolume(Singleton<OptionsManager>.Instance.AudioOptions.AmbientVolume);
    }

    public void ChangeMusicVolume(float newValue) {
        Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume = newValue;
        Singleton<AudioManager>.Instance.MusicController.PlaylistVolume = Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume * Singleton<OptionsManager>.Instance.AudioOptions.MasterVolume;
    }

    public void ChangeSfxVolume(float newValue) {

        // The preview explosion plays only when the SFX value actually changes. Calls from
        // ChangeMasterVolume pass the current value, so they only recompute the level and play
        // nothing.
        if (newValue != Singleton<OptionsManager>.Instance.AudioOptions.SfxVolume) {

            Singleton<OptionsManager>.Instance.AudioOptions.SfxVolume = newValue;
            MasterAudio.PlaySoundAndForget("Explosion (default)");
        }

        MasterAudio.MasterVolumeLevel = Singleton<OptionsManager>.Instance.AudioOptions.SfxVolume * Singleton<OptionsManager>.Instance.AudioOptions.MasterVolume;
    }

    public void ChangeAmbientVolume(float newValue) {
        Singleton<OptionsManager>.Instance.AudioOptions.AmbientVolume = newValue;
        Singleton<AudioManager>.Instance.AmbientController.PlaylistVolume = Singleton<OptionsManager>.Instance.AudioOptions.AmbientVolume * Singleton<OptionsManager>.Instance.AudioOptions.MasterVolume;
    }

    #region Loading and saving
    /// <summary>
    /// On any failure a default AudioOptions is created, so Awake's volume lines that follow always
    /// have an object to read.
    /// </summary>
    public bool LoadAudioOptions() {

        try {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = optionsBinder;
            FileStream file = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + OptionsManager.AudioOptionsFileName, FileMode.Open);
            this.AudioOptions = (AudioOptions)bf.Deserialize(file);
            file.Close();

            Debug.Log("Loaded audio options.");
            return true;

        } catch (System.Exception e) {

            this.AudioOptions = new AudioOptions();
            Debug.LogWarning(e.Message);
            return false;
        }
    }

    /// <summary>
    /// Writes the whole AudioOptions object, overwriting any previous file.
    /// </summary>
    void SaveAudioOptions() {

        try {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + OptionsManager.AudioOptionsFileName, FileMode.Create);
            bf.Serialize(file, this.AudioOptions);
            file.Close();

            Debug.Log("Audio options saved to " + GameManager.SaveLocation + Path.DirectorySeparatorChar + OptionsManager.AudioOptionsFileName);
        } catch (SerializationException e) {
            Debug.LogError(e.Message);
        }
    }
    #endregion
    #endregion

    #region Gameplay options functions
    /// <summary>
    /// Options not matched by a case change nothing, but ChangeCustomOption still marks the preset
    /// as edited.
    /// </summary>
    public void ChangeCustomizableOptionBool(CustomizableOptions.Option option, bool boolValue) {
        switch (option) {
            case CustomizableOptions.Option.CampaignMechChangeAllowed:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.CampaignMechChangeAllowed = boolValue;
                break;
            case CustomizableOptions.Option.EnemiesDropBoosts:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemiesDropBoosts = boolValue;
                break;
            case CustomizableOptions.Option.EnemiesDropPowerUps:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemiesDropPowerUps = boolValue;
                break;
            case CustomizableOptions.Option.HardcoreMode:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.HardcoreMode = boolValue;
                break;
            case CustomizableOptions.Option.IronManMode:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.IronManMode = boolValue;
                break;
            case CustomizableOptions.Option.NoMiss:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.NoMiss = boolValue;
                break;
            case CustomizableOptions.Option.OnlySingleMechAllowed:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.OnlySingleMechAllowed = boolValue;
                break;
            case CustomizableOptions.Option.RandomEnemyWaves:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.RandomEnemyWaves = boolValue;
                break;
            case CustomizableOptions.Option.ScaleEnemyHealthByPlayerCount:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.ScaleEnemyHealthByPlayerCount = boolValue;
                break;
            case CustomizableOptions.Option.UpgradeStore:
                Singleton<OptionsManager>.Instance.CurrentCustomOptions.UpgradeStore = boolValue;
                break;
            default:
                break;
        }

        ChangeCustomOption();
    }

    /// <summary>
    /// Marks the current preset as edited. Once set, the flag is never cleared in this class.
    /// </summary>
    void ChangeCustomOption() {

        if (!Singleton<OptionsManager>.Instance.CurrentCustomOptions.HasBeenEdited) {
            Singleton<OptionsManager>.Instance.CurrentCustomOptions.HasBeenEdited = true;
        }
    }

    public void ChangeReviveMode(ReviveMode newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.Revive = newValue;
        ChangeCustomOption();
    }

    /// <summary>
    /// Like the other setters in this region, this writes straight into CurrentCustomOptions. In
    /// Challenge mode that is the selected challenge's ruleset.
    /// </summary>
    public void ChangeBossSpawnFrequency(int newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.BossSpawnFrequency = newValue;
        ChangeCustomOption();
    }

    public void ChangePowerupMode(PowerupMode newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.PowerupMode = newValue;
        ChangeCustomOption();
    }

    public void ChangeFriendlyFire(FriendlyFireMode newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.FriendlyFire = newValue;
        ChangeCustomOption();
    }

    public void ChangeExplosionDamage(ExplosionDamageMode newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.ExplosionDamage = newValue;
        ChangeCustomOption();
    }

    /// <summary>
    /// The only gameplay setter that raises CustomizablePresetChanged, so the static
    /// CanFirePrimary, CanFireSecondary and CanMelee flags update as soon as restrictions change.
    /// </summary>
    public void ChangeWeaponRestrictions(WeaponRestrictionMode newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.WeaponRestrictions = newValue;
        ChangeCustomOption();
        CustomizablePresetChanged(this, this.CurrentCustomOptions);
    }

    public void ChangeEnemyDropChance(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyDropChance = newValue;
        ChangeCustomOption();
    }

    public void ChangeEnemyAmount(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyAmount = newValue;
        ChangeCustomOption();
    }

    public void ChangeEnemyDurability(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyDurability = newValue;
        ChangeCustomOption();
    }

    public void ChangeEnemyFireRate(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyFireRateMultiplier = newValue;
        ChangeCustomOption();
    }

    public void ChangePlayerFireRate(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.PlayerFireRateMultiplier = newValue;
        ChangeCustomOption();
    }

    public void ChangeMeleeDamageMultiplier(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.MeleeDamageMultiplier = newValue;
        ChangeCustomOption();
    }

    public void ChangePlayerBulletSpeedMultiplier(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.PlayerBulletSpeedMultiplier = newValue;
        ChangeCustomOption();
    }

    public void ChangeEnemyBulletSpeedMultiplier(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.EnemyBulletSpeedMultiplier = newValue;
        ChangeCustomOption();
    }

    public void ChangeResourceMultiplier(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.ResourceMultiplier = newValue;
        ChangeCustomOption();
    }

    public void ChangeArmorMultiplier(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.ArmorMultiplier = newValue;
        ChangeCustomOption();
    }

    public void ChangeShieldMultiplier(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.ShieldMultiplier = newValue;
        ChangeCustomOption();
    }

    /// <summary>
    /// Stored on the preset's HitboxRadius field, although the method name calls it a multiplier.
    /// </summary>
    public void ChangeHitboxRadiusMultiplier(float newValue) {
        Singleton<OptionsManager>.Instance.CurrentCustomOptions.HitboxRadius = newValue;
        ChangeCustomOption();
    }

    #region Save/Load customizable options presets
    /// <summary>
    /// Saved user presets are appended after the temporary and default entries, in file order. An
    /// empty saved list returns false without adding anything, and any exception is logged and also
    /// returns false.
    /// </summary>
    public bool LoadCustomOptionsPresets() {
        try {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = optionsBinder;
            FileStream file = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + OptionsManager.CustomPresetsFileName, FileMode.Open);
            List<CustomizableOptions> opt = (List<CustomizableOptions>)bf.Deserialize(file);
            file.Close();

            if (opt.Count == 0) {
                Debug.Log("Saved user preset count was 0!");
                return false;
            }

            // For example, with one temporary and three default presets, two loaded user presets
            // end up at indexes 4 and 5.
            for (int i = 0; i < opt.Count; i++) {
                this.customOptionsList.Add(opt[i]);
            }

            Debug.Log("Loaded " + opt.Count + " custom options presets from PlayerPrefs");
            return true;
        } catch (System.Exception e) {

            Debug.LogWarning(e.Message);
            return false;
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Unlike the other files, the path here is built with a literal "/" instead of
    /// Path.DirectorySeparatorChar.
    /// </summary>
    public bool LoadGlobalPreferences() {
        try {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = optionsBinder;
            FileStream file = new FileStream(GameManager.SaveLocation + "/preferences.prf", FileMode.Open);
            GlobalPreferences = (GlobalPrefs)bf.Deserialize(file);
            file.Close();
            Debug.Log("Loaded global preferences. Resolution: " + GlobalPreferences.LastUsedResolution.width + ", " + GlobalPreferences.LastUsedResolution.height + ", " + GlobalPreferences.LastUsedResolution.refreshRate + ", " + (GlobalPreferences.FullScreen ? "fullscreen" : "windowed"));
            return true;
        } catch (System.Exception e) {
            Debug.LogWarning(e.Message);
            return false;
        }
    }

    /// <summary>
    /// Writes GlobalPreferences to the same fixed path LoadGlobalPreferences reads, overwriting any
    /// previous file.
    /// </summary>
    void SaveGlobalPreferences() {
        try {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = new FileStream(GameManager.SaveLocation + "/preferences.prf", FileMode.Create);
            bf.Serialize(file, GlobalPreferences);
            file.Close();

            Debug.Log("Global preferences saved. Resolution: " + GlobalPreferences.LastUsedResolution.width + ", " + GlobalPreferences.LastUsedResolution.height + ", " + GlobalPreferences.LastUsedResolution.refreshRate + ", " + (GlobalPreferences.FullScreen ? "fullscreen" : "windowed"));
        } catch (SerializationException e) {
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// Choosing the index that is already current does nothing: PlayerPrefs is not written and no
    /// event fires. Otherwise the new index is stored in PlayerPrefs right away and
    /// CustomizablePresetChanged runs, which also recomputes the weapon flags.
    /// </summary>
    public void SetCustomizablePreset(int index) {
        if (index == this.currentCustomOptionsIndex) {
            return;
        }

        this.currentCustomOptionsIndex = index;
        PlayerPrefs.SetInt(OptionsManager.LastCustomOptionsRegistryKey, this.currentCustomOptionsIndex);
        CustomizablePresetChanged(this, this.CurrentCustomOptions);
    }

    /// <summary>
    /// Shows a confirmation box tied to the given label. The actual deletion happens in the answer
    /// callback.
    /// </summary>
    public void InitiateCustomPresetDelete(GameObject presetLabel) {

        MessageBox.ConfirmAnswer deleteDelegate = Singleton<OptionsManager>.Instance.DeleteCurrentCustomizablePreset;
        MessageBox.Create("delete preset", "Are you sure you want to delete " + Singleton<OptionsManager>.Instance.CurrentCustomOptions.Label,
            MessageBox.BoxType.Confirmation, presetLabel, deleteDelegate);
    }

    /// <summary>
    /// Runs with the box's answer. A negative answer leaves everything as it was.
    /// </summary>
    void DeleteCurrentCustomizablePreset(bool goAheadWithDelete) {
        if (!goAheadWithDelete) return;
        Singleton<OptionsManager>.Instance.DeleteCustomizablePreset(this.CurrentCustomOptions);
    }

    /// <summary>
    /// Only presets that can be both edited and renamed are removed; any others return silently.
    /// After removal the temporary preset at index 0 is selected, so the current index never points
    /// past the shortened list. Listeners receive only the deleted preset's label.
    /// </summary>
    void DeleteCustomizablePreset(CustomizableOptions toBeDeleted) {

        if (!toBeDeleted.CanBeEdited || !toBeDeleted.CanBeRenamed) {
            return;
        }

        customOptionsList.Remove(toBeDeleted);
        SetCustomizablePreset(0);
        CustomizablePresetDeleted(this, toBeDeleted.Label);
    }

    /// <summary>
    /// Appends each editor preset in list order. Awake calls this right after adding the temporary
    /// preset, which puts the defaults at indexes 1 through DefaultCustomOptions.Count.
    /// </summary>
    void LoadDefaultPresets() {
        for (int i = 0; i < DefaultCustomOptions.Count; i++) {
            this.customOptionsList.Add(DefaultCustomOptions[i].GetComponent<CustomOptionPreset>().options);
        }
    }

    #region Creating/Renaming custom options presets through keyboard input
    /// <summary>
    /// Selects the label first so that the name field below works on the focused row.
    /// </summary>
    public void InitiatePresetSaveOrRename(GameObject presetLabel) {

        GameManager.GlobalEventSystem.SetSelectedGameObject(presetLabel);
        WaitForPresetSave();
    }

    /// <summary>
    /// Acts only when the Options menu is showing, its first tab is open and the current preset can
    /// be edited. The global event system is disabled while the name is typed, and a pulsing text
    /// effect marks the label. A preset that cannot be renamed leads to creating a new preset from
    /// it; a renamable one is renamed in place.
    /// </summary>
    public void WaitForPresetSave() {

        TabbedMenuView menuView = NewMenuManager.Instance.MenuViews[(int)NewMenuManager.Menu.Options].GetComponent<TabbedMenuView>();

        if (NewMenuManager.Instance.CurrentMenuView != NewMenuManager.Menu.Options || menuView == null) return;

        Debug.Log("Current menu is options and tabs are not null.");

        if (menuView.CurrentTab.Index == 0 && Singleton<OptionsManager>.Instance.CurrentCustomOptions.CanBeEdited) {

            // Makes the first row of the tab's list active and keeps its SwitchableLabel for the
            // callbacks.
            myPresetLabel = menuView.CurrentTab.Content.GetComponent<ListView>().SetFirstAsActive().GetComponent<SwitchableLabel>();
            GameManager.GlobalEventSystem.enabled = false;
            myPresetLabel.LabelObject.gameObject.AddComponent<TextAlphaPump>().MyColor = Color.white;
            myPresetLabel.GetComponent<Image>().color = myPresetLabel.GetComponent<Selectable>().colors.highlightedColor;

            // If current preset is a default one, create a new one
            if (!Singleton<OptionsManager>.Instance.CurrentCustomOptions.CanBeRenamed) {

                EditableNameField.ReturnNameDelegate createDelegate = new EditableNameField.ReturnNameDelegate(CreateUserCustomOptionsPreset);
                EditableNameField.StartEditing(myPresetLabel.LabelObject, false, InputManager.MasterDevice, createDelegate, 24, 1,
                    null, InputControlType.Action1, InputControlType.Action2);
            } else {
                EditableNameField.ReturnNameDelegate renameDelegate = new EditableNameField.ReturnNameDelegate(RenameCustomOptionsPreset);
                EditableNameField.StartEditing(myPresetLabel.LabelObject, true, InputManager.MasterDevice, renameDelegate, 24, 1,
                    myPresetLabel.gameObject, InputControlType.Action1, InputControlType.Action2);
            }

            CustomOptionsRenameOrCreateStarted(this);
        }
    }

    /// <summary>
    /// Callback for the name entry. It first re-enables the event system and stops the pulse. The
    /// duplicate check covers every preset, the current one included, so entering the preset's own
    /// name is rejected as a duplicate. Canceling or a duplicate raises the canceled event with the
    /// current options; otherwise the label changes and listeners also get the old name.
    /// </summary>
    public void RenameCustomOptionsPreset(bool editWasCanceled, string newName) {

        string oldName = this.CurrentCustomOptions.Label;

        GameManager.GlobalEventSystem.enabled = true;
        myPresetLabel.GetComponentInChildren<TextAlphaPump>().StopAndResetColor();

        if (editWasCanceled || this.customOptionsList.Exists(x => x.Label == newName)) {

            if (!editWasCanceled) ShowPresetWithNameAlreadyExistsError(myPresetLabel.gameObject);
            CustomOptionsPresetCreationCanceled(this, this.CurrentCustomOptions);

            return;
        }

        this.CurrentCustomOptions.Label = newName;
        CustomizablePresetRenamed(this, this.CurrentCustomOptions, oldName);
    }

    /// <summary>
    /// Callback when creating from a preset that cannot be renamed. Canceling or a duplicate name
    /// aborts with a null-options canceled event. Otherwise the current preset's values are copied
    /// into a new user preset, which is appended, selected, saved to disk at once, announced
    /// through the created event and confirmed with a message box.
    /// </summary>
    void CreateUserCustomOptionsPreset(bool editWasCanceled, string presetName) {

        GameObject presetLabel = NewMenuManager.Instance.MenuViews[(int)NewMenuManager.Menu.Options].GetComponent<TabbedMenuView>().CurrentTab.Content.GetComponent<ListView>().GetFirstRow().gameObject;

        if (editWasCanceled || this.customOptionsList.Exists(x => x.Label == presetName)) {

            if (!editWasCanceled) ShowPresetWithNameAlreadyExistsError(presetLabel);
            presetLabel.GetComponentInChildren<TextAlphaPump>().StopAndResetColor();

            CustomOptionsPresetCreationCanceled(this, null);
            return;
        }

        if (presetName == null || presetName == string.Empty) {
            // The number counts the existing user presets. For example, with one temporary preset,
            // three defaults and two user presets, 6 - 3 - 1 gives "User preset 2".
            presetName = "User preset " + (this.customOptionsList.Count - DefaultCustomOptions.Count - 1);
        }

        CustomizableOptions newOptions = new CustomizableOptions(presetName, true, true, true);
        newOptions.SetValues(this.CurrentCustomOptions);

        this.customOptionsList.Add(newOptions);

        // The new preset is the last entry, so Count - 1 selects it and records that index in
        // PlayerPrefs.
        SetCustomizablePreset(this.customOptionsList.Count - 1);
        SaveCustomOptionsPresets();

        CustomOptionsPresetCreated(this, newOptions);

        MessageBox.Create("Preset saved", "Gameplay settings preset " + presetName + "'s save successful.",
                MessageBox.BoxType.Informational, presetLabel, null);
    }

    /// <summary>
    /// Shows the error box on the given label and stops its pulsing text.
    /// </summary>
    void ShowPresetWithNameAlreadyExistsError(GameObject presetLabel) {

        MessageBox.Create("Error", "A preset with that name already exists",
                MessageBox.BoxType.Informational, presetLabel, null);

        presetLabel.GetComponentInChildren<TextAlphaPump>().StopAndResetColor();
    }
    #endregion

    /// <summary>
    /// A missing key (-1) gives the Easy default's value. Otherwise the loop returns the saved
    /// index only if it lies between 0 and Count - 1. For example, a saved 7 with six entries, or
    /// any other negative value, also falls back to Easy. The Easy value is then used as an index
    /// into customOptionsList.
    /// </summary>
    int FindLastUsedCustomizablePresetIndex() {
        int savedIndex = PlayerPrefs.GetInt(OptionsManager.LastCustomOptionsRegistryKey, -1);
        Debug.Log("Last used index is " + savedIndex + ". Preset name is " + this.CurrentCustomOptions.Label);

        if (savedIndex == -1) {
            return (int)CustomizableOptions.DefaultPreset.Easy;
        }

        for (int i = customOptionsList.Count - 1; i >= 0; i--) {
            if (i == savedIndex) return i;
        }

        return (int)CustomizableOptions.DefaultPreset.Easy;
    }

    /// <summary>
    /// Stores the current index in PlayerPrefs, then saves only the presets that can be renamed, so
    /// the temporary and non-renamable entries are rebuilt at startup rather than read from the
    /// file. The stored index refers to a position in the full list, including those rebuilt
    /// entries.
    /// </summary>
    void SaveCustomOptionsPresets() {

        PlayerPrefs.SetInt(OptionsManager.LastCustomOptionsRegistryKey, currentCustomOptionsIndex);
        Debug.Log("Saved last used custom preset (" + CurrentCustomOptions.Label + "), index " + currentCustomOptionsIndex);

        // A copy of the list is filtered, so the live list keeps all of its entries.
        List<CustomizableOptions> toSave = new List<CustomizableOptions>(customOptionsList);
        toSave.RemoveAll(x => !x.CanBeRenamed);

        #region Saving to file
        try {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = new FileStream(GameManager.SaveLocation + Path.DirectorySeparatorChar + OptionsManager.CustomPresetsFileName, FileMode.Create);
            bf.Serialize(file, toSave);
            file.Close();

            Debug.Log("Saved " + toSave.Count + " custom options presets before quitting. Last used index is " + currentCustomOptionsIndex);
        } catch (SerializationException e) {
            Debug.LogError(e.Message);
        }
        #endregion
    }

    /// <summary>
    /// With removeDefaults set, the whole list is cleared and saved. Otherwise only renamable
    /// presets are removed, counting down so that RemoveAt does not shift the indexes still to be
    /// visited. Either way, a temporary preset and the editor defaults are appended and the Easy
    /// preset is selected.
    /// </summary>
    void RemoveCustomPresets(bool removeDefaults = false) {

        if (removeDefaults) {
            this.customOptionsList.Clear();
            SaveCustomOptionsPresets();
        } else {
            for (int i = this.customOptionsList.Count - 1; i >= 0; i--) {
                if (this.customOptionsList[i].CanBeRenamed) this.customOptionsList.RemoveAt(i);
            }
        }

        this.customOptionsList.Add(new CustomizableOptions(CustomizableOptions.TempCustomName, true, false, false));

        LoadDefaultPresets();
        SetCustomizablePreset((int)CustomizableOptions.DefaultPreset.Easy);
    }
}
