/*
 * A flying enemy that weaves up and down on a repeating curve, tilting with it, and makes barrel
 * rolls: quick vertical jumps with a full 360° roll. With an evasion trigger, rolls answer player
 * bullets entering it; without one, a coroutine rolls at a fixed interval. SetupBarrelRoll runs at
 * setup and again whenever the movement path ends, so rolling starts only once the fighter is off
 * its path. Update does nothing while inactive, on a path or stunned.
 */
using UnityEngine;
using System.Collections;

public class FighterBehaviour : EnemyBehaviour
{
    [SerializeField] private float movementFrequency;
    [SerializeField] private AnimationCurve movementCurve = null;
    [SerializeField] private float tiltRotationAngle = 45;
    
    [SerializeField] private bool doBarrelRoll;
    [SerializeField] private int barrelRollCount;
    [SerializeField] private float barrelRollInterval;
    [SerializeField] private Collider2D evasionTrigger = null;
    [SerializeField] private bool allowScreenExit = false;
    private float barrelRollDistance;
    private int barrelRollsDone;
    private float yMovement;
    private MovementPulse barrelRollPulse = null;

    private float startTime;

    protected override void OnSpawn()
    {
        base.OnSpawn();

    }

    protected override void OnSetup()
    {
        SetupBarrelRoll();
        // Removed in OnDisable so a pooled fighter does not gather duplicate handlers.
        movementManager.PathEnded += SetupBarrelRoll;
        startTime = Time.time;
        StartFiring(0);
        base.OnSetup();
    }

    private void OnDisable()
    {
        this.StopAllCoroutines();
        barrelRollPulse = null;
        movementManager.PathEnded -= SetupBarrelRoll;
    }

    private void Update()
    {
        if (!isActive || movementManager.UsePathToMove || movementManager.IsStunned)
            return;

        if (barrelRollPulse != null)
        {
            movementManager.Move(1, 0);
            myTrans.position = new Vector3(myTrans.position.x, barrelRollPulse.Position.y, myTrans.position.z);
            // Weave tilt plus a roll that goes from 0 to 360° as the pulse runs.
            Pivot.Roll = tiltRotationAngle * yMovement + Mathf.Lerp(0, 360, barrelRollPulse.Value);

            if (barrelRollPulse.IsDone)
            {
                barrelRollPulse = null;
                // Trail 0 shows in normal flight, trails 1 and 2 during a roll.
                StartTrail(0);
                StopTrail(1);
                StopTrail(2);
            }
        }
        else
        {
            // movementFrequency acts as a period in seconds. With 4 and 10 s elapsed, phase = (10
            // % 4)/4 = 0.5.
            yMovement = movementCurve.Evaluate((Time.time - startTime) % movementFrequency / movementFrequency);
            Pivot.Roll = tiltRotationAngle * yMovement;
            movementManager.Move(0.5f, yMovement * 0.25f);
        }

    }

    private void SetupBarrelRoll()
    {
        // Overwrites the serialized value, so rolling depends only on whether a path is in use.
        doBarrelRoll = !movementManager.UsePathToMove;

        if (doBarrelRoll)
        {
            barrelRollDistance = CameraManager.CameraBounds.height * 0.2f;
            barrelRollsDone = 0;

            if (evasionTrigger != null)
            {
                evasionTrigger.enabled = doBarrelRoll;
            }
            else
            {
                // Interval kept between one roll length (1/movementFrequency) and 20 s;
                // movementFrequency 4 gives a minimum of 0.25 s.
                barrelRollInterval = Mathf.Clamp(barrelRollInterval, 1 / movementFrequency, 20);
                StartCoroutine(BarrelRollRoutine());
            }
            
        }
    }

    IEnumerator BarrelRollRoutine()
    {
        // A barrelRollCount of 0 means rolling never stops.
        while (barrelRollCount == 0 || barrelRollsDone < barrelRollCount)
        {
            yield return new WaitForSeconds(barrelRollInterval);
            BarrelRoll();
            barrelRollsDone++;
        }
    }

    private void BarrelRoll()
    {
        // Rolls the way the weave is heading, clamped so the target never passes the current y in
        // the other direction and stays within 0.85 of the camera edge, or 1.2 when allowed to
        // leave. Example: top 10, y 8, distance 4 gives clamp(12, 8, 8.5) = 8.5.
        float yPos = yMovement > 0 ? 
            Mathf.Clamp(myTrans.position.y + barrelRollDistance, myTrans.position.y, CameraManager.CameraBounds.top * (allowScreenExit? 1.2f: 0.85f)) : 
            Mathf.Clamp(myTrans.position.y - barrelRollDistance, CameraManager.CameraBounds.bottom * (allowScreenExit? 1.2f: 0.85f), myTrans.position.y);

        Vector3 nextTarget = new Vector3(myTrans.position.x, yPos, myTrans.position.z);

        // The trigger stays off until SetupBarrelRoll runs again.
        if (evasionTrigger != null)
            evasionTrigger.enabled = false;

        barrelRollPulse = new MovementPulse(myTrans.position, nextTarget, 1 / movementFrequency, Curves.Instance.smoothTransitionCurve);
        StopTrail(0);
        StartTrail(1);
        StartTrail(2);
    }

    IEnumerator AttackDelayRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartFiring();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("PlayerBullets"))
        {
            // Fires weapon system 1 once as a counterattack, only if it exists.
            if (weaponManager.weaponSystems.Length > 1)
            {
                weaponManager.weaponSystems[1].FireSingle();
            }

            BarrelRoll();
        }
    }
}
