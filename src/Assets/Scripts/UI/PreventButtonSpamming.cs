/*
 * Lets a button be clicked once per enable: each click makes it non-interactable, and OnEnable
 * restores interactability and attaches that listener again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreventButtonSpamming:MonoBehaviour
{
    private Button myButton;

    private void OnDisable()
    {
        myButton.onClick.RemoveAllListeners();
    }

    private void OnEnable()
    {
        if(myButton == null)
        {
            myButton = GetComponent<Button>();
        }

        if(myButton == null)
        {
            myButton = GetComponentInChildren<Button>();
        }

        myButton.interactable = true;

        myButton.onClick.AddListener(() => myButton.interactable = false);
    }

}
