/*
 * Holds the card catalogue and runs two card screens: the between-stage selection, where each
 * player picks one of three cards, and the card shop. CardUpgrade is one inspector-configured
 * card: AddToPlayer records or applies it to a Player, Use later attaches its behaviour component
 * to the in-game player, and AdjustedCost prices it. CardUpgradeManager numbers the catalogue in
 * Awake, draws random cards for shop slots and selection buttons, and hands each player to the
 * matching CardUpgradeSelector. It shows and hides the screens with timed coroutines that end by
 * changing GameManager's game state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

[Serializable]
public class CardUpgrade {
	/// <summary>
	/// The empty delegate lets the event be raised without a null check when nothing subscribes.
	/// </summary>
	public static event Action<CardUpgrade> CardSelected = delegate { };

	public enum UpgradeCategory {
		MechStatBoost,
		PassiveBehaviour,
		Count
	}
	public enum Rarity {
		Common,
		Rare
	}
	[SerializeField] private string name;
	[SerializeField] private UpgradeCategory category;
	[SerializeField] private Rarity rarity;
	[SerializeField] private StatBonus[] mechStatsToBoost;
	[SerializeField] private string description;
	[SerializeField] private Sprite uiGraphic;
	[SerializeField] private GameObject componentBehaviourPrefab;
	[SerializeField] private int cost;
	[SerializeField] private bool available;
	[SerializeField] private bool onlyInStore;
	private int id;

	public UpgradeCategory Category { get { return this.category; } }
	public string Name { get { return this.name; } }
	public string Description { get { return this.description; } }
	public Sprite UIGraphic { get { return this.uiGraphic; } }
	public int Cost {get { return this.cost; } }
	public bool Available {get { return this.available; } }
	public bool OnlyInStore {get {return this.onlyInStore;} }
	public bool IsRare { get { return this.rarity == Rarity.Rare; } }
	/// <summary>
	/// The first entry of mechStatsToBoost decides which stat is shown and priced, and an empty
	/// array gives MechStat.None.
	/// </summary>
	public MechStat IncreasedStat { get { return (MechStat)(mechStatsToBoost.Length == 0 ? (int)MechStat.None : (int)mechStatsToBoost[0].stat); } }
	public int Id { get { return this.id; } set { this.id = value; } }

	/// <summary>
	/// Stat cards add an upgrade to each listed stat, or a special when the card is rare, skipping
	/// None entries. Passive cards are stored by id and staged on the in-game player. A passive
	/// card the player already owns returns early without raising CardSelected.
	/// </summary>
	public void AddToPlayer(Player player){
		switch(category){
		case UpgradeCategory.MechStatBoost:
			foreach(StatBonus spb in mechStatsToBoost){
				if(spb.stat != MechStat.None) {
					if(this.IsRare){
						player.SelectedMech.Stats[(int)spb.stat].AddSpecial();
					} else {
						player.SelectedMech.Stats[(int)spb.stat].AddUpgrade();
					}
				}
			}
			break;
		case UpgradeCategory.PassiveBehaviour:
			if(player.HasCard(id)){
				return;
			}
			player.cardUpgrades.Add(id);
			player.InGamePlayer.stageCardUpgrade = this;
			break;
		}
		CardSelected(this);
	}

	/// <summary>
	/// Adds a new component of the same type as the prefab's CardUpgradeBehaviour, copies the
	/// prefab's values into it and applies it. A player that already has that component type is
	/// left as is, so a passive card takes effect only once.
	/// </summary>
	public void Use(PlayerManager player){
		if(category != UpgradeCategory.PassiveBehaviour){
			return;
		}
		CardUpgradeBehaviour prefabBehaviour = componentBehaviourPrefab.GetComponent<CardUpgradeBehaviour>();
		System.Type behaviourType = prefabBehaviour.GetType();
		if(player.gameObject.GetComponent(behaviourType) != null){
			return;
		}
		CardUpgradeBehaviour cub = player.gameObject.AddComponent(behaviourType) as CardUpgradeBehaviour;
		cub.CopyValues(prefabBehaviour);
		cub.Apply(this, player);
	}

	/// <summary>
	/// Common stat cards get dearer with each upgrade already on that stat: each upgrade adds
	/// cost/(MaxUpgradeCount-1), and the total is rounded to the nearest 50. Example with cost 200,
	/// a divisor of 10 and three upgrades: 200 + 20*3 = 260, and 260/50 = 5.2 rounds to 5, giving
	/// 250. Rare and passive cards keep their base cost.
	/// </summary>
	public int AdjustedCost(Player player){
		if(this.category != UpgradeCategory.MechStatBoost || this.IsRare){
			return cost;
		}
		float newCost = (cost + 
			(cost * (1f / (Stat.MaxUpgradeCount-1)))  
			* player.SelectedMech.Stats[(int)mechStatsToBoost[0].stat].UpgradeCount);
		newCost = Mathf.RoundToInt(newCost / 50f);
		return (int)(newCost * 50f);
	}
}

public class CardUpgradeManager : Singleton<CardUpgradeManager> {
	#region SERIALIZED_FIELDS
	[SerializeField] private Animation selectionContainer;
	[SerializeField] private GameObject shopContainer;
	[SerializeField] private CardUpgradeSelector[] selectors;
	[SerializeField] private Sprite allCardsOwnedIcon;
	#endregion

	#region EDITOR_EXPOSED_FIELDS
	[SerializeField] private List<CardUpgrade> availableCards = new List<CardUpgrade>();
	#endregion

	#region PUBLIC_FIELDS
	public Sprite AllCardsOwnedIcon {get {return this.allCardsOwnedIcon; } }
	#endregion

	#region PRIVATE_FIELDS
	#endregion
	
	#region PUBLIC_METHODS
	#endregion

	#region PRIVATE_METHODS
	/// <summary>
	/// Ids are list positions, so reordering the inspector list changes which card each stored id
	/// refers to.
	/// </summary>
	void Awake(){
		for(int i = 0; i < availableCards.Count; i++){
			availableCards[i].Id = i;
		}
	}

	void OnDisable() {
		GameManager.GameStateChanged -= HandleGameStateChanged;
	}

	void OnEnable() {
		GameManager.GameStateChanged += HandleGameStateChanged;
	}

	private void HandleGameStateChanged(GameState newState, GameState oldState){
		// Entering PreGame hides the shop, and loading a scene stops the running show and hide
		// routines.
		if(newState == GameState.PreGame){
			shopContainer.SetActive(false);
		} else if(newState == GameState.LoadingScene){
			this.StopAllCoroutines();
		}
	}

	public void ShowCardShop(bool answer){
		// Resetting the count lets each opening of the shop roll up to three rares again.
		CardShop.RareCardAmount = 0;
		shopContainer.SetActive(true);
	}
	public void HideCardShop(){
		shopContainer.SetActive(false);
		// Closing the shop moves the game to GameOver.
		Singleton<GameManager>.Instance.CurrentGameState = GameState.GameOver;
	}

	private IEnumerator HideCardShopRoutine(){
		yield return new WaitForSeconds(CardShop.CardShopDuration);
		HideCardShop();
	}

	public void ShowCardSelection(){
		StartCoroutine(ShowCardSelectionRoutine());
	}

	private IEnumerator ShowCardSelectionRoutine(){
		// In the campaign, a stage-cleared popup adds three seconds before the cards are rolled.
		if(GameManager.CurrentGameMode == GameMode.Campaign){
			yield return new WaitForSeconds(1f);
			Utility.PlaySound("announcer_stageclear");
			PopupManager.CreateTextPopup("Stage\ncleared!",Vector3.zero, Vector3.one / 15f, 2f, Color.white, Color.white / 2f, 96, PopupAnimation.PopupGrowAndFadeOut);
			yield return new WaitForSeconds(2f);
		}
		this.RollCards();
		Utility.PlaySound("announcer_upgrade");
		PopupManager.CreateTextPopup("Select upgrade!",Vector3.zero, Vector3.one / 15f, 2f, Color.white, Color.white / 2f, 96, PopupAnimation.PopupGrowAndFadeOut);
		yield return new WaitForSeconds(1f);
		// The container must be active before its show clip is played.
		this.selectionContainer.gameObject.SetActive(true);
		selectionContainer.clip = selectionContainer.GetClip("cardselection_show");
		selectionContainer.Play();
	}

	public void HideCardSelection(){
		StartCoroutine(HideCardSelectionRoutine());
	}

	private IEnumerator HideCardSelectionRoutine(){
		yield return new WaitForSeconds(0.5f);
		Utility.PlaySound("ui_message_off");
		selectionContainer.clip = selectionContainer.GetClip("cardselection_hide");
		selectionContainer.Play();
		// Waiting out the hide clip lets the panel animate away before it is switched off. Setting
		// PreGame also hides the shop through HandleGameStateChanged.
		yield return new WaitForSeconds(selectionContainer.clip.length);
		Singleton<GameManager>.Instance.CurrentGameState = GameState.PreGame;
		selectionContainer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Pairs Players[i] with selectors[i] and ignores empty or not-in-game slots, so it returns
	/// true when there are no active players.
	/// </summary>
	public bool AllPlayersHaveSelectedCards{
		get {
			for(int i = 0; i < Singleton<GameManager>.Instance.Players.Length; i++){
				if(Singleton<GameManager>.Instance.Players[i] == null || Singleton<GameManager>.Instance.Players[i].InGamePlayer == null){
					continue;
				}
				if(!selectors[i].CardSelected){
					return false;
				}
			}
			return true;
		}
	}

	public void RollCards(){
		for(int i = 0; i < this.selectors.Length; i++){
			if(this.selectors[i] == null){
				continue;
			}
			// A null player still gets Setup, which shows that panel as offline.
			this.selectors[i].Setup(Singleton<GameManager>.Instance.Players[i]);
		}
	}

	public CardUpgrade GetCardUpgrade(int cardId){
		// Returns null when no card has that id or the matching card is not Available.
		return availableCards.Find(x => (x.Id == cardId && x.Available));
	}

	public CardUpgrade GetRandomCommonCardUpgrade(){
		List<CardUpgrade> validCards = new List<CardUpgrade>(availableCards);
		// Removing from the end keeps earlier indices valid while the list shrinks. Store-only
		// cards stay in the pool, and a card drops out only when every campaign player owns it.
		for(int i = validCards.Count-1; i >= 0; i--){
			if(!validCards[i].Available || validCards[i].IsRare || AllPlayersOwnCard(validCards[i])){ 
				validCards.RemoveAt(i);
			}
		}
		// Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
		// drawn.
		CardUpgrade newCard = validCards[UnityEngine.Random.Range(0, validCards.Count)];
		return newCard;
	}
	
	public CardUpgrade GetRandomRareCardUpgrade(){
		List<CardUpgrade> validCards = new List<CardUpgrade>(availableCards);
		for(int i = validCards.Count-1; i >= 0; i--){
			if(!validCards[i].Available || !validCards[i].IsRare || AllPlayersOwnCard(validCards[i])){ 
				validCards.RemoveAt(i);
			}
		}
		CardUpgrade newCard = validCards[UnityEngine.Random.Range(0, validCards.Count)];
		return newCard;
	}

	public CardUpgrade GetRandomCommonCardUpgrade(Player player){
		List<CardUpgrade> validCards = new List<CardUpgrade>();
		// Excludes cards this player owns, store-only and rare cards, and stat cards whose stat is
		// maxed. No match returns null, which the button shows as the all-cards-owned icon.
		validCards = availableCards.FindAll(x => (
			!player.cardUpgrades.Contains(x.Id) &&
			x.Available &&
			!x.OnlyInStore && 
			!x.IsRare &&
			(x.IncreasedStat == MechStat.None || !player.SelectedMech.Stats[(int)x.IncreasedStat].IsMaxedOut)));
		if(validCards.Count == 0){
			return null;
		}
	CardUpgrade newCard = validCards[UnityEngine.Random.Range(0, validCards.Count)];
		return newCard;
	}

	/// <summary>
	/// Returns true for a campaign with no player infos.
	/// </summary>
	private bool AllPlayersOwnCard(CardUpgrade card){
		foreach(Campaign.PlayerCampaignInfo player in Singleton<CampaignManager>.Instance.CurrentCampaign.PlayerInfo){
			if(!player.HasCard(card.Id)){
				return false;
			}
		}
		return true;
	}
	#endregion
}
