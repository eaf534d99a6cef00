/*
 * Drives a claw-dash special melee from animation-triggered calls: StartSpecialMelee faces the
 * animator right, grants collision immunity and shows the claws, and StopSpecialMelee undoes that
 * and unlocks input. Slash starts a swing, clearing the targets already struck and playing the
 * melee effect, and each later Dash call steps the player right, damaging each rigidbody in an
 * 8-unit circle cast at most once per swing. TryDealDamage raycasts to each target and damages it
 * only when nothing on the ray fails the indestructibility check. Slash must run before the first
 * Dash, as it creates the list Dash writes to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedTigerAnimationManager : PlayerAnimationManager
{
    // Range after dashing in which enemies stop the player
    private float dashRange = 15f;
    private PlayerHealthManager myHealthManager;
    private PlayerMeleeManager meleeManager;
    private float meleeDamage;
    private Rigidbody2D myBody;
    private int layerMask;
    private float healAmount;
    private List<Rigidbody2D> hitTargets;
    private Color colour;
    private Renderer[] claws;

    // These tags will count as "targets" for the dash
    private string[] targetTags = { "Enemy", "Neutral" };
    private string dashSoundGroup = string.Empty;
    /// <summary>
    /// Shared buffer for TryDealDamage's raycasts, replaced with a fresh 64-slot array before each
    /// cast.
    /// </summary>
    private RaycastHit2D[] hits;
    private bool useDirection = true;
    private float dashSpeed = 64f;
    private int raycastArrayLength = 64;

    private List<Rigidbody2D> damagedEnemies = new List<Rigidbody2D>();
    /// <summary>
    /// Chance passed to GetIsMeleeCrit on each roll; a crit triples damage.
    /// </summary>
    private float critChance = 0.2f;

    private void ResetRaycastHits()
    {
        hits = new RaycastHit2D[raycastArrayLength];
    }

    protected override void Awake()
    {
        base.Awake();
        // The physics body is found through the CircleCollider2D on the input manager's object,
        // and the health and melee managers are then looked up from it.
        myBody = myInputManager.GetComponent<CircleCollider2D>().attachedRigidbody;
        myHealthManager = myBody.GetComponent<PlayerHealthManager>();
        meleeManager = myBody.GetComponentInChildren<PlayerMeleeManager>();
        layerMask = Utility.GetBulletLayerMask(9, true);
        // Heal per qualifying crit dash is one fiftieth of maximum health, e.g. 500 max gives 10.
        healAmount = healthManager.MaxHealth / 50;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Base claw damage is 1000 scaled by the selected mech's damage multiplier, recomputed on
        // each enable.
        meleeDamage = 1000f * playerManager.MyPlayer.SelectedMech.DamageMultiplier;
        colour = playerManager.MyPlayer.SelectedMech.mechInfo.uiColour;
        meleeManager.RedTigerClawColour = colour;
    }

    public override bool StartSpecialMelee(float x, float y)
    {
        myAnimator.SetFloat("xSpeed", 1);
        myAnimator.SetFloat("ySpeed", 0);
        healthManager.SetCollisionImmunity(true);
        meleeManager.RedTigerClawsEnabled = true;
        return true;
    }

    public override void StopSpecialMelee()
    {
        meleeManager. StopMelee();
        myInputManager.UnlockInput();
        meleeManager.RedTigerClawsEnabled = false;
        healthManager.SetCollisionImmunity(false);
    }

    public void Intangibility(float duration)
    {
        myHealthManager.Intangibility(duration);
    }

    public void Dash(float speed)
    {
        // Per-frame step length: with speed 1, animator speed 1 and a 60 fps frame, 1 × 64 × 1 /
        // 60 ≈ 1.07 units.
        float modifier = speed * dashSpeed * myAnimator.speed * Time.deltaTime;

        // Get the distance to the surface the player will dash at
        float dashDist = modifier;

        float circlecastRadius = 8f;


        // Casts an 8-unit circle rightward, far enough to cover the whole step plus the radius.
        RaycastHit2D[] hits = Physics2D.CircleCastAll(rigManager.Position, circlecastRadius, Vector3.right, modifier + circlecastRadius, layerMask);

        bool isMeleeCrit = meleeManager.GetIsMeleeCrit(critChance);
        float meleeDamageWithCrit = isMeleeCrit ? meleeDamage * 3 : meleeDamage;
        Damage meleeDamageInfo = new Damage(meleeDamageWithCrit, playerManager.MyPlayer.PlayerType, DamageType.Melee, isMeleeCrit, transform.position);

        // damagedEnemies is rebuilt on every call, while hitTargets lasts for the whole swing;
        // adding the player's own body to both keeps it from being damaged or stopping the dash.
        damagedEnemies = new List<Rigidbody2D>();

        damagedEnemies.Add(myBody);
        hitTargets.Add(myBody);
        foreach (RaycastHit2D r in hits)
        {
            if (r.rigidbody != null && !hitTargets.Contains(r.rigidbody))
            {
                hitTargets.Add(r.rigidbody);
                TryDealDamage(r.rigidbody);

                // The gap to a hit is its cast distance minus the radius, floored at 0; a hit at 9
                // with radius 8 leaves 1, so a 1.07 step shrinks to 1.
                float distanceToSurface = Mathf.Max(0f, r.distance - circlecastRadius);
                if (distanceToSurface < dashDist)
                    dashDist = distanceToSurface;
            }
        }

        // Heals only when the cast found something, the player is below full health and this
        // call's crit roll succeeded.
        if (!Utility.IsNullOrEmpty(hits) && healthManager.CurrentHealth < healthManager.MaxHealth && isMeleeCrit)
        {
            HealthManager.Heal(healthManager, healAmount, true);
        }

        //Move the player to the target position
        myMovementManager.MoveTo(mainTrans.position + Vector3.right * dashDist + (Vector3)myInputManager.Input * Time.deltaTime * myMovementManager.speed / 2);
    }

    private bool TryDealDamage(Rigidbody2D r)
    {
        if(r == null || damagedEnemies.Contains(r))
        {
            return false;
        }
        // Resets the buffer so entries from an earlier cast can't be read as hits of this one.
        ResetRaycastHits();
        Vector2 myBodyPos = rigManager.Position;
        Vector2 direction = (r.position - myBodyPos).normalized;
        float distance = Vector2.Distance(myBodyPos, r.position);

        Physics2D.RaycastNonAlloc(myBodyPos, direction, hits, distance, layerMask);
        //Point to spawn dash vfx at (by default the actual position since this is a surefire hit)
        Vector2 effectPoint = r.position;

        //Loop through our object hit array
        for (int q = 0; q < hits.Length; q++)
        {
            //If the thing doesn't exist, break
            if (hits[q].collider == null)
            {
                break;
            }
            // Any hit on the ray that fails HealthManager.IndestructabilityCheck blocks the
            // strike: an effect plays at that point and the target is neither damaged nor
            // recorded.
            if (!HealthManager.IndestructabilityCheck(hits[q].rigidbody, hits[q].point))
            {
                VisualManager.DoDirectionalVFX(hits[q].point, (hits[q].point - myBodyPos).normalized);
                return false;
            }
            //Otherwise, if it's the target rigidbody, check if it's the closest hit so far, and update the effect point accordingly
            else if (hits[q].rigidbody == r && hits[q].distance < distance)
            {
                distance = hits[q].distance;
                effectPoint = hits[q].point;
            }
        }
        // Recording the target keeps later Dash calls in this swing from striking it again.
        damagedEnemies.Add(r);
        // Damage rolls its own crit, separate from Dash's heal roll: 1000 base with a 1.5 melee
        // multiplier deals 1500, or 4500 on a crit.
        float meleeDamageWithCrit = meleeDamage * playerManager.MyPlayer.MeleeDamageMultiplier;
        bool isMeleeCrit = meleeManager.GetIsMeleeCrit(critChance);
        if (isMeleeCrit)
        {
            meleeDamageWithCrit *= 3;
        }
        HealthManager.DealDamage(r, new Damage(meleeDamageWithCrit, GetComponentInParent<PlayerManager>().MyPlayer.PlayerType, DamageType.Melee, isMeleeCrit, effectPoint));
        VisualManager.DoDirectionalVFX(effectPoint, (effectPoint - myBodyPos).normalized);
        return true;
    }

    private IEnumerator KnockbackRoutine(Vector3 direction)
    {
        //wait till the next frame so the player gets a chance to get interrupted
        yield return new WaitForEndOfFrame();
        // Pushes the movement manager opposite to the given direction for 0.15 after the wait.
        myMovementManager.Knockback(-direction, 0.15f);
    }

    public void Slash(int index)
    {
        hitTargets = new List<Rigidbody2D>();
        // The effect lasts 0.1 plus 0.2 divided by the animator's speed multiplier, e.g. 0.3 at 1
        // and 0.2 at 2.
        meleeManager.DoMeleeEffects(index, 0.1f + (0.2f / myAnimator.GetFloat("redtigerspeedmultiplier")), colour, string.Empty, true, true);
    }
}
