/*
 * Shows dialogue lines one at a time in a dialogue box and reports a true or false answer to a
 * caller's callback when the box hides. CreateDialogue starts DialogueSequenceRoutine, which shows
 * each line through CreateDialoguePopup and waits either for the line's duration or for the
 * player's dismissal. After the last line, Answer schedules HideDialogue, which calls the callback
 * once and hides the box. Update, DismissDialogue and the coroutines coordinate through the
 * sequence and dismissal flags. Hiding calls StopAllCoroutines, so it ends every routine this
 * component runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.UI;

public class DialogueManager : Singleton<DialogueManager>
{
    public delegate void DialogueAnswer(bool answer);
    public delegate void DialogueSelection(int selectedIndex);

    public enum DefaultDialogues
    {
        MissionSuccesful,
        ContinueCampaign,
        CardStoreNPC,
        MissionFailed,
        StartGauntlet,
        ContinueGauntlet,
    }

    /// <summary>
    /// Starts with a logging handler, so raising the event needs no null check even with no
    /// subscribers.
    /// </summary>
    public static event Action DialogueDismissed = delegate
    {
        Debug.Log("Dialogue dismissed.");
    };

    [SerializeField]
    private DialogueBox dialogueBox;

    [SerializeField]
    private List<DialogueCharacterInfo> characters = new List<DialogueCharacterInfo>();

    [SerializeField]
    private List<DialogueSequence> defaultDialogues = new List<DialogueSequence>();

    [SerializeField]
    private List<DialogueLine> dialogueLines = new List<DialogueLine>();

    private DialogueAnswer answerCallback;
    private DialogueSelection selectionCallback;

    private bool sequenceIsActive;
    private bool sequenceStarted;
    private bool blockUserDismissal = true;

    private bool dialogueIsBeingDismissed;

    private Coroutine dialogueCancelRoutine;

    public List<DialogueLine> DialogueLines
    {
        get { return dialogueLines; }
    }

    private void OnDisable()
    {
        GameManager.GameStateChanged -= HandleGameStateChanged;
    }

    private void OnEnable()
    {
        GameManager.GameStateChanged += HandleGameStateChanged;
    }

    private void HandleGameStateChanged(GameState newState, GameState oldState)
    {
        if (newState == GameState.GameOver)
        {
            // On game over a visible box is cancelled after one end-of-frame wait with no input
            // check. This hides it and answers false.
            if (DialogueBox.IsVisible)
            {
                this.dialogueCancelRoutine = StartCoroutine(this.CancelDialogue(0f));
            }
        }
    }

    private void CreateDialoguePopup(DialogueLine line, DialogueAnswer callback = null)
    {
        if (line == null)
            return;

        // Every line of a sequence stores the same callback. A new popup replaces any callback
        // still pending.
        answerCallback = callback;

        dialogueIsBeingDismissed = false;
        
        dialogueBox.gameObject.SetActive(true);
        // sequenceIsActive is only set after the first popup of a sequence, so the first line
        // opens the box with Show and later lines use Switch.
        if(sequenceIsActive)
        {
            dialogueBox.Switch();
        }
        else
        {
            dialogueBox.Show();
        }

        dialogueBox.Setup(line);

        // Display time is the line's duration plus its audio length. A 5 second line with a 3
        // second clip gives 8. For a MasterAudio group, the clip of the group's first source is
        // used.
        float delay = line.duration;

        if(line.masterAudioGroupName != string.Empty)
        {
            Utility.PlaySound(line.masterAudioGroupName);
            delay += DarkTonic.MasterAudio.MasterAudio.GetGroupInfo(line.masterAudioGroupName).Sources[0].Source.clip.length;
        }
        else if(line.audioClip != null)
        {
            AudioSource source = gameObject.GetComponent<AudioSource>();
            source.clip = line.audioClip;
            source.Play();
            delay += source.clip.length;
        }
        
        // The self-timed hide is only for popups shown outside a sequence. DialogueSequenceRoutine
        // sets sequenceStarted before its first line and sequenceIsActive after it, so the routine
        // times its own lines instead.
        if(delay > 0 && !sequenceStarted && !sequenceIsActive)
        {
            StartCoroutine(HideDialogue(delay));
        }
    }
    
    public void CreateDialogue(DefaultDialogues dialogue, DialogueAnswer callback = null, bool waitForUserDismissal = false)
    {
        // Looked up by enum value, so the defaultDialogues list must follow the DefaultDialogues
        // order.
        StartCoroutine(DialogueSequenceRoutine(defaultDialogues[(int)dialogue].lines, callback, waitForUserDismissal));
    }

    public void CreateDialogue(DialogueLine[] lines, DialogueAnswer callback = null, bool waitForUserDismissal = false)
    {
        // With nothing to show, the callback still receives true after one fixed update, unlike
        // the false that a completed sequence reports.
        if(lines == null || lines.Length == 0)
        {
            StartCoroutine(CallbackHelper(callback));
            return;
        }

        StartCoroutine(DialogueSequenceRoutine(lines, callback, waitForUserDismissal));
    }

    private IEnumerator CallbackHelper(DialogueAnswer callback)
    {
        yield return new WaitForFixedUpdate();
        if(callback != null)
            callback(true);
    }

    private IEnumerator DialogueSequenceRoutine(DialogueLine[] lines, DialogueAnswer callback, bool waitForUserDismissal = false)
    {
        sequenceStarted = true;
        // Timed sequences ignore dismissal input, and APrompt is dimmed to half of Color.grey,
        // which is (0.25, 0.25, 0.25, 0.5).
        blockUserDismissal = !waitForUserDismissal;

        dialogueBox.APrompt.color = blockUserDismissal ? Color.grey/2f : Color.white;

        for(int i = 0; i < lines.Length; i++)
        {
            CreateDialoguePopup(lines[i], callback);
            sequenceStarted = false;
            sequenceIsActive = true;

            if (waitForUserDismissal)
            {
                yield return StartCoroutine(WaitForUserDialogueDismissal());
            }
            else
            {
                // Waits only the line's own duration, not the audio length that the popup added to
                // its delay.
                yield return new WaitForSeconds(lines[i].duration);
            }

        }

        sequenceIsActive = false;
        // A sequence that runs through all its lines ends with a false answer.
        Answer(false);
    }

    private IEnumerator WaitForUserDialogueDismissal()
    {
        // Block all input for half a second so any overly spammed buttons 
        // won't instantly dismiss the dialogue box.
        GameManager.AllowInput = false;
        yield return new WaitForSeconds(0.5f);
        GameManager.AllowInput = true;

        // Polls once per frame until DismissDialogue sets the flag. The next popup clears it
        // again.
        while(!dialogueIsBeingDismissed)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public void DismissDialogue(bool answer)
    {
        // Inside a sequence a dismissal only releases the waiting routine so the next line
        // appears. The return below then skips answering.
        if(sequenceIsActive)
        {
            dialogueIsBeingDismissed = true;
        }

        if(dialogueIsBeingDismissed)
            return;

        // Outside a sequence only the first call acts. Later calls return above until HideDialogue
        // clears the flag.
        dialogueIsBeingDismissed = true;

        StopAllCoroutines();
        // Answer stops all routines before it starts the hide, so the hide itself survives the
        // stop.
        Answer(answer, true);
        DialogueDismissed();
    }

    private IEnumerator CancelDialogue(float waitPeriod = 1f)
    {
        if(waitPeriod > 0)
        {
            yield return new WaitForSeconds(waitPeriod);
        }
        else
            yield return new WaitForEndOfFrame();

        // A zero wait always hides. A positive wait hides only if Action1 or Action2 is still
        // held, so holding a button for one second ends the whole sequence. Either way the
        // callback gets false.
        if (waitPeriod <= 0 || InputManager.MasterDevice.Action2.IsPressed || InputManager.MasterDevice.Action1.IsPressed)
        {
            sequenceIsActive = false;
            StartCoroutine(HideDialogue(0.1f));
        }
    }

    private void Answer(bool answer, bool stopAllRoutines = false)
    {
        if (stopAllRoutines)
        {
            StopAllCoroutines();
        }

        StartCoroutine(HideDialogue(0.1f, answer));
    }

    public DialogueCharacterInfo GetDialogueCharacter(DialogueCharacter character)
    {
        // Indexed by enum value, so the characters list must follow the DialogueCharacter order.
        return characters[(int)character];
    }

    /// <summary>
    /// This is a coroutine, so callers must run it through StartCoroutine.
    /// </summary>
    public IEnumerator HideDialogue(float delay, bool answer = false)
    {
        yield return new WaitForSeconds(delay);

        if(answerCallback != null)
        {
            // The callback is cleared right after it runs, so it fires at most once per
            // assignment.
            answerCallback(answer);
            answerCallback = null;
        }

        dialogueIsBeingDismissed = false;
        dialogueBox.Hide();
        // Stops every coroutine on this component, including a sequence still running and this
        // routine itself.
        StopAllCoroutines();
    }

    private void Update()
    {
        // Input only counts during an active sequence that waits for the player.
        if(!sequenceIsActive || blockUserDismissal)
            return;

        if(InputManager.MasterDevice.Action1.WasPressed || InputManager.MasterDevice.Action2.WasPressed)
        {
            DismissDialogue(true);
            // A press advances the line and starts a one-second hold check. Releasing before the
            // check ends cancels it, so only a held button skips the rest.
            this.dialogueCancelRoutine = StartCoroutine(this.CancelDialogue());
        }
        else if (InputManager.MasterDevice.Action1.WasReleased || InputManager.MasterDevice.Action2.WasReleased)
        {
            if (dialogueCancelRoutine != null)
            {
                StopCoroutine(dialogueCancelRoutine);
                dialogueCancelRoutine = null;
            }
        }
    }
}

[Serializable]
public class DialogueCharacterInfo
{
    public string name;
    public Sprite[] faces;
}

[Serializable]
public class DialogueSequence
{
    public DialogueLine[] lines;
}

[Serializable]
public class DialogueLine
{
    public DialogueCharacter character;
    public DialogueEmotion emotion;
    public string line;
    public string masterAudioGroupName;
    public AudioClip audioClip;
    /// <summary>
    /// In seconds.
    /// </summary>
    public float duration = 5;
}

[Serializable]
public class DisplayOptions
{
    public enum AntiAliasingLevel
    {
        /// <summary>
        /// Each value equals its MSAA sample count.
        /// </summary>
        MSAAx0 = 0,
        MSAAx2 = 2,
        MSAAx4 = 4,
        MSAAx8 = 8,
    }

    public enum TextureQualityLevel
    {
        High = 0,
        Medium = 1,
        Low = 2
    }

    public enum Preset
    {
        Min = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        Max = 4,
        Custom = 5
    }

    public enum Option
    {
        ShadowQuality,
        Antialiasing,
        AnisotropicFiltering,
        TextureQuality,
        VSync,
        FPSCounter,
        LightShafts,
        Creasing,
        Bloom,
        WorldDetail,
        LastUsedResolution,
        FullScreen,
    }

    public string Name;
    [Tooltip("Texture quality either full or half size")]
    public TextureQualityLevel TextureQuality;
    [Tooltip("Atmosphere detail level")]
    public TextureQualityLevel WorldDetail;
    [Tooltip("Show FPS counter")]
    public bool FPSCounter;

    [Tooltip("General graphics detail level")]
    public Preset GraphicsPreset = Preset.High;
    [Tooltip("Shadow quality or off completely")]
    public int ShadowQuality = 2;
    [Tooltip("MSAA anti-aliasing (0, 2, 4 or 8 samples)")]
    public AntiAliasingLevel AntiAliasing = AntiAliasingLevel.MSAAx8;
    [Tooltip("Anisotropic filtering on or off")]
    public bool AnisotropicFiltering = true;
    [Tooltip("Light shafts (when applicable in level) on or off")]
    public bool LightShafts = true;
    [Tooltip("Crease shading on or off")]
    public bool Creasing = true;
    [Tooltip("Bloom on or off")]
    public bool Bloom = true;
    [Tooltip("Vertical sync")]
    public int VSync = 1;

    public DisplayOptions() { }

    /// <summary>
    /// Copies the ten display settings and leaves Name and GraphicsPreset unchanged.
    /// </summary>
    public void SetValues(DisplayOptions options)
    {
        ShadowQuality = options.ShadowQuality;
        AntiAliasing = options.AntiAliasing;
        AnisotropicFiltering = options.AnisotropicFiltering;
        LightShafts = options.LightShafts;
        Creasing = options.Creasing;
        Bloom = options.Bloom;
        TextureQuality = options.TextureQuality;
        WorldDetail = options.WorldDetail;
        VSync = options.VSync;
        FPSCounter = options.FPSCounter;
    }
}

[Serializable]
public class DisplayOptionsInfo
{
    public DisplayOptions.Preset LastUsedPreset;
    public DisplayOptions LastDisplaySettings;

    public DisplayOptionsInfo(DisplayOptions.Preset lastPreset, DisplayOptions customizedSettings)
    {
        LastUsedPreset = lastPreset;
        // Stores the given settings object itself, so later changes to it show through here.
        LastDisplaySettings = customizedSettings;
    }
}
