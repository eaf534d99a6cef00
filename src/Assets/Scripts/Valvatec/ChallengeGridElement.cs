/*
 * One cell of the challenge menu grid. Initialize parents it into the menu's grid, labels and
 * colours it by whether its challenge is available, and wires its button. Selecting the cell
 * raises GridElementSelected with its index, and clicking starts whatever challenge
 * ChallengeManager currently has selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChallengeGridElement : MonoBehaviour, ISelectHandler{
	public delegate void SelectAction(ChallengeGridElement sender);
	public event SelectAction GridElementSelected;

	private Challenge myChallenge;
	private Text nameText;
	private Image background;
	private ChallengeMenu myChallengeMenu;
	private int index;

	public int GridIndex {
		get {
			return this.index;
		}
	}

	public void Initialize(ChallengeMenu menu, Challenge challenge, int index){
		this.myChallengeMenu = menu;
		// Passing false keeps the prefab's local layout instead of its world position.
		transform.SetParent(this.myChallengeMenu.GridContainer, false);
		this.index = index;
		this.nameText = this.GetComponentInChildren<Text>();
		this.background = GetComponent<Image>();
		this.nameText.text = challenge.IsAvailable ? challenge.ChallengeName : menu.LockedText;
		this.nameText.color = challenge.IsAvailable ? menu.AvailableTextColor : menu.LockedTextColor;
		this.background.color = challenge.IsAvailable ? menu.AvailableBackgroundColor : menu.LockedBackgroundColor;
		GetComponent<Button>().onClick.AddListener(()=>{
			Singleton<ChallengeManager>.Instance.StartChallenge();
		});
	}

	public void OnSelect(BaseEventData data){
		GridElementSelected(this);
	}
}
