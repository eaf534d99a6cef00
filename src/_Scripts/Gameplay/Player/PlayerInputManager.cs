/*
 * Turns one player's controller input each frame into movement, melee, special melee, super
 * ability, revive and weapon commands for components on the same object and its children. Static
 * game events lock or unlock input and reset held-button state. A lock stops firing, and unless it
 * is total it still lets a normal melee through. Update works in a fixed order: scripted movement
 * pulse, rumble mixing, an early exit when incapacitated or out of play, fire-button bookkeeping,
 * the lock check, then revive, super, melee, weapons and movement. Weapon system 0 is the primary
 * and 1 the secondary, each with its own auto-fire toggle.
 */
using DarkTonic.MasterAudio;
using InControl;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlayerHealthManager))]
[RequireComponent(typeof(PlayerMovementManager))]
[RequireComponent(typeof(WeaponManager))]
public class PlayerInputManager : MonoBehaviour
{
    /// <summary>
    /// Rumble pulses queued by Vibrate. Update adds up their values each frame and drops the ones
    /// that have finished, and OnDisable empties the list.
    /// </summary>
    private List<Pulse> vibrationPulses = new List<Pulse>();

    private PlayerManager playerManager;
    private PlayerMovementManager movementManager;
    private Animator animator;
    private WeaponManager weaponManager;
    private PlayerHealthManager healthManager;
    private PlayerMeleeManager meleeManager;

    /// <summary>
    /// Target of the return pulse started between stages. It holds Vector3's default until a pulse
    /// finishes, and after that it is replaced by wherever each finished pulse ended.
    /// </summary>
    private Vector3 startingPosition;
    /// <summary>
    /// Aim indicator shown while a special melee is being aimed. Its Roll is set to the aim angle
    /// in degrees.
    /// </summary>
    private ModelPivot specialMeleeDirectionIndicator;

    /// <summary>
    /// Set when PlayerInitialized fires for this player. When true, special melee aims with the
    /// mouse, measured from mouseOrigin, instead of the stick.
    /// </summary>
    private bool isKeyboardControlled;
    /// <summary>
    /// Screen position of the rig's center point, captured when the special melee button is first
    /// pressed.
    /// </summary>
    private Vector2 mouseOrigin;

    /// <summary>
    /// When set together with inputLocked, CheckInputLock also refuses the normal melee that a
    /// partial lock allows.
    /// </summary>
    private bool totalInputLock;
    private bool inputLocked;
    private bool primaryFireHeld;
    private bool secondaryFireHeld;
    /// <summary>
    /// Per-weapon auto-fire toggles. The bumpers flip them, pressing the matching trigger clears
    /// them, and UpdateFireButtonStates and EnableFiring treat them as a held trigger.
    /// </summary>
    private bool primaryAutoFire;
    private bool secondaryAutoFire;
    /// <summary>
    /// True from a special melee press until its release or a cancel. It is mirrored into the
    /// animator's "specialheld" bool, stops firing, and blocks movement for every mech class except
    /// BlackBear.
    /// </summary>
    private bool specialMeleeHeld;

    /// <summary>
    /// While not null, Update writes its Position to the transform each frame. When it is done,
    /// Update clears it and may unlock input.
    /// </summary>
    private MovementPulse movementPulse;
    private Vector2 input;

    public Vector2 Input => input;
    /// <summary>
    /// Checks only animator layer 0 for a state tagged "movement".
    /// </summary>
    public bool IsAnimatorInMovementState => animator.GetCurrentAnimatorStateInfo(0).IsTag("movement");

    #region Unity Methods

    /// <summary>
    /// Caches the components this class drives. The aim indicator is the first ModelPivot under the
    /// first child Canvas, and the animator comes from PlayerRigManager. OnDeath is subscribed here
    /// once, while the static events are tied to OnEnable and OnDisable.
    /// </summary>
    private void Awake()
    {
        playerManager = GetComponent<PlayerManager>();
        movementManager = GetComponent<PlayerMovementManager>();
        weaponManager = GetComponent<WeaponManager>();
        healthManager = GetComponent<PlayerHealthManager>();
        meleeManager = GetComponentInChildren<PlayerMeleeManager>();
        specialMeleeDirectionIndicator = GetComponentInChildren<Canvas>().gameObject.GetComponentInChildren<ModelPivot>();
        specialMeleeDirectionIndicator.GetComponent<Animator>().speed = 2;
        animator = GetComponentInChildren<PlayerRigManager>().ConnectedAnimator;
        healthManager.OnDeath += OnDeath;
    }

    /// <summary>
    /// Drops the static event subscriptions so a disabled player ignores global state changes, and
    /// discards queued rumble.
    /// </summary>
    private void OnDisable()
    {
        PlayerManager.PlayerInitialized -= HandlePlayerInitialized;
        GameManager.GameStateChanged -= HandleGameStateChanged;
        PlayerHealthManager.PlayerRevived -= HandlePlayerRevived;
        PlayerHealthManager.PlayerIncapacitated -= HandlePlayerIncapacitated;
        vibrationPulses.Clear();
    }

    /// <summary>
    /// Clears held flags so a button held before disabling does not carry over. The Hyperspace
    /// campaign level starts locked. The final line clears the total flag after that branch, so
    /// input stays locked but a normal melee can still pass CheckInputLock.
    /// </summary>
    private void OnEnable()
    {
        primaryFireHeld = secondaryFireHeld = specialMeleeHeld = false;
        animator.SetBool("specialheld", false);
        specialMeleeDirectionIndicator.gameObject.SetActive(false);

        if (GameManager.CurrentGameMode == GameMode.Campaign && Singleton<CampaignManager>.Instance.CurrentLevel.GameLevel == GameLevel.Hyperspace)
        {
            LockInput(true);
        }
        else
        {
            UnlockInput();
        }

        PlayerManager.PlayerInitialized += HandlePlayerInitialized;
        GameManager.GameStateChanged += HandleGameStateChanged;
        PlayerHealthManager.PlayerRevived += HandlePlayerRevived;
        PlayerHealthManager.PlayerIncapacitated += HandlePlayerIncapacitated;
        totalInputLock = false;
    }

    /// <summary>
    /// The event is static and fires for every player, so only this player's own manager is
    /// handled. Keyboard control is detected by the controller name containing "Keyboard".
    /// </summary>
    private void HandlePlayerInitialized(PlayerManager pm)
    {
        if (pm != playerManager) { return; }

        isKeyboardControlled = playerManager.MyPlayer.PlayerInputSettings.Controller.Name.Contains("Keyboard");
    }

    /// <summary>
    /// End, pause and between-stage states lock input totally and cancel any special melee aim.
    /// Between stages and on level clear, a pulse also moves the player back to startingPosition.
    /// CampaignEnd only stops the weapons. Entering InGame resamples the triggers, restores
    /// auto-fire from the saved setting, and unlocks, except when entering Hyperspace from any
    /// state other than Paused.
    /// </summary>
    private void HandleGameStateChanged(GameState newState, GameState oldState)
    {
        if (newState == GameState.GameOverEffect || newState == GameState.GameOver || newState == GameState.Paused || newState == GameState.BetweenStages || newState == GameState.CampaignLevelCleared)
        {
            LockInput(true);
            specialMeleeHeld = false;
            animator.SetBool("specialheld", false);
            specialMeleeDirectionIndicator.gameObject.SetActive(false);

            if (newState == GameState.BetweenStages || newState == GameState.CampaignLevelCleared)
            {
                movementPulse = new MovementPulse(transform.position, startingPosition, 1f, Curves.Instance.smoothTransitionCurve);
            }
        }
        else if (newState == GameState.CampaignEnd)
        {
            DisableFiring();
        }
        else if (newState == GameState.InGame)
        {
            // Reads IsPressed directly, so a trigger held through a pause still counts when play
            // resumes and UnlockInput restarts that weapon.
            primaryFireHeld = playerManager.MyPlayer.PlayerInputSettings.Controller.RightTrigger.IsPressed;
            secondaryFireHeld = playerManager.MyPlayer.PlayerInputSettings.Controller.LeftTrigger.IsPressed;
            primaryAutoFire = secondaryAutoFire = playerManager.MyPlayer.PlayerInputSettings.AutoFire;
            specialMeleeHeld = false;

            if (GameManager.CurrentGameMode == GameMode.Campaign && Singleton<CampaignManager>.Instance.CurrentLevel.GameLevel == GameLevel.Hyperspace && oldState != GameState.Paused)
            {
                LockInput(true);
            }
            else
            {
                UnlockInput();
            }
        }
    }

    /// <summary>
    /// Filters the static event to this player's own health manager.
    /// </summary>
    private void HandlePlayerRevived(PlayerHealthManager phm)
    {
        if (phm != healthManager) { return; }
        UnlockInput();
    }

    private void HandlePlayerIncapacitated(PlayerHealthManager phm)
    {
        if (phm != healthManager) { return; }
        // Fire and auto-fire flags are cleared so that the EnableFiring call inside a later
        // UnlockInput on revive does not restart any weapon.
        LockInput(true);
        primaryFireHeld = secondaryFireHeld = primaryAutoFire = secondaryAutoFire = false;
        weaponManager.StopAllWeaponSystems();
    }

    private void Update()
    {
        var inputDevice = playerManager.MyPlayer.PlayerInputSettings.Controller;
        // Stored before any early return, so the public Input property is current even while
        // locked or out of play.
        input = new Vector2(inputDevice.Direction.X, inputDevice.Direction.Y);
        var mechClass = playerManager.MyPlayer.SelectedMech.MechClass;

        // A running pulse overrides the position every frame. On completion its end point becomes
        // the new startingPosition, and input unlocks only if play is InGame and the level is not
        // the campaign's Hyperspace level.
        if (movementPulse != null)
        {
            transform.position = movementPulse.Position;

            if (movementPulse.IsDone)
            {
                startingPosition = movementPulse.Position;
                movementPulse = null;

                if (Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame)
                {
                    if (GameManager.CurrentGameMode != GameMode.Campaign || Singleton<CampaignManager>.Instance.CurrentLevel.GameLevel != GameLevel.Hyperspace)
                    {
                        UnlockInput();
                    }
                }
            }
        }

        if (vibrationPulses.Count > 0)
        {
            float vibration = 0;

            // Walks the list backwards so RemoveAt does not skip the next pulse. A finished pulse
            // still adds its last value this frame.
            for (int i = vibrationPulses.Count - 1; i >= 0; i--)
            {
                vibration += vibrationPulses[i].Value;

                if (vibrationPulses[i].IsDone)
                {
                    vibrationPulses[i] = null;
                    vibrationPulses.RemoveAt(i);
                }
            }

            // Without additive vibration the sum is averaged over the pulses still running. For
            // example, values 0.6 and 0.2 give 0.8 when additive and 0.4 when averaged.
            if (!Singleton<GameManager>.Instance.additiveVibration)
            {
                vibration /= vibrationPulses.Count;
            }

            // If the last pulse just ended, the division above was by zero, so the value is forced
            // to 0, which also stops the rumble.
            if (vibrationPulses.Count == 0) { vibration = 0; }

            inputDevice.Vibrate(vibration);
        }

        // Out of play or incapacitated, movement is zeroed and everything below is skipped. The
        // pulse and rumble above still run.
        if (healthManager.IsIncapacitated || inputDevice == null || Singleton<GameManager>.Instance.CurrentGameState != GameState.InGame)
        {
            movementManager.Move(0, 0);
            return;
        }

        // Fire flags are refreshed before the lock check so that EnableFiring, when input unlocks,
        // sees the current triggers.
        UpdateFireButtonStates(inputDevice);

        // While locked, both weapons stop and the rest of the frame is skipped, unless
        // CheckInputLock let a normal melee through.
        if (CheckInputLock(inputDevice))
        {
            StopFiring();
            return;
        }

        // Hold-to-revive mode: every frame Action4 is held, the nearest object tagged "Player"
        // within distance 16 gets TryToRevive(1f).
        if (inputDevice.Action4 && !PlayerHealthManager.ButtonMashRevive && GameManager.PlayerCount > 1)
        {
            var closestPlayer = Singleton<ActiveObjectManager>.Instance.GetClosestObjectByTagWithinDistance("Player", 16, transform.position, transform);

            if (closestPlayer != null)
            {
                closestPlayer.GetComponent<PlayerHealthManager>().TryToRevive(1f);
            }
        }

        // Tap-to-revive mode: each press gives TryToRevive(10f). On success it scores 20 for
        // player index PlayerType - 1 and draws effects.
        if (inputDevice.Action4.WasPressed && PlayerHealthManager.ButtonMashRevive && GameManager.PlayerCount > 1)
        {
            var closestPlayer = Singleton<ActiveObjectManager>.Instance.GetClosestObjectByTagWithinDistance("Player", 16, transform.position, transform);

            if (closestPlayer != null)
            {
                var recipientHealthManager = closestPlayer.GetComponent<PlayerHealthManager>();
                // Mathf.Lerp clamps its fraction, so the effect scale stays between 0.5 at no
                // health and 4 at full health.
                float lineVfxScale = Mathf.Lerp(0.5f, 4f, recipientHealthManager.CurrentHealth / recipientHealthManager.MaxHealth);

                if (recipientHealthManager.TryToRevive(10f))
                {
                    Singleton<ScoreManager>.Instance.AddScore((int)playerManager.MyPlayer.PlayerType - 1, 20, RoundStats.ScoreOrigin.ReviveTap);
                    VisualManager.DoLineVFX(transform, closestPlayer, 0.5f, playerManager.MyPlayer.SelectedMech.mechInfo.primaryColour, playerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour, lineVfxScale);
                    VisualManager.DoDirectionalVFX(closestPlayer.position, transform.position - closestPlayer.position, lineVfxScale * 1.5f, recipientHealthManager.playerManager.MyPlayer.SelectedMech.mechInfo.primaryColour, 0);
                }
            }
        }

        // A successful super unlocks input, kicks the rumble and leaves melee. RedTiger also drops
        // its special-held state, which ExitSuperState can restore.
        if (GameManager.SupersAvailable && SuperWeaponPressed(inputDevice))
        {
            if (playerManager.MyPlayer.SelectedMech.specialAbility.Activate())
            {
                UnlockInput();
                Vibrate(Curves.Instance.kickBackCurve, 1f);
                meleeManager.ExitMeleeState();

                if (mechClass == MechClass.RedTiger)
                {
                    specialMeleeHeld = false;
                    animator.SetBool("specialheld", false);
                }
            }
        }

        if (GameManager.MeleeAvailable)
        {
            // A normal melee wins over the special branches. The exception is BlueFalcon or
            // RedTiger with special held, whose Action1 press falls through. It returns early,
            // skipping weapons and movement for the frame.
            if (MeleeButtonPressed(inputDevice) && (!(playerManager.MyPlayer.SelectedMech.MechClass == MechClass.BlueFalcon || playerManager.MyPlayer.SelectedMech.MechClass == MechClass.RedTiger) || !specialMeleeHeld))
            {
                specialMeleeHeld = false;
                animator.SetBool("specialheld", false);
                specialMeleeDirectionIndicator.gameObject.SetActive(false);
                meleeManager.TryNormalMeleeAttack();
                return;
            }
            else if (SpecialMeleeButtonPressed(inputDevice))
            {
                // On the first press: RedTiger and BlackBear attack at once with the stick
                // direction. Others show the indicator and aim until release, and BlueFalcon also
                // stops firing and starts its aim. No stick input sets the movement direction to
                // (1, 0), and a leftward direction has its x zeroed.
                if (!specialMeleeHeld)
                {
                    mouseOrigin = CameraManager.MainCamera.WorldToScreenPoint(playerManager.rigManager.CenterPoint.position);

                    specialMeleeHeld = true;
                    animator.SetBool("specialheld", true);

                    if (mechClass == MechClass.RedTiger || mechClass == MechClass.BlackBear)
                    {
                        meleeManager.DoSpecialMeleeAttack(inputDevice.Direction.X, inputDevice.Direction.Y);
                        return;
                    }
                    else
                    {
                        if (mechClass == MechClass.BlueFalcon)
                        {
                            DisableFiring();
                            meleeManager.StartBlueFalconAim();
                        }

                        specialMeleeDirectionIndicator.gameObject.SetActive(true);

                        if (Mathf.Approximately(inputDevice.Direction.X, 0) && Mathf.Approximately(inputDevice.Direction.Y, 0))
                        {
                            movementManager.SetMovementDirection(1, 0);
                        }
                        else if (movementManager.MovementDirection.x < 0)
                        {
                            movementManager.SetMovementDirection(0, movementManager.MovementDirection.y);
                        }
                    }
                }
            }
            else if (SpecialMeleeButtonReleased(inputDevice))
            {
                // RedTiger and BlackBear already attacked on press, so release only clears the
                // flag. Others attack in the aimed direction: the normalized mouse offset on
                // keyboard, or the raw, unnormalized stick on a controller.
                if (!specialMeleeHeld) { return; }

                specialMeleeHeld = false;
                animator.SetBool("specialheld", false);

                if (mechClass == MechClass.RedTiger || mechClass == MechClass.BlackBear) { return; }

                specialMeleeDirectionIndicator.gameObject.SetActive(false);
                Vector2 meleeDirection = Vector2.zero;

                if (isKeyboardControlled)
                {
                    meleeDirection = (Vector2)UnityEngine.Input.mousePosition - mouseOrigin;
                    meleeDirection = meleeDirection.normalized;
                }
                else
                {
                    meleeDirection = new Vector2(inputDevice.Direction.X, inputDevice.Direction.Y);
                }

                meleeManager.DoSpecialMeleeAttack(meleeDirection.x, meleeDirection.y);
                return;
            }
            else if (specialMeleeHeld && mechClass != MechClass.BlackBear)
            {
                // Weapons are stopped every frame while aiming. The aim updates only for a
                // non-zero direction, so letting go of the stick keeps the last aim.
                StopFiring();
                Vector2 meleeDirection = Vector2.zero;

                if (isKeyboardControlled)
                {
                    meleeDirection = (Vector2)UnityEngine.Input.mousePosition - mouseOrigin;
                    meleeDirection = meleeDirection.normalized;
                }
                else
                {
                    meleeDirection = new Vector2(inputDevice.Direction.X, inputDevice.Direction.Y);
                }

                if (!Mathf.Approximately(meleeDirection.x, 0) || !Mathf.Approximately(meleeDirection.y, 0))
                {
                    // RedTiger collapses a leftward aim to straight up or down, for example (-0.6,
                    // 0.8) to (0, 1), and (-1, 0) to zero. It then returns, skipping weapons and
                    // movement.
                    if (mechClass == MechClass.RedTiger)
                    {
                        if (meleeDirection.x < 0)
                        {
                            meleeDirection = new Vector2(0, meleeDirection.y).normalized;
                        }
                        else
                        {
                            meleeDirection = new Vector2(meleeDirection.x, meleeDirection.y).normalized;
                        }

                        movementManager.SetMovementDirection(meleeDirection.x, meleeDirection.y);
                        return;
                    }
                    else if (mechClass == MechClass.BlueFalcon)
                    {
                        DisableFiring();

                        // BlueFalcon mirrors a leftward aim through the origin, for example (-0.6,
                        // 0.8) to (0.6, -0.8), which sets the indicator Roll to about -53.13
                        // degrees.
                        if (meleeDirection.x < 0)
                        {
                            meleeDirection = new Vector2(-meleeDirection.x, -meleeDirection.y).normalized;
                        }
                        else
                        {
                            meleeDirection = new Vector2(meleeDirection.x, meleeDirection.y).normalized;
                        }

                        specialMeleeDirectionIndicator.Roll = Mathf.Atan2(meleeDirection.y, meleeDirection.x) * Mathf.Rad2Deg;
                        movementManager.SetMovementDirection(meleeDirection.x, meleeDirection.y);
                    }
                    else
                    {
                        specialMeleeDirectionIndicator.Roll = Mathf.Atan2(meleeDirection.y, meleeDirection.x) * Mathf.Rad2Deg;
                    }
                }
            }
        }

        if (GameManager.WeaponsAvailable)
        {
            HandleWeaponFiring(inputDevice);
        }

        if (!meleeManager.IsMovementBlocked)
        {
            // While special melee is held, only BlackBear keeps moving with the stick. When melee
            // blocks movement, Move is not called at all.
            if (!specialMeleeHeld || playerManager.MyPlayer.SelectedMech.MechClass == MechClass.BlackBear)
            {
                movementManager.Move(inputDevice.Direction.X, inputDevice.Direction.Y);
            }
        }
    }

    /// <summary>
    /// Returns true when Update must stop. Under a partial lock, a melee press returns false, and
    /// the rest of the frame runs, only if TryNormalMeleeAttack succeeds; that path does not call
    /// StayLocked.
    /// </summary>
    private bool CheckInputLock(InputDevice inputDevice)
    {
        if (inputLocked)
        {
            if (!totalInputLock && MeleeButtonPressed(inputDevice))
            {
                return !meleeManager.TryNormalMeleeAttack();
            }

            movementManager.StayLocked();
            return true;
        }

        return false;
    }
    #endregion Unity Methods

    /// <summary>
    /// When a RedTiger super ends while the special button is still held and the flag is clear, the
    /// special melee resumes at once with the current stick direction.
    /// </summary>
    public void ExitSuperState()
    {
        if (playerManager.MyPlayer.SelectedMech.MechClass == MechClass.RedTiger)
        {
            var inputDevice = playerManager.MyPlayer.PlayerInputSettings.Controller;

            if (inputDevice != null && SpecialMeleeButtonHeld(inputDevice) && !specialMeleeHeld)
            {
                specialMeleeHeld = true;
                animator.SetBool("specialheld", true);
                meleeManager.DoSpecialMeleeAttack(inputDevice.Direction.X, inputDevice.Direction.Y);
            }
        }
    }

    /// <summary>
    /// Does nothing when controller vibration is off in the global preferences. Otherwise the pulse
    /// is mixed with the others in Update.
    /// </summary>
    public void Vibrate(AnimationCurve curve, float duration, bool useUnscaledTime = true, float amplitude = 1f)
    {
        if (!Singleton<OptionsManager>.Instance.GlobalPreferences.ControllerVibration) { return; }
        vibrationPulses.Add(new Pulse(duration, curve, amplitude, useUnscaledTime));
    }

    /// <summary>
    /// Hands a movement pulse to Update, which moves the player along it and then may unlock input.
    /// </summary>
    public void SwooshIntoView(MovementPulse movement)
    {
        movementPulse = movement;
    }

    private bool SuperWeaponPressed(InputDevice inputDevice)
    {
        return inputDevice.Action2.WasPressed;
    }

    /// <summary>
    /// Action1 is normal melee, Action2 is super, Action3 is special melee and Action4 is revive.
    /// The melee checks also require OptionsManager.CanMelee.
    /// </summary>
    private bool MeleeButtonPressed(InputDevice inputDevice)
    {
        return inputDevice.Action1.WasPressed && OptionsManager.CanMelee;
    }

    private bool SpecialMeleeButtonPressed(InputDevice inputDevice)
    {
        return inputDevice.Action3.WasPressed && OptionsManager.CanMelee;
    }

    private bool SpecialMeleeButtonHeld(InputDevice inputDevice)
    {
        return inputDevice.Action3.IsPressed && OptionsManager.CanMelee;
    }

    private bool SpecialMeleeButtonReleased(InputDevice inputDevice)
    {
        return inputDevice.Action3.WasReleased && OptionsManager.CanMelee;
    }

    /// <summary>
    /// Unlike the private overload, this ignores CanMelee. For BlackBear, a release also restarts
    /// held or auto-fire weapons through EnableFiring.
    /// </summary>
    public bool SpecialMeleeButtonReleased()
    {
        var inputDevice = playerManager.MyPlayer.PlayerInputSettings.Controller;
        var released = inputDevice.Action3.WasReleased;

        if (released && playerManager.MyPlayer.SelectedMech.MechClass == MechClass.BlackBear)
        {
            EnableFiring();
        }

        return released;
    }

    public bool SuperWeaponPressed()
    {
        return playerManager.MyPlayer.PlayerInputSettings.Controller.Action2.WasPressed;
    }

    private void StopFiring()
    {
        weaponManager.StopWeaponSystem(0);
        weaponManager.StopWeaponSystem(1);
    }

    private void HandleWeaponFiring(InputDevice inputDevice)
    {
        // Any melee, a special aim or leaving InGame stops both weapons and skips all trigger and
        // bumper handling.
        if (meleeManager.IsInMeleeState || meleeManager.MeleeActive || specialMeleeHeld || Singleton<GameManager>.Instance.CurrentGameState != GameState.InGame)
        {
            StopFiring();
            return;
        }

        // A trigger press clears that weapon's auto-fire and the saved AutoFire setting as a
        // whole, then starts the weapon.
        if (inputDevice.RightTrigger.WasPressed && OptionsManager.CanFirePrimary)
        {
            primaryAutoFire = playerManager.MyPlayer.PlayerInputSettings.AutoFire = false;
            weaponManager.StartWeaponSystem(0);
        }

        if (inputDevice.RightTrigger.WasReleased)
        {
            weaponManager.StopWeaponSystem(0);
        }

        if (inputDevice.LeftTrigger.WasPressed && OptionsManager.CanFireSecondary)
        {
            secondaryAutoFire = playerManager.MyPlayer.PlayerInputSettings.AutoFire = false;
            weaponManager.StartWeaponSystem(1);
        }

        if (inputDevice.LeftTrigger.WasReleased)
        {
            weaponManager.StopWeaponSystem(1);
        }

        // A bumper toggles that weapon's auto-fire. It saves whether either toggle is on and
        // starts or stops the weapon to match.
        if (inputDevice.RightBumper.WasPressed && OptionsManager.CanFirePrimary)
        {
            primaryAutoFire = !primaryAutoFire;
            playerManager.MyPlayer.PlayerInputSettings.AutoFire = primaryAutoFire || secondaryAutoFire;

            if (primaryAutoFire)
            {
                weaponManager.StartWeaponSystem(0);
            }
            else
            {
                weaponManager.StopWeaponSystem(0);
            }
        }

        if (inputDevice.LeftBumper.WasPressed && OptionsManager.CanFireSecondary)
        {
            secondaryAutoFire = !secondaryAutoFire;
            playerManager.MyPlayer.PlayerInputSettings.AutoFire = primaryAutoFire || secondaryAutoFire;

            if (secondaryAutoFire)
            {
                weaponManager.StartWeaponSystem(1);
            }
            else
            {
                weaponManager.StopWeaponSystem(1);
            }
        }
    }

    /// <summary>
    /// A held trigger, read through InControl's bool conversion, or an active auto-fire counts as
    /// held. The result drives the animator's "isfiring" and is what EnableFiring reads.
    /// </summary>
    private void UpdateFireButtonStates(InputDevice inputDevice)
    {
        primaryFireHeld = false;
        secondaryFireHeld = false;

        if (inputDevice.RightTrigger || primaryAutoFire)
        {
            primaryFireHeld = true;
        }

        if (inputDevice.LeftTrigger || secondaryAutoFire)
        {
            secondaryFireHeld = true;
        }

        animator.SetBool("isfiring", primaryFireHeld || secondaryFireHeld);
    }

    public void DisableFiring()
    {
        weaponManager.StopAllWeaponSystems();
    }

    public void EnableFiring()
    {
        // Restarts nothing outside InGame or while the first child Animator's "blackbear_toggle"
        // is set.
        if (Singleton<GameManager>.Instance.CurrentGameState != GameState.InGame || (bool)GetComponentInChildren<Animator>().GetBool("blackbear_toggle")) { return; }

        if (primaryFireHeld || primaryAutoFire)
        {
            weaponManager.StartWeaponSystem(0);
        }

        if (secondaryFireHeld || secondaryAutoFire)
        {
            weaponManager.StartWeaponSystem(1);
        }
    }

    /// <summary>
    /// Always overwrites totalInputLock, so a later LockInput() turns a total lock into a partial
    /// one.
    /// </summary>
    public void LockInput(bool totalLock = false)
    {
        inputLocked = true;
        DisableFiring();
        totalInputLock = totalLock;
    }

    /// <summary>
    /// Has no effect if input is already locked. Otherwise it also hands the movement manager a
    /// virtual axis to follow while locked.
    /// </summary>
    public void LockInput(float x, float y, bool totalLock = false)
    {
        if (!inputLocked)
        {
            inputLocked = true;
            movementManager.SetVirtualAxis(x, y);
            DisableFiring();
            totalInputLock = totalLock;
        }
    }

    /// <summary>
    /// Firing restarts only if input was actually locked. The total flag is cleared in either case.
    /// </summary>
    public void UnlockInput()
    {
        if (inputLocked)
        {
            inputLocked = false;
            EnableFiring();
        }

        if (totalInputLock)
        {
            totalInputLock = false;
        }
    }

    /// <summary>
    /// Only stops all weapons; the killer argument is not used.
    /// </summary>
    private void OnDeath(PlayerType killer)
    {
        weaponManager.StopAllWeaponSystems();
    }
}
