/*
 * Drives a model's local pose from a rest pose captured in Awake. Per-axis roll, yaw and pitch
 * angles can be animated over time with Pulse curves and an optional completion callback. A
 * look-at pitch offset is added on top. Each Update sums shake offsets and death-shake tumbles,
 * moves the parent MovementManager while dying, then writes the composed rotation. It also reports
 * mesh data (vertex count, batchability, bounds, a random vertex position), baking the skinned
 * mesh at most once per frame for animated models.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelPivot : MonoBehaviour
{
	[SerializeField]
	private GameObject modelObject;

	[SerializeField]
	private bool isAnimated;
	private Quaternion startRotation;

	private Quaternion targetRotation;

	private Vector3 startPosition;

	private MovementManager movementManager;

	private Transform myTrans;

	/// <summary>
	/// Indices follow the Rotation enum: 0 roll, 1 yaw, 2 pitch; origins hold each axis's value
	/// when its animation began.
	/// </summary>
	private float[] rotations = new float[3];
	private float[] rotationTargets = new float[3];
	private float[] rotationOrigins = new float[3];

	public enum Rotation
	{
		Roll,
		Yaw,
		Pitch
	}

	/// <summary>
	/// One callback slot per axis, invoked when that axis's pulse finishes.
	/// </summary>
	private System.Action[] rotationCallbacks = new System.Action[3];
	private Pulse[] rotationPulses = new Pulse[3];

	private List<DeathShake> deathShakes;
	private List<Pulse> shakePulses;

	/// <summary>
	/// Grows by 2.5 per second while death shakes run and sets how fast the parent spins and
	/// drifts.
	/// </summary>
	private float deathFloat;

	private bool isDying;

	private Mesh myMesh;

	private Vector3[] myMeshVertices;

    #region BatchableMeshSkinnedMesh

    /// <summary>
    /// -1 means not yet measured; the first VertexCount read stores the count and later mesh
    /// changes do not update it.
    /// </summary>
    private int vertCount = -1;

    /// <summary>
    /// Degrees set by LookAtDirection and added on top of the pitch angle.
    /// </summary>
    private float pitchOffset;

	private bool vertsUpdatedThisFrame;

    /// <summary>
    /// Always null for animated models; otherwise fetched from modelObject once and kept in the
    /// backing field.
    /// </summary>
    protected MeshFilter meshFilter
    {
        get
        {
            if (isAnimated)
                return null;

            if (privateMeshFilter == null)
                privateMeshFilter = modelObject.GetComponent<MeshFilter>();
            return privateMeshFilter;
        }
    }

    private MeshFilter privateMeshFilter;

    public int VertexCount
    {
        get
        {
            if (vertCount < 0)
                vertCount = GetMesh().vertexCount;

            return vertCount;
        }
    }

    public bool IsBatchable
    {
        // A model with 200 vertices is not batchable, so ColourizeMesh leaves it unchanged; no
        // model at all counts as batchable.
        get { return modelObject == null || VertexCount <= 180; }
    }

    public Bounds ModelBounds
    {
        get {
            if (isAnimated)
            {
                var skinnedMeshRenderer = modelObject.GetComponent<SkinnedMeshRenderer>();
                if (skinnedMeshRenderer != null)
                    return skinnedMeshRenderer.bounds;
            }
            else
            {
                var meshRenderer = modelObject.GetComponent<Renderer>();
                if (meshRenderer != null)
                    return meshRenderer.bounds;
            }
            // Fallback when the expected renderer is missing: zero-size bounds at the pivot's
            // position.
            return new Bounds(myTrans.position, Vector3.zero);
        }
    }

    /// <summary>
    /// Animated models bake their current pose into one reused Mesh on every call; static models
    /// take the filter's mesh once. Both paths refresh myMeshVertices, which RandomVertexPosition
    /// samples.
    /// </summary>
    public Mesh GetMesh()
    {
        if (modelObject == null)
            return null;

        if (isAnimated)
        {
            var skinnedMeshRenderer = modelObject.GetComponent<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                if (myMesh == null)
                    myMesh = new Mesh();

                skinnedMeshRenderer.BakeMesh(myMesh);
                myMeshVertices = myMesh.vertices;

                return myMesh;
            }
        }
        else
        {
            if (myMesh == null)
            {
                var filter = modelObject.GetComponent<MeshFilter>();
                if (filter != null)
                    myMesh = filter.mesh;
            }

            myMeshVertices = myMesh.vertices;

            return myMesh;
        }

        return null;
    }

	private void UpdateVertexPositions()
	{
		// Static models keep the vertices cached by GetMesh, and an animated model bakes at most
		// once per frame until LateUpdate clears the flag.
		if (!isAnimated || vertsUpdatedThisFrame)
			return;

		vertsUpdatedThisFrame = true;

		var skinnedMeshRenderer = modelObject.GetComponent<SkinnedMeshRenderer>();
		if (skinnedMeshRenderer != null)
		{
			if (myMesh == null)
				myMesh = new Mesh();

			skinnedMeshRenderer.BakeMesh(myMesh);
			myMeshVertices = myMesh.vertices;
		}
	}

	public void ColourizeMesh(Color colour)
	{
		if (!IsBatchable || meshFilter == null)
			return;
		Utility.ColourizeMesh(ref privateMeshFilter, colour);
	}

    #endregion

    public Vector2 Facing
    {
        get
        {
            // Applied first so the forward vector includes any progress of running rotation
            // pulses.
            UpdateRotation();
            return Utility.ConvertVectorTo2D(myTrans.forward);
        }
    }

    public Vector3 WaypointDirection
    {
        // Uses only the rest rotation and the look-at offset, turning local left about forward by
        // pitchOffset; roll, yaw and animated pitch are ignored.
        get { return startRotation * Quaternion.AngleAxis(pitchOffset, Vector3.forward) * Vector3.left; }
    }

    public Vector3 Direction
    {
        get
        {
            UpdateRotation();
            return myTrans.forward;
        }
    }

    /// <summary>
    /// Shortcut to set the rotation that points towards the desired (2D) world position.
    /// </summary>
    public void LookAtPosition(Vector3 worldPosition, bool allowNegativeRotation = false)
    {
        LookAtDirection(worldPosition - myTrans.position, allowNegativeRotation);
    }

    /// <summary>
    /// Sets the rotation needed for this particular ModelPivot's model to point in the given direction.
    /// </summary>
    public void LookAtDirection(Vector3 direction, bool allowNegativeRotation = false)
    {
        // While dying, look-at requests are dropped so the death tumble keeps control.
        if (isDying)
            return;

        // Casting to Vector2 drops z, so only the direction in the xy plane counts.
        direction = ((Vector2)direction).normalized;

        // Vector2.Angle is unsigned (0 to 180), so pointing up or down both give 90; the other
        // branch uses Utility.Angle2D instead.
        if (allowNegativeRotation)
            pitchOffset = Utility.Angle2D(Vector3.left, direction);
        else
            pitchOffset = Vector2.Angle(Vector2.left, direction);

        UpdateTargetRotation();
    }

	private Transform MeshTransform
	{
		get
		{
			if (!isAnimated)
				return modelObject.transform;
			// Animated models sample vertices relative to the first Animator found in the
			// children.
			return GetComponentInChildren<Animator>().transform;
		}
	}

	public Vector3 RandomVertexPosition
	{
		get
		{
			if (isAnimated)
				UpdateVertexPositions();

			var posOriginal = Utility.GetRandomVertexWorldPosition(MeshTransform, ref myMeshVertices);
			var relative = posOriginal - myTrans.position;
			// The offset from the pivot is divided by the pivot's local scale per axis; with scale
			// 2 an offset of (4,0,0) becomes (2,0,0).
			if (isAnimated)
				relative = new Vector3(relative.x/myTrans.localScale.x, relative.y/myTrans.localScale.y, relative.z/myTrans.localScale.z);
			return myTrans.position + relative;
		}
	}

	public void Shake(float duration, float power = 1f)
	{
		// The random sign varies the direction from one shake to the next.
		shakePulses.Add(new Pulse(duration, Curves.Instance.shortShakeCurve, power*Utility.RandomSign));
	}

	public void Shake(float duration, AnimationCurve curve, float power = 1f)
	{
		shakePulses.Add(new Pulse(duration, curve, power*Utility.RandomSign));
	}

	/// <summary>
	/// Stores the local rest pose that every rotation and shake offset is applied to, and fills the
	/// vertex cache.
	/// </summary>
	private void Awake()
	{
		myTrans = transform;

		movementManager = GetComponentInParent<MovementManager>();

		startRotation = myTrans.localRotation;
		startPosition = myTrans.localPosition;

		targetRotation = startRotation;

		GetMesh();
	}

	/// <summary>
	/// Re-enabling restores the rest pose and discards all shakes, pulses, angles and dying state.
	/// </summary>
	private void OnEnable()
	{
		myTrans.localRotation = startRotation;
		myTrans.localPosition = startPosition;
		targetRotation = startRotation;

		deathShakes = new List<DeathShake>();

		rotations = new float[3];
		rotationTargets = new float[3];
		rotationPulses = new Pulse[3];
		rotationOrigins = new float[3];
		pitchOffset = 0f;

		deathFloat = 0f;

		isDying = false;

		shakePulses = new List<Pulse>();
	}

	private void Update()
	{
		Vector3 shake = HandleShaking();

		if (deathShakes.Count > 0)
		{
			Quaternion fullRot = Quaternion.identity;

			// Backwards iteration lets RemoveAt drop finished shakes without skipping the next
			// one.
			for (int i = deathShakes.Count - 1; i >= 0; i--)
			{
				shake += deathShakes[i].GetOffset();
				fullRot *= deathShakes[i].GetRotation();
				if (deathShakes[i].IsDone)
					deathShakes.RemoveAt(i);
			}

			// eulerAngles lie in 0 to 360, so a -1 degree step adds 359, which yields the same
			// orientation once fed to AngleAxis.
			Vector3 angles = fullRot.eulerAngles;

			rotations[0] += angles.z;
			rotations[1] += angles.y;
			rotations[2] += angles.x;

			// Moves the parent MovementManager, not this pivot: it spins about world z at
			// deathFloat degrees per second and drifts left at 1.5 + 1.5 * deathFloat units per
			// second, about 5.25 after one second.
			movementManager.transform.Rotate(Vector3.forward, deathFloat * Time.deltaTime, Space.World);
			movementManager.transform.Translate(Vector3.left * (1.5f + deathFloat * 1.5f) * Time.deltaTime, Space.World);

			deathFloat += Time.deltaTime * 2.5f;
		}

		// Position is written only while some shake is non-zero.
		if (shake != Vector3.zero)
			myTrans.localPosition = startPosition + shake;

		UpdateRotation();
	}

	private void LateUpdate()
	{
		// Runs after every Update, allowing one fresh bake next frame.
		vertsUpdatedThisFrame = false;
	}

	private void UpdateRotation()
	{
		UpdateTargetRotation();
		if (!myTrans.localRotation.Equals(targetRotation))
			myTrans.localRotation = targetRotation;
	}

	private Vector3 HandleShaking()
	{
		Vector3 shake = Vector3.zero;

		for (int i = shakePulses.Count - 1; i >= 0; i--)
		{
			if (shakePulses[i] == null)
				continue;

			// The x component comes from zeroSumCurve at the pulse's progress scaled by the
			// amplitude's magnitude; y is half the pulse's current value.
			shake += new Vector3(Curves.Instance.zeroSumCurve.Evaluate(shakePulses[i].TimeFactor) * Mathf.Abs(shakePulses[i].Amplitude), shakePulses[i].Value / 2f);

			// Finished pulses are nulled in place and skipped on later frames.
			if (shakePulses[i].IsDone)
				shakePulses[i] = null;
		}

		return shake;
	}

	private void HandleRotationPulses()
	{
		// While dying, the angles are driven only by death shakes.
		if (isDying)
			return;

		for (int i = 0; i < rotationPulses.Length; i++)
		{
			if (rotationPulses[i] == null)
				continue;

			rotations[i] = Utility.UnlimitedLerp(rotationOrigins[i], rotationTargets[i], rotationPulses[i].Value);
			if (rotationPulses[i].IsDone)
			{
				// The pulse is cleared before the callback runs, so the axis reads as idle inside
				// it.
				rotationPulses[i] = null;
				if (rotationCallbacks[i] != null)
				{
					rotationCallbacks[i]();
					rotationCallbacks[i] = null;
				}
			}
		}
	}

	public void Die()
	{
		// Clearing targets and pulses stops every axis animation while keeping the current angles,
		// so the tumble starts from the present pose.
		isDying = true;
		rotationTargets = new float[3];
		rotationPulses = new Pulse[3];
		rotationOrigins = new float[3];
	}

    #region animation
    public void AnimateRotation(Rotation rotation, float angle, float duration = 1f, System.Action callback = null)
	{
		AnimateRotation(rotation, angle, Curves.Instance.smoothTransitionCurve, duration, callback);
	}

	public void DoDeathShake(Vector3 position, float duration, float amount = 1f)
	{
		deathShakes.Add(new DeathShake(Utility.DirectionVector(position, myTrans.position), duration, amount));
	}

	public void DoDeathShake(Vector3 axis, float duration, AnimationCurve curve, float amount = 1f)
	{
		deathShakes.Add(new DeathShake(axis, Vector3.zero, duration, curve, amount));
	}

	/// <summary>
	/// The animation starts from the axis's current angle; a new call on the same axis replaces its
	/// running pulse and callback.
	/// </summary>
	public void AnimateRotation(Rotation rotation, float angle, AnimationCurve curve, float duration = 1f, System.Action callback = null)
	{
		rotationOrigins[(int)rotation] = rotations[(int)rotation];
		rotationTargets[(int)rotation] = angle;
		rotationPulses[(int)rotation] = new Pulse(duration, curve, false);
		rotationCallbacks[(int)rotation] = callback;
	}

	private struct DeathShake
	{
		private Vector3 axis;

		private Vector3 dir;

		private Pulse pulse;

		public DeathShake(Vector3 direction, float duration, float amount = 1f)
		{
			dir = direction;
			// Averaging a random unit vector with the direction tilts the tumble axis toward that
			// direction.
			axis = (Random.onUnitSphere + dir) / 2f;
			pulse = new Pulse(duration, Curves.Instance.bounceCurve, amount);
		}

		public DeathShake(Vector3 axis, Vector3 direction, float duration, AnimationCurve curve, float amount = 1f)
		{
			dir = direction;
			this.axis = axis;
			pulse = new Pulse(duration, curve, amount);
		}

		public bool IsDone
		{
			// A missing pulse counts as finished so the entry is removed.
			get { return pulse == null || pulse.IsDone; }
		}

		public Vector3 GetOffset()
		{
			// The axis-only constructor stores a zero direction, giving rotation without drift.
			if (dir == Vector3.zero)
				return dir;

			// Both offset and rotation scale by Time.deltaTime, so pulse values act as rates per
			// second summed each frame.
			return dir * (pulse.Value / 2f) * Time.deltaTime;
		}

		public Quaternion GetRotation()
		{
			return Quaternion.AngleAxis(pulse.Value * Time.deltaTime, axis);
		}
	}

    #endregion

    #region rotation

    public float Roll
    {
        get { return rotations[0]; }
        set
        {
            rotations[0] = value;
            UpdateTargetRotation();
        }
    }

    public float Yaw
    {
        get { return rotations[1]; }
        set
        {
            rotations[1] = value;
            UpdateTargetRotation();
        }
    }

    public float Pitch
    {
        // Reads include pitchOffset but writes set only the base angle: with an offset of 30,
        // setting Pitch to 10 reads back 40.
        get { return rotations[2] + pitchOffset; }
        set
        {
            rotations[2] = value;
            UpdateTargetRotation();
        }
    }

    public void ChangeRotation(Rotation axis, float rotation)
    {
        switch (axis)
        {
            case Rotation.Pitch:
                Pitch = rotation;
                break;
            case Rotation.Yaw:
                Yaw = rotation;
                break;
            case Rotation.Roll:
                Roll = rotation;
                break;
        }
    }

    private void UpdateTargetRotation()
    {
        HandleRotationPulses();
        // Composition order is rest rotation, then roll about z, pitch plus offset about x, then
        // yaw about y; changing the order changes the resulting pose.
        targetRotation = startRotation * Quaternion.AngleAxis(rotations[0], Vector3.forward) * Quaternion.AngleAxis(rotations[2] + pitchOffset, Vector3.right) * Quaternion.AngleAxis(rotations[1], Vector3.up);
    }

    #endregion
}
