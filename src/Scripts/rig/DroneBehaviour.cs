/*
 * Keeps a drone hovering at its starting offset from its parent, easing toward it each frame with
 * a small sine bob. In game it tilts to face the input received through MovementManager.OnInput;
 * otherwise it faces forward with a slow roll wobble.
 */
using UnityEngine;

public class DroneBehaviour : MonoBehaviour
{
	public WeaponData weaponData { get; private set; }
	
	private Transform myTrans;
	private Transform parentTrans;
	private Vector3 anchorPosition;
	private Vector3 offset;
	
	private MovementManager movementManager;
	
	private float inputX;
	private float inputY;

	private void Awake()
	{
		myTrans = transform;
		parentTrans = myTrans.parent;
		
		offset = myTrans.position - parentTrans.position;
		movementManager = parentTrans.GetComponent<MovementManager>();

		if (movementManager != null)
			movementManager.OnInput += InputMovement;
		
		anchorPosition = parentTrans.position;
	}
	
	private void Update()
	{
		// Slerps a quarter of the way toward the target each frame, so the drone lags behind fast
		// parent motion.
		anchorPosition = Vector3.Slerp(anchorPosition, parentTrans.position + offset, 0.25f);
		
		if (Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame)
		{
			myTrans.position = anchorPosition + new Vector3(0.125f, 0.25f, 0.0625f) * Utility.TimeSine(3f);
			myTrans.rotation = Quaternion.LookRotation(Vector3.Normalize(new Vector3(inputX, inputY, 4f)));
		}
		else
		{
			myTrans.position = anchorPosition + new Vector3(0.125f, 0.25f, 0.0625f) * Utility.TimeSine(5f);
			myTrans.rotation = Quaternion.LookRotation(Vector3.forward) * Quaternion.AngleAxis(Utility.TimeSine(9f) * 3f, Vector3.forward);
		}
	}
	
	public void InputMovement(float x, float y)
	{
		// X is doubled and both axes are inverted. With z = 4 in Update, input (1, 0) aims along
		// (-2, 0, 4) normalized.
		inputX = -x * 2f;
		inputY = -y;
	}
}
