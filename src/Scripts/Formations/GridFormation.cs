/*
 * Builds a rows-by-columns grid of FormationSlots under formationParent, with optional wedge
 * offsets, an ignored center row and recentering on the owner.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridFormation : Formation
{
    public bool WedgeShape = false;
    public bool IgnoreCenterRow = false;
    public bool centerToOwnerTransform = false;

    [SerializeField]
    private int rows = 1;
    [SerializeField]
    private int columns = 1;

    public Vector2 FormationOffset = Vector2.zero;
    public Vector2 OffsetPerRow = Vector2.one;
    public Vector2 FormationSpacing = Vector2.one;

    #region Unity Messages
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void OnEnable()
    {
        base.OnEnable();
    }
    #endregion

    public override void SetFormation()
    {
        base.SetFormation();

        int multiplier = 0;
        int maxSlots = rows * columns;

        formationSlots = new List<FormationSlot>(maxSlots);
        // Slots are added column by column, so a slot's list index is column * rows + row.
        for (int column = 0; column < columns; ++column)
        {
            for (int row = 0; row < rows; ++row)
            {
                if (WedgeShape)
                {
                    // The wedge offset grows with distance from the middle row: 5 rows give 2, 1,
                    // 0, 1, 2 times OffsetPerRow.x. Integer division picks the middle, so 4 rows
                    // give 2, 1, 0, 1.
                    multiplier = Mathf.Abs(row - rows / 2);
                }
                else
                {
                    multiplier = row;
                }
                FormationSlot newSlot = new FormationSlot(formationParent, FormationOffset.x + OffsetPerRow.x * multiplier + FormationSpacing.x * column, FormationOffset.y + FormationSpacing.y * row);
                newSlot.BelongsToFormation = this;

                // Ignored slots stay in the list and still count toward openSlots.
                if (IgnoreCenterRow && row == rows / 2)
                {
                    newSlot.IgnoreThisSlot = true;
                }

                formationSlots.Add(newSlot);
            }
        }

        if (centerToOwnerTransform)
        {
            foreach (var item in formationSlots)
            {
                // Zeroes x and shifts y by (rows-1)*spacing.y/2 and z by (columns-1)*spacing.x/2;
                // for example, 3 rows with spacing 1 shift y by -1.
                item.Position = new Vector3(0, item.Position.y - ((rows - 1) * FormationSpacing.y / 2), item.Position.z - ((columns - 1) * FormationSpacing.x / 2));
            }
        }
        openSlots = formationSlots.Count;
    }
}
