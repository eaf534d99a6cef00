/*
 * Shows a seconds countdown in a Text, formatted as plain seconds, two-digit seconds, or minutes
 * and seconds, with optional prefix, suffix and line breaks. StartCountdown activates the text and
 * object and starts a coroutine that rewrites the text once a second down to zero. It plays one
 * sound on each tick and another at zero. Whether the countdown finishes or StopCountdown ends it
 * early, the text and object are left active or inactive according to the two enable flags.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Countdown : MonoBehaviour {
	public enum CounterFormat{
		s,
		ss,
		mmss
	}
	#region SERIALIZED_FIELDS
	[SerializeField] private Text countdown;
	[SerializeField] private CounterFormat format;
	[SerializeField] private bool enableAndDisableText;
	[SerializeField] private bool enableAndDisableThisGameObject;
	[SerializeField] private string prefix;
	[SerializeField] private string suffix;
	[SerializeField] private bool lineBreakAfterPrefix;
	[SerializeField] private bool lineBreakBeforeSuffix;
	[SerializeField] private string updateSoundBankName;
	[SerializeField] private string finishSoundBankName;
	#endregion
	#region EDITOR_EXPOSED_FIELDS
	#endregion
	#region PUBLIC_FIELDS
	#endregion
	#region PRIVATE_FIELDS
	private int secondsLeft;
	[SerializeField] private string divider = ":";
	#endregion
	#region PUBLIC_METHODS
	#endregion
	#region PRIVATE_METHODS
	/// <summary>
	/// Falls back to a Text on the same object when none is assigned.
	/// </summary>
	void Awake(){
		if(this.countdown == null){
			this.countdown = GetComponent<Text>();
		}
	}
	public void StartCountdown(int duration){
		this.countdown.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
		secondsLeft = duration;
		this.StartCoroutine(CountdownRoutine());
	}

	public void StopCountdown(){
		this.StopAllCoroutines();
		this.countdown.gameObject.SetActive(!this.enableAndDisableText);
		this.gameObject.SetActive(!this.enableAndDisableThisGameObject);
	}

	private IEnumerator CountdownRoutine(){
		int minutes = 0;
		int seconds = 0;
		// Runs duration+1 times, one second apart, so a duration of 3 shows 3, 2, 1 and 0.
		while(this.secondsLeft >= 0){
			switch(this.format){
			case CounterFormat.s:
				// The s format ignores both line-break flags.
				this.countdown.text = this.prefix + this.secondsLeft.ToString() + this.suffix;
				break;
			case CounterFormat.ss:
				// Single digits are zero-padded, so 7 shows as "07".
				this.countdown.text = 
					this.prefix + 
						(this.lineBreakAfterPrefix ? "\n" : string.Empty) +
						(this.secondsLeft > 9 ? string.Empty : "0") +
							this.secondsLeft.ToString() + 
						(this.lineBreakBeforeSuffix ? "\n" : string.Empty) + 
					this.suffix;
				break;
			case CounterFormat.mmss:
				// Example: 125 seconds gives 2 minutes and 5 seconds, shown as "02:05" with the
				// default divider.
				minutes = this.secondsLeft / 60;
				seconds = this.secondsLeft % 60;
				this.countdown.text = this.prefix + 
					(this.lineBreakAfterPrefix ? "\n" : string.Empty) +
					(minutes > 9 ? string.Empty : "0") + minutes.ToString() + 
					this.divider + 
					(seconds > 9 ? string.Empty : "0") +  seconds.ToString() + 
				    (this.lineBreakBeforeSuffix ? "\n" : string.Empty) +
				    this.suffix;
				break;
			}
			if(this.secondsLeft > 0){
				Utility.PlaySound(this.updateSoundBankName);
			} else {
				Utility.PlaySound(this.finishSoundBankName);
			}
			yield return new WaitForSeconds(1f);
			this.secondsLeft--;
		}
		// Reached one second after 0 is shown, and a false flag leaves that object active.
		this.countdown.gameObject.SetActive(!this.enableAndDisableText);
		this.gameObject.SetActive(!this.enableAndDisableThisGameObject);
	}
	#endregion
}
