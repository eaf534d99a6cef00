/*
 * Drives a vertical menu list whose rows come from the serialized list or, when that is empty,
 * from ListRow children of rowContainer. Changing the active row goes through the ActiveRow
 * setter, which recolours rows, retargets the centering component and may unlock a
 * SwitchableLabel. Awake gathers rows and sizes the container; OnEnable resets to the first row
 * and listens to the static ListRow selection event until OnDisable. Controller up/down presses
 * step the active row one place without wrapping, and a delayed coroutine hands the first row to
 * the global event system.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InControl;
using UnityEngine.UI;

public class ListView : MonoBehaviour
{
    #region Fields

    public enum NavigationMode
    { 
        None,
        Vertical,
        Horizontal
    }

    public NavigationMode Navigation = NavigationMode.Vertical;

    public int ExtraHeight;

    public List<ListRow> rows = new List<ListRow>();

    public InputDevice Controller;

    public int RowHeight = 20;

    /// <summary>
    /// Navigation reads this through rows.IndexOf, so a row missing from rows behaves like no
    /// active row.
    /// </summary>
    protected ListRow activeRow;

    public bool changeColors;
    public Color ActiveColor;
    public Color InactiveColor;
    public Color DisabledColor;

    public bool SetFirstRowActiveOnEnable = true;

    public RectTransform rowContainer;

    /// <summary>
    /// Written alongside the active row but never read here; NextRow and PreviousRow compute their
    /// position from IndexOf instead.
    /// </summary>
    protected int activeIndex;

    protected ScrollRect myScrollRect;

    protected CenterToTargetTransform center;

    #endregion

    #region Constructors

    #endregion

    #region Properties

    public ListRow ActiveRow
    {
        get
        {
            return activeRow;
        }
        set
        {
            // The old row is reset to InactiveColor before the swap, so at most one row stays
            // coloured as active.
            if(activeRow != null && changeColors)
            {
                activeRow.GetComponent<Image>().color = InactiveColor;
            }

            activeRow = value;

            if (activeRow != null)
            {
                if (changeColors)
                {
                    activeRow.GetComponent<Image>().color = ActiveColor;
                }

                if (center != null)
                {
                    center.TransformToCenter = activeRow.transform as RectTransform;
                }

                // Label switching is enabled only while no game mode is running.
                if (activeRow.GetComponent<SwitchableLabel>() != null && GameManager.CurrentGameMode == GameMode.None)
                {
                    activeRow.GetComponent<SwitchableLabel>().AllowSwitching = true;
                }
            }
            else if (center != null)
            {
                center.TransformToCenter = null;
            }
        }
    }

    #endregion

    #region  Unity Methods

    /// <summary>
    /// Initializes the <see cref="ListView"/> instance.
    /// </summary>
    protected virtual void Awake()
    {
        center = GetComponent<CenterToTargetTransform>();
        if (rows.Count > 0)
        {
            ActiveRow = rows[0];
        }
        else if (rowContainer != null)
        {
            // Used only when no rows were assigned; this overload fills the existing list in place
            // with the ListRow components found under the container.
            rowContainer.GetComponentsInChildren(rows);

            if (rows.Count > 0)
            {
                ActiveRow = rows[0];
            }
        }

        myScrollRect = GetComponent<ScrollRect>();

        foreach (ListRow row in rows)
        {
            // Each row is given a UIElement if it lacks one.
            if (row.GetComponent<UIElement>() == null)
            {
                row.gameObject.AddComponent<UIElement>();
            }
        }

        UpdateListSize();
    }

    protected virtual void OnEnable()
    {
        if (SetFirstRowActiveOnEnable)
        {
            // Needs at least one row, since SetFirstAsActive indexes rows[0].
            SetFirstAsActive();
        }

        UpdateListSize();

        // The handler is attached only while enabled and detached in OnDisable, so a disabled list
        // ignores row selections.
        ListRow.OnRowSelected += OnRowSelected;
    }

    protected virtual void OnDisable()
    {
        ListRow.OnRowSelected -= OnRowSelected;
    }

    /// <summary>
    /// Updates the <see cref="ListView"/> instance.
    /// </summary>
    protected virtual void Update()
    {
        if (Controller == null)
        {
            return;
        }

        if (Controller.Direction.Down.WasPressed)
        {
            NextRow();
        }
        else if (Controller.Direction.Up.WasPressed)
        {
            PreviousRow();
        }
        
    }

    #endregion

    #region  List View Methods

    private void OnRowSelected(ListRow row)
    {
        ActiveRow = row;
    }

    /// <summary>
    /// Update the size of the container based on the row height.
    /// </summary>
    protected void UpdateListSize()
    {
        if (rowContainer != null)
        {
            VerticalLayoutGroup layout = rowContainer.GetComponent<VerticalLayoutGroup>();

            // Assumes rowContainer has a VerticalLayoutGroup. Example: RowHeight 20, 5 rows,
            // spacing 4, padding 10 top and 10 bottom, ExtraHeight 0 gives 100 + 16 + 20 = 136.
            float total = (RowHeight * rows.Count) + (rows.Count - 1) * layout.spacing + layout.padding.top + layout.padding.bottom + ExtraHeight;

            rowContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, total);
        }

        for (int i = 0; i < rows.Count; ++i)
        {
            // With RowHeight zero or less the per-row height step is skipped, while the container
            // height above is still computed.
            if (RowHeight > 0)
            {
                LayoutElement layoutElem = rows[i].GetComponent<LayoutElement>() == null ? rows[i].gameObject.AddComponent<LayoutElement>() : rows[i].GetComponent<LayoutElement>();
                layoutElem.minHeight = RowHeight;

                rows[i].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, RowHeight);
            }
        }

        if(center != null)
        {
            // Runs after all sizes are set, so the limits reflect the new heights.
            center.CalculateLimits();
        }
    }

    /// <summary>
    /// Simple method for getting the first row in the list.
    /// </summary>
    public virtual ListRow GetFirstRow()
    {
        return rows[0];
    }

    /// <summary>
    /// Simple method to set the first row in the list as the active row.
    /// </summary>
    public virtual ListRow SetFirstAsActive()
    {
        activeIndex = 0;
        ActiveRow = rows[activeIndex];
        // The event-system selection is deferred to the coroutine rather than set immediately.
        StartCoroutine(SetFirstAsActiveHelper());

        return ActiveRow;
    }

    private IEnumerator SetFirstAsActiveHelper()
    {
        // Invoking shenanigans go!
        float startTime = Time.unscaledTime;
        // Unscaled time keeps this wait running when the time scale is zero, for example in a
        // paused menu.
        while (Time.unscaledTime - startTime < 0.2f)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!GameManager.GlobalEventSystem.alreadySelecting)
        {
            // Uses whatever row is active after the wait, which may differ from the row set by
            // SetFirstAsActive.
            GameManager.GlobalEventSystem.SetSelectedGameObject(activeRow.gameObject);
        }
    }

    public virtual void DeactivateActiveRow()
    {
        ActiveRow = null;
    }

    /// <summary>
    /// Set the next row in the list as the active row.
    /// </summary>
    public virtual void NextRow()
    {
        // With no active row IndexOf returns -1, so check is 0 and the first row becomes active.
        int check = rows.IndexOf(activeRow) + 1;

        // The last row stays active; the list does not wrap.
        if (check >= rows.Count)
        {
            return;
        }

        activeIndex = check;
        ActiveRow = rows[check];
    }

    /// <summary>
    /// Set the previous row in the list as the active row.
    /// </summary>
    public virtual void PreviousRow()
    {
        // Get the new index of the previous row.
        int check = rows.IndexOf(activeRow) - 1;

        // With no active row check is -2, and at the first row it is -1; both leave the selection
        // unchanged.
        if (check < 0)
        {
            return;
        }

        activeIndex = check;
        ActiveRow = rows[check];
    }
    #endregion
}
