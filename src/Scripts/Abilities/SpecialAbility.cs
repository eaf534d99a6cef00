/*
 * Base for player special abilities that charge by one of three rules: a cooldown timer, damage
 * the owning player deals, or damage the owning player takes. Setup binds the ability to a player
 * and subscribes to game-state and incapacitation events; entering play, but not resuming from
 * pause, clears the cooldown or starts listening to HealthManager.TookDamage, and game over or
 * scene loading deactivates and stops listening. Progress is broadcast through SpecialAccumulated
 * as a 0–1 fraction, and Activate spends a full charge or starts the cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SpecialAbility : MonoBehaviour
{
    [SerializeField]
    protected AbilityMode abilityMode;
    [SerializeField]
    protected Sprite uiGraphic;
    [SerializeField]
    protected float damageRequirement;
    [SerializeField]
    private int _cooldown;

    /// <summary>
    /// Cached requirement after the stat adjustment; 0 means not yet computed.
    /// </summary>
    private float adjustedDamageRequirement;

    // Enum
    public enum AbilityMode
    {
        DealDamage,
        TakeDamage,
        Cooldown
    }
    
    // Delegate and events
    public delegate void SpecialAccumulationAction(SpecialAbility specialAbility, float normalizedAmount);
    /// <summary>
    /// Raised with the charge fraction, where 1 means full.
    /// </summary>
    public event SpecialAccumulationAction SpecialAccumulated;

    // Properties
    public Sprite UIGraphic
    {
        get
        {
            return uiGraphic;
        }
    }

    public float DamageRequirement
    {
        get
        {
            // Computed on the first read after Setup or ResetAdjustedDamageRequirement, and needs
            // myPlayer set: a requirement of 1000 with a ReverseMultiplier of 0.8 caches 800. A
            // product of 0 is recomputed on every read.
            if (adjustedDamageRequirement == 0f)
            {
                // Adjust the damage according to our stat
                adjustedDamageRequirement = damageRequirement * myPlayer.SelectedMech.Stats[7].ReverseMultiplier;
            }
            return adjustedDamageRequirement;
        }
    }

    protected int cooldown
    {
        get
        {
            return _cooldown;
        }
    }

    public int Cooldown
    {
        get
        {
            return Mathf.RoundToInt(_cooldown);
        }
        protected set
        {
            _cooldown = value;
        }
    }

    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }

    public bool IsInCooldown
    {
        get
        {
            return isInCooldown;
        }
    }

    public int SecondsLeftInCooldown
    {
        get
        {
            // Splits the remaining time for display: 125 seconds left gives 2 minutes and 5
            // seconds.
            return TotalSecondsLeftInCooldown % 60;
        }
    }

    public int MinutesLeftInCooldown
    {
        get
        {
            return TotalSecondsLeftInCooldown / 60;
        }
    }

    public int TotalSecondsLeftInCooldown
    {
        get
        {
            // Only whole elapsed seconds count: a 30-second cooldown with 12.7 seconds gone
            // reports 18, and the clamp keeps the result between 0 and the cooldown.
            return Mathf.Clamp(Cooldown - (int)(Time.time - activationTimeStamp), 0, _cooldown);
        }
    }

    public float DegreeSpentInCooldown
    {
        get
        {
            // Fraction of the cooldown elapsed since activation, clamped to 0–1.
            return Mathf.Clamp01((Time.time - activationTimeStamp) / _cooldown);
        }
    }

    public float NormalizedDamage
    {
        get
        {
            return Mathf.Clamp01(accumulatedDamage / DamageRequirement);
        }

        set
        {
            // Stores the clamped fraction as a damage amount (0.5 of an 800 requirement is 400)
            // but passes the unclamped value to listeners.
            accumulatedDamage = Mathf.Clamp01(value) * DamageRequirement;
            if (SpecialAccumulated != null)
                SpecialAccumulated(this, value);
        }
    }

    // Base methods.
    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
        GameManager.GameStateChanged -= HandleGameStateChanged;
        PlayerHealthManager.PlayerIncapacitated -= HandlePlayerIncapacitated;
    }

    private void HandleGameStateChanged(GameState newState, GameState oldState)
    {
        // Resuming from Paused is excluded so damage listening is not subscribed a second time.
        if (newState == GameState.InGame && oldState != GameState.Paused)
        {
            switch (abilityMode)
            {
                case AbilityMode.Cooldown:
                    isInCooldown = false;
                    break;
                case AbilityMode.DealDamage:
                case AbilityMode.TakeDamage:
                    HealthManager.TookDamage += HandleTookDamage;
                    break;
            }
        }
        else if (newState == GameState.GameOver || newState == GameState.LoadingScene)
        {
            Deactivate();
            switch (abilityMode)
            {
                case AbilityMode.Cooldown:
                    isInCooldown = true;
                    break;
                case AbilityMode.DealDamage:
                case AbilityMode.TakeDamage:
                    HealthManager.TookDamage -= HandleTookDamage;
                    break;
            }
        }
    }

    private void HandlePlayerIncapacitated(PlayerHealthManager phm)
    {
        // Ignores incapacitation of other players; the charge is cleared silently, without raising
        // SpecialAccumulated.
        if (phm.playerManager.MyPlayer != myPlayer)
            return;
        accumulatedDamage = 0f;
    }

    private void HandleTookDamage(HealthManager healthManager, Damage damage)
    {
        // No charge builds while the ability is active.
        if (isActive)
            return;
        // Deal-damage charge counts only this player's damage and skips damage from special
        // abilities, so an ability can't recharge itself.
        if (abilityMode == AbilityMode.DealDamage && (damage.Origin != playerType || damage.Type == DamageType.SpecialAbility))
            return;
        // Take-damage charge counts only damage whose origin is the zero PlayerType, which Setup
        // never gives a player, and which lands on this player's own health manager.
        if (abilityMode == AbilityMode.TakeDamage && (damage.Origin != default(PlayerType) || !(healthManager is PlayerHealthManager) || ((PlayerHealthManager)healthManager).playerManager.MyPlayer != myPlayer))
            return;
        // The total may exceed the requirement; NormalizedDamage clamps the reported fraction to
        // 1.
        accumulatedDamage += damage.InflictedAmount;
        if (SpecialAccumulated != null && !isActive)
            SpecialAccumulated(this, NormalizedDamage);
    }

    // Private Variables
    protected bool isActive;
    private bool isInCooldown;
    private float accumulatedDamage;
    private float activationTimeStamp;
    private Coroutine cooldownCoroutine;

    protected Transform myTrans;
    protected Rigidbody2D myBody;
    protected PlayerType playerType;
    protected Player myPlayer;

    protected virtual void Update()
    {
    }

    // Public Methods
    public void AccumulateDamage(float amount)
    {
        // Adds charge without any mode or origin filter; listeners are told only while inactive.
        accumulatedDamage += amount;
        if (SpecialAccumulated != null && !isActive)
            SpecialAccumulated(this, NormalizedDamage);
    }

    public void InstantFill()
    {
        switch (abilityMode)
        {
            case AbilityMode.Cooldown:
                StopAllCoroutines();
                // The cooldown routine runs on the GameManager, so StopAllCoroutines here does not
                // reach it and it has to be stopped explicitly.
                if (cooldownCoroutine != null)
                    Singleton<GameManager>.Instance.StopCoroutine(cooldownCoroutine);
                isInCooldown = false;
                if (SpecialAccumulated != null)
                    SpecialAccumulated(this, 1);
                break;
            case AbilityMode.DealDamage:
            case AbilityMode.TakeDamage:
                accumulatedDamage = DamageRequirement;
                if (SpecialAccumulated != null)
                    SpecialAccumulated(this, 1);
                break;
        }
    }

    public void Setup(PlayerManager playerManager)
    {
        isInCooldown = false;
        GameManager.GameStateChanged += HandleGameStateChanged;
        PlayerHealthManager.PlayerIncapacitated += HandlePlayerIncapacitated;
        myPlayer = playerManager.MyPlayer;
        myTrans = playerManager.transform;
        myBody = myTrans.GetComponent<Rigidbody2D>();
        // Player types are indexes offset by one, so player index 0 becomes type 1.
        playerType = (PlayerType)(playerManager.MyPlayer.PlayerIndex + 1);
        accumulatedDamage = 0f;

        // Reset adjusted damage requirement here
        adjustedDamageRequirement = 0f;
    }

    public virtual bool Activate()
    {
        // Fails outside active play or while the ability is already active.
        if (Singleton<GameManager>.Instance.CurrentGameState != GameState.InGame || isActive)
            return false;
        switch (abilityMode)
        {
            case AbilityMode.Cooldown:
                if (!isInCooldown)
                {
                    if (_cooldown > 0)
                    {
                        // Hosted on the GameManager, so the countdown keeps running even if this
                        // component is disabled; a cooldown of 0 activates with no countdown.
                        cooldownCoroutine = Singleton<GameManager>.Instance.StartCoroutine(CooldownRoutine());
                        SpecialAccumulated(this, 0);
                    }
                    return true;
                }
                else
                {
                    Debug.Log("Ability was in cooldown");
                    return false;
                }
            case AbilityMode.TakeDamage:
                // Full only once the accumulated damage reaches the requirement, since the clamp
                // then yields exactly 1; activation empties the charge.
                if (NormalizedDamage == 1)
                {
                    accumulatedDamage = 0;
                    SpecialAccumulated(this, 0);
                    return true;
                }
                else
                {
                    Debug.Log("Not enough damage taken yet");
                    return false;
                }

            case AbilityMode.DealDamage:
                if (NormalizedDamage == 1)
                {
                    accumulatedDamage = 0;
                    SpecialAccumulated(this, 0);
                    return true;
                }
                else
                {
                    Debug.Log("Not enough damage dealt yet");
                    return false;
                }
            default:
                return false;
        }
    }

    public virtual void Deactivate()
    {
    }

    public void ResetAdjustedDamageRequirement()
    {
        adjustedDamageRequirement = 0f;
    }

    public virtual void CloneValues(SpecialAbility cloneFrom)
    {
        // Copies only mode, requirement and graphic.
        abilityMode = cloneFrom.abilityMode;
        damageRequirement = cloneFrom.damageRequirement;
        uiGraphic = cloneFrom.uiGraphic;
    }

    // Private methods

    // Runs the cooldown for the ability
    IEnumerator CooldownRoutine()
    {
        // Set up variables
        isInCooldown = true;
        // Starting time read by the remaining-time and elapsed-fraction properties.
        activationTimeStamp = Time.time;

        Debug.Log("Started cooldown of " + _cooldown.ToString() + " seconds");

        // Run our loop from the starting time to the desired cooldown time
        while (Time.time - activationTimeStamp < Cooldown)
        {
            // Wait, then report the cooldown progress
            yield return new WaitForSeconds(Cooldown);
            // The one wait covers the whole cooldown, so for a 10-second cooldown listeners see 0
            // at activation and then 1 after 10 seconds, with nothing in between.
            SpecialAccumulated(this, DegreeSpentInCooldown);
        }

        //Make sure we finish out at 100%, then mark the cooldown as "finished"
        SpecialAccumulated(this, 1);
        // Cleared last, after the final full report, so Activate can start the cooldown again.
        isInCooldown = false;
    }
}
