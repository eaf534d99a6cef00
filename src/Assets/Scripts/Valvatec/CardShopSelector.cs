/*
 * Drives one slot of the card shop grid. Inspector flags make it one of three kinds: a normal slot
 * that rolls a card to sell, a reset slot that shows the shop's reset cost, or a starting slot
 * that shows its player's mech artwork. Each enable and each CardShop.CardShopReset event rolls
 * the slot again. The shared static CardShop.RareCardAmount limits rare cards across all slots.
 * Outside selection code calls Toggle, SetNameCostLabel and SetAsBought, while Show and Hide
 * repaint the slot from its sold state, the card's rarity and the player's resources.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardShopSelector : MonoBehaviour {
	#region SERIALIZED_FIELDS
	[SerializeField] private bool isStartingSlot = false;
	[SerializeField] private bool isResetSlot = false;
	[SerializeField] private Text soldText;
	[SerializeField] private Text nameText;
	[SerializeField] private Image background;
	[SerializeField] private Image icon;
	[SerializeField] private Selectable mySelectable;
	[SerializeField] private int myPlayerIndex = -1;
	#endregion

	#region EDITOR_EXPOSED_FIELDS
	#endregion

	#region PUBLIC_FIELDS
	public bool IsStartingSlot { get {return this.isStartingSlot;} }
	public bool IsResetSlot { get {return this.isResetSlot;} }
	public bool IsSold { get { return this.isSold; } }
	public Selectable MySelectable { get { return this.mySelectable; } }
	public bool IsSelected { get { return this.isSelected; } }
	public CardUpgrade Card { get { return this.card;} }
	public int PlayerIndex { get {return this.myPlayerIndex;}}
	#endregion

	#region PRIVATE_FIELDS
	private bool isSelected = false;
	private bool isSold = false;
	private CardUpgrade card;
	#endregion
	
	#region PUBLIC_METHODS
	#endregion

	#region PRIVATE_METHODS
	void OnDisable() {
		CardShop.CardShopReset -= HandleCardShopReset;
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps a disabled slot from rerolling when
	/// the shop resets.
	/// </summary>
	void OnEnable(){ 
		CardShop.CardShopReset += HandleCardShopReset;
		RollCard();
		// Setting isSelected to true first makes Toggle flip it to false and call Hide, so every
		// non-starting slot starts unselected, unsold and drawn in its idle colours.
		if(!this.isStartingSlot){
			this.isSold = false;
			this.isSelected = true;
			this.Toggle();
		}
		this.soldText.gameObject.SetActive(isSold);
	}

	private void HandleCardShopReset(){
		RollCard();
	}

	private void RollCard(){
		if(!this.isStartingSlot && !this.isResetSlot){
			// Rare odds fall as rares appear: 20% with none yet, 10% after one, about 6.7% after
			// two, and none once three are out until ShowCardShop resets the count.
			if(CardShop.RareCardAmount < 3 && Random.value < 0.2f / (CardShop.RareCardAmount+1)){
				this.card = Singleton<CardUpgradeManager>.Instance.GetRandomRareCardUpgrade();
				CardShop.RareCardAmount++;
			} else {
				this.card = Singleton<CardUpgradeManager>.Instance.GetRandomCommonCardUpgrade();
			}
			this.icon.sprite = this.card.UIGraphic;
			// Rare cards tint both icon and background with the store colour, while common ones
			// stay white.
			this.background.color = this.icon.color = 
				(this.card.IsRare ? Singleton<VisualManager>.Instance.upgradeStoreColor : Color.white);
		} else if(this.isResetSlot){
			this.icon.enabled = false;
			this.nameText.text = "Reset shop\n\n" +
				CardShop.ResetCost;
		} else {
			// A negative player index or an empty player slot hides the background image.
			if(myPlayerIndex >= 0 && Singleton<GameManager>.Instance.Players[myPlayerIndex] != null){
				this.background.enabled = true;
				this.background.sprite = Singleton<GameManager>.Instance.Players[myPlayerIndex].SelectedMech.mechInfo.uiGraphic;
			} else {
				this.background.enabled = false;
			}
			this.icon.enabled = false;
			this.card = null;
		}
	}
	
	private void Update(){
	}

	public void Toggle(CardSelectionControl control = null){
		this.isSelected = !this.isSelected;
		if(this.isSelected){
			this.Show(control);
		} else {
			this.Hide();
		}
	}

	public void SetAsBought(){
		this.isSold = true;
		this.soldText.gameObject.SetActive(this.isSold);
		this.Hide();
	}

	private void Show(CardSelectionControl control = null){
		if(isStartingSlot){
			return;
		}
		// The slot is dimmed when it is sold or when the choosing player cannot afford the card's
		// adjusted cost. Color / 2f also halves alpha, so the slot turns half transparent too.
		if(this.isSold || (control != null && card !=null && control.player.CurrentResources < card.AdjustedCost(control.player))){
			this.background.color = card != null && card.IsRare ? Singleton<VisualManager>.Instance.upgradeStoreColor / 2f : Color.white / 2f;
		} else {
			this.background.color = card != null && card.IsRare ? Singleton<VisualManager>.Instance.upgradeStoreColor : control.player.SelectedMech.mechInfo.uiColour;
		}
		if(!isStartingSlot){
			this.icon.enabled = false;
			// While selected, the name and cost label replaces the icon, except on a sold normal
			// slot. The reset slot always shows its label.
			this.nameText.gameObject.SetActive(!this.isSold || this.isResetSlot);
		}
	}

	private void Hide(){
		if(isSold){
			this.background.color = card != null && card.IsRare ? Singleton<VisualManager>.Instance.upgradeStoreColor/2f : Color.white / 2f;
		} else {
			this.background.color = card != null && card.IsRare ? Singleton<VisualManager>.Instance.upgradeStoreColor : Color.white;
		}
		// Starting and reset slots keep their icon hidden, and the reset slot keeps its label
		// visible.
		if(!isStartingSlot && !isResetSlot){
			this.icon.enabled = !isSold;
			this.nameText.gameObject.SetActive(false);
		}
	}

	public void SetNameCostLabel(Player player){
		if(isResetSlot || isStartingSlot){
			return;
		}
		int cost = card.AdjustedCost(player);
		this.nameText.text = card.Name + "\n\n" + cost;
		// Example: with 300 resources and an adjusted cost of 350, the label is drawn in half
		// white.
		this.nameText.color = player.CurrentResources >= cost ? Color.white : Color.white / 2f; 
	}
	#endregion
}
