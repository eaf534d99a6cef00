/*
 * Plays the mission-complete sequence when enabled. It shows a panel for each player slot that has
 * an in-game player and hides the rest, starts a music fade and waits half a second, reveals the
 * title and sets animator phase 1, then runs each shown panel's reward routine one after another.
 * Three seconds later the game moves to the card shop unless the campaign is finished. Disabling
 * resets the phase, stops the sequence and hides the title and icon.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;

public class CampaignMissionCompleteManager : MonoBehaviour
{
    [SerializeField]
    private CampaignMissionCompletePanel[] panels;

    [SerializeField]
    private Image icon;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Text mission;

    [SerializeField]
    private Text complete;

    private void OnDisable()
    {
        animator.SetInteger("phase", 0);
        StopAllCoroutines();
        mission.enabled = false;
        complete.enabled = false;
        icon.enabled = false;
    }

    private void OnEnable()
    {
        mission.enabled = false;
        complete.enabled = false;
        icon.enabled = false;
        StartCoroutine(MissionCompleteRoutine());
    }

    private IEnumerator MissionCompleteRoutine()
    {
        // Panels are indexed by player slot, so the panels array needs at least as many entries as
        // Players.
        for(int i = 0; i < Singleton<GameManager>.Instance.Players.Length; i++)
        {
            if(Singleton<GameManager>.Instance.Players[i] == null || Singleton<GameManager>.Instance.Players[i].InGamePlayer == null)
            {
                panels[i].gameObject.SetActive(false);
            }
            else
            {
                panels[i].gameObject.SetActive(true);
                panels[i].Setup(Singleton<GameManager>.Instance.Players[i]);
            }
        }

        Singleton<AudioManager>.Instance.FadeMusicPlaylist(0f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        
        Utility.PlaySound("ui_missioncomplete");
        complete.enabled = true;
        mission.enabled = true;
        animator.SetInteger("phase", 1);
        // The three waits add up to 1.5 seconds between phase 1 starting and the first reward
        // routine.
        yield return new WaitForSeconds(0.55f);
        yield return new WaitForSeconds(0.38f);
        yield return new WaitForSeconds(0.57f);
        for(int i = 0; i < Singleton<GameManager>.Instance.Players.Length; i++)
        {
            if(Singleton<GameManager>.Instance.Players[i] == null || Singleton<GameManager>.Instance.Players[i].InGamePlayer == null)
            {
                continue;
            }
            yield return StartCoroutine(panels[i].SetupRoutine(Singleton<GameManager>.Instance.Players[i]));
        }
        yield return new WaitForSeconds(3f);
        if(!Singleton<CampaignManager>.Instance.CurrentCampaign.IsFinished)
        {
            Singleton<GameManager>.Instance.CurrentGameState = GameState.CardShop;
        }
    }
}
