/*
 * Shows one player's in-game HUD: health, shield, special and booster bars, the revive area and
 * button prompts. Setup binds it to a PlayerManager and subscribes to health, special-ability,
 * collectible and fade events; the handlers set fill amounts and restart short flash pulses, and
 * Update turns those pulses, the fade pulse and the incapacitated and full-special states into
 * per-frame colour, alpha and effect changes. Setup must run before the first Update or OnDisable,
 * since both dereference the fields it assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class PlayerHUD : MonoBehaviour
{    
    /// <summary>
    /// Health and shield fills are scaled into 0 to this value; for example 50 of 100 health gives
    /// Lerp(0, 0.812, 0.5) = 0.406.
    /// </summary>
    static float maxBarFillAmount = 0.812f;
    
    [SerializeField] Text reviveText;
    [SerializeField] Image reviveArea, reviveAreaIndicator;
    [SerializeField] Animation yPrompt, aPrompt;
    [SerializeField] GameObject bPrompt;
    [SerializeField] Image healthBar, shieldBar, specialBar;
    [SerializeField] Image powerupBar;
    [SerializeField] CanvasGroup canvasGroup;

    PlayerManager playerManager;
    PlayerHealthManager healthManager;
    Pulse shieldFlashPulse, healthFlashPulse, specialFlashPulse;
    Pulse fadePulse;
    Powerup powerup;

    /// <summary>
    /// Guards FadeIn and FadeOut so each starts a fade only when it changes visibility; OnDisable
    /// sets it back to true.
    /// </summary>
    bool visible = true;

    public void Setup(PlayerManager playerManager)
    {
        this.playerManager = playerManager;

        healthManager = playerManager.GetComponent<PlayerHealthManager>();
        specialFlashPulse = new Pulse(0.2f, true);
        healthFlashPulse = new Pulse(0.2f, true);
        shieldFlashPulse = new Pulse(0.2f, true);

        // Attach and detach share one handler, which recomputes the prompt from the current
        // leecher count.
        healthManager.LeecherDetached += HandleLeecherAttached;
        healthManager.LeecherAttached += HandleLeecherAttached;
        // These events are static and fire for every player; the handler filters by health
        // manager.
        PlayerHealthManager.PlayerRevived += HandlePlayerRevivedOrIncapacitated;
        PlayerHealthManager.PlayerIncapacitated += HandlePlayerRevivedOrIncapacitated;  
        healthManager.ShieldsChanged += HandleShieldsChanged;
        healthManager.HealthChanged += HandleHealthChanged;
        playerManager.MyPlayer.SelectedMech.specialAbility.SpecialAccumulated += HandleSpecialAccumulated;
        Collectible.CollectibleCollected += HandleCollectibleCollected;

        FadeManager.PlayerHUDToggle += Toggle;
    }
    
    void OnDisable () 
    {
        healthManager.LeecherDetached -= HandleLeecherAttached;
        healthManager.LeecherAttached -= HandleLeecherAttached;
        PlayerHealthManager.PlayerRevived -= HandlePlayerRevivedOrIncapacitated;
        PlayerHealthManager.PlayerIncapacitated -= HandlePlayerRevivedOrIncapacitated;  
        healthManager.ShieldsChanged -= HandleShieldsChanged;
        healthManager.HealthChanged -= HandleHealthChanged;
        playerManager.MyPlayer.SelectedMech.specialAbility.SpecialAccumulated -= HandleSpecialAccumulated;
        Collectible.CollectibleCollected -= HandleCollectibleCollected;
        FadeManager.PlayerHUDToggle -= Toggle;

        bPrompt.SetActive(false);
        aPrompt.gameObject.SetActive(false);
        visible = true;
    }
    
    void OnEnable () 
    {
        reviveText.gameObject.SetActive(false);
        reviveArea.enabled = reviveAreaIndicator.enabled = false;
        ResetBars(); 
        
        // Toggle(true) is skipped only for campaign Hyperspace levels whose current stage index is
        // not 0; any other mode or level, or stage 0, passes.
        if (GameManager.CurrentGameMode != GameMode.Campaign 
        || (Singleton<CampaignManager>.Instance.CurrentLevel.GameLevel != GameLevel.Hyperspace)
        || (Singleton<CampaignManager>.Instance.CurrentLevel.GameLevel == GameLevel.Hyperspace && Singleton<CampaignManager>.Instance.CurrentCampaign.CurrentStageIndex == 0)) // Turns off UI for Hyperspace stages because it shows up a move late.
            Toggle(true);
    }

    void Toggle (bool state)
    {
        if(state)
            FadeIn();
        else
            FadeOut();
    }

    void HandleCollectibleCollected (Collectible collectible, PlayerManager pm)
    {
        // Only booster collectibles picked up by this HUD's player start the booster bar, which
        // Update then drains.
        if(pm != playerManager || collectible.MyPowerup.collectibleType != CollectibleType.Booster)
            return;

        powerup = collectible.MyPowerup;
        powerupBar.fillAmount = 1f;
        powerupBar.color = powerup.mainColor;
    }

    void HandleLeecherAttached (PlayerHealthManager healthManager)
    {
        if(healthManager.Leechers.Count > 0)
        {
            aPrompt.gameObject.SetActive(true);
            aPrompt.Play();
        }
        else
            aPrompt.gameObject.SetActive(false);
    }

    void HandlePlayerRevivedOrIncapacitated (PlayerHealthManager phm)
    {
        if(phm != healthManager)
            return;

        // Revival hides the revive UI and restores the normal bars; incapacitation shows it, fills
        // both bars for Update to drain, hides the special prompt and drops any active booster.
        if(!healthManager.IsIncapacitated)
        {
            reviveText.gameObject.SetActive(false);
            reviveAreaIndicator.enabled = reviveArea.enabled = false;
            ResetBars();
        }
        else
        {
            reviveText.gameObject.SetActive(true);
            reviveAreaIndicator.enabled = reviveArea.enabled = true;
            healthBar.fillAmount = shieldBar.fillAmount = 1f;
            yPrompt.Play();
            bPrompt.SetActive(false);            
            powerup = null;
            powerupBar.fillAmount = 0f;
        }
    }
    
    void HandleSpecialAccumulated (SpecialAbility specialAbility, float normalizedAmount)
    {
        // Lerp clamps the amount, so values above 1 still give a full bar.
        specialBar.fillAmount = Mathf.Lerp(0, 1, normalizedAmount);
        
        // Below full the prompt is hidden and the bar flashes; at full the prompt is shown and
        // Update takes over the bar colour.
        if(normalizedAmount < 1f)
        {
            if(bPrompt.activeSelf)
                bPrompt.SetActive(false);
            specialFlashPulse.Restart();
        }
        else
        {
            bPrompt.SetActive(true);
            bPrompt.GetComponent<Animation>().Play();
        }
    }

    void HandleHealthChanged (PlayerHealthManager healthManager)
    {
        // The revive indicator shares the health fill; 75 of 100 health gives 0.75 × 0.812 =
        // 0.609.
        healthBar.fillAmount = reviveAreaIndicator.fillAmount = Mathf.Lerp(0, maxBarFillAmount, healthManager.CurrentHealth/healthManager.MaxHealth);
        healthFlashPulse.Restart();
    }
    
    void HandleShieldsChanged (PlayerHealthManager healthManager, bool doFlash, PlayerHealthManager.ShieldState state)
    {
        shieldBar.fillAmount = Mathf.Lerp(0, maxBarFillAmount, healthManager.CurrentShields/healthManager.MaxShields);
        
        // Shield changes flash only when the caller asks for it.
        if(doFlash)
            shieldFlashPulse.Restart();
    }
    
    void FadeIn()
    {
        if(visible)
            return;

        // Update feeds this pulse's value into the canvas group alpha, so the curve alone decides
        // the shape of the fade.
        fadePulse = new Pulse(0.5f, Curves.Instance.smoothTransitionCurve);
        visible = true;
    }

    void FadeOut()
    {
        if(!visible)
            return;
        fadePulse = new Pulse(0.5f, Curves.Instance.bumpCurve);
        visible = false;
    }
    
    void ResetBars ()
    {
        healthBar.color = Singleton<Colours>.Instance.healingColour;
        shieldBar.color = Singleton<Colours>.Instance.shieldColour;

        healthBar.fillAmount = 1f;
        // With a shield multiplier of 0 the shield bar starts empty; the health bar starts at 1,
        // above the 0.812 used for live values.
        shieldBar.fillAmount = OptionsManager.Instance.CurrentCustomOptions.ShieldMultiplier == 0 ? 0 : maxBarFillAmount;
        specialBar.fillAmount = 0f;
        powerupBar.fillAmount = 0f;
    }
    
    void Update()
    {
        // The fade pulse drives alpha until it is done and is then cleared, leaving the last alpha
        // in place.
        if(fadePulse != null)
        {
            canvasGroup.alpha = fadePulse.Value;
            if(fadePulse.IsDone)
                fadePulse = null;
        }

        if(healthManager.IsIncapacitated)
        {
            // While incapacitated both bars shrink as the health ratio rises: a ratio of 0.25
            // gives Lerp(0.812, 0, 0.25) = 0.609, and the return skips the flashes and the booster
            // drain.
            healthBar.fillAmount = shieldBar.fillAmount = Mathf.Lerp(maxBarFillAmount, 0, healthManager.CurrentHealth/healthManager.MaxHealth);
            
            healthBar.color = shieldBar.color = Color.Lerp(Color.red, Color.red * 0.5f, Utility.TimeSine01(1f));
            return;
        }
        else
        {
            // Each flash lerps its bar from the base colour toward three times that colour while
            // its pulse runs.
            if(!shieldFlashPulse.IsDone)
                shieldBar.color = Color.Lerp(Singleton<Colours>.Instance.shieldColour, Singleton<Colours>.Instance.shieldColour * 3f, shieldFlashPulse.Value);
            
            if(!healthFlashPulse.IsDone)
                healthBar.color = Color.Lerp(Singleton<Colours>.Instance.healingColour, Singleton<Colours>.Instance.healingColour * 3f, healthFlashPulse.Value);

            if(!specialFlashPulse.IsDone)
                specialBar.color = Color.Lerp(playerManager.MyPlayer.SelectedMech.mechInfo.primaryColour, playerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour, specialFlashPulse.Value);
    
            if(specialBar.fillAmount >= 1f)
            {
                // A full special bar cycles between the mech's two colours and spawns an effect 3
                // units ahead each frame; its size is 1.5 when TimeSine01 returns 0 and 2 when it
                // returns 1.
                specialBar.color = Color.Lerp(playerManager.MyPlayer.SelectedMech.mechInfo.primaryColour, playerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour, Utility.TimeSine01(1f));
                VisualManager.DoDirectionalVFX(playerManager.transform.position + Vector3.forward*3f, Vector3.forward, (Utility.TimeSine01(1f) * .25f + .75f)*2f, playerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour, 11, 2f);
            }
        }
        
        if(powerup != null)
        {
            // The bar shows the remaining share, so a NormalizedValue of 0.3 gives a fill of 0.7;
            // the booster is dropped once the fill reaches 0.
            float fill = 1f - powerup.NormalizedValue;
            powerupBar.fillAmount = fill;
            if(fill <= 0f)
                powerup = null;
        }
    }
}
