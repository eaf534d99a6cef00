/*
 * Base for Rigidbody2D movers. Turning physics on applies fixed gravity, drag and free rotation.
 * Turning it off restores the body values captured the first time the body was fetched. OnEnable
 * turns physics off, so that first capture happens before these values change. Raw axis input is
 * eased toward its target, limited to the unit circle and then passed to OnInput subscribers.
 */
using UnityEngine;

/// <summary>
/// A movement manager, detailing how different gameobjects can move in the game world.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public abstract class MovementManager : MonoBehaviour {
	public delegate void InputAction(float xInput, float yInput);
	public event InputAction OnInput;

	public float speed;

	#region Cached Components
	Rigidbody2D privateBody;
	protected Rigidbody2D myBody
	{
		get {
			SetPrivateBody();
			return privateBody;
		}
	}

	RigidbodySettings bodySettings;

	void SetPrivateBody()
	{
		if (privateBody == null)
		{
			privateBody = GetComponent<Rigidbody2D> ();
			bodySettings = new RigidbodySettings (privateBody);
		}
	}
	#endregion

	#region Physics Related Methods and Variables
	bool physicsEnabled;

	public bool PhysicsEnabled
	{
		get
		{
			return physicsEnabled;
		}
		set
		{
			physicsEnabled = value;
			SetPrivateBody();
			if (physicsEnabled)
			{
				myBody.gravityScale = 1f;
				myBody.angularDrag = 10f;
				myBody.drag = 1f;
				myBody.freezeRotation = false;
			}
			else
			{
				// Puts back the values captured by SetPrivateBody, including mass, which enabling
				// never changes.
				bodySettings.Apply (myBody);
			}
		}
	}

	public void SetCenterOfMass(Vector2 position)
	{
		myBody.centerOfMass = position;
	}

	/// <summary>
	/// Applies an impulse at a world position, and does nothing while physics is off.
	/// </summary>
	public void ApplyForce(Vector2 position, Vector2 force)
	{
		if (PhysicsEnabled)
		{
			myBody.AddForceAtPosition(force, position, ForceMode2D.Impulse);
		}
	}

	public void AddForce(Vector2 force)
	{
		if (PhysicsEnabled)
		{
			myBody.AddForce(force);
		}
	}
	#endregion

	#region Transform Access
	Transform privateTrans;
	protected Transform myTrans {
		get {
			if (privateTrans == null) {
				privateTrans = transform;
			}
			return privateTrans;
		}
	}
	#endregion
	#region Virtual Inputs
	Vector2 virtualInput;

	public void TriggerOnInput(float xInput, float yInput)
	{
		// Smoothing only advances while something is subscribed, so without subscribers
		// virtualInput stays where it was.
		if (OnInput != null)
		{
			UpdateVirtualInput(xInput, yInput);
			OnInput(virtualInput.x, virtualInput.y);
		}
	}

	protected virtual void OnEnable()
	{
		PhysicsEnabled = false;
		virtualInput = Vector2.zero;
	}

	float virtualInputForce = 8f;

	public void UpdateVirtualInput(float horizontalInput, float verticalInput)
	{
		UpdateVirtualAxis (Mathf.Clamp(horizontalInput, -1f, 1f), ref virtualInput.x);
		UpdateVirtualAxis (Mathf.Clamp(verticalInput, -1f, 1f), ref virtualInput.y);
		// Keeps diagonals within length 1; for example, (1, 1) becomes about (0.707, 0.707).
		virtualInput = Vector2.ClampMagnitude(virtualInput, 1f);
	}
	
	private void UpdateVirtualAxis(float input, ref float axisValue)
	{
		float difference = axisValue - input;
		
		// Each axis moves at most deltaTime × 8 toward the input and snaps to it once it is close.
		// At a deltaTime of 0.02 the step is 0.16, so 0 reaches 1 after seven frames: six steps
		// reach 0.96, and the remaining 0.04 snaps.
		if (Mathf.Abs (difference) <= (Time.deltaTime * virtualInputForce))
		{
			axisValue = input;
		}
		else if (difference > 0f)
		{
			axisValue = Mathf.Max (axisValue - Time.deltaTime * virtualInputForce, -1f);
		}
		else if (difference < 0f)
		{
			axisValue = Mathf.Min (axisValue + Time.deltaTime * virtualInputForce, 1f);
		}
	}

	#endregion

	#region Abstract Methods
	/// <summary>
	/// Moves the object horizontally on the local coordinate system, so x = 1, y = 0 would push the object to its local right.
	/// </summary>
	public abstract void Move (float horizontalInput = 0, float verticalInput = 0);
	#endregion
	
	private struct RigidbodySettings
	{
		float drag;
		float angularDrag;
		float mass;
		float gravityScale;
		bool freezeRotation;
		
		public RigidbodySettings(Rigidbody2D body)
		{
			drag = body.drag;
			angularDrag = body.angularDrag;
			mass = body.mass;
			freezeRotation = body.freezeRotation;
			gravityScale = body.gravityScale;
		}
		
		public void Apply(Rigidbody2D body)
		{
			body.drag = drag;
			body.angularDrag = angularDrag;
			body.mass = mass;
			body.freezeRotation = freezeRotation;
			body.gravityScale = gravityScale;
		}
	}
}
