/*
 * Shows one player's mission results. Setup clears the text fields and fills in the mech's icon,
 * upper-case name and a half-strength tint for background and border. SetupRoutine then plays the
 * mech's announcer sound, shows the mission reward, counts up the performance bonus, adds reward
 * plus bonus to the player's current and total resources, and finally reveals a random nickname in
 * quotes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CampaignMissionCompletePanel : MonoBehaviour
{
    [SerializeField]
    private Image mechIcon;

    [SerializeField]
    private Text mechName;

    [SerializeField]
    private Text missionReward;

    [SerializeField]
    private Text performanceBonus;

    [SerializeField]
    private Text nickName;

    [SerializeField]
    private Image bg;

    [SerializeField]
    private Image border;

    private static string[] nickNames = new string[]
    {
        "sniper", "medic", "tank", "enforcer", "ace", "bulldozer", "muppet", "useless", "gundam", "chuckles",
        "master of mola", "destroyer", "cute robert", "protector", "Type-Z", "skipper", "El Fantastico", "cadet", "madman", "banzai",
        "kamikaze", "terminator", "evil slayer", "hot dog", "your maker", "chip", "MOLA?", "Simply The Best", "kappa", "penetrator",
        "apollo", "eraser", "tsugumori", "ACE BUSTER", "LOST BOY", "THE CHOSEN ONE", "FAMILY MAN", "BALLBREAKER", "GROOVE MASTER", "HUNTER",
        "BEST WARRIOR", "HEADMISTRESS", "GUARDIAN", "ONE HIT WONDER", "KID", "CHEDDAR KING", "RIDDLER", "POWER MAN", "SLICER", "BOSS BURSTER",
        "GALAXY STRIKER", "TECHNOLOGIST", "PERSONAL TRAINER", "LEAD DANCER", "SCREAMER GHOST", "COMBO BREAKER", "GOOD FOR COOKING", "SPECTRE", "NAVIGATOR", "LOWRIDER",
        "BEAM BLASTER", "TURTLE SOLDIER", "BAD PIGGY", "FROSTY MAC", "BANZAI CUCKOO", "DISCO HORSE", "WHEEL DEALER", "CHUNKY FRESH", "CHICKEN FIGHTER"
    };

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
    }

    public void Setup(Player player)
    {
        nickName.text = performanceBonus.text = string.Empty;
        missionReward.text = string.Empty;
        mechIcon.sprite = player.SelectedMech.mechInfo.uiGraphic;
        mechName.text = player.SelectedMech.mechInfo.uiName.ToUpper();
        // Dividing a Color by 2 halves every channel, alpha included: (1, 0.4, 0, 1) becomes (0.5,
        // 0.2, 0, 0.5).
        bg.color = border.color = player.SelectedMech.mechInfo.uiColour / 2f;
    }

    public IEnumerator SetupRoutine(Player player)
    {
        Utility.PlaySound(player.SelectedMech.mechInfo.announcerSoundBank);
        yield return new WaitForSeconds(1f);
        missionReward.text = Singleton<CampaignManager>.Instance.PreviousLevel.missionReward + " Cr";
        // The bonus is the individual score divided by 10 with integer division, so a score of
        // 1234 shows 123.
        yield return StartCoroutine(Utility.TextCounter(performanceBonus, Singleton<ScoreManager>.Instance.GetIndividualScore(player.PlayerIndex) / 10, 0, 1.5f, 0f, string.Empty, " Cr", "exp_ding", null));
        // Recomputed here from the same inputs; a reward of 500 with a score of 1234 adds 623
        // credits.
        int credits = Singleton<CampaignManager>.Instance.PreviousLevel.missionReward + Singleton<ScoreManager>.Instance.GetIndividualScore(player.PlayerIndex) / 10;
        player.CurrentResources += credits;
        player.TotalResources += credits;
        yield return new WaitForSeconds(1f);
        Utility.PlaySound("ui_rankgained");
        nickName.gameObject.SetActive(true);
        // The int overload of Random.Range excludes its upper bound, so every index from 0 to
        // Length - 1 can be picked.
        nickName.text = "\"" + nickNames[Random.Range(0, nickNames.Length)].ToLower() + "\"";
    }
}
