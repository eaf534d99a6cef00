/*
 * Drives one player's loadout rows, cycling each row's LoadoutLabel with that player's controller
 * and auto-repeating faster while a direction is held. While enabled it listens to the static
 * ready, join, quit and menu-change events, and filters each one to its own PlayerBox before
 * showing or hiding the rows. Update reads input only when a controller is assigned and the box is
 * not ready. Each step starts ReleaseHeldTick, which blocks further held steps for a delay and
 * counts them in heldCount.
 */
using System.Collections;
using UnityEngine;

public class LoadoutList : ListView
{
    public PlayerBox MyBox;
    public SwitchableLabel.SwitchDirection RowDirection;
    /// <summary>
    /// Handle of the running ReleaseHeldTick coroutine, or null once it has finished; kept so a new
    /// step can stop the previous delay.
    /// </summary>
    private Coroutine heldTickRoutine;
    private int heldCount;
    /// <summary>
    /// True when a held direction may fire another step; cleared at each step and set again when
    /// the repeat delay ends.
    /// </summary>
    private bool heldSelectTick = true;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDisable()
    {
        // Each handler is removed with a new delegate of the same target and method, which
        // compares equal to the one added in OnEnable, so the static events stop calling this
        // disabled list.
        PlayerBox.ReadyStateChanged -= new System.Action<PlayerBox, bool>(HandleReadyStateChanged);
        NewMenuManager.OnPlayerQuit -= new System.Action<NewMenuManager, Player, int>(OnPlayerQuit);
        NewMenuManager.OnPlayerJoined -= new System.Action<NewMenuManager, Player, int>(OnPlayerJoined);
        NewMenuManager.MenuChanged -= new System.Action<NewMenuManager.Menu, NewMenuManager.Menu>(OnMenuChanged);
    }

    protected override void OnEnable()
    {
        PlayerBox.ReadyStateChanged += new System.Action<PlayerBox, bool>(HandleReadyStateChanged);
        NewMenuManager.OnPlayerQuit += new System.Action<NewMenuManager, Player, int>(OnPlayerQuit);
        NewMenuManager.OnPlayerJoined += new System.Action<NewMenuManager, Player, int>(OnPlayerJoined);
        NewMenuManager.MenuChanged += new System.Action<NewMenuManager.Menu, NewMenuManager.Menu>(OnMenuChanged);
        foreach (ListRow row in this.rows)
        {
            // Rows are given this list's PlayerBox each time the list is enabled.
            row.GetComponent<LoadoutLabel>().MyBox = this.MyBox;
        }
        // The controller is looked up from GameManager's player slot only when none is set and the
        // box already has a player; otherwise OnPlayerJoined supplies it.
        if ((this.Controller == null) && ((this.MyBox != null) && (this.MyBox.Player != null)))
        {
            this.Controller = Singleton<GameManager>.Instance.Players[this.MyBox.Player.PlayerIndex].PlayerInputSettings.Controller;
        }
    }

    private void HandleReadyStateChanged(PlayerBox box, bool readyToGo)
    {
        if (box != MyBox)
        {
            return;
        }

        // Readying hides the rows; unreadying shows them with false, so the row the player was on
        // stays selected.
        if (readyToGo)
        {
            HideRows();
        }
        else
        {
            ShowRows(false);
        }
    }

    private void OnPlayerQuit(NewMenuManager nmm, Player player, int index)
    {
        if (index != this.MyBox.zeroBasedIndex)
        {
            return;
        }
        // Clearing the controller makes Update return early until a player joins this slot again.
        this.Controller = null;
        HideRows();
    }

    private void OnPlayerJoined(NewMenuManager nmm, Player player, int index)
    {
        if (index != this.MyBox.zeroBasedIndex)
        {
            return;
        }
        if (this.Controller == null)
        {
            this.Controller = player.PlayerInputSettings.Controller;
        }
        // A join resets the selection to the first row.
        ShowRows(true);
    }

    private void OnMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to)
    {
        // Entering the loadout menu shows the rows only for a box with a player; leaving it hides
        // them whatever the player state.
        if ((this.MyBox.Player != null) && (to == NewMenuManager.Menu.Loadout))
        {
            ShowRows(true);
        }
        else if (from == NewMenuManager.Menu.Loadout)
        {
            HideRows();
        }
    }

    private void ShowRows(bool setActiveAsFirst = true)
    {
        foreach (ListRow row in this.rows)
        {
            row.gameObject.SetActive(true);
        }
        // Needs at least one row, since rows[0] is read; ActiveRow and activeIndex are set
        // together so they name the same row.
        if (setActiveAsFirst)
        {
            this.ActiveRow = this.rows[0];
            base.activeIndex = 0;
        }
    }

    private void HideRows()
    {
        foreach (ListRow row in this.rows)
        {
            row.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Empty bodies make NextRow and PreviousRow do nothing for this list; here the active row is
    /// set by SelectRow and ShowRows.
    /// </summary>
    public override void NextRow()
    {
    }

    public override void PreviousRow()
    {
    }

    /// <summary>
    /// index must be a valid position in rows, or the indexer throws.
    /// </summary>
    public void SelectRow(int index)
    {
        base.activeIndex = index;
        this.ActiveRow = this.rows[index];
    }

    protected override void Update()
    {
        if ((this.Controller == null) || this.MyBox.IsReadyToGo)
        {
            return;
        }

        base.Update();
        // Rows whose SwitchableLabel disallows switching ignore direction input.
        if (!this.activeRow.GetComponent<SwitchableLabel>().AllowSwitching)
        {
            return;
        }
        // Horizontal rows use Right for Next and Left for Previous; any other direction uses Down
        // for Next and Up for Previous.
        if (this.RowDirection == SwitchableLabel.SwitchDirection.Horizontal)
        {
            // A fresh press always steps; a held press steps only once heldSelectTick is true
            // again. The old delay is stopped first so its end cannot reopen heldSelectTick early.
            // Example: holding Right steps at once, then after 0.5 s, 0.25 s, about 0.17 s, then
            // every 0.15 s.
            if (this.Controller.Direction.Right.WasPressed || (this.Controller.Direction.Right.IsPressed && this.heldSelectTick))
            {
                if (this.heldTickRoutine != null)
                {
                    base.StopCoroutine(this.heldTickRoutine);
                }
                this.heldTickRoutine = base.StartCoroutine(this.ReleaseHeldTick());
                this.ActiveRow.GetComponent<LoadoutLabel>().Next();
            }
            else if (this.Controller.Direction.Left.WasPressed || (this.Controller.Direction.Left.IsPressed && this.heldSelectTick))
            {
                if (this.heldTickRoutine != null)
                {
                    base.StopCoroutine(this.heldTickRoutine);
                }
                this.heldTickRoutine = base.StartCoroutine(this.ReleaseHeldTick());
                this.ActiveRow.GetComponent<LoadoutLabel>().Previous();
            }
            // Releasing either direction zeroes heldCount, so the next press starts again at the
            // 0.5 s delay.
            if (this.Controller.Direction.Right.WasReleased || this.Controller.Direction.Left.WasReleased)
            {
                this.heldCount = 0;
            }
        }
        else
        {
            if (this.Controller.Direction.Down.WasPressed || (this.Controller.Direction.Down.IsPressed && this.heldSelectTick))
            {
                if (this.heldTickRoutine != null)
                {
                    base.StopCoroutine(this.heldTickRoutine);
                }
                this.heldTickRoutine = base.StartCoroutine(this.ReleaseHeldTick());
                this.ActiveRow.GetComponent<LoadoutLabel>().Next();
            }
            else if (this.Controller.Direction.Up.WasPressed || (this.Controller.Direction.Up.IsPressed && this.heldSelectTick))
            {
                if (this.heldTickRoutine != null)
                {
                    base.StopCoroutine(this.heldTickRoutine);
                }
                this.heldTickRoutine = base.StartCoroutine(this.ReleaseHeldTick());
                this.ActiveRow.GetComponent<LoadoutLabel>().Previous();
            }
            if (this.Controller.Direction.Down.WasReleased || this.Controller.Direction.Up.WasReleased)
            {
                this.heldCount = 0;
            }
        }
    }

    /// <summary>
    /// Increments heldCount before waiting, so the wait is 0.5 / heldCount seconds clamped to
    /// 0.15–0.5. When it ends it allows the next held step, and it resets the count if there is no
    /// controller or neither Right nor Left is still held.
    /// </summary>
    private IEnumerator ReleaseHeldTick()
    {
        this.heldCount++;
        this.heldSelectTick = false;
        yield return new WaitForSeconds(Mathf.Clamp(0.5f / this.heldCount, 0.15f, 0.5f));
        this.heldSelectTick = true;
        if ((this.Controller == null) || (!this.Controller.Direction.Right.IsPressed && !this.Controller.Direction.Left.IsPressed))
        {
            this.heldCount = 0;
        }
        this.heldTickRoutine = null;
    }
}
