using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Special melee: an instant dash in the input direction that damages everything along the path and
/// stops at indestructible targets.
/// </summary>
public class SilverWolfAnimationManager : PlayerAnimationManager
{
    // Range after dashing in which enemies stop the player
    private float dashRange = 45f;
    private PlayerHealthManager myHealthManager;
    private PlayerMeleeManager meleeManager;
    private Vector2 dashDirection;
    private float meleeDamage;
    private Rigidbody2D myBody;
    private int layerMask;
    // These tags will count as "targets" for the dash
    private string[] targetTags = { "Enemy", "Neutral" };
    private string dashSoundGroup = "silverwolf_dash";

    protected override void Awake ()
    {
        base.Awake();
        myBody = myInputManager.GetComponent<CircleCollider2D>().attachedRigidbody;
        myHealthManager = myBody.GetComponent<PlayerHealthManager>();
        meleeManager = myBody.GetComponentInChildren<PlayerMeleeManager>();
        layerMask = Utility.GetBulletLayerMask(9, true);
    }

    protected override void Update ()
    {
        base.Update();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        meleeDamage = 1000f;
    }

    public override bool StartSpecialMelee(float x, float y)
    {
        SetDashDirection(x, y);
        myInputManager.LockInput(x, y, false);
        Dash();
        return true;
    }

    public override void StopSpecialMelee()
    {
        meleeManager.StopMelee();
        myInputManager.UnlockInput();
        dashDirection = Vector2.zero;
    }

    /// <summary>
    /// Each axis snaps to -1, 0 or 1 at a 0.5 threshold, so (0.6, -0.8) becomes (1, -1).
    /// </summary>
    private void SetAnimatorDashDirection()
    {
        float x = dashDirection.x;
        float y = dashDirection.y;
        float targetX = 0f;
        float targetY = 0f;
        if (x >= 0.5f)
        {
            // Dashing right
            targetX = 1f;
        }
        else if (x <= -0.5f)
        {
            // Dashing left
            targetX = -1f;
        }

        if (y >= 0.5f)
        {
            // Dashing up
            targetY = 1f;
        }
        else if (y <= -0.5f)
        {
            // Dashing down
            targetY = -1f;
        }

        // If no direction was picked, dash right
        if (targetX == 0f && targetY == 0f)
        {
            targetX = 1f;
        }
        myAnimator.SetFloat("xSpeed", targetX);
        myAnimator.SetFloat("ySpeed", targetY);
    }

    private void SetDashDirection(float x, float y)
    {
        // Zero input defaults to right, because normalizing a zero vector gives zero and there
        // would be no dash.
        if (Mathf.Approximately(x, 0f) && Mathf.Approximately(y, 0f))
            x = 1f;
        dashDirection = new Vector2(x, y).normalized;
    }

    public void Intangibility(float duration)
    {
        myHealthManager.Intangibility(duration);
    }

    private bool IsPositionObstructed(Vector3 position)
    {
        return Physics2D.OverlapCircle(
            position,
            hitBox.radius * 1.5f,
            layerMask
        );
    }

    /// <summary>
    /// Only bodies this hit would not kill count as obstructions. Bodies it kills can be dashed
    /// through.
    /// </summary>
    private bool IsPositionObstructed(Vector3 position, Damage damage)
    {
        foreach (Collider2D enemyCollider in Physics2D.OverlapCircleAll(position, hitBox.radius * 1.5f, layerMask))
        {
            if (enemyCollider.attachedRigidbody != null && !enemyCollider.attachedRigidbody.GetComponent<HealthManager>().IsDamageLethal(damage))
                return true;
        }
        return false;
    }

    private void Dash()
    {
        Vector3 direction = new Vector3(dashDirection.x, dashDirection.y, 0f);

        // Get the distance to the surface the player will dash at (within the max dash range)
        float dashDist = GetDashDistance(direction, dashRange);

        // Set directions
        SetAnimatorDashDirection();

        // Get the raycast hits from this distance
        Vector3 myBodyPosition = mainTrans.position;

        RaycastHit2D[] hits;

        Rigidbody2D r;

        // A 1.2 multiplier gives 1200, and a crit doubles that to 2400.
        float meleeDamageWithMultiplier = meleeDamage * playerManager.MyPlayer.SelectedMech.DamageMultiplier;
        bool isCrit = playerManager.MyPlayer.SelectedMech.IsMeleeCrit;
        if (isCrit)
        {
            meleeDamageWithMultiplier *= 2f;
        }
        // Player index 0 maps to PlayerType 1, the same mapping SpecialAbility.Setup uses.
        Damage meleeDamageInfo = new Damage(meleeDamageWithMultiplier, (PlayerType)myHealthManager.GetComponent<PlayerManager>().MyPlayer.PlayerIndex + 1, DamageType.Melee, isCrit, Vector3.zero);
        // If the landing spot holds a survivor, hits are scanned from farthest to nearest for one
        // whose backed-off point is clear. The dash then ends 1.75 radii short of that hit. If
        // none is clear, the distance is kept.
        if (IsPositionObstructed(mainTrans.position + direction * dashDist, meleeDamageInfo))
        {
            hits = Physics2D.CircleCastAll(myBodyPosition, hitBox.radius * 1.5f, direction, dashDist, layerMask);
            for (int i = hits.Length - 1; i >= 0; i--)
            {
                if (!IsPositionObstructed(hits[i].point - (Vector2)direction * hitBox.radius * 1.75f, meleeDamageInfo))
                {
                    dashDist = hits[i].distance - hitBox.radius * 1.75f;
                    break;
                }
            }
        }

        // Use a wider circle cast to get a wider range of hits
        hits = Physics2D.CircleCastAll(myBodyPosition, 4f, direction, dashDist, layerMask);

        // One body can own several colliders, so each body is damaged only once.
        List<Rigidbody2D> damagedEnemies = new List<Rigidbody2D>();

        // Loop through our raycast hits
        foreach (RaycastHit2D r2 in hits)
        {
            r = r2.rigidbody;
            if (r == null || damagedEnemies.Contains(r))
                continue;
            damagedEnemies.Add(r);
            // Update the damage and deal it to the thing
            meleeDamageInfo.SetPosition(r2.point);
            // The one Damage instance is reused, and its position is moved to each contact before
            // it is dealt.
            HealthManager.DealDamage(r, meleeDamageInfo);
            VisualManager.DoDirectionalVFX(r2.point, Utility.DirectionVector(myTrans.position, r2.point));
        }


        //Play sound
        Utility.PlaySoundAt(dashSoundGroup, myBodyPosition);


        //Do our dash trail
        Vector3 trailStart = mainTrans.position;
        VisualManager.DoDashTrail(trailStart - direction * dashDist, trailStart + direction * dashDist * 0.9f, direction, Color.gray, 4.0f, 0.8f, trailStart + direction * 6f);

        VisualManager.DoSlashEffect(trailStart + direction * dashDist * 1.2f, direction, 10f, 1f, Color.white, 0.5f);

        //Move the player to the target position
        myMovementManager.MoveTo(mainTrans.position + direction * dashDist);
    }

    /// <summary>
    /// Returns the distance to the nearest indestructible target along the axis, or the full range,
    /// minus the cast radius of 4. With range 45 and nothing in the way this is 41. A blocker at 20
    /// gives 16 and schedules knockback. A blocker within 4 gives a negative distance.
    /// </summary>
    private float GetDashDistance(Vector3 direction, float distance)
    {
        //Variables
        RaycastHit2D firstHit = new RaycastHit2D();
        Rigidbody2D r;

        bool done = false;

        float finalDist = distance;

        // Get all the object hits in a straight line from the player
        RaycastHit2D[] hits = Physics2D.CircleCastAll(myTrans.position, 4f, direction, distance, layerMask);

        // Loop through all the hits
        foreach (RaycastHit2D h in hits)
        {
            // Set up for our operation
            r = h.rigidbody;

            // If this is the first thing we hit, set it as our first hit
            if (!done)
            {
                // The first hit seeds the impact point so the effect has a position even if no
                // blocker is closer.
                done = true;
                firstHit = h;
            }

            //If this is one of the targets that stop the dash, and the dash stop point is closer than our current dash distance,
            //set that as our new first hit
            if (r != null && Utility.IsTargetIndestructible(myBody, r, targetTags, false))
            {
                float dist = Utility.GetDistanceFromAToBAlongAxis(myTrans.position, h.point, direction);
                if (dist < finalDist)
                {
                    firstHit = h;
                    finalDist = dist;
                }
            }
        }

        // If we got stopped short of our original dash distance, start our knockback coroutine
        if (done && finalDist < distance)
        {
            // Knockback and the impact effect happen only when the dash was cut short.
            StartCoroutine(KnockbackRoutine(direction));
            VisualManager.DoDirectionalVFX(firstHit.point, Utility.DirectionVector(myTrans.position, firstHit.point));
        }

        // Subtract the distance by 4 because the cast is offset by that much
        finalDist -= 4f;
        return finalDist;
    }

    private IEnumerator KnockbackRoutine(Vector3 direction)
    {
        //wait till the next frame so the player gets a chance to get interrupted
        yield return new WaitForEndOfFrame();
        // Running after the end of the frame lets an interruption land first. The push goes
        // opposite the dash.
        myMovementManager.Knockback(-direction, 0.15f);
    }
}
