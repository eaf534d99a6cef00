/*
 * Builds the challenge grid in Awake with one ChallengeGridElement per challenge, tagged by list
 * index, and forwards each cell's selection to ChallengeManager.SelectChallenge. Enabling the menu
 * selects the first cell through the global event system, which also raises that cell's select
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMenu : MenuView {
	public string LockedText = "locked";
	public GameObject ChallengeGridElementPrefab;
	public Transform GridContainer;
	public Color AvailableBackgroundColor;
	public Color AvailableTextColor;
	public Color LockedBackgroundColor;
	public Color LockedTextColor;

	void Awake(){
		for(int i = 0; i < Singleton<ChallengeManager>.Instance.Challenges.Count; i++){
			GameObject newElement = (GameObject)Instantiate(ChallengeGridElementPrefab);
			newElement.GetComponent<ChallengeGridElement>().Initialize(this, 
				Singleton<ChallengeManager>.Instance.Challenges[i].ChallengeSettings, i);
			newElement.GetComponent<ChallengeGridElement>().GridElementSelected += OnGridElementSelected;
		}
		// Needs at least one challenge, because the first grid child becomes the menu's first
		// active object.
		FirstActive = GridContainer.GetChild(0).gameObject;
	}

	private void OnGridElementSelected(ChallengeGridElement sender){
		Singleton<ChallengeManager>.Instance.SelectChallenge(sender.GridIndex);
	}

	protected override void OnDisable(){
		base.OnDisable();
	}

	protected override void OnEnable(){
		base.OnEnable();
		GameManager.GlobalEventSystem.SetSelectedGameObject(GridContainer.GetChild(0).gameObject);
	}
}
