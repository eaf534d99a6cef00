using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for formations of slots. openSlots counts free slots and decides which of FormationFull or
/// FormationChanged is raised.
/// </summary>
public abstract class Formation : MonoBehaviour
{	
    protected int openSlots;
    public int OpenSlots
    {
        get
        {
            return openSlots;
        }
    }
	public float FilledDegree
	{
		get
		{
			// Fraction filled, 0..1, with ignored slots counted as slots: 8 slots with 2 open
			// gives 0.75. An empty slot list gives NaN.
			return formationSlots != null ? 1f - (float)openSlots / (float)formationSlots.Count : 0f;
		}
	}
	
    [SerializeField]
    protected Transform assignTransform;
    protected Transform formationParent;
    protected List<FormationSlot> formationSlots;
	/// <summary>
	/// Gets the slots owned by this formation
	/// </summary>
    public List<FormationSlot> Slots
    {
        get
        {
            return formationSlots;
        }
    }
    protected Transform myTrans;
	
	/// <summary>
	/// Starts with an empty handler, unlike the two events below, which stay null until someone
	/// subscribes.
	/// </summary>
	public event System.Action<Formation, FormationUnit, FormationSlot> AssignedUnitToSlot = delegate {};
	
	public event System.Action FormationFull;
	public event System.Action<int> FormationChanged;

    protected virtual void Awake()
    {
        myTrans = transform;
    }

    protected virtual void OnDisable()
    {

    }

    protected virtual void OnEnable()
    {
        // Enabling runs the virtual SetFormation every time.
        SetFormation();
    }

    void OnDrawGizmos()
    {
        if (myTrans == null || formationSlots == null)
            return;

        for (int i = 0; i < formationSlots.Count; i++)
        {
            if (formationSlots[i].Unit != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(formationSlots[i].Unit.transform.position, formationSlots[i].WorldPosition);
            }
			else if (formationSlots[i].IgnoreThisSlot)
			{
				Gizmos.color = Color.grey;
			}
            else
            {
                Gizmos.color = Color.yellow;
            }

            // Cubes are drawn at the formation's own z, so every slot shows in its plane.
            Gizmos.DrawCube(new Vector3(formationSlots[i].WorldPosition.x, formationSlots[i].WorldPosition.y, myTrans.position.z), Vector3.one);
        }
    }

    /// <summary>
    /// Directly assign the unit to the slot specified - will bypass regular selection policies
    /// </summary>
    /// <param name="unit">The Enemy(Unit) to be placed in the slot</param>
    /// <param name="slot">The formation slot to be assigned</param>
    public void AssignUnitToSlot(FormationUnit unit, FormationSlot slot)
    {
        // Only the count is checked here. The slot's occupancy and IgnoreThisSlot are not tested,
        // so callers must pass a free slot.
        if (openSlots == 0)
            return;

        slot.Unit = unit;
        unit.Slot = slot;

        openSlots--;

        // The last assignment raises FormationFull instead of FormationChanged, never both.
        if (openSlots <= 0)
        {
			if (FormationFull != null)
				FormationFull();
        }
		else
		{
			if (FormationChanged != null)
				FormationChanged(openSlots);
		}
		
		// Raised after the count events, so handlers already see the decremented openSlots.
		if (AssignedUnitToSlot != null)
			AssignedUnitToSlot(this, unit, slot);
    }

    /// <summary>
    /// Assign a unit to a random open slot
    /// </summary>
    /// <param name="unit">The soldier to assign</param>
    public void AssignUnitToRandomOpenSlot(FormationUnit unit)
    {
        if (openSlots == 0)
            return;

        FormationSlot pickedSlot = formationSlots[Random.Range(0, formationSlots.Count)];
        int breakLoop = 0;

        // Up to ten random draws, repeats allowed; once they are used up, falls back to the slot
        // closest to the unit.
        while (breakLoop < 10)
        {
            pickedSlot = formationSlots[Random.Range(0, formationSlots.Count)];
            breakLoop++;

            if (pickedSlot == null)
                continue;

            if (pickedSlot.Unit != null || pickedSlot.IgnoreThisSlot)
                continue;

            AssignUnitToSlot(unit, pickedSlot);
            return;
        }
		
		Debug.Log("Random open slot assignment hit the breaker");
		AssignUnitToClosestSlot(unit);
    }

    /// <summary>
    /// Find the closest open slot to the passed unit and assign the unit to it
    /// </summary>
    /// <param name="unit">The soldier seeking assignment</param>
    public void AssignUnitToClosestSlot(FormationUnit unit, bool useAssignTransform = false)
    {
        if (openSlots == 0)
            return;

        // assignTransform is used only when it is set and requested; otherwise distance is
        // measured from the unit.
        FormationSlot closestOpenSlot = assignTransform != null && useAssignTransform ? GetClosestOpenFormationSlot(assignTransform) : GetClosestOpenFormationSlot(unit.transform);

        // Safety net
        if (closestOpenSlot == null)
            return;

        AssignUnitToSlot(unit, closestOpenSlot);
    }

    /// <summary>
    /// Find the furthest open slot to the passed unit and assign the unit to it
    /// </summary>
    /// <param name="unit">The soldier seeking assignment</param>
    public void AssignUnitToFurthestSlot(FormationUnit unit)
    {
        if (openSlots == 0)
            return;

        FormationSlot furthestOpenSlot = GetFurthestOpenFormationSlot(unit.transform);

        // Safety net
        if (furthestOpenSlot == null)
            return;

        AssignUnitToSlot(unit, furthestOpenSlot);
    }

    /// <summary>
    /// Releases a unit from its slot and frees that slot
    /// </summary>
    /// <param name="unit">The unit to be removed</param>
    public void RemoveUnitFromFormation(FormationUnit unit)
    {
		// The unit must hold a slot in this formation, because the count rises whether or not it
		// does.
		unit.Reset();
		
        openSlots++;
        
		if (FormationChanged != null)
			FormationChanged(openSlots);
    }
	
	/// <summary>
	/// Frees all units in this formation, and resets all slots
	/// </summary>
	public void ClearFormation()
	{
		if (formationSlots == null)
			return;
		
		foreach(FormationSlot slot in formationSlots)
		{
			if (slot.Unit == null)
				continue;
		
			slot.Unit.Reset();
			slot.Unit = null;
		}
		
		// The count goes back to every slot, ignored ones included.
		openSlots = formationSlots.Count;
	}

    /// <summary>
    /// Creates the parent object of the formation if required
    /// </summary>
    public virtual void SetFormation()
    {
        if (formationParent == null)
        {
            // The child object takes the concrete subclass's type name.
            formationParent = new GameObject(GetType().ToString()).transform;
            formationParent.parent = transform;
            formationParent.localPosition = Vector3.zero;
            formationParent.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Get the closest open slot to the given transform
    /// </summary>
    /// <param name="t">Transform to check against the slot positions with</param>
    public FormationSlot GetClosestOpenFormationSlot(Transform t)
    {
        FormationSlot closestOpenSlot = null;
        // Compares squared distances, which rank slots the same as real distances without a square
        // root.
        float closestSlotDistance = Mathf.Infinity;
        Vector3 slotWorldPos = Vector3.zero;
        float distance = Mathf.Infinity;

        foreach (FormationSlot slot in formationSlots)
        {
			// If this slot is occupied, or is supposed to be ignored, skip to the next one
            if (slot.Unit != null || slot.IgnoreThisSlot)
                continue;

            slotWorldPos = slot.WorldPosition;
            distance = (slotWorldPos - t.position).sqrMagnitude;
            
            if (distance < closestSlotDistance)
            {
                closestSlotDistance = distance;
                closestOpenSlot = slot;
            }
        }

        // Null when no slot is both free and not ignored.
        return closestOpenSlot;
    }

    /// <summary>
    /// Get the furthest open slot from the given transform
    /// </summary>
    /// <param name="t">Transform to check against the slot positions with</param>
    public FormationSlot GetFurthestOpenFormationSlot(Transform t)
    {
        FormationSlot furthestOpenSlot = null;
        // Starting at 0 with a strict > means a slot exactly at t's position is never picked.
        float furthestSlotDistance = 0f;
        Vector3 slotWorldPos = Vector3.zero;
        float distance = Mathf.Infinity;

        foreach (FormationSlot slot in formationSlots)
        {
			// If this slot is occupied, or is supposed to be ignored, skip to the next one
            if (slot.Unit != null || slot.IgnoreThisSlot)
                continue;

            slotWorldPos = slot.WorldPosition;
            distance = (slotWorldPos - t.position).sqrMagnitude;

            if (distance > furthestSlotDistance)
            {
                furthestSlotDistance = distance;
                furthestOpenSlot = slot;
            }
        }

        return furthestOpenSlot;
    }
}
