using System.Collections.Generic;
using UnityEngine;

public class CircleFormation : Formation
{
    [SerializeField]
    private int slotCount = 8;
    [SerializeField]
    private float radius = 10f;

    public override void SetFormation()
    {
        base.SetFormation();

        formationSlots = new List<FormationSlot>(slotCount);
        for (int i = 0; i < slotCount; ++i)
        {
            float angle = i * Mathf.PI * 2f / slotCount;
            FormationSlot newSlot = new FormationSlot(formationParent, Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            newSlot.BelongsToFormation = this;
            formationSlots.Add(newSlot);
        }
        openSlots = formationSlots.Count;
    }
}
