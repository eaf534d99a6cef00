/*
 * Plays the selection sound on entering this state and, on leaving it, shows this player's gun,
 * turns the loadout camera toward the primary weapon and clears the showingSelectionAnim flag.
 * Both steps do nothing unless the loadout menu is open.
 */
using UnityEngine;

public class MechSelectedState : StateMachineBehaviour
{
    public string selectionSoundGroupName = "announcer_";

    private LoadoutPlayerController controller;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		if (Singleton<NewMenuManager>.Instance.CurrentMenuView != NewMenuManager.Menu.Loadout)
			return;
		Utility.PlaySound(selectionSoundGroupName);
        animator.SetBool("showingSelectionAnim", true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(controller == null)
            controller = animator.GetComponentInParent<LoadoutPlayerController>();

        if(Singleton<NewMenuManager>.Instance.CurrentMenuView != NewMenuManager.Menu.Loadout)
            return;

        // The controller's player index picks which menu box's gun is shown.
        Singleton<NewMenuManager>.Instance.PlayerBoxes[controller.MyPlayer.PlayerIndex].Gun.SetActive(true);
        controller.SetLookAtTarget(LoadoutPlayerController.LookAtTarget.PrimaryTip);
        controller.RotateAndZoomTo(PlayerBox.SelectionState.PrimarySelection, true, true);

        animator.SetBool("showingSelectionAnim", false);

    }
}
