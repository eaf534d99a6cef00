/*
 * Tracks an enemy's hit points, applies incoming damage and healing, and runs its death sequence.
 * Awake caches components and the unscaled max health. OnEnable restores that max health and calls
 * CalculateAdjustedHealth, which scales it by the player-count and durability options and refills
 * currentHealth, so a pooled enemy starts full on each spawn. Damage scales the hit, updates
 * health, raises OnHealthUpdate, spawns a damage number and stuns, shakes and flashes a surviving
 * enemy, or calls Die. Die either raises OnDying and runs the timed DeathRoutine, or goes straight
 * to ActuallyDie, which raises OnDeath, explodes, shakes the camera and despawns the object.
 */
using System.Collections;
using UnityEngine;

public class EnemyHealthManager : HealthManager
{
    /// <summary>
    /// Inspector value captured in Awake, so OnEnable can undo runtime changes to maxHealth when a
    /// pooled enemy is reused.
    /// </summary>
    private int baseMaxHealth;

    /// <summary>
    /// Unscaled health that adjustedMaxHealth is derived from. A value of 0 makes any non-healing
    /// hit lethal in both Damage and IsDamageLethal.
    /// </summary>
    public int maxHealth = 100;

    [SerializeField]
    private ExplosionType deathExplosionType;
    /// <summary>
    /// A value of 0 or less turns off the death explosion and screen flashes in DoDeathExplosion.
    /// Above 1, ActuallyDie also deals area damage with a radius of size * 16.
    /// </summary>
    public float deathExplosionSize = 1f;
    [SerializeField]
    private float dyingExploSmokeChance = 0.5f;

    /// <summary>
    /// In seconds. A value above 0 selects the animated death in Die, enables deathSoundBank in
    /// ActuallyDie, and divides the per-explosion whiteout step.
    /// </summary>
    public float deathAnimationDuration;

    public string deathSoundBank = "enemy_explosion_medium";
    public string dyingSmallExploSoundBank = "enemy_explosion_medium";

    [SerializeField]
    private bool useHitFlash;
    [SerializeField]
    private bool doDeathScreenflashes;
    [SerializeField]
    private bool doDeathGradualWhiteout;


    /// <summary>
    /// After non-healing damage to a killable enemy, this is clamped to the range
    /// 0..adjustedMaxHealth.
    /// </summary>
    protected float currentHealth;

    [SerializeField]
    private bool intangibleWhenDying = true;
    [SerializeField]
    private bool causesKnockBacks = true;

    [SerializeField]
    private bool ignoreDeathPhysics;

    /// <summary>
    /// When set, damage raises adjustedMaxHealth instead of lowering health, so HealthPercentage
    /// falls but the enemy never reaches 0 through Damage.
    /// </summary>
    public bool IsUnkillable;

    public float CurrentHealth
    {
        get
        {
            return currentHealth;
        }
        set
        {
            currentHealth = value;
        }
    }
    public bool IsDeadOrDying
    {
        get
        {
            return currentHealth <= 0;
        }
    }
    public bool CausesKnockBacks { get { return causesKnockBacks; } }
    /// <summary>
    /// Uses maxHealth, not adjustedMaxHealth, so the durability option is ignored. Example:
    /// maxHealth 100, fraction 0.25, scaling on with 2 players gives 100*2*0.25 = 50.
    /// </summary>
    public int GetHealthFraction(float fraction, bool scaleWithPlayerCount = false)
    {
        float playerHPFactor = maxHealth;
        if (scaleWithPlayerCount)
            playerHPFactor *= GameManager.AvailablePlayerCount;

        return Mathf.RoundToInt(playerHPFactor * fraction);
    }
    public float HealthPercentage
    {
        get
        {
            // Float division because currentHealth is a float. With adjustedMaxHealth at 0 this
            // gives NaN or Infinity rather than throwing.
            return currentHealth / adjustedMaxHealth;
        }
    }
    public float AdjustedMaxHealth { get { return adjustedMaxHealth; } }

    public override bool IsIntangible
    {
        get
        {
            return base.IsIntangible;
        }

        // Moves only colliders that sit on originalLayer or already on IntangibleEnemies, so child
        // colliders deliberately placed on other layers are left alone.
        set
        {
            base.IsIntangible = value;

            Collider2D[] cols = GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < cols.Length; i++)
            {
                if (cols[i].gameObject.layer == originalLayer || cols[i].gameObject.layer == LayerMask.NameToLayer("IntangibleEnemies"))
                    cols[i].gameObject.layer = value ? LayerMask.NameToLayer("IntangibleEnemies") : originalLayer;
            }
        }
    }

    public Bounds ModelBounds
    {
        get
        {
            // With no ModelPivot child, this falls back to a zero-size box at the transform
            // position.
            if (myPivot == null)
            {
                return new Bounds(myTrans.position, Vector3.zero);
            }

            return myPivot.ModelBounds;
        }
    }

    protected override bool CheckIsHealthFull()
    {
        return (currentHealth >= adjustedMaxHealth);
    }

    public override Collider2D HitBox
    {
        get
        {
            // Lazily takes the first Collider2D in the children. Awake reads this collider's layer
            // to set originalLayer.
            if (hitBox == null)
            {
                hitBox = GetComponentInChildren<Collider2D>();
            }
            return hitBox;
        }
        set
        {
            hitBox = value;
        }
    }

    protected GameObject myObj;
    protected Renderer[] myRends;
    protected MeshFilter myMeshFilter;

    private PoolObject poolObject;
    private EnemyMovementManager movementManager;

    private bool isFlashing;
    private Coroutine flashRoutine;
    private ModelPivot myPivot;

    private int originalLayer;


    protected int adjustedMaxHealth;
    private HitFlash hitFlash;

    protected override void Awake()
    {
        base.Awake();

        // Must be captured before OnEnable, which Unity calls after Awake, restores maxHealth from
        // it.
        baseMaxHealth = maxHealth;

        myObj = gameObject;
        myRends = GetComponentsInChildren<Renderer>();

        movementManager = GetComponent<EnemyMovementManager>();
        myMeshFilter = GetComponentInChildren<MeshFilter>();
        myPivot = GetComponentInChildren<ModelPivot>();
        poolObject = GetComponent<PoolObject>();
        // The layer that the IsIntangible setter switches colliders back to.
        originalLayer = HitBox.gameObject.layer;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Cleared so the next life spawns a fresh hit flash on its first hit.
        hitFlash = null;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Order matters: maxHealth is restored first, then CalculateAdjustedHealth derives
        // adjustedMaxHealth from it and refills currentHealth.
        maxHealth = baseMaxHealth;
        isDead = false;
        CalculateAdjustedHealth();

        if (poolObject != null)
        {
            // Re-enables off-screen despawning, which Die turns off for the death animation.
            poolObject.ignoreOutsideScreenDespawn = false;
        }

        for (int i = 0; i < myRends.Length; i++)
            myRends[i].gameObject.layer = LayerMask.NameToLayer("Enemies");
    }

    /// <summary>
    /// Logs only when the object is despawned with health left, meaning it was not killed.
    /// </summary>
    protected void OnObjectDespawned(PoolObject poolObject)
    {
        if (currentHealth <= 0)
            return;

        Debug.Log(gameObject.name + " got past you with " + currentHealth + " health!");
    }

    protected override int Heal(float healAmount)
    {
        // Healing is capped at the missing health and then rounded. Example: max 100, current
        // 95.6, heal 10 gives min(4.4, 10) = 4.4, rounded to 4.
        int heal = Mathf.RoundToInt(Mathf.Min(adjustedMaxHealth - currentHealth, healAmount));
        currentHealth += heal;
        if (OnHealthUpdate != null)
        {
            // Listeners get the healed amount wrapped as an Enemy-origin Healing damage.
            OnHealthUpdate(currentHealth / adjustedMaxHealth, new Damage(heal, PlayerType.Enemy, DamageType.Healing, false, 1, 1));
        }
        return heal;
    }

    /// <summary>
    /// Returns realDamage, the health actually removed, capped at what remained. Healing arrives
    /// here as a negative amount.
    /// </summary>
    protected override float Damage(Damage damage, bool showDamageNumbers = true)
    {
        float realDamage = 0;
        if (!isInvulnerable && !isDead)
        {
            // Zero-health objects die on any hit and report 0 damage.
            if (maxHealth == 0)
            {
                Die(damage);
                return realDamage;
            }

            damage.PlayDamageSound();
            // Healing is negated, so the subtraction below adds health.
            float damageAmount = (damage.Type == DamageType.Healing) ? (damage.Amount * -1) : (damage.Amount);
            float multiplier;

            if (damageTypeMultipliers.TryGetValue(damage.Type, out multiplier))
                damageAmount *= multiplier;

            // Hits from other enemies count double.
            if (damage.Origin == PlayerType.Enemy)
                damageAmount *= 2;

            // Calculate Real Damage
            if (damage.Type == DamageType.Healing)
            {
                realDamage = (adjustedMaxHealth < currentHealth - damageAmount) ? (-damageAmount) : (adjustedMaxHealth - currentHealth);
            }
            else
            {
                // Example: 30 health with a 50-point hit gives realDamage 30.
                realDamage = (currentHealth < damageAmount) ? (currentHealth) : (damageAmount);
            }

            if (!IsUnkillable)
            {
                // Actually inflict damage
                currentHealth = Mathf.Clamp(currentHealth - damageAmount, 0, adjustedMaxHealth);
            }
            else
            {
                // Example: with IsUnkillable set, a 24.2-point hit raises adjustedMaxHealth by 25
                // and health is unchanged.
                adjustedMaxHealth += Mathf.CeilToInt(damageAmount);
            }

            if (OnHealthUpdate != null)
            {
                OnHealthUpdate(currentHealth / adjustedMaxHealth, damage);
            }

            // Non-healing damage scaled to 0 or below, for example by a zero multiplier, skips the
            // damage numbers, stun, flash and death check.
            if (damageAmount <= 0 && damage.Type != DamageType.Healing)
            {
                return realDamage;
            }

            if (showDamageNumbers && Singleton<OptionsManager>.Instance.GlobalPreferences.DamageNumbers != GlobalPrefs.DamageNumberType.Off)
            {
                DamageNumberManager dmgManager = Singleton<PoolManager>.Instance.Spawn("Damage Number", damage.Position).GetComponent<DamageNumberManager>();
                dmgManager.Setup(Mathf.RoundToInt(damageAmount), damage.Direction, damage.IsCrit, damage.Type == DamageType.Healing ? DamageNumber.Type.Healing : DamageNumber.Type.Default);
            }

            // If health is gone, or the object is inactive, the else branch calls Die. So a hit on
            // an inactive enemy kills it even with health left.
            if (currentHealth > 0 && gameObject.activeSelf)
            {
                if (damage.Type != DamageType.Healing)
                {
                    movementManager.Stun(0.1f);
                }

                // Shake uses the raw amount before multipliers and saturates at 1000. Example: a
                // 200 hit gives shake 0.2, a magnitude of 0.05 and a second argument of min(0.14,
                // 0.1) = 0.1.
                float shake = Mathf.Clamp01(damage.Amount / 1000);
                if (myPivot != null)
                {
                    myPivot.Shake(0.025f + shake / 8, Mathf.Min(0.1f + shake / 5, Mathf.Max(shake - 0.1f, 0)));

                    // The flash object is spawned once per life, only for non-batchable pivots and
                    // only when useHitFlash is on. It is then reused for later hits.
                    if (hitFlash == null && !myPivot.IsBatchable && useHitFlash)
                    {
                        hitFlash = Singleton<PoolManager>.Instance.Spawn(Singleton<VisualManager>.Instance.hitFlashPrefab, myTrans.position).GetComponent<HitFlash>();
                        hitFlash.Setup(myPivot.transform, this);
                    }

                }

                if (hitFlash != null)
                {
                    hitFlash.DoFlash(damage.Position, 0.1f + shake / 5, damage.Colour, 0.5f + shake * 0.5f);
                }
            }
            else
            {
                Die(damage);
            }
        }

        return realDamage;
    }

    /// <summary>
    /// Predicts lethality without applying damage. Only the per-type multiplier is used before
    /// comparing with current health. Example: 40 damage at ×1.5 against 60 health gives 60 &gt;=
    /// 60, which is lethal.
    /// </summary>
    public override bool IsDamageLethal(Damage damage)
    {
        // Not lethal if invulnerable, dead or healing
        if (isInvulnerable || isDead || damage.Type == DamageType.Healing || Mathf.Approximately(damage.Amount, 0))
            return false;

        // Instakilling objects with 0 health (e.g. very damaged mission objects)
        if (maxHealth == 0)
            return true;

        float damageAmount = damage.Amount;
        float multiplier = DamageAmplificationMultiplier;

        if (damageTypeMultipliers.TryGetValue(damage.Type, out multiplier))
            damageAmount *= multiplier;

        if (damageAmount >= currentHealth)
            return true;

        return false;
    }

    protected virtual void Die(Damage killerDamage)
    {
        // The isDead guard makes the death logic run once, even if several hits land on the same
        // frame.
        if (!isDead)
        {
            isDead = true;

            if (flashRoutine != null)
            {
                StopCoroutine(flashRoutine);
                flashRoutine = null;
            }

            // Animated death path. The object stays alive until DeathRoutine calls ActuallyDie.
            if (deathAnimationDuration > 0)
            {
                if(OnDying != null)
                {
                    OnDying(this, killerDamage.Origin);
                }

                if (poolObject)
                {
                    // Keeps the dying enemy from being despawned off screen mid-animation.
                    // OnEnable resets this flag.
                    poolObject.ignoreOutsideScreenDespawn = true;
                }

                IsIntangible = intangibleWhenDying;

                // Disable the indicators.
                activeEffectIndicator.Disable();
                Vector3 direction = killerDamage.Position - myTrans.position;

                // Maybe do a smoke cloud!
                if (dyingExploSmokeChance > 0f)
                    StartCoroutine(VisualManager.BurningRoutine(myTrans, 12, Color.white, new Vector3(direction.x, direction.y, 0f), 2f, false));


                // Return here so ActuallyDie runs only at the end of DeathRoutine.
                StartCoroutine(DeathRoutine(killerDamage, deathAnimationDuration, 2.5f));
                return;
            }

            // Immediate death when no animation duration is set.
            ActuallyDie(killerDamage.Origin);
        }
    }

    public delegate void DeathAction(EnemyHealthManager sender, PlayerType killer);
    /// <summary>
    /// Raised on both death paths, just before the explosion and despawn.
    /// </summary>
    public event DeathAction OnDeath;
    /// <summary>
    /// Raised only on the animated path, when the animation starts.
    /// </summary>
    public event DeathAction OnDying;

    protected void ActuallyDie(PlayerType killer)
    {
        // Call anything hooked to it.
        if(OnDeath != null)
        {
            OnDeath(this, killer);
        }

        // The death sound plays only for animated deaths.
        if (deathAnimationDuration > 0f)
            Utility.PlaySoundAt(deathSoundBank, myTrans.position);

        Vector3 exploPosition = myTrans.position;
        if (myPivot != null)
            exploPosition = myPivot.transform.position;

        // Stops DeathRoutine and the smoke routines on this component. The rest of this method
        // still runs because it is an ordinary call.
        StopAllCoroutines();
        DoDeathExplosion(exploPosition, 1f);

        if(deathExplosionSize > 1f)
        {
            // Area damage equals a tenth of adjustedMaxHealth. It runs on the ProjectileManager,
            // so its coroutine does not depend on this object, which is despawned just below.
            Singleton<ProjectileManager>.Instance.StartCoroutine(Projectile.AoEDamage(new Damage(adjustedMaxHealth / 10f, killer, DamageType.AoE, false, myTrans.position), myTrans.position, deathExplosionSize * 16f, new Color(1, 0.95f, 0.9f)));
        }

        // Shake strength is 0 at maxHealth 400 or less and 1 at 10000 or more. Example: 5200 gives
        // 0.5.
        CameraManager.ScreenShake(exploPosition, Curves.Instance.screenShakeCurve, Mathf.InverseLerp(400, 10000, maxHealth), 0.5f);

        Singleton<PoolManager>.Instance.Despawn(myObj, false);
    }

    public enum ExplosionType
    {
        Default,
        Asteroid,
        Organic
    }

    public void CalculateAdjustedHealth()
    {
        // Example: maxHealth 100 with scaling on and 2 players gives 200. A durability of 1.5 then
        // gives 300, with fractions truncated by the int cast. Calling this mid-fight also refills
        // health.
        adjustedMaxHealth = maxHealth * (OptionsManager.ScaleEnemyHealthByPlayerCount ? GameManager.PlayerCount : 1);
        adjustedMaxHealth = (int)(adjustedMaxHealth * OptionsManager.EnemyDurability);
        currentHealth = adjustedMaxHealth;
    }

    public void DoDeathExplosion(Vector3 position, float sizeMultiplier = 1f)
    {
        DoDeathExplosion(position, sizeMultiplier, deathExplosionType);
    }

    public void DoDeathExplosion(Vector3 position, float sizeMultiplier, ExplosionType explosionType)
    {
        // With a non-positive size, neither the explosion nor the screen flash happens.
        if (deathExplosionSize <= 0f)
        {
            return;
        }
        switch (explosionType)
        {
            case ExplosionType.Default:
                // Gives 3 to 6 pieces of debris per unit of explosion size.
                int debrisCount = Mathf.RoundToInt(deathExplosionSize * Random.Range(3f, 6f));
                MobileExplosion.Explode(position, deathExplosionSize * sizeMultiplier, deathExplosionSize * sizeMultiplier, debrisCount);
                break;
            case ExplosionType.Asteroid:
                VisualManager.DoDirectionalVFX(position, Vector3.forward, deathExplosionSize * sizeMultiplier, VisualManager.AtmosphereTint, (int)VisualManager.DirectionalVFXType.AsteroidExplo);
                break;
            case ExplosionType.Organic:
                VisualManager.DoDirectionalVFX(position, Vector3.forward, deathExplosionSize * sizeMultiplier, VisualManager.AtmosphereTint, (int)VisualManager.DirectionalVFXType.OrganicExplo);
                break;
        }

        if (doDeathScreenflashes)
        {
            // Gradual whiteout jumps both fades to full at the final explosion. Otherwise the
            // background fade is flashed.
            if (doDeathGradualWhiteout)
            {
                FadeManager.foregroundFade = 1f;
                FadeManager.backgroundFade = 1f;
            }
            else
            {
                FadeManager.DoBackgroundFade(1f, 0f);
            }

            FadeManager.PlayerHUDsEnabled = false;
        }
    }

    /// <summary>
    /// sizeMultiplier is used as the absolute size here, not scaled by deathExplosionSize.
    /// </summary>
    private void DoMinorExplosion(Vector3 position, float sizeMultiplier, int debrisCount = 0)
    {
        switch (deathExplosionType)
        {
            case ExplosionType.Default:
                // Drops z to 0.
                MobileExplosion.Explode(new Vector3(position.x, position.y), sizeMultiplier, sizeMultiplier, debrisCount);
                break;
            case ExplosionType.Asteroid:
                VisualManager.DoDirectionalVFX(position, Vector3.forward, sizeMultiplier, VisualManager.AtmosphereTint, (int)VisualManager.DirectionalVFXType.AsteroidExplo);
                break;
            case ExplosionType.Organic:
                VisualManager.DoDirectionalVFX(position, Vector3.forward, sizeMultiplier, VisualManager.AtmosphereTint, (int)VisualManager.DirectionalVFXType.OrganicExplo);
                break;
        }

        if (doDeathScreenflashes)
        {
            FadeManager.DoCombinedFlash(0.25f, 0.3f, 0.75f, 0.4f);
        }
        if (doDeathGradualWhiteout)
        {
            // Example: a 2 s animation adds 0.05 to each fade per minor explosion. The total
            // depends on how many ticks DeathRoutine runs.
            FadeManager.foregroundFade += 1f / deathAnimationDuration / 10;
            FadeManager.backgroundFade += 1f / deathAnimationDuration / 10;
        }
    }

    protected IEnumerator DeathRoutine(Damage killerDamage, float deathDuration, float explosionFrequency = 2.5f)
    {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();

        // Example: frequency 2.5 gives a first interval of 0.4 s and a floor of 0.08 s.
        float explosionDuration = 1 / explosionFrequency;
        float exploLength = explosionDuration;
        float force = 4f;
        float minDuration = explosionDuration / 5;

        Vector3 exploPosition = killerDamage.Position;

        if (!ignoreDeathPhysics)
        {
            movementManager.PhysicsEnabled = true;
            // Turns on physics and gives a strong initial push, unless ignoreDeathPhysics is set.
            movementManager.ApplyForce(myTrans.position + myTrans.forward * 5f - myTrans.up, new Vector2(12000f, 4000f));
            if (myPivot != null)
                myPivot.Die();
        }
        // The first explosion is at the killing hit's position.
        DoMinorExplosion(exploPosition, Random.Range(0.8f * Mathf.Clamp01(deathExplosionSize), 1f), 2);
        if (myPivot != null)
        {
            myPivot.DoDeathShake(new Vector3(0, 0.1f, -1), deathDuration * 1.2f, Curves.Instance.deathCurve, force * 32 * Utility.RandomSign);
            myPivot.DoDeathShake(exploPosition, exploLength, force);
        }

        while (deathDuration > 0)
        {
            yield return new WaitForSeconds(explosionDuration);

            // Each tick moves the interval 15% toward the floor, for example 0.4, 0.352, 0.311.
            // The shorter interval is subtracted from the remaining time, so explosions speed up.
            explosionDuration = Mathf.Lerp(explosionDuration, minDuration, 0.15f);
            deathDuration -= explosionDuration;

            // Later explosions land on a random model vertex. Without a pivot they repeat at the
            // last position.
            if (myPivot != null)
                exploPosition = myPivot.RandomVertexPosition;

            // Maybe do a smoke cloud!
            if (dyingExploSmokeChance > 0f && Random.value < dyingExploSmokeChance)
            {
                Vector3 burnPosition = exploPosition - myTrans.position;
                StartCoroutine(VisualManager.BurningRoutine(myTrans, 12, Color.white, new Vector3(burnPosition.x, burnPosition.y, 0f), 0.75f, false));
            }

            // Explode!
            DoMinorExplosion(exploPosition, Random.Range(0.3f * Mathf.Clamp01(deathExplosionSize), 0.5f * Mathf.Clamp01(deathExplosionSize)), 1);
            if (myPivot != null)
                myPivot.DoDeathShake(exploPosition, exploLength, force);
            movementManager.ApplyForce(myTrans.position - myTrans.forward - myTrans.up, new Vector2(0, 256));

            // Player the burning sound
            Utility.PlaySoundAt(dyingSmallExploSoundBank, myTrans.position);
        }
        // One last interval passes before the final explosion and despawn.
        yield return new WaitForSeconds(explosionDuration);

        ActuallyDie(killerDamage.Origin);
    }

    public delegate void HealthUpdateAction(float healthPercentage, Damage damage);
    /// <summary>
    /// Raised by both Heal and Damage with currentHealth / adjustedMaxHealth.
    /// </summary>
    public event HealthUpdateAction OnHealthUpdate;
}
