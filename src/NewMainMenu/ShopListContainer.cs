/*
 * A shop tab panel that plays a fade-in each time it is enabled. On Hide it plays a fade-out and
 * then deactivates itself. NestedLevel, BackTo and UIName expose serialized settings to callers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopListContainer : MonoBehaviour
{
    [SerializeField] private int nestedLevel = 0;
    [SerializeField] private GameObject backTo;
    [SerializeField] private string uiName;

    public int NestedLevel
    {
        get { return nestedLevel; }
    }

    public GameObject BackTo
    {
        get { return backTo; }
    }

    public string UIName
    {
        get
        {
            // An empty uiName falls back to the GameObject's name.
            return (uiName == string.Empty) ? gameObject.name : uiName;
        }
    }

    private Animation anim;

    private void OnEnable()
    {
        Show();
    }

    public void Show()
    {
        if(anim == null)
        {
            anim = GetComponent<Animation>();
        }
        anim.Play("tabContent_fadeIn");
    }

    public void Hide()
    {
        if(anim == null)
        {
            anim = GetComponent<Animation>();
        }
        StartCoroutine(HideRoutine());
    }

    private IEnumerator HideRoutine()
    {
        anim.Play("tabContent_fadeOut");
        // Waiting 0.01 s less than the clip length deactivates the panel just before the fade-out
        // finishes.
        yield return new WaitForSeconds(anim.GetClip("tabContent_fadeOut").length - 0.01f);
        gameObject.SetActive(false);
    }
}
