/*
 * Runs a boss as a looping list of attack phases that subclasses place in attackPatterns. OnSetup
 * starts CenterpiecePattern, which walks the list, skips entries whose enrage requirement does not
 * match, and waits each entry's start delay plus any one-off extra delay. It then runs the entry's
 * routine to the end and moves on, wrapping to index 0. TriggerPhaseChange either queues a phase
 * to follow the current one or interrupts and jumps to it, and PausePattern and ResumePattern hold
 * the loop. Health updates toggle the enraged state, which drives a tint and smoke each in-game
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CenterPieceBehaviour : EnemyBehaviour {
    public delegate void PhaseChangeAction();
    public event PhaseChangeAction OnPhaseChange;

    /// <summary>
    /// One entry of the pattern. The routine receives duration, startDelay is waited before every
    /// run, and extraDelay is added once and then cleared.
    /// </summary>
    public class CenterpiecePhase {
        public delegate IEnumerator PhaseRoutine(float duration);

        public PhaseRoutine routine;
        public float duration;
        public float startDelay;
        public float extraDelay;
        public PhaseRequirement enrage;

        public CenterpiecePhase(PhaseRoutine routine, float duration, float startDelay = 0, PhaseRequirement requirement = PhaseRequirement.EnragedOrCalm) {
            this.routine = routine;
            this.duration = duration;
            this.startDelay = startDelay;
            this.enrage = requirement;
        }
    }

    /// <summary>
    /// TriggerOnly entries never pass CheckPhaseRequirements. They run only when phaseTriggerSet is
    /// true as the loop reaches them.
    /// </summary>
    public enum PhaseRequirement {
        EnragedOrCalm, Enraged, Calm, TriggerOnly
    }

    [SerializeField] private bool showHealthBar = true;
    [SerializeField, Range(0, 1)] private float enrageHealthPercentage;
    [SerializeField] private Gradient enrageTintGradient;
    [SerializeField] private DialogueLine[] dialogueOnDying;
    [SerializeField] private DialogueLine[] dialogueOnSpawn;
    [SerializeField] private float spawnDialogueDelay;

    protected CenterpiecePhase[] attackPatterns;
    protected bool firstSetup = true;

    /// <summary>
    /// Set by TriggerPhaseChange and cleared when the loop starts its next phase.
    /// </summary>
    private bool phaseTriggerSet;
    private bool isPaused;

    private int currentPatternIndex;
    protected int CurrentPatternIndex { get { return this.currentPatternIndex; } }
    /// <summary>
    /// patternRoutine is the looping driver, and currentPatternRoutine is the phase it is waiting
    /// on. They are tracked separately so either can be stopped on its own.
    /// </summary>
    private Coroutine patternRoutine;
    private Coroutine currentPatternRoutine;

    protected bool enraged;
    protected float EnrageHealthPercentage { get { return this.enrageHealthPercentage; } }
    protected List<Renderer> myRenderers = new List<Renderer>();

    private BossMovementManager privateBossMovementManager;
    /// <summary>
    /// Looked up on first access and cached. While the component is missing, each access looks
    /// again and returns null.
    /// </summary>
    protected BossMovementManager bossMovementManager {
        get {
            if (this.privateBossMovementManager == null) this.privateBossMovementManager = GetComponent<BossMovementManager>();
            return this.privateBossMovementManager;
        }
    }

    private OverrideWaveManager waveManager;
    protected OverrideWaveManager WaveManager {
        get {
            if (this.waveManager == null) this.waveManager = GetComponent<OverrideWaveManager>();
            return this.waveManager;
        }
    }

    /// <summary>
    /// Shared by all centerpieces: any one being enabled sets it, and any one being disabled clears
    /// it.
    /// </summary>
    public static bool BossFightActive = false;

    protected virtual void Awake() {
        base.GetComponentsInChildren(this.myRenderers);
    }

    protected virtual void OnEnable() {
        BossFightActive = true;
        this.firstSetup = true;
        // The handler is added only when an enrage threshold is set, and OnDisable removes it
        // under the same test.
        if (this.enrageHealthPercentage > 0) this.healthManager.OnHealthUpdate += this.HandleOnHealthUpdate;
    }

    protected virtual void OnDisable() {
        BossFightActive = false;
        this.ResetEnrage();
        // Stops the pattern loop, any running phase and any pending spawn dialogue on this
        // behaviour.
        base.StopAllCoroutines();
        this.isPaused = false;
        if (this.enrageHealthPercentage > 0) this.healthManager.OnHealthUpdate -= this.HandleOnHealthUpdate;
    }

    protected virtual void HandleOnHealthUpdate(float healthPercentage, Damage Damage) {
        // Example: with a threshold of 0.3, dropping to 0.25 enrages once, and healing back above
        // 0.3 resets.
        if (healthPercentage <= this.enrageHealthPercentage && this.enraged == false) this.Enrage();
        else if (healthPercentage > this.enrageHealthPercentage && this.enraged == true) this.ResetEnrage();
    }

    protected override void OnSpawn() {
        base.OnSpawn();
        if (GameManager.CurrentGameMode == GameMode.Campaign) {
            base.StartCoroutine(this.SpawnDialogue());
        }
    }

    private IEnumerator SpawnDialogue() {
        yield return new WaitForSeconds(this.spawnDialogueDelay);
        DialogueManager.Instance.CreateDialogue(this.dialogueOnSpawn);
    }

    protected override void OnSetup() {
        base.OnSetup();
        this.currentPatternIndex = 0;
        // The loop starts only if a subclass has filled attackPatterns, which the loop relies on
        // being non-empty.
        if (attackPatterns != null && attackPatterns.Length > 0) this.patternRoutine = base.StartCoroutine(this.CenterpiecePattern());

        if (this.bossMovementManager != null) {
            this.bossMovementManager.Setup();
        }

        // This handler removes itself when it runs.
        this.healthManager.OnDying += this.HandleOnDying;

        if (this.healthManager.maxHealth > 0 && this.showHealthBar) {
            this.SetupHealthBar();
        }
    }

    protected void SetupHealthBar() {
        HUDManager.Instance.SetupHealthBar(this.healthManager, this.uiName);
    }

    /// <summary>
    /// Without stopCurrentPattern, the running phase finishes, then the loop advances and idles
    /// each frame end until resumed. With stopCurrentPattern, both coroutines stop and
    /// ResumePattern starts a fresh loop. advancePattern moves the index one step forward, wrapping
    /// to 0 after the last entry.
    /// </summary>
    protected void PausePattern(bool stopCurrentPattern = false, bool advancePattern = false) {
        if (stopCurrentPattern) {
            if (this.currentPatternRoutine != null) {
                StopCoroutine(this.currentPatternRoutine);
                this.currentPatternRoutine = null;
            }
            if (patternRoutine != null) {
                StopCoroutine(this.patternRoutine);
                this.patternRoutine = null;
            }
        }

        if (advancePattern) {
            this.currentPatternIndex = (this.currentPatternIndex == this.attackPatterns.Length - 1) ? 0 : this.currentPatternIndex + 1;
        }

        this.isPaused = true;
    }

    protected void ResumePattern() {
        this.isPaused = false;
        // A new loop starts only if the old one was stopped. Otherwise the existing loop picks up
        // the cleared flag on its next pass.
        if (this.patternRoutine == null) this.patternRoutine = base.StartCoroutine(this.CenterpiecePattern());
    }

    /// <summary>
    /// Sets the extra delay on the entry at the current index. It is used the next time the loop
    /// starts that entry, then cleared.
    /// </summary>
    protected void AddExtraStartDelayToNextPhase(float extraDelay) {
        this.attackPatterns[this.currentPatternIndex].extraDelay = extraDelay;
    }

    protected void AddExtraStartDelayToStartingPhase(float extraDelay) {
        this.attackPatterns[0].extraDelay = extraDelay;
    }

    protected void TriggerPhaseChange(int newPhase, bool waitUntilCurrentPhaseEnds = false) {
        // An immediate jump is dropped if the target's requirement does not match the enrage
        // state. A queued change skips this check and lets the loop test the entry later.
        if (!waitUntilCurrentPhaseEnds && !this.CheckPhaseRequirements(newPhase)) return;

        this.phaseTriggerSet = true;
        if (waitUntilCurrentPhaseEnds) {
            // A queued change sets the index one before the target, so the loop's step after the
            // current phase lands on it. Example: newPhase 3 sets 2, then the step gives 3.
            // newPhase 0 sets -1, which also steps to 0.
            this.currentPatternIndex = newPhase - 1;
        } else {
            base.StartCoroutine(this.TriggeredPhaseChangeRoutine(newPhase));
        }
    }

    /// <summary>
    /// Stops the loop first so it cannot start another phase, then stops the running phase, jumps
    /// to newPhase and restarts the loop. Each stage waits for the end of a frame.
    /// </summary>
    private IEnumerator TriggeredPhaseChangeRoutine(int newPhase) {
        if (this.patternRoutine != null) {
            StopCoroutine(this.patternRoutine);
            this.patternRoutine = null;
        }

        yield return new WaitForEndOfFrame();

        if (this.currentPatternRoutine != null) {
            StopCoroutine(this.currentPatternRoutine);
            this.currentPatternRoutine = null;
        }
        this.currentPatternIndex = newPhase;

        yield return new WaitForEndOfFrame();

        this.patternRoutine = base.StartCoroutine(this.CenterpiecePattern());
    }

    protected virtual void HandleOnDying(EnemyHealthManager sender, PlayerType killer) {
        // Removing the iTween component halts any tween still moving the boss.
        if (base.GetComponent<iTween>()) Destroy(base.GetComponent<iTween>());
        this.weaponManager.StopAllWeaponSystems();
        // This uses the cached field, so wave coroutines are stopped only if WaveManager was read
        // earlier.
        if (this.waveManager != null) this.waveManager.StopAllCoroutines();
        this.healthManager.OnDying -= this.HandleOnDying;
        base.StopAllCoroutines();

        foreach (Player player in GameManager.Instance.Players) {
            if (player == null || player.InGamePlayer == null || player.InGamePlayer.healthManager.IsDead || player.InGamePlayer.healthManager.IsIncapacitated) continue;
            // Living players' controllers vibrate for 1.5 times the death animation.
            player.InGamePlayer.inputManager.Vibrate(Curves.Instance.flameSizeCurve, sender.deathAnimationDuration * 1.5f, true, 1f);
        }

        if (GameManager.AvailablePlayerCount > 0 && GameManager.CurrentGameMode == GameMode.Campaign) {
            DialogueManager.Instance.CreateDialogue(this.dialogueOnDying);
        }
    }

    /// <summary>
    /// Each pass either idles a frame while paused, runs the current entry if allowed and then
    /// advances, or skips to the next entry at the frame's end. If every entry is blocked, it steps
    /// one index per frame without running anything.
    /// </summary>
    private IEnumerator CenterpiecePattern() {
        while (true) {
            if (this.isPaused) yield return new WaitForEndOfFrame();
            else if (this.CheckPhaseRequirements() || (attackPatterns[currentPatternIndex].enrage == PhaseRequirement.TriggerOnly && this.phaseTriggerSet)) {
                this.phaseTriggerSet = false;
                if (this.OnPhaseChange != null) this.OnPhaseChange();

                yield return new WaitForSeconds(attackPatterns[currentPatternIndex].startDelay + attackPatterns[currentPatternIndex].extraDelay);

                attackPatterns[currentPatternIndex].extraDelay = 0;
                this.currentPatternRoutine = base.StartCoroutine(attackPatterns[currentPatternIndex].routine(attackPatterns[currentPatternIndex].duration));
                // Yielding on the phase coroutine waits until it finishes or is stopped.
                yield return this.currentPatternRoutine;

                // The index wraps from the last entry back to 0.
                this.currentPatternIndex = (this.currentPatternIndex == this.attackPatterns.Length - 1) ? 0 : this.currentPatternIndex + 1;
            } else {
                this.currentPatternIndex = (this.currentPatternIndex == this.attackPatterns.Length - 1) ? 0 : this.currentPatternIndex + 1;
                yield return new WaitForEndOfFrame();
            }
        }
    }

    private bool CheckPhaseRequirements(int patternIndex) {
        if (this.attackPatterns[patternIndex].enrage == PhaseRequirement.EnragedOrCalm) return true;
        if (this.enraged && this.attackPatterns[patternIndex].enrage == PhaseRequirement.Enraged) return true;
        if (!this.enraged && this.attackPatterns[patternIndex].enrage == PhaseRequirement.Calm) return true;
        return false;
    }

    private bool CheckPhaseRequirements() {
        return this.CheckPhaseRequirements(this.currentPatternIndex);
    }

    protected virtual void Update() {
        if (GameManager.Instance.CurrentGameState != GameState.InGame) return;
        if (this.enraged) {
            // The tint cycles through the gradient once per second, using the fractional part of
            // the time.
            Color col = this.enrageTintGradient.Evaluate(Time.time % 1f);
            this.myRenderers.ForEach((Renderer r) => {
                r.material.SetColor("_TintColor", col);
            });
            // The smoke takes the tint halfway to white, with two puffs per frame at random
            // vertices.
            col = Color.Lerp(col, Color.white, 0.5f);
            for (int i = 0; i < 2; i++) {
                VisualManager.EmitSmoke(this.Pivot.RandomVertexPosition, -Vector3.forward, col, 1, (1f + Utility.WeightedRandomValue * 2f) * 2f, 1f);
            }
        }
    }

    protected virtual void Enrage() {
        this.enraged = true;
    }

    protected virtual void ResetEnrage() {
        // Reading material gives each renderer its own material instance. OnDisable also calls
        // this, even if the boss never enraged.
        this.myRenderers.ForEach((Renderer r) => {
            r.material.SetColor("_TintColor", Color.gray);
        });
        this.enraged = false;
    }
}
