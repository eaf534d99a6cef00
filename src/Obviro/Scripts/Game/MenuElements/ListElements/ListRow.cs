using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

/// <summary>
/// A simple list element for making selectable objects.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class ListRow : MonoBehaviour, ISelectHandler
{
    #region Fields

    /// <summary>
    /// Whether or not this button is selected.
    /// </summary>
    public bool IsActive;

    /// <summary>
    /// If this button is always active.
    /// </summary>
    public bool AlwaysActive;

    /// <summary>
    /// Invokes when something is selected in the list.
    /// </summary>
    public static event Action<ListRow> OnRowSelected = delegate { };

    /// <summary>
    /// This rows canvas group.
    /// </summary>
    protected CanvasGroup myCanvasGroup;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected virtual void Awake()
    {
        // Cached once. RequireComponent keeps a CanvasGroup on this object, but the null checks
        // below still allow for it being missing.
        myCanvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected virtual void Update()
    {
    }

    #endregion

    #region IListElement Implementation

    public void OnSelect(BaseEventData data)
    {
        // The event is static, so every subscribed ListView receives every row's selection, not
        // only selections of its own rows.
        OnRowSelected(this);
    }

    #endregion

    #region ListRow Methods

    /// <summary>
    /// Simple method for disabling this row.
    /// </summary>
    public virtual bool DisableSelection()
    {
        // Rows marked AlwaysActive ignore disabling and return false, so callers can tell that
        // nothing changed.
        if (!AlwaysActive)
        {
            // IsActive is cleared even when no CanvasGroup was found.
            IsActive = false;

            if (myCanvasGroup != null)
            {
                // A disabled row is dimmed to 30% opacity and stops taking input.
                myCanvasGroup.alpha = 0.3f;
                myCanvasGroup.interactable = false;
            }
        }

        return !AlwaysActive;
    }

    /// <summary>
    /// Simple method for enabling this row.
    /// </summary>
    public virtual void EnableSelection()
    {
        // Unlike DisableSelection, this ignores AlwaysActive and always restores full opacity.
        IsActive = true;
        if (myCanvasGroup != null)
        {
            myCanvasGroup.alpha = 1.0f;
            myCanvasGroup.interactable = true;
        }
    }

    #endregion
}
