using UnityEngine;

/// <summary>
/// Claims a slot in an open formation from ActiveObjectManager, steers toward it and reacts when
/// the formation's owner dies or despawns.
/// </summary>
[RequireComponent(typeof(MovementManager))]
public class FormationUnit : MonoBehaviour
{
	/// <summary>
	/// The way in which this unit should be assigned to a formation slot
	/// </summary>
	public enum AssignMode
	{
		Closest,
		Furthest,
		Random,
		ClosestToTransform,
	}
	
	public delegate void FormationAction();
	
	public AssignMode assignMode;
	public float distanceToSlotMargin = .5f;
	/// <summary>
	/// Whether or not the unit is released from the formation slot once it has reached the slot.
	/// For non-moving formations it may be more preferable to leave this false, so it doesn't have to recalculate
	/// a new position when the other units close in to the gaps.
	/// </summary>
	public bool releaseWhenArrivingToSlot;
	
	private Formation myFormation;
	private FormationSlot mySlot;
	
	private float sqrDistanceToSlotMargin;
	private Vector3 moveVector;
	
	private MovementManager movementManager;
	
	public event FormationAction ArrivedToFormationSlot;
	public event FormationAction FormationOwnerDying;
	public event FormationAction FormationOwnerDespawned;
	
	/// <summary>
	/// The slot assigned to this unit
	/// </summary>
	public FormationSlot Slot
	{
		get
		{
			return mySlot;
		}
		set
		{
			mySlot = value;
		}
	}
	
	void Awake()
	{
		// Squared once here so arrival checks can use sqrMagnitude; changing distanceToSlotMargin
		// after Awake has no effect.
		sqrDistanceToSlotMargin = Mathf.Pow(distanceToSlotMargin, 2f);
		movementManager = GetComponent<MovementManager>();
	}
	
	void OnDisable()
	{
		// Disabling hands the slot back so the formation's open count stays in step.
		if (myFormation != null)
			myFormation.RemoveUnitFromFormation(this);
	}
	
	/// <summary>
	/// Resets the unit and releases it from its slot.
	/// </summary>
	public void Reset()
	{
		if (mySlot != null)
		{
			try
			{
				// The owner components are looked up above the formation. If either is missing,
				// the exception is caught and the slot's Unit is left as it was.
				mySlot.BelongsToFormation.GetComponentInParent<EnemyHealthManager>().OnDying -= OnFormationOwnerDying;
				mySlot.BelongsToFormation.GetComponentInParent<PoolObject>().ObjectDespawned -= OnFormationOwnerDespawned;
				mySlot.Unit = null;
			}
			catch(System.NullReferenceException)
			{
				// Nothing to worry about; could be a projectile that lost its parent
			}
		}
		// These are cleared even when the unsubscribe above threw.
		mySlot = null;
		myFormation = null;
	}
	
	/// <summary>
	/// Moves to formation slot.
	/// </summary>
	/// <param name="restrictX">If set to <c>true</c> the unit cant move horizontally.</param>
	/// <param name="restrictY">If set to <c>true</c> the unit cant move vertically.</param>
	public void MoveTowardsFormationSlot(bool restrictX = false, bool restrictY = false)
	{
		if (myFormation == null || mySlot == null)
			return;
		
		moveVector = mySlot.WorldPosition - transform.position;

		// If we haven't arrived to the slot yet, move towards it
		if (moveVector.sqrMagnitude > sqrDistanceToSlotMargin)
		{
			// Speed ramps from 0 at the margin to full at about 1.41x the margin. With margin 0.5
			// (squared 0.25), a squared distance of 0.3125 gives 0.3125/0.25 - 1 = 0.25.
			moveVector = moveVector.normalized * Mathf.Clamp01((moveVector.sqrMagnitude / sqrDistanceToSlotMargin) - 1f);
			
			// MovementManager.Move receives x negated and y unchanged.
			float movex = restrictX ? 0 : -moveVector.x;
			float movey = restrictY ? 0 : moveVector.y;
			
			movementManager.Move(movex, movey);
		}
		// We have reached the slot, do whatever we want to here
		else
		{
			// Raised on every call while inside the margin, not just on first arrival, unless
			// releasing clears the slot.
			if (ArrivedToFormationSlot != null)
				ArrivedToFormationSlot();
			
			if (releaseWhenArrivingToSlot)
				myFormation.RemoveUnitFromFormation(this);
		}
	}
	
	/// <summary>
	/// Contact the manager and attempt to find an open formation slot
	/// </summary>
	/// <returns>true if an open slot was captured, false if there was no open slot.</returns>
	public bool FindNewFormationSlot()
	{
		// Let go of our old slot
		if (mySlot != null)
		{
			// Frees the old slot through its own formation so its open count goes back up.
			if (mySlot.BelongsToFormation != null)
				mySlot.BelongsToFormation.RemoveUnitFromFormation(this);
			Reset();
		}
		
		// Get the formation from the manager
		Formation newFormation = Singleton<ActiveObjectManager>.Instance.GetOpenFormation();
		// There was no open formation - so we must wait until one becomes available (or this soldier disappears)
		if (newFormation == null)
			return false;
		
		// Each assign call sets mySlot through AssignUnitToSlot; if the formation has no usable
		// slot, mySlot stays null.
		switch(assignMode)
		{
			case AssignMode.Closest:
				newFormation.AssignUnitToClosestSlot(this);
				break;
			case AssignMode.Furthest:
				newFormation.AssignUnitToFurthestSlot(this);
				break;
			case AssignMode.Random:
				newFormation.AssignUnitToRandomOpenSlot(this);
				break;
			case AssignMode.ClosestToTransform:
				newFormation.AssignUnitToClosestSlot(this, true);
				break;
		}
		
		// If mySlot isn't null, then we have been assigned to a slot - we can safely move on
		if (mySlot != null)
		{
			myFormation = mySlot.BelongsToFormation;
			// Reset undoes these subscriptions. Both components must exist above the formation, or
			// this throws.
			mySlot.BelongsToFormation.GetComponentInParent<EnemyHealthManager>().OnDying += OnFormationOwnerDying;
			mySlot.BelongsToFormation.GetComponentInParent<PoolObject>().ObjectDespawned += OnFormationOwnerDespawned;
			
			return true;
		}
		
		return false;
	}
	
	private void OnFormationOwnerDying(EnemyHealthManager sender, PlayerType killer)
	{
		// Frees the slot before telling listeners, so they see the unit already released.
		myFormation.RemoveUnitFromFormation(this);
		
		if (FormationOwnerDying != null)
			FormationOwnerDying();
	}
	
	private void OnFormationOwnerDespawned(PoolObject po)
	{
		Reset();
		
		if (FormationOwnerDespawned != null)
			FormationOwnerDespawned();
	}
}
