/*
 * Fills a shared details panel with either the player's selected mech or a weapon. Both modes
 * write the same title, class and two description text/image pairs, tint them, and then set which
 * of the two stat sections is active. For a mech outside campaign mode, only the name and class
 * are filled and the mech stats are hidden. In campaign mode, the mech's upgradeable stats are
 * drawn as rows of pip images.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DetailsPanel : MonoBehaviour
{
    public Animator animator;
    [SerializeField]
    private GameObject mechStats;
    [SerializeField]
    private GameObject weaponStats;
    [SerializeField]
    private Text credits;
    [SerializeField]
    private Text weaponName;
    [SerializeField]
    private Text weaponClass;
    [SerializeField]
    private Text descOneTitle;
    [SerializeField]
    private Text descOneContent;
    [SerializeField]
    private Text descTwoTitle;
    [SerializeField]
    private Text descTwoContent;
    [SerializeField]
	private Image descOneImage;
    [SerializeField]
    private Image descTwoImage;

    /// <summary>
    /// Rebuilt from the mech stats section on each campaign refresh; row i shows the i-th
    /// upgradeable stat.
    /// </summary>
    private List<HorizontalLayoutGroup> statBars;

    public void SetMechStats(Player player)
    {
        Mech mech = player.SelectedMech;

        credits.text = "Credits - " + player.CurrentResources + " Cr";

        descOneTitle.text = "Special move - " + mech.mechInfo.specialMeleeName;
        descOneContent.text = mech.mechInfo.specialMeleeDescription;
        descTwoTitle.text = "Distortion tech - " + mech.mechInfo.distortionTechName;
        descTwoContent.text = mech.mechInfo.distortionTechDescription;

        Image background = mechStats.GetComponent<Image>();
        Color newColor = mech.mechInfo.uiColour;

        descTwoImage.color = newColor;
        descOneImage.color = newColor;
        weaponStats.GetComponent<Image>().color = newColor;
        background.color = newColor;

        // Outside campaign the method returns here, before any stat bar is touched, and leaves the
        // weapon section's active state as it was.
        if (GameManager.CurrentGameMode != GameMode.Campaign)
        {
            mechStats.SetActive(false);

            weaponName.text = mech.mechInfo.uiName;
            weaponClass.text = mech.mechInfo.classDescription;

            return;
        }

        weaponStats.SetActive(false);
        mechStats.SetActive(true);

        // Copied so that stats which cannot be upgraded can be removed without changing the mech's
        // own collection.
        List<Stat> stats = new List<Stat>(mech.Stats);
        statBars = new List<HorizontalLayoutGroup>(mechStats.GetComponentsInChildren<HorizontalLayoutGroup>(true));

        // Runs backwards so that RemoveAt does not shift entries that have not been checked yet.
        for (int i = (stats.Count - 1); i >= 0; i--)
        {
            if (stats[i].CanBeUpgraded == false)
            {
                stats.RemoveAt(i);
            }
        }

        // Needs at least as many HorizontalLayoutGroup rows under the mech stats section as there
        // are upgradeable stats. Rows past that count keep their current active state.
        for (int i = 0; i < stats.Count; i++)
        {
            statBars[i].gameObject.SetActive(true);

            RectTransform statBar = statBars[i].transform as RectTransform;

            // Children 1 to childCount-2 are the upgrade pips; the first and last child are
            // skipped. Pip j lights when UpgradeCount >= j, so with UpgradeCount 2 and five
            // children, pips 1 and 2 light and pip 3 does not.
            for (int j = 1; j < statBar.childCount - 1; j++)
            {
                statBar.GetChild(j).GetChild(0).GetComponent<Image>().enabled = stats[i].UpgradeCount >= j;
            }

            // Store color

            statBar.GetChild(statBar.childCount - 1).GetComponent<Image>().color = VisualManager.Instance.upgradeStoreColor;
            statBar.GetChild(statBar.childCount - 1).GetChild(0).GetComponent<Image>().color = VisualManager.Instance.upgradeStoreColor;
            // The last child marks the special upgrade: it is tinted with the store colour and its
            // inner image shows only while the special is owned.
            statBar.GetChild(statBar.childCount - 1).GetChild(0).GetComponent<Image>().enabled = stats[i].SpecialOwned;
        }
    }

    public void SetWeaponStats(Weapon weapon, bool isPrimary)
    {
        weaponStats.SetActive(true);
        mechStats.SetActive(false);

        weaponName.text = weapon.name;
        weaponClass.text = weapon.weaponClass;

        Image background = weaponStats.GetComponent<Image>();
        // Primary weapons use the global UI colour; others use the upgrade store colour.
        Color newColor = isPrimary ? VisualManager.Instance.globalUIColor : VisualManager.Instance.upgradeStoreColor;

        descTwoImage.color = newColor;
        descOneImage.color = newColor;
        background.color = newColor;

        descOneTitle.text = "Stengths and weaknesses";
        descOneContent.text = weapon.strengthWeaknessDesc;
        descTwoTitle.text = "Playstyle recommendation";
        descTwoContent.text = weapon.playStyleDesc;
    }
}
