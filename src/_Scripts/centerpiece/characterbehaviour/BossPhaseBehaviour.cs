/*
 * Runs the end of a boss stage off the health manager's death event. When the boss dies, every
 * player's input is locked, then the stage-end dialogue is created with AdvanceCampaign as its
 * callback, or AdvanceCampaign is called at once if there is no dialogue. While the boss is dying,
 * players become invulnerable, and BossPhaseEnded is raised when forceStageAdvance is set.
 */
using UnityEngine;

public class BossPhaseBehaviour : CenterPieceBehaviour {
    [SerializeField] private DialogueLine[] bossDialogueOnStageEnd;
    [SerializeField] private bool forceStageAdvance;

    /// <summary>
    /// Starts with a logging handler, so invoking it always has a target even with no outside
    /// subscribers.
    /// </summary>
    public static event System.Action BossDied = () => { Debug.Log("Boss died."); };
    public static event System.Action BossPhaseEnded;

    protected override void Awake() {
        base.Awake();
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
        // Removes the handler that OnSetup adds, so repeated setups do not stack death handlers.
        this.healthManager.OnDeath -= this.HandleOnDeath;
    }

    protected override void OnSpawn() {
        base.OnSpawn();
    }

    protected override void OnSetup() {
        base.OnSetup();
        this.healthManager.OnDeath += this.HandleOnDeath;
    }

    protected virtual void HandleOnDeath(EnemyHealthManager sender, PlayerType killer) {
        foreach (Player player in GameManager.Instance.Players) {
            if (player == null || player.InGamePlayer == null) continue;
            player.InGamePlayer.GetComponent<PlayerInputManager>().LockInput(true);
        }
        if (this.bossDialogueOnStageEnd != null && this.bossDialogueOnStageEnd.Length > 0) {
            // AdvanceCampaign is handed to the dialogue as its callback, so advancing the campaign
            // is left to the dialogue.
            DialogueManager.Instance.CreateDialogue(this.bossDialogueOnStageEnd, this.AdvanceCampaign, true);
        } else {
            this.AdvanceCampaign(true);
        }

        BossDied();
    }

    protected override void HandleOnDying(EnemyHealthManager sender, PlayerType killer) {
        base.HandleOnDying(sender, killer);
        foreach (Player player in GameManager.Instance.Players) {
            if (player == null || player.InGamePlayer == null) continue;
            player.InGamePlayer.healthManager.IsInvulnerable = true;
        }
        if (this.forceStageAdvance) {
            BossPhaseEnded();
        }
    }

    /// <summary>
    /// Does nothing unless forceStageAdvance is set. When it is set, it forces the campaign onto
    /// its next stage and puts the game back into PreGame.
    /// </summary>
    public void AdvanceCampaign(bool answer) {
        if (this.forceStageAdvance) {
            CampaignManager.Instance.ForceStageAdvance();
            GameManager.Instance.CurrentGameState = GameState.PreGame;
        }
    }

    /// <summary>
    /// Undoes the input lock from HandleOnDeath. Players without an in-game object are skipped.
    /// </summary>
    protected void EnablePlayerControl() {
        foreach (Player player in GameManager.Instance.Players) {
            if (player == null || player.InGamePlayer == null) continue;
            player.InGamePlayer.GetComponent<PlayerInputManager>().UnlockInput();
        }
    }
}
