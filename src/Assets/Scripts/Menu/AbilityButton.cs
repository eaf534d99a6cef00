/*
 * Runs an on-screen button for a special ability. Both setup methods wire the click to UseAbility,
 * which activates the ability and, on success, swaps the icon for a cooldown counter driven by a
 * coroutine. The counter refreshes once a second until the cooldown ends or play stops, then the
 * button is restored and a sound plays. Enabling resets the button to its ready look.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AbilityButton : MonoBehaviour
{
    [SerializeField]
    private bool useForConsumables;
    
    [SerializeField]
    private Text amountText;
    
    [SerializeField]
    private Text cooldownCounter;
    
    [SerializeField]
    private Image icon;

    private Button button;

    private SpecialAbility ability;

    private void OnDisable()
    {
        // Consumable abilities live only while the button is shown: the component is destroyed and
        // the reference cleared here.
        if(useForConsumables)
        {
            Destroy(ability);
            ability = null;
        }
    }

    private void OnEnable()
    {
        if(button == null)
        {
            button = GetComponent<Button>();
        }
        Debug.Log("AbilityButton.OnEnable");
        button.interactable = true;
        cooldownCounter.gameObject.SetActive(false);
        icon.gameObject.SetActive(true);
        StopAllCoroutines();
    }

    public void SetupForMechAbility()
    {
        if(button == null)
        {
            button = GetComponent<Button>();
        }
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate
        {
            UseAbility();
        });
    }

    public void SetupForPilotAbility()
    {
        if(button == null)
        {
            button = GetComponent<Button>();
        }
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate
        {
            UseAbility();
        });
    }

    public void UseAbility()
    {
        // A failed activation leaves the button interactive and shows no counter.
        if(!ability.Activate())
        {
            return;
        }
        button.interactable = false;
        icon.gameObject.SetActive(false);
        cooldownCounter.gameObject.SetActive(true);
        StartCoroutine(UpdateCooldownCounter());
    }

    private IEnumerator UpdateCooldownCounter()
    {
        // The loop also ends when the game state is neither InGame nor Paused, so the button gets
        // restored instead of being left in cooldown.
        while(ability.IsInCooldown && (Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame || Singleton<GameManager>.Instance.CurrentGameState == GameState.Paused))
        {
            cooldownCounter.text = ability.TotalSecondsLeftInCooldown.ToString();
            yield return new WaitForSeconds(1f);
        }
        button.interactable = true;
        icon.gameObject.SetActive(true);
        cooldownCounter.gameObject.SetActive(false);
        Utility.PlaySound("ui_cooldown");
    }
}
