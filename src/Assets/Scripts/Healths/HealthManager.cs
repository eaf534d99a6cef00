using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Base class for health management for both players and enemies.
/// </summary>
public abstract class HealthManager : MonoBehaviour
{
	/// <summary>
	/// Raised whenever a HealthManager takes damage.
	/// </summary>
	/// <remarks>
	/// The empty handler keeps the event from being null when there are no subscribers.
	/// </remarks>
	public static event System.Action<HealthManager, Damage> TookDamage = (a, b) => {
		return;
	};

	/// <summary>
	/// Gets a Dictionary that lets us interpret various pairings of a damage type and the amount it is multipled by.
	/// </summary>
	/// <value>The damage type multipliers.</value>
	public Dictionary<DamageType, float> DamageTypeMultipliers
	{
		get {
			return damageTypeMultipliers;
		}
	}
	protected Dictionary<DamageType, float> damageTypeMultipliers;

	/// <summary>
	/// The damage type multiplier definitions of this object, translated into a Dictionary in Awake.
	/// </summary>
	[SerializeField]
	DamageTypeMplDefinition[] damageMultiplierDefinitions;

	/// <summary>
	/// Whether this object is dead or not.
	/// </summary>
	protected bool isDead;
	    
	/// <summary>
	/// Gets or sets a value indicating whether this object is dead.
	/// </summary>
	/// <value><c>true</c> if is dead; otherwise, <c>false</c>.</value>
	public bool IsDead {
		get {
			return isDead;
		}
		set {
			isDead = value;
		}
	}

	/// <summary>
	/// Whether this object blocks the players' beams.
	/// </summary>
	[SerializeField]
	protected bool blocksBeams;

	/// <summary>
	/// Gets or sets a value indicating whether this object blocks the players' beams.
	/// </summary>
	/// <value><c>true</c> if the object blocks beams; otherwise, <c>false</c>.</value>
	public bool BlocksBeams {
		get {
			return blocksBeams;
		}
		set {
			blocksBeams = value;
		}
	}

	/// <summary>
	/// Whether this object is invulnerable.
	/// </summary>
	[SerializeField]
	protected bool isInvulnerable;

	/// <summary>
	/// Gets or sets a value indicating whether this instance is invulnerable.
	/// </summary>
	/// <value><c>true</c> if this instance is invulnerable; otherwise, <c>false</c>.</value>
	public bool IsInvulnerable {
		get {
			return isInvulnerable;
		}
		set {
			isInvulnerable = value;
		}
	}

	/// <summary>
	/// The factor by which damage reflected by this object is multiplied.
	/// </summary>
	[Range(0f, 2f)]
	public float reflectionFactor;

	/// <summary>
	/// The multiplier of the damage this object deals to itself when it reflects damage.
	/// </summary>
	[Range(0f, 2f)]
	public float reflectionSelfDamageMultiplier;

	/// <summary>
	/// An object which has this flag always remains intangible.
	/// </summary>
	[SerializeField]
	protected bool alwaysIntangible;

	protected bool isIntangible;

	/// <summary>
	/// Gets or sets a value indicating whether this instance is intangible.
	/// </summary>
	/// <value><c>true</c> if this instance is intangible; otherwise, <c>false</c>.</value>
	public virtual bool IsIntangible {
		get {
			return isIntangible;
		}
		set {
			// alwaysIntangible forces true whatever value is assigned.
			isIntangible = alwaysIntangible || value;
		}
	}

	/// <summary>
	/// Gets or sets the hit box.
	/// </summary>
	/// <value>The hit box.</value>
	public abstract Collider2D HitBox {
		get;
		set;
	}

	[SerializeField]
	protected Collider2D hitBox;

	IndestructabilityManager indestructabilityManager;
	/// <summary>
	/// Starts true and turns false after the first failed lookup; no later search is made. Both
	/// checks below share this cache, so whichever runs first decides what gets cached.
	/// </summary>
	bool hasIndestructibleParts = true;

	/// <summary>
	/// Applies the damage to this object.
	/// </summary>
	/// <returns>The amount of damage inflicted.</returns>
	/// <param name="damage">Damage.</param>
	/// <param name="showDamageNumbers">If set to <c>true</c> show damage numbers.</param>
	protected abstract float Damage (Damage damage, bool showDamageNumbers = true);

	/// <summary>
	/// Determines if the incoming damage will kill the object.
	/// </summary>
	/// <returns><c>true</c> if the incoming damage will result in death; otherwise, <c>false</c>.</returns>
	/// <param name="damage">Damage.</param>
	public abstract bool IsDamageLethal(Damage damage);

	/// <summary>
	/// Gets a value indicating whether this object is at full health.
	/// </summary>
	/// <value><c>true</c> if this instance is at full health; otherwise, <c>false</c>.</value>
	public bool IsAtFullHealth {
		get {
			return CheckIsHealthFull();
		}
	}

	/// <summary>
	/// Does the full health check; the base class always reports full health.
	/// </summary>
	/// <returns><c>true</c>, if health is full, <c>false</c> otherwise.</returns>
	protected virtual bool CheckIsHealthFull() {
		return true;
	}

	/// <summary>
	/// Cached Rigidbody
	/// </summary>
	Rigidbody2D privateBody;

	/// <summary>
	/// A short-hand for accessing the component.
	/// </summary>
	/// <value>my body.</value>
	public Rigidbody2D myBody {
		get {
			if (privateBody == null) {
				privateBody = GetComponent<Rigidbody2D> ();
			}
			return privateBody;
		}
	}

	/// <summary>
	/// Cached Transform
	/// </summary>
	Transform privateTrans;

	/// <summary>
	/// A short-hand for accessing the component.
	/// </summary>
	/// <value>my transform.</value>
	public Transform myTrans {
		get {
			if (privateTrans == null) {
				privateTrans = transform;
			}
			return privateTrans;
		}
	}

	/// <summary>
	/// Builds the damage type multipliers and creates the active effect indicator.
	/// </summary>
	protected virtual void Awake() {
		// When the definitions repeat a damage type, the first entry wins and later ones are
		// ignored.
		damageTypeMultipliers = new Dictionary<DamageType, float> ();
		foreach (DamageTypeMplDefinition damageTypeMplDef in damageMultiplierDefinitions) {
			if (damageTypeMultipliers.ContainsKey (damageTypeMplDef.damageType)) {
				continue;
			}
			damageTypeMultipliers.Add (damageTypeMplDef.damageType, damageTypeMplDef.multiplier);
		}
		// Awake needs the VisualManager singleton, and its prefab must carry an
		// ActiveEffectIndicator.
		activeEffectIndicator =  (Instantiate(Singleton<VisualManager>.Instance.activeEffectIndicatorPrefab, transform.position, Quaternion.identity) as GameObject).GetComponent<ActiveEffectIndicator>();
		activeEffectIndicator.Setup(this);
	}

	/// <summary>
	/// Effects may be temporary or permanent.
	/// </summary>
	public Dictionary<string, int> ActiveEffects;

	protected ActiveEffectIndicator activeEffectIndicator;

	/// <summary>
	/// Initialization logic for the object when it is enabled.
	/// </summary>
	protected virtual void OnEnable() {
		// IsIntangible goes through its setter so alwaysIntangible still holds. StopAllCoroutines
		// cancels any pending temporary-effect removals before the dictionary is replaced.
		IsIntangible = false;
		isInvulnerable = false;
		isDead = false;
		StopAllCoroutines();
		ActiveEffects = new Dictionary<string, int>();
	}

	protected virtual void OnDisable() {
	}

	/// <summary>
	/// How many times was the effect applied stacked to the target.
	/// </summary>
	public static int GetEffectValue(Rigidbody2D targetBody, string effectName) {
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			Debug.LogError ("HealthManager.GetEffectValue() called on target Rigidbody2D '" + targetBody.name + "', but it does not have a component inheriting from HealthManager!");
			return 0;
		}
		// Returns 0 when the effect is absent.
		if (healthManager.ActiveEffects.ContainsKey(effectName)) {
			return healthManager.ActiveEffects[effectName];
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Does the target have an effect applied to it.
	/// </summary>
	public static bool HasEffect(Rigidbody2D targetBody, string effectName) {
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			Debug.LogError ("HealthManager.GetEffectValue() called on target Rigidbody2D '" + targetBody.name + "', but it does not have a component inheriting from HealthManager!");
			return false;
		}
		return healthManager.ActiveEffects.ContainsKey(effectName);
	}

	/// <summary>
	/// Gets the reflection factor of the target.
	/// </summary>
	/// <returns>The reflection factor.</returns>
	/// <param name="targetBody">Target body.</param>
	public static float GetReflectionFactor(Rigidbody2D targetBody) {
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			Debug.LogError ("HealthManager.GetReflectionFactor() called on target Rigidbody2D '" + targetBody.name + "', but it does not have a component inheriting from HealthManager!");
			return 0;
		}
		return healthManager.reflectionFactor;
	}

	/// <summary>
	/// Leaves the damage untouched and returns false when the reflection factor is 0 or less.
	/// Otherwise the damage is scaled in place. For example, 50 damage with factor 0.5 and self
	/// multiplier 0.2 means the reflector takes 10 and 25 is passed on.
	/// </summary>
	public static bool ReflectDamage(Rigidbody2D targetBody, ref Damage originalDamage) {
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			Debug.LogError ("HealthManager.GetReflectionFactor() called on target Rigidbody2D '" + targetBody.name + "', but it does not have a component inheriting from HealthManager!");
			return false;
		}

		if (healthManager.reflectionFactor <= 0f) {
			return false;
		}

		if (healthManager.reflectionSelfDamageMultiplier > 0f) {
			// A copy is damaged so the caller's damage is not scaled by the self multiplier. The
			// self-hit goes through DealDamage and so also gets mech and amplification
			// multipliers.
			Damage tempDamage = new Damage (originalDamage, originalDamage.Position);
			tempDamage.Multiply(healthManager.reflectionSelfDamageMultiplier);
			DealDamage (healthManager, tempDamage);
		}

		originalDamage.Multiply (healthManager.reflectionFactor);

		return true;
	}

	/// <summary>
	/// These effects have no fixed duration and will remain until they're taken out manually, hence the name.
	/// </summary>
	public static void ApplyPermanentEffect(Rigidbody2D targetBody, string effectName, int effectAmount = 1) {
		// A negative amount removes stacks. The count never drops below 0, and a key that reaches
		// 0 is deleted. For example, a count of 3 with an amount of -5 removes the effect, and a
		// negative amount for an absent effect is ignored.
		if (effectAmount == 0) {
			return;
		}
		if (targetBody == null) {
			return;
		}
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			return;
		}
		if (healthManager.ActiveEffects.ContainsKey(effectName)) {
			healthManager.ActiveEffects[effectName] = Mathf.Max(healthManager.ActiveEffects[effectName] + effectAmount, 0);
			if (healthManager.ActiveEffects[effectName] == 0) {
				healthManager.ActiveEffects.Remove(effectName);
			}
		} else if (effectAmount > 0) {
			healthManager.ActiveEffects.Add(effectName, effectAmount);
		}
	}

	/// <summary>
	/// Temporary effects will be disabled once their duration expires.
	/// </summary>
	public static void ApplyTemporaryEffect(Rigidbody2D targetBody, string effectName, int effectAmount, float duration) {
		// Only positive amounts apply; temporary effects cannot remove stacks.
		if (effectAmount <= 0) {
			return;
		}
		if (targetBody == null) {
			return;
		}
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			return;
		}
		healthManager.ApplyTemporaryEffect (effectName, effectAmount, duration);
	}

	/// <summary>
	/// Invokes the damage amplification coroutine with the passed amount and duration.
	/// </summary>
	/// <param name="targetBody">Target body.</param>
	/// <param name="amplificationPercentage">Amplification percentage.</param>
	/// <param name="duration">Duration.</param>
	public static void AddDamageAmplification(Rigidbody2D targetBody, int amplificationPercentage, float duration) {
		ApplyTemporaryEffect(targetBody, "DamageAmplification", amplificationPercentage, duration);
	}

	/// <summary>
	/// Applies damage amplification with the passed amount until manually removed.
	/// </summary>
	/// <param name="targetBody">Target body.</param>
	/// <param name="amplificationPercentage">Amplification percentage.</param>
	public static void AddDamageAmplification(Rigidbody2D targetBody, int amplificationPercentage) {
		ApplyPermanentEffect(targetBody, "DamageAmplification", amplificationPercentage);
	}
	
	/// <summary>
	/// Applies an effect to this object, removing it again once the delay has passed.
	/// </summary>
	/// <param name="effectName">Effect name.</param>
	/// <param name="effectAmount">Effect amount.</param>
	/// <param name="delay">Duration.</param>
	public void ApplyTemporaryEffect(string effectName, int effectAmount, float delay) {
		StartCoroutine(ApplyTemporaryEffectRoutine(effectName, effectAmount, delay));
	}

	/// <summary>
	/// Adds now and subtracts the same amount after the delay. Each call stacks independently, so
	/// permanent 20 plus temporary 30 reads 50, then returns to 20. The indicator turns on only
	/// when the targeting effect is newly added and turns off when its count reaches 0.
	/// </summary>
	IEnumerator ApplyTemporaryEffectRoutine(string effectName, int effectAmount, float delay) {
		if (effectAmount > 0) {
			if (ActiveEffects.ContainsKey (effectName)) {
				ActiveEffects[effectName] += effectAmount;
			} else {
				ActiveEffects.Add (effectName, effectAmount);
				if (effectName == BlueFalconAnimationManager.targetingEffectName && activeEffectIndicator != null) {
					activeEffectIndicator.Enable(Singleton<Colours>.Instance.paleRed);
				}
			}

			yield return new WaitForSeconds (delay);
			// The effect may already have been removed through ApplyPermanentEffect, hence the key
			// check.
			if (ActiveEffects.ContainsKey (effectName)) {
				ActiveEffects[effectName] -= effectAmount;
				if (ActiveEffects[effectName] <= 0) {
					ActiveEffects.Remove (effectName);
					if (effectName == BlueFalconAnimationManager.targetingEffectName && activeEffectIndicator != null) {
						activeEffectIndicator.Disable();
					}
				}
			}
		}
	}

	/// <summary>
	/// Determines if the target is dead by accessing their health component.
	/// </summary>
	/// <returns><c>true</c> if the specified target body is dead. The Rigidbody2D parameter should not be null for possible valid results.</returns>
	/// <param name="targetBody">Target body.</param>
	public static bool IsTargetDead(Rigidbody2D targetBody) {
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			Debug.LogWarning ("HealthManager.IsTargetDead() called on target Rigidbody2D '" + targetBody.name + "', but it does not have a component inheriting from HealthManager!");
			return false;
		}
		return healthManager.IsDead;
	}

	/// <summary>
	/// The number is rounded to the nearest integer; when damage numbers are switched off, nothing
	/// is spawned.
	/// </summary>
	protected void VisualizeDamage(Vector3 position, float damage, Vector3 direction, bool crit = false, DamageNumber.Type damageNumberType = DamageNumber.Type.Normal) {
		if (Singleton<OptionsManager>.Instance.GlobalPreferences.DamageNumbers == GlobalPrefs.DamageNumberType.Off) {
			return;
		}
		
		GameObject damageNumber = Singleton<PoolManager>.Instance.Spawn("Damage Number", position);
		DamageNumberManager dnm = damageNumber.GetComponent<DamageNumberManager>();
		dnm.Setup (Mathf.RoundToInt(damage), direction, crit, damageType: damageNumberType);
	}

	/// <summary>
	/// Deals the damage to the target recieving it, calculating for the damage resistances and effects applied.
	/// </summary>
	/// <returns><c>true</c>, if the damage was successful, and non-zero, <c>false</c> otherwise.</returns>
	/// <param name="targetBody">Target body.</param>
	/// <param name="damage">Damage.</param>
	public static bool DealDamage(Rigidbody2D targetBody, Damage damage)
	{
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			Debug.LogWarning ("HealthManager.DealDamage() called on target Rigidbody2D '" + targetBody.name + "', but it does not have a component inheriting from HealthManager!");
			return false;
		}
		return DealDamage (healthManager, damage);
	}

	/// <summary>
	/// Deals the damage to the target recieving it, calculating for the damage resistances and effects applied. Same 
	/// as the overload taking a Rigidbody2D, but handling an HealthManager directly to avoid the need to get the component
	/// when the specific HealthManager is already gotten.
	/// </summary>
	/// <returns><c>true</c>, if damage was directly dealt to a valid health manager, <c>false</c> otherwise.</returns>
	/// <param name="healthManager">Health manager.</param>
	/// <param name="damage">Damage.</param>
	public static bool DealDamage(HealthManager healthManager, Damage damage)
	{
		// Rejects a null target, a non-positive amount, a position outside the camera view, or an
		// already dead target.
		if (healthManager == null || damage.Amount <= 0f || !CameraManager.IsPointInCameraView (damage.Position) || healthManager.isDead) {
			return false;
		}

		// Damage dealt by a player gets the dealer's mech damage multiplier. Origin is read as a
		// 1-based player number, so player 1 maps to Players[0]. Damage a player receives from a
		// non-player gets the defense multiplier, unless it is healing.
		if (damage.IsPlayerDamage) {
			damage.Multiply(Singleton<GameManager>.Instance.Players[((int)damage.Origin)-1].SelectedMech.DamageMultiplier);
		} else if (healthManager is PlayerHealthManager && damage.Type != DamageType.Healing) {
			int playerIndex = healthManager.GetComponent<PlayerManager>().MyPlayer.PlayerIndex;
			damage.Multiply(Singleton<GameManager>.Instance.Players[playerIndex].SelectedMech.DefenseMultiplier);
		}
		// Amplification comes after the mech multipliers and before the subclass applies the
		// damage.
		healthManager.AmplifyDamage (ref damage, healthManager);

		float damageInflicted = healthManager.Damage (damage, damage.ShowDamageNumber);
		// Healing always returns false here and never raises TookDamage, even when health was
		// restored.
		if (damageInflicted > 0f && damage.Type != DamageType.Healing) {
			damage.SetInflictedAmount (damageInflicted);
			TookDamage.Invoke (healthManager, damage);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Determines if an incoming damage will kill the target, without actually damaging them.
	/// </summary>
	/// <returns><c>true</c>, if target dies, <c>false</c> otherwise.</returns>
	/// <param name="targetBody">Target body.</param>
	/// <param name="damage">Damage.</param>
	public static bool DoesTargetDie(Rigidbody2D targetBody, Damage damage)
	{
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			Debug.LogWarning ("HealthManager.DoesTargetDie() called on target Rigidbody2D '" + targetBody.name + "', but it does not have a component inheriting from HealthManager!");
			return false;
		}
		return healthManager.IsDamageLethal(damage);
	}

	/// <summary>
	/// Applies all amplification variants (damage amplification and Blue Falcon targeting) to the damage.
	/// </summary>
	/// <param name="damage">Damage.</param>
	/// <param name="healthManager">The HealthManager for which to fetch the damage amplification.</param>
	protected void AmplifyDamage(ref Damage damage, HealthManager healthManager) {
		// The multiplier is a percentage that starts at 100 and adds the DamageAmplification stack
		// count. Targeting adds its fixed amount however many times it is stacked.
		// DamageAmplification at 25 with no targeting gives ×1.25.
		int amplMultiplier = 100;
		int buffAmount = 0;
		healthManager.ActiveEffects.TryGetValue ("DamageAmplification", out buffAmount);
		amplMultiplier += buffAmount;
		if (healthManager.ActiveEffects.TryGetValue (BlueFalconAnimationManager.targetingEffectName, out buffAmount)) {
			amplMultiplier += BlueFalconAnimationManager.targetingEffectAmount;
		}
		damage.Multiply ((float)amplMultiplier / 100f);
	}

	/// <summary>
	/// The multiplier currently applied to incoming damage by active amplification effects.
	/// </summary>
	/// <value>The damage amplification multiplier.</value>
	public float DamageAmplificationMultiplier {
		// Mirrors AmplifyDamage; both must change together or the shown multiplier will differ
		// from the one applied.
		get {
			int amplMultiplier = 100;
			int buffAmount = 0;
			ActiveEffects.TryGetValue ("DamageAmplification", out buffAmount);
			amplMultiplier += buffAmount;
			if (ActiveEffects.TryGetValue (BlueFalconAnimationManager.targetingEffectName, out buffAmount)) {
				amplMultiplier += BlueFalconAnimationManager.targetingEffectAmount;
			}
			return ((float)amplMultiplier / 100f);
		}
	}

	/// <summary>
	/// Whether any damage amplification effect is active on this object.
	/// </summary>
	protected bool IsDamageAmplified {
		get {
			return ActiveEffects.ContainsKey ("DamageAmplification") || ActiveEffects.ContainsKey(BlueFalconAnimationManager.targetingEffectName);
		}
	}

	public static bool Heal(HealthManager healthManager, float healAmount, Vector3 position, bool showHealNumbers = true) {
		// Heals aimed outside the camera view are rejected. A number is shown only when the
		// subclass reports health actually restored.
		if (healAmount <= 0f || !CameraManager.IsPointInCameraView (position)) {
			return false;
		}
		
		int actualHealAmount = healthManager.Heal (healAmount);
		
		if (actualHealAmount > 0) {
			if (showHealNumbers) {
				GameObject damageNumber = Singleton<PoolManager>.Instance.Spawn("Damage Number", position);
				DamageNumberManager dnm = damageNumber.GetComponent<DamageNumberManager>();
				dnm.Setup (actualHealAmount, false, DamageNumber.Type.Healing);
			}
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Restores an amount of health to the target.
	/// </summary>
	/// <returns><c>true</c> if something was healed, <c>false</c> otherwise.</returns>
	/// <param name="targetBody">Target body.</param>
	/// <param name="healAmount">Heal amount.</param>
	public static bool Heal(Rigidbody2D targetBody, float healAmount, Vector3 position, bool showHealNumbers = true) {
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			Debug.LogWarning ("HealthManager.Heal() called on target Rigidbody2D '" + targetBody.name + "', but it does not have a component inheriting from HealthManager!");
			return false;
		}
		return Heal(healthManager, healAmount, position, showHealNumbers);
	}

    public static bool Heal(HealthManager healthManager, float healAmount, bool showHealNumbers = true) {
		return Heal(healthManager, healAmount, healthManager.transform.position, showHealNumbers);
	}

	public static bool Heal(Rigidbody2D targetBody, float healAmount, bool showHealNumbers = true) {
		return Heal (targetBody, healAmount, targetBody.position, showHealNumbers);
	}
	
	/// <summary>
	/// Does the actual restoring of HP; the base class heals nothing.
	/// </summary>
	/// <returns>The amount of health restored.</returns>
	/// <param name="healAmount">Heal amount.</param>
	protected virtual int Heal(float healAmount) {
		// The base class restores nothing, so Heal on it always returns false.
		return 0;
	}
	
	/// <summary>
	/// Checks to see if the body can be hit at the given point in the game world. 
	/// Objects with the Indestructible component can never be hit.
	/// </summary>
	/// <returns><c>true</c> if body can be hit at the point, <c>false</c> otherwise.</returns>
	/// <param name="targetBody">Target body.</param>
	/// <param name="point">Point.</param>
	public static bool IndestructabilityCheck(Rigidbody2D targetBody, Vector3 point) {
		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager == null) {
			return false;
		}
		// Compares the exact type, so a subclass of Indestructible falls through to the point
		// check.
		if (healthManager.GetType () == typeof(Indestructible)) {
			return false;
		} else {
			return healthManager.IndestructabilityCheck(point);
		}
	}

	/// <summary>
	/// Checks if the passed target can block the player's beams.
	/// </summary>
	/// <returns><c>true</c>, if the target is indestructible or its HealthManager blocks beams,
	/// <c>false</c> otherwise.</returns>
	/// <param name="targetBody">Target body.</param>
	public static bool DoesTargetBlockBeams (Rigidbody2D targetBody)
	{
		// If there's no Rigidbody2D, then the player isn't hitting anything.
		if (targetBody == null) {
			return false;
		} 
		
		// Any indestructible object is able to block beams.
		if (targetBody.GetComponent<Indestructible> () != null) {
			return true;
		} 

		HealthManager healthManager = targetBody.GetComponent<HealthManager>();
		if (healthManager != null && healthManager.BlocksBeams) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Checks if the Rigidbody2D has the Indestructible component.
	/// </summary>
	/// <returns><c>true</c> if the rigidbody is indestructible; otherwise, <c>false</c>.</returns>
	/// <param name="targetBody">Target body.</param>
	public static bool IsTargetIndestructible(Rigidbody2D targetBody) {
		return targetBody.GetComponent<Indestructible>() != null;
	}

	/// <summary>
	/// Searches the parents for the IndestructabilityManager.
	/// </summary>
	public bool GetIsInvulnerable() {
		if (!hasIndestructibleParts) {
			return false;
		}
		if (indestructabilityManager == null) {
			indestructabilityManager = GetComponentInParent<IndestructabilityManager>();
			if (indestructabilityManager == null) {
				hasIndestructibleParts = false;
				return false;
			} else {
				return indestructabilityManager.isInvulnerable;
			}
		} else {
			return indestructabilityManager.isInvulnerable;
		}
	}

	/// <summary>
	/// Searches only this object for the IndestructabilityManager; true means hittable when none
	/// exists.
	/// </summary>
	public bool IndestructabilityCheck(Vector3 point)
	{
		if (!hasIndestructibleParts) {
			return true;
		}
		if (indestructabilityManager == null) {
			indestructabilityManager = GetComponent<IndestructabilityManager>();
			if (indestructabilityManager == null) {
				hasIndestructibleParts = false;
				return true;
			} else {
				return indestructabilityManager.CanBeHitFromAPoint(point);
			}
		} else {
			return indestructabilityManager.CanBeHitFromAPoint(point);
		}
	}
}
