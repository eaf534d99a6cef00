/*
 * Binds a spawned player object to its Player record and undoes that binding when the object is
 * disabled. InitializePlayer sets up weapons, mesh, material and saved card upgrades, parents the
 * object under the game's player container, adds the class-specific special ability, sizes the
 * powerup collector and sets up the HUD. It raises PlayerInitialized last, so listeners see a
 * finished player. Stage starts apply a pending stage card and reset the collector and ability.
 * OnDisable removes the added components and clears links.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlayerManager : MonoBehaviour
{
    [SerializeField] private CircleCollider2D powerupCollector;

    private PlayerInputManager _inputManager;
    private PlayerHealthManager _healthManager;
    private PlayerMovementManager _movementManager;
    private PlayerRigManager _rigManager;
    private WeaponManager weaponManager;
    private float originalCollectorRadius;

    [NonSerialized]
    public CardUpgrade stageCardUpgrade;

    /// <summary>
    /// The empty default handler lets Invoke run with no subscribers.
    /// </summary>
    public static event Action<PlayerManager> PlayerInitialized = (a) => { };

    [SerializeField] private List<Powerup> activePowerups = new List<Powerup>();
    public List<Powerup> ActivePowerups
    {
        get { return activePowerups; }
        set { activePowerups = value; }
    }

    public Player MyPlayer { get; set; }

    public PlayerInputManager inputManager
    {
        get
        {
            return _inputManager;
        }
    }

    public PlayerHealthManager healthManager
    {
        get
        {
            return _healthManager;
        }
    }

    public PlayerMovementManager movementManager
    {
        get
        {
            return _movementManager;
        }
    }

    public PlayerRigManager rigManager
    {
        get
        {
            return _rigManager;
        }
    }


    public CircleCollider2D PowerupCollector
    {
        get
        {
            return powerupCollector;
        }
    }

    private void Awake()
    {
        weaponManager = GetComponent<WeaponManager>();
        _healthManager = GetComponent<PlayerHealthManager>();
        _movementManager = GetComponent<PlayerMovementManager>();
        _rigManager = GetComponentInChildren<PlayerRigManager>();
        _inputManager = GetComponent<PlayerInputManager>();
        // The base radius is captured once, so SetupPowerupCollector always scales from it and
        // upgrades never compound across stages.
        originalCollectorRadius = powerupCollector.radius;
    }

    /// <summary>
    /// Unsubscribes in every case, but skips the teardown when GameManager is missing or Off.
    /// Otherwise it removes card components and the ability added at initialization, resets
    /// temporary bonuses, silences the powerup loop and rumble, and unlinks the player record in
    /// both directions.
    /// </summary>
    private void OnDisable()
    {
        GameManager.GameStateChanged -= HandleGameStateChanged;

        if (Singleton<GameManager>.Instance == null || Singleton<GameManager>.Instance.CurrentGameState == GameState.Off) { return; }

        StopAllCoroutines();
        MyPlayer.SelectedMech.ResetAllTemporaryStatBonuses();
        var cardComponents = GetComponents<CardUpgradeBehaviour>();

        foreach (var cc in cardComponents)
        {
            Destroy(cc);
        }

        Destroy(MyPlayer.SelectedMech.specialAbility);
        MyPlayer.SelectedMech.specialAbility = null;
        MyPlayer.SelectedMech.MechClass = MyPlayer.SelectedMech.MechClass;
        StopPowerupActiveSound();
        MyPlayer.PlayerInputSettings.Controller.Vibrate(0f);
        MyPlayer.InGamePlayer = null;
        MyPlayer = null;
    }

    private void OnEnable()
    {
        GameManager.GameStateChanged += HandleGameStateChanged;
    }

    private void HandleGameStateChanged(GameState newState, GameState oldState)
    {
        // Runs when the new state is InGame or the old one is BetweenStages, but never when
        // leaving Paused. BetweenStages to InGame runs, and Paused to InGame does not.
        if ((newState != GameState.InGame && oldState != GameState.BetweenStages) || oldState == GameState.Paused) { return; }

        if (stageCardUpgrade != null)
        {
            // A stage card is used once and then dropped.
            stageCardUpgrade.Use(this);
            stageCardUpgrade = null;
        }

        SetupPowerupCollector();
        MyPlayer.SelectedMech.specialAbility.ResetAdjustedDamageRequirement();
    }

    public void InitializePlayer(Player refPlayer)
    {
        MyPlayer = refPlayer;
        MyPlayer.InGamePlayer = this;
        MyPlayer.PrimaryWeapon.ResetTemporaryProperties();
        MyPlayer.SecondaryWeapon.ResetTemporaryProperties();
        weaponManager.Setup(new WeaponData[] { MyPlayer.PrimaryWeapon, MyPlayer.SecondaryWeapon });
        var playerRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        playerRenderer.sharedMesh = MyPlayer.SelectedMech.mechInfo.mesh;
        playerRenderer.sharedMaterial = MyPlayer.SelectedMech.mechInfo.inGameMaterial;

        // Card ids the CardUpgradeManager cannot resolve are logged and skipped; the rest are
        // applied in order.
        foreach (var cardId in MyPlayer.cardUpgrades)
        {
            var cardUpgrade = Singleton<CardUpgradeManager>.Instance.GetCardUpgrade(cardId);

            if (cardUpgrade == null)
            {
                Debug.Log("Saved card upgrade was not found in availableCards. Something is wrong!");
                continue;
            }

            cardUpgrade.Use(this);
        }

        transform.parent = Singleton<GameManager>.Instance.PlayerContainer;
        SetupSpecials();
        SetupPowerupCollector();
        GetComponentInChildren<PlayerHUD>().Setup(this);
        PlayerInitialized.Invoke(this);
    }

    private void SetupPowerupCollector()
    {
        ActivePowerups.Clear();
        // The radius is base × (1 + UpgradeCount), plus base × 2.5 if the special is owned. For
        // example, base 2 with 1 upgrade and the special gives 2 + 2 + 5 = 9.
        powerupCollector.radius = originalCollectorRadius + (originalCollectorRadius * MyPlayer.SelectedMech.Stats[(int)MechStat.Powerup].UpgradeCount) + (originalCollectorRadius * (MyPlayer.SelectedMech.Stats[(int)MechStat.Powerup].SpecialOwned ? 2.5f : 0));
    }

    private void SetupSpecials()
    {
        MechSpecialAbility ability = null;
        var animator = GetComponentInChildren<Animator>();
        // The animator gets the class as its integer enum value in "mechnumber".
        animator.SetInteger("mechnumber", (int)MyPlayer.SelectedMech.MechClass);

        switch (MyPlayer.SelectedMech.MechClass)
        {
            case MechClass.BlueFalcon:
                ability = gameObject.AddComponent<BlueFalconBarrage>();
                animator.gameObject.AddComponent<BlueFalconAnimationManager>();
                break;
            case MechClass.RedTiger:
                ability = gameObject.AddComponent<RedTigerTimeSlow>();
                animator.gameObject.AddComponent<RedTigerAnimationManager>();
                break;
            case MechClass.SilverWolf:
                ability = gameObject.AddComponent<SilverWolfSuperBomb>();
                animator.gameObject.AddComponent<SilverWolfAnimationManager>();
                break;
            case MechClass.BlackBear:
                ability = gameObject.AddComponent<BlackBearShield>();
                animator.gameObject.AddComponent<BlackBearAnimationManager>();
                break;
        }

        // A class not covered by the switch keeps its existing ability unchanged. Otherwise the
        // new component copies the old ability's values, replaces it on the mech and is set up for
        // this player.
        if (ability == null) { return; }

        ability.CloneValues(MyPlayer.SelectedMech.specialAbility);
        MyPlayer.SelectedMech.specialAbility = ability;
        MyPlayer.SelectedMech.specialAbility.Setup(this);
    }

    public bool IsAvailable
    {
        get { return !healthManager.IsIncapacitated && !healthManager.IsDead; }
    }

    public void StartPowerupActiveSound()
    {
        MasterAudio.PlaySound3DFollowTransformAndForget("player_powerup_loop", transform);
    }

    public void StopPowerupActiveSound()
    {
        // Stopping is skipped when no MasterAudio instance exists.
        if (MasterAudio.SafeInstance != null)
        {
            MasterAudio.StopSoundGroupOfTransform(transform, "player_powerup_loop");
        }
    }
}
