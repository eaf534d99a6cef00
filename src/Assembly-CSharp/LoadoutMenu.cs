/*
 * Loadout screen built on MenuView. While enabled it sets the title from the current game mode and
 * listens for ready-state and loadout changes alongside the base menu-change subscription.
 * StartDeploy starts the deploy countdown, and any box leaving the ready state stops it.
 */
using InControl;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadoutMenu : MenuView
{
    public const int DeployDuration = 5;
    public Text title;
    public Countdown deployCountdown;
    public MeshFilter[] MainGunSlots;
    public MeshFilter[] SecondaryAttachmentSlots;
    public LoadoutWeaponInfo[] MainGunInfo;
    public LoadoutWeaponInfo[] SecondaryAttachmentInfo;

    protected override void OnDisable()
    {
        base.OnDisable();
        PlayerBox.ReadyStateChanged -= new Action<PlayerBox, bool>(this.HandleReadyStateChanged);
        LoadoutLabel.LoadoutChanged -= new Action<LoadoutLabel, int>(this.OnLoadoutChanged);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        PlayerBox.ReadyStateChanged += new Action<PlayerBox, bool>(this.HandleReadyStateChanged);
        LoadoutLabel.LoadoutChanged += new Action<LoadoutLabel, int>(this.OnLoadoutChanged);
        // The game mode's enum name is shown upper-cased after the fixed prefix.
        this.title.text = "LOADOUT - " + GameManager.CurrentGameMode.ToString().ToUpper();
    }

    private void HandleReadyStateChanged(PlayerBox box, bool readyToGo)
    {
        // Reacts to every PlayerBox rather than one, so any player unreadying cancels the deploy
        // countdown.
        if (!readyToGo)
        {
            this.deployCountdown.StopCountdown();
        }
    }

    public void StartDeploy()
    {
        this.deployCountdown.StartCountdown(DeployDuration);
    }

    private void OnLoadoutChanged(LoadoutLabel labelObject, int playerIndex)
    {
    }

    /// <summary>
    /// Serializable so arrays of it can be filled in the inspector with a mesh and a material per
    /// weapon.
    /// </summary>
    [Serializable]
    public class LoadoutWeaponInfo
    {
        public Mesh weaponMesh;
        public Material weaponMaterial;
    }
}
