/*
 * An options row that shows one customizable or audio setting on a Slider and lets a controller
 * step it left and right while the row is selected. OnEnable and OnPresetChanged push stored
 * option values in through SetValue. Update turns held directions into IncreaseValue and
 * DecreaseValue calls, throttled by lockInput and the ReleaseLock coroutine. Every change to
 * MySlider.value raises onValueChanged, and ChangeValue handles it by snapping the value to step
 * and refreshing the text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using InControl;

public class SliderRow : OptionsListRow
{
    public Slider MySlider;
    public Text SliderValueText;
    private bool lockInput = false;
    public float step = 0.1f;
    /// <summary>
    /// The displayed text is the value times ValueMultiplier followed by this suffix, so 0.5 shows
    /// as "50 %".
    /// </summary>
    public string ValueSuffix = " %";
    public int ValueMultiplier = 100;
    /// <summary>
    /// This field is static, so every SliderRow shares the same repeat rate.
    /// </summary>
    public static float SliderUpdateInterval = 0.07f;
    /// <summary>
    /// Stays true until the first held repeat has passed. That first wait is five intervals (0.35 s
    /// at 0.07), and later repeats wait one interval each.
    /// </summary>
    private bool firstContinousSliderDelay = true;

    protected override void Awake()
    {
        base.Awake();

        if (MySlider != null)
        {
            // The listener is registered once in Awake, so enable and disable cycles do not stack
            // listeners.
            MySlider.onValueChanged.AddListener(a => ChangeValue());
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The slider is refreshed from the current stored values each time the row appears; rows
        // of any other menu keep their slider as it is.
        switch (MyMenu)
        {
            case OptionMenu.CustomizableOptions:
                // Reusing the preset handler also sets whether the row is selectable for the
                // current preset.
                OnPresetChanged(null, Singleton<OptionsManager>.Instance.CurrentCustomOptions);
                break;
            case OptionMenu.AudioOptions:
                UpdateAudioOptionUI(Singleton<OptionsManager>.Instance.AudioOptions);
                break;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // If deactivation stops a running ReleaseLock, lockInput would stay true. Clearing it and
        // the delay flag lets the row react normally when shown again.
        lockInput = false;
        firstContinousSliderDelay = true;
    }

    protected override void OnPresetChanged(OptionsManager optionsManager, CustomizableOptions newOptions)
    {
        UpdateCustomizableOptionUI(newOptions);

        // Presets that cannot be edited still show their values but block selection of the row.
        if (newOptions.CanBeEdited)
        {
            EnableSelection();
        }
        else
        {
            DisableSelection();
        }

        base.OnPresetChanged(optionsManager, newOptions);
    }

    /// <summary>
    /// Disable this row
    /// </summary>
    /// <returns>Was disabled before</returns>
    public override bool DisableSelection()
    {
        if (base.DisableSelection())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the interactable field to true
    /// </summary>
    public override void EnableSelection()
    {
        base.EnableSelection();
    }

    /// <summary>
    /// Update this element with the new custmoziable preset
    /// </summary>
    /// <param name="newOptions">The customizable option preset that this class is listing</param>
    private void UpdateCustomizableOptionUI(CustomizableOptions newOptions)
    {
        if (MySlider == null)
        {
            return;
        }

        // Each option maps to one field. Armor, shield and hitbox map to ArmorMultiplier,
        // ShieldMultiplier and HitboxRadius, and any option not listed leaves the slider
        // untouched.
        switch (MyCustomOption)
        {
            case CustomizableOptions.Option.EnemyDurability:
                SetValue(newOptions.EnemyDurability);
                break;
            case CustomizableOptions.Option.EnemyDropChance:
                SetValue(newOptions.EnemyDropChance);
                break;
            case CustomizableOptions.Option.ResourceMultiplier:
                SetValue(newOptions.ResourceMultiplier);
                break;
            case CustomizableOptions.Option.EnemyFireRateMultiplier:
                SetValue(newOptions.EnemyFireRateMultiplier);
                break;
            case CustomizableOptions.Option.PlayerFireRateMultiplier:
                SetValue(newOptions.PlayerFireRateMultiplier);
                break;
            case CustomizableOptions.Option.PlayerDamageMultiplier:
                SetValue(newOptions.PlayerDamageMultiplier);
                break;
            case CustomizableOptions.Option.EnemyAmount:
                SetValue(newOptions.EnemyAmount);
                break;
            case CustomizableOptions.Option.PlayerBulletSpeedMultiplier:
                SetValue(newOptions.PlayerBulletSpeedMultiplier);
                break;
            case CustomizableOptions.Option.EnemyBulletSpeedMultiplier:
                SetValue(newOptions.EnemyBulletSpeedMultiplier);
                break;
            case CustomizableOptions.Option.ArmorAmount:
                SetValue(newOptions.ArmorMultiplier);
                break;
            case CustomizableOptions.Option.ShieldAmount:
                SetValue(newOptions.ShieldMultiplier);
                break;
            case CustomizableOptions.Option.HitboxSize:
                SetValue(newOptions.HitboxRadius);
                break;
            default:
                break;
        }
    }

    private void UpdateAudioOptionUI(AudioOptions newOptions)
    {
        if (MySlider == null)
        {
            return;
        }

        switch (MyAudioOption)
        {
            case global::AudioOptions.Option.MasterVolume:
                SetValue(newOptions.MasterVolume);
                break;
            case  global::AudioOptions.Option.MusicVolume:
                SetValue(newOptions.MusicVolume);
                break;
            case  global::AudioOptions.Option.AmbientVolume:
                SetValue(newOptions.AmbientVolume);
                break;
            case  global::AudioOptions.Option.SfxVolume:
                SetValue(newOptions.SfxVolume);
                break;
        }
    }

    /// <summary>
    /// Handles the event data (up, down, left, right)
    /// </summary>
    protected override void Update()
    {
        // Only the row selected in the global EventSystem reacts, and only while no ReleaseLock
        // wait is running.
        if (GameManager.GlobalEventSystem.currentSelectedGameObject != gameObject || lockInput)
        {
            // check if this row is currently active
            return;
        }

        if (InControl.InputManager.MasterDevice.Direction.Right)
        {
            // Locking before changing the value limits held input to one step per ReleaseLock wait
            // instead of one step per frame.
            lockInput = true;
            StartCoroutine(ReleaseLock());
            IncreaseValue();
        }
        else if (InControl.InputManager.MasterDevice.Direction.Left)
        {
            lockInput = true;
            StartCoroutine(ReleaseLock());
            DecreaseValue();
        }

        // reset the firstContinousSlider flag when the controller is released
        if (InControl.InputManager.MasterDevice.Direction.Left.WasReleased || InControl.InputManager.MasterDevice.Direction.Right.WasReleased)
        {
            // Releasing either direction restores the longer first delay for the next press.
            firstContinousSliderDelay = true;
        }
    }

    /// <summary>
    /// After a few frames, this releases the lock to prevent a bunch of repeating sliders
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReleaseLock()
    {
        // Unscaled time keeps the repeat timing working while Time.timeScale is 0, for example in
        // a paused game.
        float startTime = Time.unscaledTime;
        if (firstContinousSliderDelay)
        {
            while (Time.unscaledTime - startTime < SliderUpdateInterval * 5.0f) { yield return new WaitForEndOfFrame(); }
            firstContinousSliderDelay = false;
        }
        else
        {
            while (Time.unscaledTime - startTime < SliderUpdateInterval) { yield return new WaitForEndOfFrame(); }
        }
        lockInput = false;
    }

    /// <summary>
    /// Change the slider value
    /// </summary>
    public void ChangeValue()
    {
        if (MySlider.IsInteractable())
            Utility.PlaySound("ui_slidervalue");

        // Rounding value/step to an integer snaps to the nearest multiple of step: 0.46 / 0.1 =
        // 4.6 rounds to 5, which gives 0.5.
        MySlider.value = Mathf.RoundToInt(MySlider.value / step) * step;
        // ValueMultiplier turns the 0-1 value into the shown number, for example 0.5 × 100 = 50.
        SliderValueText.text = Mathf.RoundToInt(MySlider.value * ValueMultiplier) + ValueSuffix;
    }

    /// <summary>
    /// Change the value of the slider via script
    /// </summary>
    /// <param name="newValue"></param>
    private void SetValue(float newValue)
    {
        // Assigning value raises onValueChanged, so ChangeValue also runs and snaps the stored
        // option to step.
        MySlider.value = newValue;
        SliderValueText.text = Mathf.RoundToInt(MySlider.value * ValueMultiplier) + ValueSuffix;
    }

    /// <summary>
    /// Increase the value
    /// </summary>
    private void IncreaseValue()
    {
        // The Slider clamps to its min and max, so stepping past an end leaves the value there.
        // The assignment also runs ChangeValue through the listener.
        MySlider.value += step;
        // convert  the slider value which has a slider value of 0-1.0f to a 0-100% value
        SliderValueText.text = Mathf.RoundToInt(MySlider.value * ValueMultiplier) + ValueSuffix;
    }

    /// <summary>
    /// Decrease the value
    /// </summary>
    private void DecreaseValue()
    {
        // This mirrors IncreaseValue and is clamped at the slider's minimum in the same way.
        MySlider.value -= step;
        // convert  the slider value which has a slider value of 0-1.0f to a 0-100% value
        SliderValueText.text = Mathf.RoundToInt(MySlider.value * ValueMultiplier) + ValueSuffix;
    }
}
