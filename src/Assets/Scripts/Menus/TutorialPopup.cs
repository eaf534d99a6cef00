/*
 * Holds serialized references to a button prompt image and to title and content texts for a
 * tutorial popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
    [SerializeField] private Image buttonPrompt;
    [SerializeField] private Text title;
    [SerializeField] private Text content;
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
	    
    }

    public void Setup ()
    {
    }
}
