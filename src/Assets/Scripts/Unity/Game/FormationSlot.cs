using UnityEngine;

[System.Serializable]
public class FormationSlot
{
    /// <summary>
    /// The position of this slot in world space
    /// </summary>
    public Vector3 WorldPosition
    {
        get
        {
            // Reads the live transform, so the slot moves with its parent.
            return slotTransform.position;
        }
    }

    /// <summary>
    /// The local position of this slot in relation to the slot's parent 
    /// </summary>
    public Vector3 Position
    {
        get
        {
            return slotTransform.localPosition;
        }
        set
        {
            slotTransform.localPosition = value;
        }
    }
	
	/// <summary>
	/// Not set by the constructor; FormationUnit reads it after assignment, so whoever builds the
	/// slots must set it.
	/// </summary>
	public Formation BelongsToFormation
	{
		get
		{
			return myFormation;
		}
		set
		{
			myFormation = value;
		}
	}

    [SerializeField]
    public Transform slotTransform;
	public FormationUnit Unit;
	/// <summary>
	/// If set to true, this slot shall never be occupied by a unit
	/// </summary>
	public bool IgnoreThisSlot;
	
	private Formation myFormation;

    public FormationSlot(Transform parent, float x, float y)
    {
        slotTransform = new GameObject("Slot (" + x.ToString() + "," + y.ToString() + ")").transform;
        slotTransform.parent = parent;
        slotTransform.localRotation = Quaternion.identity;
        // x maps to local z and y to local y; the name shows (x,y) as they were passed.
        slotTransform.localPosition = new Vector3(0, y, x);
    }
}
