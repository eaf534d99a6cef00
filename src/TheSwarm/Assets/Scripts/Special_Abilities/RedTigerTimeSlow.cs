/*
 * Slows Time.timeScale toward a set fraction, holds it there, then eases it back to 1, driving a
 * visual effect and a low-pass audio change alongside. Activate starts TimeSlowRoutine, which uses
 * one Pulse for each easing phase. HandleGameStateChanged pauses and resumes the current pulse
 * along with the game. On game over, scene loading or a stage change, it stops the routine and
 * hands a new 0.5 Pulse to Update, which restores normal time and then calls Deactivate. The
 * static timeSlowEnabled flag stays set from Activate until Deactivate, or until destruction while
 * active.
 */
using UnityEngine;
using System.Collections;

public class RedTigerTimeSlow : MechSpecialAbility
{
	[SerializeField]
	private float duration = 10;
	[SerializeField, Range(0, 1)]
	private float timeSlowPercentace = 0.5f;
	private SpecialEffect myEffect;
	private Pulse timePulse;
	
	private bool cancelOnGameStateChange;
	private float cancelTimeScaleValue;

	/// <summary>
	/// Is this mech's ability making the bullets move slower?
	/// </summary>
	public static bool timeSlowEnabled = false;

	protected override void Start()
	{
		base.Start();
		
		// Create visual effect if we don't have one.
		if (myEffect == null)
		{
			Transform t = ((GameObject)GameObject.Instantiate(VisualManager.Instance.specialEffects[0].gameObject, myTrans.position, Quaternion.identity)).transform;
			t.parent = myTrans;
			myEffect = t.GetComponent<SpecialEffect>();
		}	
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameManager.GameStateChanged -= HandleGameStateChanged;
		// Normal time is restored only when this ability was active; an idle instance leaves
		// timeScale as it is.
		if (isActive)
		{
			Time.timeScale = 1;
			timeSlowEnabled = false;
		}
		GameObject.Destroy(myEffect.gameObject);
	}
	
	private void HandleGameStateChanged(GameState newState, GameState oldState)
	{
		if (newState == GameState.Paused && timePulse != null)
		{
			timePulse.Pause();
		}
		else if (newState == GameState.InGame && timePulse != null)
		{
			timePulse.Resume();
		}
		
		if (newState == GameState.GameOverEffect || newState == GameState.LoadingScene || newState == GameState.BetweenStages)
		{
			StopAllCoroutines();
			cancelOnGameStateChange = true;
			cancelTimeScaleValue = Time.timeScale;
			timePulse = new Pulse(0.5f, Curves.Instance.smoothTransitionCurve);
			AudioManager.ModifyLowPass(1, 1);
		}
	}

	protected override void Update()
	{
		// Update acts only after a game-state cancel. It eases timeScale from the value captured
		// at that moment back to 1, then ends the ability.
		if(!cancelOnGameStateChange) { return; }
		
		if(!timePulse.IsDone)
		{
			Time.timeScale = Mathf.Lerp(cancelTimeScaleValue, 1f, timePulse.Value);
			myEffect.State = (1 - timePulse.Value);
		}
		else
		{
			EndTimePulse();
			Deactivate();
		}
	}

	public override bool Activate()
	{
		Debug.Log("RedTigerTimeSlow.Activate");
		if (!base.Activate())
        {
            return false;
        }

        isActive = true;

		animationManager.StopSpecialMelee();
		
		myEffect.State = 0;
		
		// The ability listens for game-state changes only while active; Deactivate and OnDestroy
		// unsubscribe.
		GameManager.GameStateChanged += HandleGameStateChanged;
		StartCoroutine(TimeSlowRoutine());
		timeSlowEnabled = true;

		Utility.PlaySound("redtiger_slowtime");

		return true;
	}

	public override void Deactivate()
	{
		base.Deactivate();

		isActive = false;
		GameManager.GameStateChanged -= HandleGameStateChanged;
		myEffect.State = 0;
		Time.timeScale = 1;
		timePulse = null;
		timeSlowEnabled = false;
		cancelOnGameStateChange = false;
	}

	public override void CloneValues(SpecialAbility cloneFrom)
	{
		base.CloneValues(cloneFrom);

		// Only the tuning values are copied. On a type mismatch it logs and keeps its own values,
		// after the base copy has already run.
		RedTigerTimeSlow rtts = cloneFrom as RedTigerTimeSlow;
		if (rtts == null)
		{
			Debug.LogWarning("Cloned mech ability didn't match!");
			return;
		}
		duration = rtts.duration;
		timeSlowPercentace = rtts.timeSlowPercentace;
	}

	private void EndTimePulse()
	{
		timePulse = null;
		// The midpoint between the slow value and 1 decides the outcome. With timeSlowPercentace
		// 0.5 the cutoff is 0.75, so a timeScale of 0.8 snaps to 1 and 0.6 snaps to 0.5.
		if (Time.timeScale > Mathf.Lerp(timeSlowPercentace, 1f, 0.5f)) // if we're within half of the normal time, then end
		{
			Time.timeScale = 1;
		}
		else // player unpaused early, continue with slow mo
		{
			Time.timeScale = timeSlowPercentace;
		}
	}
	
	private IEnumerator TimeSlowRoutine()
	{
		// anticipation!
		timePulse = new Pulse(1f, Curves.Instance.grenadeDecelerationCurve);
		AudioManager.ModifyLowPass(-1, 1);
		// While the pulse is paused, the routine passes it unscaled delta time through AddTime and
		// leaves timeScale and the effect alone. Both phases use the same Lerp, so the direction
		// time moves depends only on each pulse's curve.
		while (!timePulse.IsDone)
		{
			if (timePulse.IsPaused)
			{
				timePulse.AddTime(Time.unscaledDeltaTime);
				yield return new WaitForEndOfFrame();
			}
			else
			{
				Time.timeScale = Mathf.Lerp(timeSlowPercentace, 1f, timePulse.Value);
				myEffect.State = (1 - timePulse.Value);
				yield return new WaitForEndOfFrame();
			}
		}
		
		// finalize timeScale
		EndTimePulse();
		
		// Wait to do what we do..
		yield return new WaitForSeconds(duration * Time.timeScale); // this is done to ensure effect is of length duration

		// The wait before this line counts scaled time. With duration 10 at timeScale 0.5, it
		// waits 5 scaled seconds, which is 10 real seconds.
		timePulse = new Pulse(1f, Curves.Instance.smoothTransitionCurve);
		AudioManager.ModifyLowPass(1, 1);

		while (!timePulse.IsDone)
		{
			if (timePulse.IsPaused)
			{
				timePulse.AddTime(Time.unscaledDeltaTime);
				yield return new WaitForEndOfFrame();
			}
			else
			{
				Time.timeScale = Mathf.Lerp(timeSlowPercentace, 1f, timePulse.Value);
				myEffect.State = (1 - timePulse.Value);
				yield return new WaitForEndOfFrame();
			}
		}
		
		// finalize timeScale
		EndTimePulse();
		// Deactivate also unsubscribes and sets timeScale to 1, replacing whatever EndTimePulse
		// chose.
		Deactivate();
	}
}
