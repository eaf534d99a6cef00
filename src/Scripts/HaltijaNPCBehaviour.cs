/*
 * Shop NPC that stays in place and marks itself on screen through a static flag while spawned. On
 * spawn it switches the music to the shop track. On setup it opens a dialogue whose answer shows
 * the card shop.
 */
using UnityEngine;

public class HaltijaNPCBehaviour : CenterPieceBehaviour {
	public static bool StoreNPCOnScreen = false;

	private MovementPulse movementPulse;

	
	protected override void Awake () {
		base.Awake();
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		StoreNPCOnScreen = false;
	}
	
	protected override void OnSpawn() {
		base.OnSpawn();
		StoreNPCOnScreen = true;
		
		Singleton<AudioManager>.Instance.FadeMusicPlaylist(Singleton<OptionsManager>.Instance.AudioOptions.MusicVolume, 1f);
		AudioManager.ChangeMusic("Shop");
	}
	
	protected override void OnSetup() {
		base.OnSetup();
		
		// If the previous level has no store dialogue, the default store NPC dialogue is used.
		// Either way, the same card shop answer is attached.
		if (Singleton<CampaignManager>.Instance.PreviousLevel.StoreNpcDialogue.Length == 0) {
			Singleton<DialogueManager>.Instance.CreateDialogue(DialogueManager.DefaultDialogues.CardStoreNPC, new DialogueManager.DialogueAnswer(Singleton<CardUpgradeManager>.Instance.ShowCardShop), true);
		} else {
			Singleton<DialogueManager>.Instance.CreateDialogue(Singleton<CampaignManager>.Instance.PreviousLevel.StoreNpcDialogue, new DialogueManager.DialogueAnswer(Singleton<CardUpgradeManager>.Instance.ShowCardShop), true);
		}
	}
	
	protected override void Update () {
		if (!isActive) {
			return;
		}
		
		base.Update();
		
		movementManager.Move(0f, 0f);
	}
}
