/*
 * Fills a player's status panel in the card shop with the mech name, credits, a message about the
 * highlighted card and one row per upgradeable mech stat. Setup is the entry point. For a missing
 * player it shows an offline state and hides every stat row. Otherwise it fills the texts and
 * calls SetMechStats, which uses HighlightCardStatRow to dim rows the card does not affect. Stat
 * rows are found by child position, so the child order in statsContainer is the layout the code
 * relies on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerStatBox : MonoBehaviour
{
    [SerializeField] private Image scanlines;
    [SerializeField] private Text playerName;
    [SerializeField] private Text playerBalance;
    [SerializeField] private Text selectedCardName;
    [SerializeField] private Text selectedCardDesc;
    [SerializeField] private RectTransform statsContainer;

    private void OnDisable()
    {
    }

    private void OnEnable()
    {
    }

    public void Setup(Player player, CardUpgrade selectedCard = null)
    {
        // The balance and card texts only apply to a connected player, so all three are hidden
        // when player is null.
        playerBalance.gameObject.SetActive(player != null);
        selectedCardName.gameObject.SetActive(player != null);
        selectedCardDesc.gameObject.SetActive(player != null);

        if (player == null)
        {
            // player has been disconnected
            playerName.text = "Offline";
            // Dividing a Color divides all four channels, so grey (0.5, 0.5, 0.5, 1) becomes
            // (0.25, 0.25, 0.25, 0.5), a darker half-transparent tint.
            scanlines.color = Color.grey / 2.0f;

            // disable the stats
            for (int i = 0; i < statsContainer.childCount; i++)
            {
                statsContainer.GetChild(i).gameObject.SetActive(false);
            }
            return;
        }

        playerName.text = player.SelectedMech.mechInfo.uiName;
        playerBalance.text = player.CurrentResources + " Cr";
        scanlines.color = player.SelectedMech.mechInfo.uiColour / 2.0f;
        if (selectedCard != null)
        {
            selectedCardName.text = selectedCard.Name;
            // Ownership is checked before cost, so an owned card says so even when it is also
            // unaffordable. A cost equal to the balance counts as affordable because the test is
            // strictly greater.
            if (player.HasCard(selectedCard.Id))
            {
                selectedCardDesc.text = "Already owened!";
            }
            else if (selectedCard.Cost > player.CurrentResources)
            {
                selectedCardDesc.text = "Not enough credits!";
            }
            else
            {
                selectedCardDesc.text = selectedCard.Description;
            }
        }
        else
        {
            selectedCardName.text = string.Empty;
            selectedCardDesc.text = string.Empty;
        }
        SetMechStats(player, selectedCard);
    }

    private void HandleMovedToSelector(CardShopSelector movedTo)
    {
    }

    private void SetMechStats(Player player, CardUpgrade card)
    {
        // only get the mech stats that are targetable
        List<Stat> activeStats = new List<Stat>(player.SelectedMech.Stats);

        // Walking backward lets RemoveAt run without skipping the element that slides into the
        // removed slot.
        for (int i = activeStats.Count - 1; i >= 0; i--)
        {
            if (!activeStats[i].CanBeUpgraded)
            {
                activeStats.RemoveAt(i);
            }
        }

        // Row i shows the i-th upgradeable stat, so the container needs at least that many
        // children; rows past that count keep whatever state they had.
        for (int i = 0; i < activeStats.Count; i++)
        {
            statsContainer.GetChild(i).GetComponent<CanvasGroup>().alpha = HighlightCardStatRow(card, activeStats[i].MechStat) ? 1.0f : 0.3f;
            statsContainer.GetChild(i).gameObject.SetActive(true);
            RectTransform currentStatRow = statsContainer.GetChild(i) as RectTransform;

            // Children 1 to childCount-2 are upgrade pips and the last child is the special slot.
            // With 5 children and UpgradeCount 2, pips 1 and 2 light up and pip 3 stays dark.
            for (int k = 1; k < currentStatRow.childCount - 1; k++)
            {
                currentStatRow.GetChild(k).GetChild(0).GetComponent<Image>().enabled = (activeStats[i].UpgradeCount >= k);
            }

            currentStatRow.GetChild(currentStatRow.childCount - 1).GetComponent<Image>().color = Singleton<VisualManager>.Instance.upgradeStoreColor;
            currentStatRow.GetChild(currentStatRow.childCount - 1).GetChild(0).GetComponent<Image>().color = Singleton<VisualManager>.Instance.upgradeStoreColor;
            currentStatRow.GetChild(currentStatRow.childCount - 1).GetChild(0).GetComponent<Image>().enabled = activeStats[i].SpecialOwned;
        }
    }

    private bool HighlightCardStatRow(CardUpgrade card, MechStat stat)
    {
        // A stat-boost card highlights only its own stat's row and a passive-behaviour card
        // highlights every row; with no card, every row is dimmed to 0.3 alpha.
        return card != null && ((card.Category == CardUpgrade.UpgradeCategory.MechStatBoost && card.IncreasedStat == stat) || card.Category == CardUpgrade.UpgradeCategory.PassiveBehaviour);
    }
}
