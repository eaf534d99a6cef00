/*
 * Drives one player's slot on the loadout screen: it binds the slot to the Player at its index,
 * follows join, quit and controller attach/detach events, and in Update turns controller buttons
 * into a step-by-step choice of mech, primary weapon and secondary weapon that ends in a ready
 * state. Each step writes selectionState, mirrors it to the mech Animator as an integer, moves the
 * camera and loadout row, and refreshes the details panel. Ready changes go out through the static
 * ReadyStateChanged event and mech picks through MechSelectionChanged, which other boxes use to
 * refresh their taken-mech indicator under the single-mech option.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using InControl;
using System;

public class PlayerBox : MonoBehaviour
{
    /// <summary>
    /// The integer values of these members, 0 to 3 in declaration order, are written to the
    /// Animator's "int_selectionState" parameter, so reordering them changes which animation state
    /// each step plays.
    /// </summary>
    public enum SelectionState
    {
        MechSelection,
        PrimarySelection,
        SecondarySelection,
        ReadyToGo
    }
    
    /// <summary>
    /// Slot position, used both to index GameManager.Instance.Players in OnEnable and to match the
    /// index passed to OnPlayerJoined.
    /// </summary>
    public int zeroBasedIndex;

    [SerializeField] Text nameLabel;
    [SerializeField] Text balanceLabel;
    [SerializeField]
    GameObject joinPrompt;
    /// <summary>
    /// Its "mechSelected" bool is set from IsMechSelected for this player's mech; while it is set
    /// under the single-mech option, Update refuses to advance.
    /// </summary>
    [SerializeField]
    Animator alreadySelected;

    public GameObject PlayerModel;
    public Animator MechAnimator;

    public GameObject Gun;
    public MeshFilter PrimaryWeapon;
    public MeshFilter SecondaryWeapon;

    [SerializeField]
    DetailsPanel detailsPanel;

    public Color HeaderActiveColor;
    public Color HeaderInactiveColor;
    public Color BackgroundActiveColor;
    public Color BackgroundInactiveColor;

    public LoadoutList MyLoadoutList;

    private Player myPlayer;
    private string tempProfileName;
    private LoadoutPlayerController cameraController;
    private SelectionState selectionState;
    /// <summary>
    /// Set when this player's controller is detached; OnDeviceAttached only assigns a new device
    /// while it is set and a player is bound again.
    /// </summary>
    private bool awaitingReconnect;


    /// <summary>
    /// Starts with an empty delegate, so ChangeReadyState can invoke it with no subscribers and no
    /// null check; MechSelectionChanged has no such default but is only raised from Update, which
    /// runs only while this box's own OnEnable handler is attached.
    /// </summary>
    public static event Action<PlayerBox, bool> ReadyStateChanged = delegate {};
    public static event Action<PlayerBox, bool> MechSelectionChanged;

    public bool IsReadyToGo
    {
        get { return selectionState == SelectionState.ReadyToGo; }
    }

    /// <summary>
    /// Same condition as CanQuit: menus may only change while the player has not yet confirmed a
    /// mech.
    /// </summary>
    public bool AllowMenuSwitch
    {
        get { return selectionState == SelectionState.MechSelection; }
    }

    #region Event and component handling
    public Player Player
    {
        get { return myPlayer; }
        // Setting the player also hands it to the camera controller once that controller has been
        // fetched; OnEnable fetches it before assigning Player, so the hand-off happens there.
        set 
        { 
            myPlayer = value;
            if (cameraController != null)
                cameraController.SetController(myPlayer);
        }
    }

    public bool HasPlayer
    {
        get { return myPlayer != null; }
    }

    void OnDestroy()
    {
        // Device events are removed here rather than in OnDisable, so a disabled box still tracks
        // controller attach and detach.
        InputManager.OnDeviceAttached -= new Action<InputDevice>(OnDeviceAttached);
        InputManager.OnDeviceDetached -= new Action<InputDevice>(OnDeviceDetached);
    }

    void OnDisable()
    {
        MechSelectionChanged -= new Action<PlayerBox, bool>(HandleMechSelectionChanged);
        GameManager.MaxPlayerAmountChanged -= new Action<GameManager, int>(OnMaxPlayerAmountChanged);
        Player.ResourceAmountChanged -= new Action<Player>(HandleResourceAmountChanged);
        NewMenuManager.MenuChanged -= new Action<NewMenuManager.Menu, NewMenuManager.Menu>(HandleMenuChanged);
        NewMenuManager.OnPlayerQuit -= new Action<NewMenuManager, Player, int>(OnPlayerQuit);
        NewMenuManager.OnPlayerJoined -= new Action<NewMenuManager, Player, int>(OnPlayerJoined);
    }

    void OnEnable()
    {
        MechSelectionChanged += new Action<PlayerBox, bool>(HandleMechSelectionChanged);
        GameManager.MaxPlayerAmountChanged += new Action<GameManager, int>(OnMaxPlayerAmountChanged);
        Player.ResourceAmountChanged += new Action<Player>(HandleResourceAmountChanged);
        NewMenuManager.MenuChanged += new Action<NewMenuManager.Menu, NewMenuManager.Menu> (HandleMenuChanged);
        InputManager.OnDeviceAttached += new Action<InputDevice>(OnDeviceAttached);
        InputManager.OnDeviceDetached += new Action<InputDevice>(OnDeviceDetached);
        NewMenuManager.OnPlayerQuit += new Action<NewMenuManager, Player, int>(OnPlayerQuit);
        NewMenuManager.OnPlayerJoined += new Action<NewMenuManager, Player, int>(OnPlayerJoined);
        // The camera controller must be fetched before the reset calls below and before Player is
        // assigned, since both use it.
        cameraController = PlayerModel.GetComponent<LoadoutPlayerController>();

        // Every enable starts at mech selection and resets the mech animation, camera and gun,
        // whatever state the box was left in.
        selectionState = SelectionState.MechSelection;
        MechAnimator.SetTrigger("trigger_reset");
        cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.Mech);
        MechAnimator.SetBool("showingSelectionAnim", false);
        Gun.SetActive(false);

        // The slot is bound only when a player exists at this index and has a controller;
        // otherwise myPlayer keeps its current value.
        if (GameManager.Instance.Players[zeroBasedIndex] != null && GameManager.Instance.Players[zeroBasedIndex].PlayerInputSettings.Controller != null)
            Player = GameManager.Instance.Players[zeroBasedIndex];
    }

    void HandleMechSelectionChanged(PlayerBox pb, bool readyToGo)
    {
        // A box ignores its own announcement; only other boxes re-check whether their mech was
        // taken.
        if (pb == this)
            return;

        if (pb.Player == null || pb.Player.SelectedMech == null || myPlayer == null || myPlayer.SelectedMech == null)
            return;

        // Only a pick of the same mech class matters, and only under the single-mech option; the
        // flag is re-read from GameManager.Instance.SelectedMechs instead of taken from the event,
        // so both picking and releasing update it.
        if (pb.Player.SelectedMech.MechClass == myPlayer.SelectedMech.MechClass && OptionsManager.Instance.CurrentCustomOptions.OnlySingleMechAllowed)
            alreadySelected.SetBool("mechSelected", IsMechSelected(myPlayer.SelectedMech.MechClass));
    }

    void OnMaxPlayerAmountChanged(GameManager gm, int newPlayerCap)
    {
        if (myPlayer != null)
            return;
    }

    void HandleResourceAmountChanged (Player player)
    {
        if(player != Player)
            return;
    }

    void HandleMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to)
    {
        // Leaving the loadout menu rewinds the box to mech selection, row 0 and the mech camera,
        // and closes the details panel, so coming back never resumes mid-selection.
        if (from == NewMenuManager.Menu.Loadout)
        {
            selectionState = SelectionState.MechSelection;
            MechAnimator.SetInteger("int_selectionState", (int)selectionState);
            cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.Mech);
            cameraController.RotateAndZoomTo(selectionState);
            MyLoadoutList.SelectRow(0);
            Gun.SetActive(false);

            if (detailsPanel.animator.GetBool("showDetails"))
                detailsPanel.animator.SetBool("showDetails", false);
        }

        // Entering the loadout with a bound player rebuilds the mech and weapon previews from the
        // player's current choices and re-broadcasts the ready state without sound;
        // ChangeReadyState reads selectionState, so this reports ready only if the box is already
        // in ReadyToGo.
        if (to == NewMenuManager.Menu.Loadout && myPlayer != null)
        {
            UpdatePlayerModel();
            UpdatePrimaryWeapon();
            UpdateSecondaryWeapon();

            PlayerModel.SetActive(true);
            ChangeReadyState(false, true);
        }
    }

    void OnDeviceAttached(InputDevice device)
    {
        // After a detach myPlayer is null, so this proceeds only once a player has been bound
        // again while the flag is still set; the log reads the old controller before it is
        // replaced.
        if (myPlayer == null || !awaitingReconnect)
            return;
        Debug.Log("PlayerProfileBox " + (zeroBasedIndex+1) + " OnDeviceAttached: " + myPlayer.NameTag + ", " + myPlayer.PlayerInputSettings.Controller.Name);
        awaitingReconnect = false;
        myPlayer.PlayerInputSettings.Controller = device;
    }

    void OnDeviceDetached(InputDevice device)
    {
        // Only the detach of this player's own controller matters; the slot is then emptied and
        // flagged for reconnect.
        if(myPlayer == null || device != myPlayer.PlayerInputSettings.Controller)
            return;

        awaitingReconnect = true;
        myPlayer = null;
        ChangeJoinedState(false);
    }

    void OnPlayerQuit(NewMenuManager menu, Player player, int index)
    {
        if(player == myPlayer)
        {
            HandleResourceAmountChanged(player);
            // ChangeJoinedState runs before myPlayer is cleared; it resets the state and plays the
            // quit sound when the loadout menu is current.
            ChangeJoinedState(false);
            myPlayer = null;
            cameraController.SetController(null);
            cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.Mech);
            MechAnimator.SetBool("showingSelectionAnim", false);
            // The taken-mech indicator is cleared so an emptied slot does not show a blocked mech.
            if (OptionsManager.Instance.CurrentCustomOptions.OnlySingleMechAllowed)
                alreadySelected.SetBool("mechSelected", false);
        }
    }

    void OnPlayerJoined(NewMenuManager menu, Player player, int index)
    {
        // Join events for other slots are ignored.
        if (index != zeroBasedIndex)
            return;
        myPlayer = player;
        ChangeJoinedState(true);
        // UpdatePlayerModel dereferences myPlayer.SelectedMech, so the joined player must be
        // non-null and have a mech selected.
        UpdatePlayerModel();

        if (myPlayer != null && myPlayer.PlayerInputSettings.Controller != null)
        {
            // The camera controller is fetched again and given the player only when a controller
            // is present.
            cameraController = PlayerModel.GetComponent<LoadoutPlayerController>();
            cameraController.SetController(myPlayer);
            cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.Mech);
            MechAnimator.SetBool("showingSelectionAnim", false);
        }
    }


    #endregion

    void Awake()
    {
        // Every box starts empty; this needs the NewMenuManager singleton to exist already, and
        // plays the quit sound only if the loadout menu is current.
        ChangeJoinedState(false);
    }
    
    void Update()
    {
        // Input is read only for a bound player, when no message box blocks input, the loadout
        // menu is shown and no selection animation is running.
        if (myPlayer != null && MessageBox.AllowInput)
        {
            if (Singleton<NewMenuManager>.Instance.CurrentMenuView == NewMenuManager.Menu.Loadout && !MechAnimator.GetBool("showingSelectionAnim"))
            {
                // handle switching selection state
                if (myPlayer.PlayerInputSettings.Controller.Action1.WasPressed)
                {
                    // Under the single-mech option a taken mech blocks Action1 in every state, not
                    // only at mech selection.
                    if (alreadySelected.GetBool("mechSelected") && OptionsManager.Instance.CurrentCustomOptions.OnlySingleMechAllowed)
                    {
                        Utility.PlaySound("ui_deny2");
                        return;
                    }

                    // Action1 moves one step forward: mech to primary, primary to secondary,
                    // secondary to ready; in ReadyToGo no case matches and only the details panel
                    // is refreshed.
                    switch(selectionState)
                    {
                        case SelectionState.MechSelection:
                            cameraController.RotateAndZoomTo(selectionState);
                            selectionState = SelectionState.PrimarySelection;
                            MechAnimator.SetInteger("int_selectionState", (int)selectionState);
                            MyLoadoutList.SelectRow(1);
                            Utility.PlaySound("ui_select_character2");
                            // Announces the pick so other boxes re-check their taken indicator;
                            // raised with true here and with false when backing out of primary
                            // selection.
                            MechSelectionChanged(this, true);
                            break;
                        case SelectionState.PrimarySelection:
                            MyLoadoutList.SelectRow(2);
                            selectionState = SelectionState.SecondarySelection;
                            MechAnimator.SetInteger("int_selectionState", (int)selectionState);
                            cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.SecondaryTip);
                            cameraController.RotateAndZoomTo(selectionState);
                            Utility.PlaySound("ui_equipweapon");
                            break;
                        case SelectionState.SecondarySelection:
                            selectionState = SelectionState.ReadyToGo;
                            MechAnimator.SetInteger("int_selectionState", (int)selectionState);
                            cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.Mech);
                            cameraController.RotateAndZoomTo(selectionState);
                            Utility.PlaySound("ui_equipweapon2");
                            ChangeReadyState(true);
                            break;
                    }

                    UpdateDetailsBox();
                }
                else if (myPlayer.PlayerInputSettings.Controller.Action2.WasReleased)
                {
                    // Action2, on release, steps back one state; in MechSelection no case matches,
                    // but the deny sound below still plays.
                    switch(selectionState)
                    {
                        case SelectionState.ReadyToGo:
                            selectionState = SelectionState.SecondarySelection;
                            MechAnimator.SetInteger("int_selectionState", (int)selectionState);
                            cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.SecondaryTip);
                            cameraController.RotateAndZoomTo(selectionState);
                            ChangeReadyState(false);
                            break;
                        case SelectionState.SecondarySelection:
                            selectionState = SelectionState.PrimarySelection;
                            MechAnimator.SetInteger("int_selectionState", (int)selectionState);
                            cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.PrimaryTip);
                            cameraController.RotateAndZoomTo(selectionState);
                            MyLoadoutList.SelectRow(1);
                            break;
                        case SelectionState.PrimarySelection:
                            selectionState = SelectionState.MechSelection;
                            MechAnimator.SetInteger("int_selectionState", (int)selectionState);
                            cameraController.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.Mech);
                            cameraController.RotateAndZoomTo(selectionState);
                            MyLoadoutList.SelectRow(0);
                            Gun.SetActive(false);
                            MechSelectionChanged(this, false);
                            break;
                    }
    
                    UpdateDetailsBox();
                    Utility.PlaySound("ui_deny1");
                }
                else if (selectionState != SelectionState.ReadyToGo && myPlayer.PlayerInputSettings.Controller.Action4.WasPressed)
                {
                    detailsPanel.animator.SetBool("showDetails", !detailsPanel.animator.GetBool("showDetails"));
                    UpdateDetailsBox();
                }
            }
        }
    }

    void UpdateDetailsBox()
    {
        // Does nothing while the panel is hidden; in ReadyToGo no case matches, so the panel keeps
        // its last content.
        if (!detailsPanel.animator.GetBool("showDetails"))
            return;

        switch(selectionState)
        {
            case SelectionState.MechSelection: detailsPanel.SetMechStats(myPlayer); break;
            case SelectionState.PrimarySelection: detailsPanel.SetWeaponStats(ItemManager.Instance.GetWeapon(myPlayer.PrimaryWeaponType), true); break;
            case SelectionState.SecondarySelection: detailsPanel.SetWeaponStats(ItemManager.Instance.GetWeapon(myPlayer.SecondaryWeaponType), false); break;
        }
    }

    public void UpdatePlayerModel()
    {
        // Swaps shared mesh and material on the first SkinnedMeshRenderer under the model;
        // requires myPlayer and its SelectedMech to be set.
        SkinnedMeshRenderer smr = PlayerModel.GetComponentInChildren<SkinnedMeshRenderer>();
        smr.sharedMesh = myPlayer.SelectedMech.mechInfo.mesh;
        smr.sharedMaterial = myPlayer.SelectedMech.mechInfo.menuMaterial;
        
        // The active row is tinted with the mech's UI colour only while the loadout list is active
        // in the hierarchy.
        if (MyLoadoutList.gameObject.activeInHierarchy)
            MyLoadoutList.ActiveRow.GetComponent<Image>().color = myPlayer.SelectedMech.mechInfo.uiColour;
        
        if (OptionsManager.Instance.CurrentCustomOptions.OnlySingleMechAllowed)
            alreadySelected.SetBool("mechSelected", IsMechSelected(myPlayer.SelectedMech.MechClass));
        
        UpdateDetailsBox();
    }

    public void UpdatePrimaryWeapon()
    {
        // The weapon definition is looked up from the player's weapon type, and its gun-tip mesh
        // and menu material are shown on the preview.
        PrimaryWeapon.mesh = ItemManager.Instance.GetWeapon(myPlayer.PrimaryWeapon.WeaponType).GunTipMesh;
        PrimaryWeapon.GetComponent<MeshRenderer>().sharedMaterial = ItemManager.Instance.GetWeapon(myPlayer.PrimaryWeapon.WeaponType).GunTipMenuMaterial;
        UpdateDetailsBox();
    }

    public void UpdateSecondaryWeapon()
    {
        SecondaryWeapon.mesh = ItemManager.Instance.GetWeapon(myPlayer.SecondaryWeapon.WeaponType).GunTipMesh;
        SecondaryWeapon.GetComponent<MeshRenderer>().sharedMaterial = ItemManager.Instance.GetWeapon(myPlayer.SecondaryWeapon.WeaponType).GunTipMenuMaterial;
        UpdateDetailsBox();
    }

    bool IsMechSelected (MechClass mechClass)
    {
        bool result = false;
        // True when the class is in GameManager.Instance.SelectedMechs.
        result = GameManager.Instance.SelectedMechs.Contains(mechClass);
        return result;
    }

    void ChangeReadyState (bool newState, bool silent = false)
    {
        // The broadcast value and the sound are derived from selectionState, so callers set the
        // state before calling; entering ReadyToGo also closes the details panel, and silent
        // suppresses only the sounds.
        Debug.Log("Changing ready state to " + (selectionState == SelectionState.ReadyToGo));
        ReadyStateChanged(this, selectionState == SelectionState.ReadyToGo);

        if(selectionState != SelectionState.ReadyToGo)
        {
            if(!silent)
                Utility.PlaySound("ui_deny1");
        }
        else
        {
            if(!silent)
                Utility.PlaySound("ui_select_character");
            
            if(detailsPanel.animator.GetBool("showDetails"))
                detailsPanel.animator.SetBool("showDetails", false);
        }
    }

    IEnumerator EnableGoingOutFromLoadout ()
    {
        // Disables the global EventSystem until the end of the current frame, so UI input is
        // dropped for that frame.
        GameManager.GlobalEventSystem.enabled = false;
        yield return new WaitForEndOfFrame();
        GameManager.GlobalEventSystem.enabled = true;
    }

    public bool CanQuit()
    {
        return selectionState == SelectionState.MechSelection;
    }

    public void UpdatePlayerStatus(Player player)
    {
        Debug.Log("Updating player status after MenuManager start: " + player.NameTag);
        // Passing this box's own index makes OnPlayerJoined's index check pass, so the player is
        // bound as if it had just joined.
        OnPlayerJoined(null, player, zeroBasedIndex);
    }

    public void ChangeJoinedState(bool playerJoined)
    {
        // Joining and leaving both reset to mech selection and fire the Animator reset trigger;
        // the join or quit sound plays only while the loadout menu is current.
        selectionState = SelectionState.MechSelection;
        MechAnimator.SetTrigger("trigger_reset");
        
        if (Singleton<NewMenuManager>.Instance.CurrentMenuView == NewMenuManager.Menu.Loadout)
        {
            if(playerJoined)
                Utility.PlaySound("ui_playerjoin");
            else
                Utility.PlaySound("ui_playerquit");
        }
    }


}
