/*
 * One button on a player's card selection panel. RollCard draws a common card the player can still
 * take and stores the mech's UI colour. Highlight and RemoveHighlight show or clear the cursor,
 * and Select applies the card to the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardUpgradeButton : MonoBehaviour {
	#region SERIALIZED_FIELDS
	[SerializeField] private Image background;
	[SerializeField] private Image icon;
	[SerializeField] private Image selector;
	#endregion

	#region EDITOR_EXPOSED_FIELDS
	#endregion

	#region PUBLIC_FIELDS
	public CardUpgrade Card { get { return this.card; } }
	#endregion

	#region PRIVATE_FIELDS
	private Color uiColor;
	private CardUpgrade card;
	#endregion
	
	#region PUBLIC_METHODS
	#endregion

	#region PRIVATE_METHODS
	void OnDisable () {
	
	}

	void OnEnable () {
	
	}
	
	public void Highlight(){
		this.selector.color = Color.white;
		this.background.color = this.uiColor;
		Utility.PlaySound("ui_beep4");
	}
	public void RemoveHighlight(){
		this.selector.color = Color.clear;
		this.background.color = Color.white;
	}

	/// <summary>
	/// A button without a card, which shows the all-cards-owned icon, asks GameManager to close the
	/// selection instead.
	/// </summary>
	public void Select(Player player){
		if(this.card == null){
			Singleton<GameManager>.Instance.TryToCloseCardSelection();
			return;
		}
		this.selector.color = Color.clear;
		this.background.color = this.icon.color = this.uiColor;
		this.card.AddToPlayer(player);
		Utility.PlaySound("ui_equipweapon2");
	}

	public void RollCard(Player player){
		// Highlight and Select paint with this colour, so RollCard must run before either of them.
		this.uiColor = player.SelectedMech.mechInfo.uiColour;
		this.card = Singleton<CardUpgradeManager>.Instance.GetRandomCommonCardUpgrade(player);
		this.icon.sprite = this.card != null ? this.card.UIGraphic : Singleton<CardUpgradeManager>.Instance.AllCardsOwnedIcon;
		this.icon.color = Color.white;
	}
	#endregion
}
