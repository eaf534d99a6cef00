/*
 * Carousel of level cards driven by the master input device while this object is the global event
 * system's current selection. Left and right move the active index, wrapping when WrapAround is
 * set, and each move updates the cards' isSelected animator flags, the game's current level, the
 * centering target and the level name label. Holding a direction repeats moves with a delay that
 * shortens as the hold goes on. Direction indicators show only while selected and are hidden at a
 * non-wrapping end.
 */
using DarkTonic.MasterAudio;
using InControl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("UI/Card Layout")]
public class CardLayout : MonoBehaviour, ISelectHandler, ISwitchable, IDeselectHandler
{

	public List<RectTransform> Cards = new List<RectTransform>();

	public bool WrapAround;

	public GameObject[] DirectionIndicators;

    [SerializeField]
    private CenterToTargetTransform centerer;

	[SerializeField]
	private string switchAudioClipName = "ui_beep4";
	
	public Text LevelNameLabel;

	public bool ExpandContent = true;
	
	private RectTransform activeCard;

	private int currentActiveIndex;

	private bool showDirectionIndicators = true;

	private bool heldSelectTick = true;

	private Coroutine heldTickRoutine;

	private int heldCount;

	private void OnDisable()
	{
		
	}
    
    private void OnEnable()
	{
		ChangeLevelCard();
		heldCount = 0;
	}

    private void Awake()
	{
		// Seeds activeCard so the first ChangeActiveCard has a previous card to deselect.
		activeCard = Cards[currentActiveIndex];
	}

    private void Update()
	{
		if(!GameManager.GlobalEventSystem.enabled || GameManager.GlobalEventSystem.currentSelectedGameObject != base.gameObject)
		{
			return;
		}

		if(InputManager.MasterDevice.Direction.Right.WasReleased || InputManager.MasterDevice.Direction.Left.WasReleased)
		{
			heldCount = 0;
		}

		// A fresh press moves at once; a held direction moves again only after ReleaseHeldTick
		// sets heldSelectTick back to true.
		if(InputManager.MasterDevice.Direction.Right.WasPressed || (InputManager.MasterDevice.Direction.Right.IsPressed && heldSelectTick))
		{
			Next();
		}
		else if(InputManager.MasterDevice.Direction.Left.WasPressed || (InputManager.MasterDevice.Direction.Left.IsPressed && heldSelectTick))
		{
			Previous();
		}
	}

    public void OnSelect(BaseEventData eventData)
	{
		if(eventData.selectedObject == base.gameObject)
		{
			showDirectionIndicators = true;
			SetDirectionIndicators();
		}
	}

    public void OnDeselect(BaseEventData eventData)
	{
		if(eventData.selectedObject == base.gameObject)
		{
			showDirectionIndicators = false;
			SetDirectionIndicators();
		}
	}

    private void ChangeLevelCard()
	{
		// The index follows the level stored in GameManager, so reopening the layout shows the
		// current level.
		currentActiveIndex = (int)Singleton<GameManager>.Instance.Info.CurrentLevel;
		ChangeActiveCard();
	}

	private void ChangeActiveCard()
	{
		activeCard.GetComponent<Animator>().SetBool("isSelected", false);
		activeCard = Cards[currentActiveIndex];

		activeCard.GetComponent<Animator>().SetBool("isSelected", true);
		Singleton<GameManager>.Instance.SetCurrentLevel(currentActiveIndex);
        centerer.TransformToCenter = activeCard;
		LevelNameLabel.text = Singleton<GameManager>.Instance.levelNames[currentActiveIndex].ToUpper();
	}

	private void SetDirectionIndicators()
	{
		// Index 0 is the previous-side indicator, cleared on the first card, and index 1 the
		// next-side one, cleared on the last.
		if(DirectionIndicators.Length < 2 || DirectionIndicators[0] == null || DirectionIndicators[1] == null)
		{
			return;
		}

		if(WrapAround)
		{
			DirectionIndicators[0].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
            DirectionIndicators[1].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
			return;
		}

		//last item
		if(currentActiveIndex == Cards.Count - 1)
		{
			DirectionIndicators[0].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
            DirectionIndicators[1].GetComponent<Image>().color = Color.clear;
		}
		//first item
		else if(currentActiveIndex == 0)
		{
			DirectionIndicators[0].GetComponent<Image>().color = Color.clear;
            DirectionIndicators[1].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
		}
		//anywhere in the middle
		else
		{
			DirectionIndicators[0].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
            DirectionIndicators[1].GetComponent<Image>().color = showDirectionIndicators ? Color.white : Color.clear;
		}
	}

	public void Next()
	{
		if(currentActiveIndex == Cards.Count - 1)
		{
			if(WrapAround)
			{
				currentActiveIndex = 0;
			}
			else
			{
				// At the last card without wrapping nothing moves and the hold count resets, so
				// the repeat delay starts long again.
				heldCount = 0;
				return;
			}
		}
		else
		{
			currentActiveIndex++;
		}
		if(heldTickRoutine != null)
		{
			StopCoroutine(heldTickRoutine);
		}
		heldTickRoutine = StartCoroutine(ReleaseHeldTick());
		
		SetDirectionIndicators();

		ChangeActiveCard();
		MasterAudio.PlaySoundAndForget(switchAudioClipName);
	}

	public void Previous()
	{
		if(currentActiveIndex == 0)
		{
			if(WrapAround)
			{
				currentActiveIndex = Cards.Count - 1;
			}
			else
			{
				heldCount = 0;
				return;
			}
		}
		else
		{
			currentActiveIndex--;
		}
		if(heldTickRoutine != null)
		{
			StopCoroutine(heldTickRoutine);
		}
		heldTickRoutine = StartCoroutine(ReleaseHeldTick());
		
		SetDirectionIndicators();
			
		ChangeActiveCard();
		MasterAudio.PlaySoundAndForget(switchAudioClipName);
	}

	private IEnumerator ReleaseHeldTick()
	{
		heldCount++;
		
		heldSelectTick = false;
		// Delay is 0.33 / heldCount clamped to [0.05, 0.33]: 0.33 s after the first move, 0.165 s
		// after the second, 0.11 s after the third, reaching the 0.05 s floor from the seventh on.
		yield return new WaitForSeconds(Mathf.Clamp(0.33f / heldCount, 0.05f, 0.33f));
		heldSelectTick = true;

		// If both directions are up when the delay ends, the acceleration starts over on the next
		// press.
		if(!InputManager.MasterDevice.Direction.Right.IsPressed && !InputManager.MasterDevice.Direction.Left.IsPressed)
		{
			heldCount = 0;
		}

		// Cleared so the next move does not try to stop a routine that has already finished.
		heldTickRoutine = null;
	}
}
