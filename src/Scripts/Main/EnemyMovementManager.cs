/*
 * Moves an enemy by direct translation, by Waypoint-driven moves, or along a named iTween path,
 * with movement gated on stun, freeze and warp-in state. Stun is a counter: overlapping stuns each
 * add one, and the path tween pauses only when the count leaves 0 and resumes when it returns to
 * 0. OnEnable subscribes to the health manager's OnDying to drop path movement when dying starts,
 * and OnDisable unsubscribes. The Waypoint is created lazily, only when a ModelPivot child exists,
 * and is kept across spawns.
 */
using UnityEngine;
using System.Collections;

public class EnemyMovementManager : MovementManager
{
    /// <summary>
    /// Number of stuns still active. Each Stun call adds one, and its RemoveStun coroutine
    /// subtracts one.
    /// </summary>
    private int stun;

    string pathName;
    bool usePathToMove;
    /// <summary>
    /// The iTween component added by SetMovementPath. It is destroyed when UsePathToMove is set to
    /// false.
    /// </summary>
    iTween moveToPathTween;

    [SerializeField]
    protected bool canBeStunned = true;

    private ModelPivot privateModelPivot;

    /// <summary>
    /// Once a lookup finds no ModelPivot, this stays false, so later calls return null without
    /// searching again.
    /// </summary>
    private bool hasModelPivot = true;

    public bool CanBeStunned
    {
        get
        {
            return canBeStunned;
        }
        set
        {
            canBeStunned = value;
        }
    }

    protected ModelPivot modelPivot
    {
        get
        {
            if (!hasModelPivot)
                return null;

            if (privateModelPivot == null)
            {
                privateModelPivot = GetComponentInChildren<ModelPivot>();

                if (privateModelPivot == null)
                {
                    hasModelPivot = false;
                    return null;
                }
            }

            return privateModelPivot;
        }
    }

    protected bool isFrozen;
    public bool IsFrozen
    {
        get
        {
            return isFrozen;
        }
        set
        {
            // Freezing pauses or resumes every iTween on the object. Move and SimpleMove also
            // return early while frozen.
            isFrozen = value;

            if (isFrozen)
            {
                PausePathMovement();
            }
            else
            {
                ResumePathMovement();
            }
        }
    }

    private Waypoint privateWaypoint;
    public Waypoint waypoint
    {
        get
        {
            // Returns null when the enemy has no ModelPivot child, because SetupWaypoint then
            // creates nothing.
            SetupWaypoint();
            return privateWaypoint;
        }
    }

    public void SetupWaypoint()
    {
        if (GetComponentInChildren<ModelPivot>() == null)
            return;

        if (privateWaypoint == null)
        {
            // Created once and bound to this transform. It is kept across pool reuse because
            // privateWaypoint is never cleared.
            privateWaypoint = Instantiate(Singleton<ItemManager>.Instance.waypointPrefab.gameObject).GetComponent<Waypoint>();
            privateWaypoint.Setup(transform);
        }
    }

    public bool UsePathToMove
    {
        get
        {
            return usePathToMove;
        }
        set
        {
            usePathToMove = value;
            // Turning path use off destroys the running path tween, so ResumeDefaultMovement and
            // PathEnded will not fire for it.
            if (!usePathToMove && moveToPathTween != null)
            {
                Destroy(moveToPathTween);
                moveToPathTween = null;
            }
        }
    }

    public bool IsStunned
    {
        get
        {
            if (stun > 0)
                return true;

            return false;
        }
    }

    [HideInInspector]
    public bool isWarpingIn;




    private EnemyHealthManager privateHealthManager;
    protected EnemyHealthManager healthManager
    {
        get
        {
            if(privateHealthManager == null)
            {
                privateHealthManager = GetComponent<EnemyHealthManager>();
            }
            return privateHealthManager;
        }
    }

    private EnemyWarpManager privateWarpManager;
    public EnemyWarpManager warpManager
    {
        get
        {
            if (privateWarpManager == null)
            {
                privateWarpManager = GetComponent<EnemyWarpManager>();
            }
            return privateWarpManager;
        }
    }

    public delegate void MovementAction();
    public event MovementAction PathEnded;

    protected override void OnEnable()
    {
        base.OnEnable();

        SetupWaypoint();

        // Removes an iTween left over from a previous life of this pooled object.
        if (GetComponent<iTween>() != null)
        {
            Destroy(GetComponent<iTween>());
            moveToPathTween = null;
        }

        // Resetting is consistent because OnDisable stopped any pending RemoveStun coroutines,
        // which cannot decrement later.
        stun = 0;
        // Paired with the unsubscribe in OnDisable, so each enable adds exactly one handler.
        healthManager.OnDying += HandleOnDying;
    }

    private void HandleOnDying(EnemyHealthManager sender, PlayerType killer)
    {
        UsePathToMove = false;
    }

    private void OnDisable()
    {
        healthManager.OnDying -= HandleOnDying;
        UsePathToMove = false;
        // Also cancels pending RemoveStun coroutines, leaving the stun count to OnEnable.
        StopAllCoroutines();
    }

    /// <summary>
    /// Called by name through iTween's oncomplete option, so renaming this method silently stops
    /// PathEnded from firing.
    /// </summary>
    protected virtual void ResumeDefaultMovement()
    {
        if (PathEnded != null)
        {
            PathEnded();
        }
    }

    public virtual void PausePathMovement()
    {
        iTween.Pause(gameObject);
    }

    public virtual void ResumePathMovement()
    {
        iTween.Resume(gameObject);
    }

    public void SimpleMove(Vector2 input)
    {
        // If warping in, don't move.
        if (isWarpingIn || isFrozen)
        {
            return;
        }

        if (stun <= 0)
        {
            // Listeners receive the raw input. Horizontal input moves along local z and vertical
            // along local y, and only while the Waypoint is idle.
            TriggerOnInput(input.x, input.y);
            if (!waypoint.IsMoving)
            {
                if (input.x != 0 || input.y != 0)
                    myTrans.Translate(new Vector3(0, input.y, input.x) * speed * Time.deltaTime);
            }
        }
        else
        {
            // While stunned, listeners are told the input is zero.
            TriggerOnInput(0, 0);
        }
    }

    public override void Move(float horizontalInput = 0, float verticalInput = 0)
    {
        // If warping in, don't move.
        if (isWarpingIn || isFrozen)
        {
            return;
        }

        if (stun <= 0)
        {
            Vector3 movementInput = new Vector3(0, verticalInput, horizontalInput);

            Vector3 waypointInput = waypoint.HandleWaypointMovement();

            // Unlike SimpleMove, this reports the Waypoint's movement input, not the given input.
            TriggerOnInput(waypointInput.x, waypointInput.y);

            if (!waypoint.IsMoving)
            {
                if (movementInput.y != 0 || movementInput.z != 0)
                {
                    myTrans.Translate(movementInput * speed * Time.deltaTime);
                }
            }
        }
        else
        {
            TriggerOnInput(0, 0);
        }
    }

    public void SetMovementPath(string pathName, float pathDuration = 0)
    {
        this.pathName = pathName;
        // An empty name turns path movement off and destroys any running path tween.
        UsePathToMove = pathName.Length > 0;
        MovementPath path;
        if (usePathToMove && (Singleton<MovementPathManager>.Instance.TryGetMovementPath(pathName, out path)))
        {
            Hashtable pathHash = new Hashtable();
            pathHash.Add("oncompletetarget", gameObject);
            pathHash.Add("oncomplete", "ResumeDefaultMovement");
            pathHash.Add("path", MovementPath.GetPath(pathName));
            pathHash.Add("easetype", path.pathEasingType);
            pathHash.Add("looptype", path.pathLoopingType);
            pathHash.Add("orienttopath", path.orientToPath);
            pathHash.Add("lookahead", 0.1f);
            // The path either moves at this enemy's speed or over a fixed time. A pathDuration of
            // 0 falls back to the path's own duration. For example, 0 with a path duration of 3
            // gives "time" 3.
            pathHash.Add(path.useMovementSpeed ? "speed" : "time",
                path.useMovementSpeed ? GetComponent<EnemyMovementManager>().speed : (pathDuration == 0) ? path.duration : pathDuration);

            iTween.MoveTo(gameObject, pathHash);
            // Kept so that UsePathToMove can destroy this tween later.
            moveToPathTween = GetComponent<iTween>();

            if (gameObject.name.Contains("Asteroid Small"))
            {
                Debug.Log("Set " + pathName + " for " + gameObject.name);
            }
        }
    }

    public void Stun(float duration)
    {
        // Ignored entirely when canBeStunned is off, so the count never rises.
        if (!canBeStunned)
            return;

        // Only the first overlapping stun pauses the path. Example: stuns of 0.1 s and 0.5 s pause
        // once and resume after 0.5 s.
        if (stun == 0 && usePathToMove)
        {
            iTween.Pause(gameObject);
        }

        stun++;
        StartCoroutine(RemoveStun(duration));
    }

    private IEnumerator RemoveStun(float duration)
    {
        yield return new WaitForSeconds(duration);
        stun--;

        // The path resumes only when the last active stun expires.
        if (stun == 0 && usePathToMove)
        {
            iTween.Resume(gameObject);
        }
    }

    private void ColourizeMesh(Color colour)
    {
        if (modelPivot == null)
            return;

        modelPivot.ColourizeMesh(colour);
    }

    public void MoveToAndRotate(Vector3 targetPosition, float targetAngle, float duration, AnimationCurve movementCurve, bool interruptMovement = false, System.Action callback = null)
    {
        // A missing Waypoint, meaning no ModelPivot, makes the move a no-op and the callback never
        // runs.
        if (waypoint == null)
            return;

        waypoint.MoveTo(targetPosition, duration, movementCurve, interruptMovement, callback);
        waypoint.RotateTo(targetAngle, duration, movementCurve, interruptMovement);
    }

    public void MoveToAndRotate(Vector3 targetPosition, float targetAngle, float duration, bool interruptMovement = false, System.Action callback = null)
    {
        // Uses the shared smooth transition curve.
        MoveToAndRotate(targetPosition, targetAngle, duration, Curves.Instance.smoothTransitionCurve, interruptMovement, callback);
    }

    public void MoveToAndLookAt(Vector3 moveTargetPosition, Vector3 lookTargetPosition, float duration, AnimationCurve movementCurve, bool interruptMovement = false, System.Action callback = null)
    {
        if (waypoint == null)
            return;

        // Set us in motion.
        waypoint.MoveTo(moveTargetPosition, duration, movementCurve, interruptMovement, callback);

        waypoint.LookAt(lookTargetPosition, duration, movementCurve, interruptMovement);
    }

    public void MoveToAndLookAt(Vector3 moveTargetPosition, Vector3 lookTargetPosition, float duration, bool interruptMovement = false, System.Action callback = null)
    {
        MoveToAndLookAt(moveTargetPosition, lookTargetPosition, duration, Curves.Instance.smoothTransitionCurve, interruptMovement, callback);
    }

    public void StopWaypointMovement(Waypoint.StopStyle stopStyle)
    {
        if (waypoint == null)
            return;

        waypoint.StopWaypointMovement(stopStyle);
    }
}
