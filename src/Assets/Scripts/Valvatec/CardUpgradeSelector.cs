/*
 * Runs one player's panel on the card selection screen. Setup, called by
 * CardUpgradeManager.RollCards, binds the player, locks input and rolls a card onto each button,
 * or shows the panel as offline when no in-game player is present. Enabling the panel counts the
 * player's score up and unlocks input once the counter ends. Update then moves a cursor over three
 * buttons and applies the chosen card once, and CardSelected tells the manager this player is
 * done.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CardUpgradeSelector : MonoBehaviour {
	#region SERIALIZED_FIELDS
	[SerializeField] private Image mechPortrait;
	[SerializeField] private Text selectedCardDescription;
	[SerializeField] private Text playerNameField;
	[SerializeField] private Text playerNicknameField;
	[SerializeField] private Text playerScoreField;
	[SerializeField] private Image statIcon;
	[SerializeField] private Image[] statIndicators;
	[SerializeField] private Image specialIndicator;
	#endregion

	#region EDITOR_EXPOSED_FIELDS
	[SerializeField] private List<CardUpgradeButton> buttons = new List<CardUpgradeButton>();
	#endregion

	#region PUBLIC_FIELDS
	public bool CardSelected { get { return cardSelected; } }
	#endregion

	#region PRIVATE_FIELDS
	private int selectedIndex = 0;
	private bool lockSelection;
	private bool cardSelected;
	private Player myPlayer;
	#endregion	

	#region PUBLIC_METHODS
	#endregion
	
	#region PRIVATE_METHODS
	void OnDisable() {
		this.StopAllCoroutines();	
	}
	
	void OnEnable (){
		// myPlayer stays null until Setup runs, so a panel enabled without a player is drawn grey
		// as offline.
		bool offline = (myPlayer == null);
		if(!offline){
			UpdateStatsAndDescriptions();
			int score;
			if(GameManager.CurrentGameMode == GameMode.Campaign){
				// In the campaign the score shown is for the stage just finished, one before
				// CurrentStageIndex.
				score = Singleton<ScoreManager>.Instance.GetIndividualStageScore(myPlayer.PlayerIndex, Singleton<CampaignManager>.Instance.CurrentCampaign.CurrentStageIndex-1);
			} else {
				score = Singleton<ScoreManager>.Instance.GetIndividualScore(myPlayer.PlayerIndex);
			}
			// The final delegate clears lockSelection, so input opens only after the score counter
			// has finished.
			StartCoroutine(Utility.TextCounter(this.playerScoreField, score, 0, 1f, 0f, "Stage score\n", string.Empty, "exp_ding", delegate {lockSelection = false; }));
		}
		Image topLevelImage = GetComponentInChildren<Image>();
		Image headerImage = topLevelImage.transform.GetChild(0).GetComponent<Image>();
		// A live panel uses the mech colour at 30% brightness with 0.8 alpha.
		headerImage.color = topLevelImage.color = offline ? new Color(0.25f, 0.25f, 0.25f, 0.7f) :
			new Color(myPlayer.SelectedMech.mechInfo.uiColour.r * 0.3f, myPlayer.SelectedMech.mechInfo.uiColour.g * 0.3f, myPlayer.SelectedMech.mechInfo.uiColour.b * 0.3f, 0.8f);
	}
	
	public void Setup(Player player){
		lockSelection = true;
		myPlayer = player;
		bool setEmptyValues = (myPlayer == null || myPlayer.InGamePlayer == null);
		foreach(CardUpgradeButton button in buttons){
			button.gameObject.SetActive(!setEmptyValues);
		}
		statIcon.transform.parent.gameObject.SetActive(!setEmptyValues);
		if(setEmptyValues){
			this.playerNameField.text = "Offline";
			this.playerScoreField.text = string.Empty;
			this.selectedCardDescription.text = string.Empty;
			this.mechPortrait.sprite = null;
			this.mechPortrait.color = Color.clear;
		} else {
			RollCards();
			this.playerNameField.text = myPlayer.SelectedMech.mechInfo.uiName;
			this.mechPortrait.color = Color.white;
			this.mechPortrait.sprite = myPlayer.SelectedMech.mechInfo.uiGraphic;
		}
	}

	private void RollCards(){
		foreach(CardUpgradeButton button in buttons){
			button.RollCard(myPlayer);
			// Rerolls up to 20 more times while another button holds a card with the same id, so a
			// duplicate can remain after that. A null card ends the rerolls.
			for(int i = 0; i < 20 && button.Card != null && buttons.Exists(b => (b != button && b.Card != null && b.Card.Id == button.Card.Id)); i++){
				button.RollCard(myPlayer);
			}
			button.RemoveHighlight();
		}
		cardSelected = false;
		selectedIndex = 0;
	}

	void Update () {
		// Input waits until the score counter unlocks the panel and stops for good once a card is
		// chosen.
		if(lockSelection || cardSelected || myPlayer == null || myPlayer.PlayerInputSettings.Controller == null){
			return;
		}
		// The cursor index stays between 0 and 2, matching three buttons.
		if(myPlayer.PlayerInputSettings.Controller.Direction.Right.WasPressed && selectedIndex < 2){
			buttons[selectedIndex].RemoveHighlight();
			selectedIndex++;
			UpdateStatsAndDescriptions();
		}
		if(myPlayer.PlayerInputSettings.Controller.Direction.Left.WasPressed && selectedIndex > 0){
			buttons[selectedIndex].RemoveHighlight();
			selectedIndex--;
			UpdateStatsAndDescriptions();
		}
		if(myPlayer.PlayerInputSettings.Controller.Action1.WasPressed){
			cardSelected = true;
			buttons[selectedIndex].Select(myPlayer);
			// Passing false skips the next-slot preview. Because Select has already applied the
			// card, the indicators read the updated stats.
			UpdateStatsAndDescriptions(false);
		}
	}

	private void UpdateStatsAndDescriptions(bool showWhatIsToBe = true){
		buttons[selectedIndex].Highlight();
		// True when the highlighted button has no card, in which case the description says
		// everything is maxed and the stat view is hidden.
		bool cardIsVisible = (buttons[selectedIndex].Card == null);
		this.selectedCardDescription.text = cardIsVisible ? "Everything at MAX!" : buttons[selectedIndex].Card.Description;
		this.statIcon.transform.parent.gameObject.SetActive(!cardIsVisible);
		if(cardIsVisible){
			return;
		}
		this.statIcon.sprite = buttons[selectedIndex].Card.UIGraphic;
		int stat = myPlayer.SelectedMech.Stats[(int)buttons[selectedIndex].Card.IncreasedStat].UpgradeCount;
		// Example: with three upgrades, indicators 0 to 2 are lit and the frame at index 3 turns
		// full white to preview the next upgrade, while the other frames stay half white. The loop
		// expects ten indicators.
		for(int i = 0; i < 10; i++){
			statIndicators[i].enabled = (i < stat);
			statIndicators[i].transform.parent.GetComponent<Image>().color = ( i == stat && showWhatIsToBe) ? Color.white : Color.white / 2f; 
		}
		specialIndicator.enabled = myPlayer.SelectedMech.Stats[(int)buttons[selectedIndex].Card.IncreasedStat].SpecialOwned;
	}
	#endregion	
}
