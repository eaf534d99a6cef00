/*
 * Moves an enemy from an origin point to a target over a short timed pulse when it warps into
 * play, then hands control to its behaviour. Setup enables the component, builds the pulse and,
 * depending on the mode, makes the enemy intangible or invulnerable. Update then places the enemy
 * along the pulse each frame. When the pulse is done, Update lifts that protection, activates and
 * sets up the behaviour, clears the warping flag, disables itself and raises OnWarpEnded.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyBehaviour))]
[RequireComponent(typeof(EnemyMovementManager))]
public class EnemyWarpManager : MonoBehaviour
{
    public delegate void WarpAction();
    /// <summary>
    /// Raised after the component has disabled itself, and only when there are subscribers.
    /// </summary>
    public event WarpAction OnWarpEnded;
    
    public enum WarpInMode
    {
        Intangible,
        Invulnerable,
        TakeDamage,
    }

    /// <summary>
    /// Chooses which protection Setup applies and Update removes; TakeDamage applies none.
    /// </summary>
    [SerializeField] private WarpInMode warpInMode;
    [SerializeField] private bool overrideDefaultWarp = false;
    [SerializeField] private AnimationCurve overrideCurve = null;
    [SerializeField] private float warpInDuration = 0.25f;

    private Transform myTrans = null;
    private EnemyBehaviour behaviour = null;
    private EnemyHealthManager healthManager = null;
    private EnemyMovementManager movementManager = null;

    private MovementPulse warpInPulse = null;
    private Vector3 movementOffset = Vector3.zero;
    private Vector3 warpInTarget;

    public Vector3 WarpInTarget
    {
        get
        {
            return warpInTarget;
        }
    }

    public void Setup(Vector3 originPosition, Vector3 targetPosition)
    {
        this.enabled = true;
        // Uses the shared warp-in curve unless overrideDefaultWarp is set, in which case
        // overrideCurve is used.
        this.warpInPulse = new MovementPulse(originPosition, targetPosition, 
            this.warpInDuration, ((overrideDefaultWarp) ? 
            overrideCurve : Curves.Instance.warpInCurve));
        warpInTarget = targetPosition;
        this.movementManager.isWarpingIn = true;
        // Reset so that an offset left over from an earlier warp does not shift this one.
        movementOffset = Vector3.zero;
        

        switch (this.warpInMode)
        {
            case WarpInMode.Intangible:
                this.healthManager.IsIntangible = true;
                break;
            case WarpInMode.Invulnerable:
                this.healthManager.IsInvulnerable = true;
                break;
            case WarpInMode.TakeDamage:
                break;
            default:
                break;
        }
    }

    private void Awake()
    {
        this.behaviour = this.GetComponent<EnemyBehaviour>();
        this.healthManager = this.GetComponent<EnemyHealthManager>();
        this.behaviour.warpManager = this;
        this.movementManager = this.GetComponent<EnemyMovementManager>();
        this.myTrans = this.behaviour.myTrans;
    }

    private void Update()
    {
        if (warpInPulse != null)
        {
            // If normal speed would move the enemy further this frame than its gap to the pulse
            // point, the extra is added along its facing. For example, speed 4 and deltaTime 0.5
            // give 2, so a gap of 0.5 adds 1.5; the offset then persists for the rest of the warp.
            float overlap = movementManager.speed * Time.deltaTime - 
                Vector3.Distance(myTrans.position, warpInPulse.Position);
            if (overlap > 0)
                movementOffset += myTrans.forward * overlap;

            myTrans.position = warpInPulse.Position + movementOffset;

            if (warpInPulse.IsDone)
            {
                switch (this.warpInMode)
                {
                    case WarpInMode.Intangible:
                        this.healthManager.IsIntangible = false;
                        break;
                    case WarpInMode.Invulnerable:
                        this.healthManager.IsInvulnerable = false;
                        break;
                    case WarpInMode.TakeDamage:
                        break;
                    default:
                        break;
                }

                this.behaviour.isActive = true;
                behaviour.SetupBehaviour();
                // Clearing the pulse makes later Update calls do nothing until Setup runs again.
                warpInPulse = null;
                movementManager.isWarpingIn = false;
                this.enabled = false;

                if (OnWarpEnded != null)
                {
                    OnWarpEnded();
                }

            }
        }
    }
}
