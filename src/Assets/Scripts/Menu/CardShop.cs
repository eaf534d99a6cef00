/*
 * Runs the between-mission card shop with one cursor per player slot. On enable it builds a
 * CardSelectionControl for each player with a controller and blanks the slot, stat box and
 * indicator of the others. Each frame every unready control can move its cursor between
 * neighbouring selectors, buy the card under it or pay ResetCost to reset the shop, and mark
 * itself ready; once all are ready the shop is hidden. CardSelectionControl holds a player's
 * current selector, toggling selectors as the cursor moves and sliding a mech-coloured indicator
 * after it.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class CardShop : MonoBehaviour
{
	[SerializeField]
	private Countdown countdown;

	[SerializeField]
	private PlayerStatBox[] playerStatBoxes;

	[SerializeField]
	private Image[] positionIndicators;

	[SerializeField]
	private CardShopSelector[] startingSlots;

	private List<CardSelectionControl> controllers = new List<CardSelectionControl>();

	[SerializeField]
	private int cardShopDuration = 234;

	public static int RareCardAmount;

	public static int CardShopDuration;
	
	
	[SerializeField]
	private int resetCost = 1000;
	
	public static int ResetCost;

	public static event Action CardShopReset = delegate() { };

	private void Awake()
	{
		List<CardShopSelector> selectors = new List<CardShopSelector>();
		GetComponentsInChildren(true, selectors);
		CardShopDuration = cardShopDuration;
		ResetCost = resetCost;
	}

	private void OnEnable()
	{
		controllers.Clear();
		for(int i = 0; i < Singleton<GameManager>.Instance.Players.Length; i++)
		{
			Player player = Singleton<GameManager>.Instance.Players[i];
			if(player != null && player.PlayerInputSettings.Controller != null)
			{
				controllers.Add(new CardSelectionControl(player, startingSlots[i], playerStatBoxes[i], positionIndicators[i]));

				playerStatBoxes[i].Setup(player, null);
			}
			else
			{
				startingSlots[i].Toggle(null);
				startingSlots[i].Toggle(null);
				playerStatBoxes[i].Setup(null, null);
				positionIndicators[i].enabled = false;
			}
		}
	}

	private void Update()
	{
		foreach(CardSelectionControl control in controllers)
		{
			TryToMove(control);
			TryToBuy(control);
			if(!control.IsReady && control.player.PlayerInputSettings.Controller.Action2.WasPressed)
			{
				control.SetReady();
				// Returning right after hiding means no further control is processed that frame.
				if(AreAllPlayersReady())
				{	
					Singleton<CardUpgradeManager>.Instance.HideCardShop();
					return;
				}
			}
		}
	}

	private void TryToMove(CardSelectionControl control)
	{
		if(control.IsReady)
		{
			return;
		}
		if(control.player.PlayerInputSettings.Controller.Direction.Up.WasPressed)
		{
			control.Move(CardShopDirection.Up);
		}
		else if(control.player.PlayerInputSettings.Controller.Direction.Down.WasPressed)
		{
			control.Move(CardShopDirection.Down);
		}
		else if(control.player.PlayerInputSettings.Controller.Direction.Left.WasPressed)
		{
			control.Move(CardShopDirection.Left);
		}
		else if(control.player.PlayerInputSettings.Controller.Direction.Right.WasPressed)
		{
			control.Move(CardShopDirection.Right);
		}
	}

	private void TryToBuy(CardSelectionControl control)
	{
		if(control.IsReady || !control.player.PlayerInputSettings.Controller.Action1.WasPressed)
		{
			return;
		}
		if(control.selector.IsSold)
		{
			Utility.PlaySound("ui_deny2");
			return;
		}
		// A reset slot with too few credits falls through to TryToBuyCard with that slot's card.
		if(control.selector.IsResetSlot && control.player.CurrentResources >= ResetCost)
		{
			// Only the buyer pays; their stat box is refreshed, RareCardAmount is zeroed and
			// CardShopReset is raised for its listeners.
			control.player.CurrentResources -= ResetCost;
			playerStatBoxes[control.player.PlayerIndex].Setup(control.player, null);
			RareCardAmount = 0;
			CardShopReset();
		}
		else if(control.player.TryToBuyCard(control.selector.Card))
		{
			control.Buy();
		}
		else
		{
			Utility.PlaySound("ui_deny2");
		}
	}

	private bool AreAllPlayersReady()
	{
		// An empty list counts as all ready, but Update only calls this from inside its loop over
		// controls.
		foreach(CardSelectionControl control in controllers)
		{
			if(!control.IsReady)
			{
				return false;
			}
		}
		return true;
	}
}

public class CardSelectionControl
{
	public Player player;

	public CardShopSelector selector;

	public PlayerStatBox statBox;

	private Vector3 originPosition;

	private Image positionIndicator;

	private bool isReady;

	public bool IsReady
	{
		get
		{
			return isReady;
		}
	}

	public CardSelectionControl(Player player, CardShopSelector selector, PlayerStatBox statBox, Image positionIndicator)
	{
		this.player = player;
		this.selector = selector;
		// The starting slot's position, where SetReady sends the indicator back.
		originPosition = selector.transform.position;
		this.statBox = statBox;
		this.positionIndicator = positionIndicator;
		this.positionIndicator.transform.position = selector.transform.position;
		this.positionIndicator.enabled = true;
		this.positionIndicator.color = this.player.SelectedMech.mechInfo.uiColour;
		this.selector.Toggle(null);
	}

	public void SetReady()
	{
		isReady = true;
		Utility.PlaySound("ui_select_character2");
		iTween.MoveTo(positionIndicator.gameObject, originPosition, 0.25f);
		selector.Toggle(null);
		// Safe to clear because TryToMove and TryToBuy return early for a ready control before
		// touching the selector.
		selector = null;
	}

	public void Move(CardShopDirection direction)
	{
		if(direction == CardShopDirection.None)
		{
			return;
		}
		// The beep plays even when there is no neighbour and the cursor stays put.
		Utility.PlaySound("ui_beep4");
		Selectable target = null;
		CardShopSelector nextSelector = null;
		switch(direction)
		{
			case CardShopDirection.Up:
				target = selector.MySelectable.FindSelectableOnUp();
				break;
			case CardShopDirection.Down:
				target = selector.MySelectable.FindSelectableOnDown();
				break;
			case CardShopDirection.Left:
				target = selector.MySelectable.FindSelectableOnLeft();
				break;
			case CardShopDirection.Right:
				target = selector.MySelectable.FindSelectableOnRight();
				break;
		}
		if(target == null)
		{
			return;
		}
		nextSelector = target.GetComponent<CardShopSelector>();
		// The cursor can't return to a starting slot, and selectors already marked IsSelected are
		// skipped.
		if(nextSelector.IsStartingSlot)
		{
			return;
		}
		if(target != null && !nextSelector.IsSelected)
		{
			// The old selector is toggled off before the new one is toggled on with this control,
			// then the name and cost label and the stat box preview the card.
			selector.Toggle(null);
			selector = nextSelector;
			selector.Toggle(this);

			selector.SetNameCostLabel(player);
			statBox.Setup(player, selector.Card);
			iTween.MoveTo(positionIndicator.gameObject, target.transform.position, 0.25f);
		}
	}

	public void Buy()
	{
		selector.SetAsBought();
		statBox.Setup(player, null);
		Utility.PlaySound("ui_buyweapon2");
	}
}
