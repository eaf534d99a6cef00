/*
 * Runs the player's melee: input methods set animator parameters, switch the rig between gun,
 * sword and spear, and open a short damage window. Trigger callbacks keep a list of enemy
 * rigidbodies in range and subscribe to each one's pool despawn event, so recycled objects leave
 * the list. TryNormalMeleeAttack calls DoMeleeDamage, which marks melee active, tries every enemy
 * already in range, then starts DamageRoutine; while its window is open, enemies are also hit as
 * they enter. Special melee branches by mech class. Black Bear's special is a held toggle, ended
 * by releasing the button, pressing the super weapon, empty shields or certain game-state changes.
 * StopMelee returns the rig to gun mode and empties the range list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

	public class PlayerMeleeManager : MonoBehaviour
	{

        /*
         * Responds to input corresponding to Melee execution, handles all melee sounds
         * and effects and their timing, 1 Hit, 2 Hit, 3 Hit, and Special.
         * Uses animation events to determine timing of final animation. 
         */

        #region Setup

		private Animator myAnim;
		private PlayerAnimationManager animationManager;
		private Transform myTrans;
        private PlayerInputManager inputManager;
        private PlayerManager playerManager;
		private PlayerHealthManager healthManager;
		private PlayerRigManager rigManager;
        /// <summary>
        /// True for the 0.25 s after StopBlackBearSpecialMelee starts; TryNormalMeleeAttack refuses
        /// to start while it is set.
        /// </summary>
        private bool blackBearSpecialMeleeHelper = false;

        /// <summary>
        /// Built once in Awake from the PlayerBullets layer; it limits the line-of-sight raycast in
        /// TryDealDamage.
        /// </summary>
        private int layerMask;
        private int raycastArrayLength = 64;//This needs to be as large or larger than the largest number of enemies that could damage in a single attack.
        private bool isDamaging = false;//Records when damage is taking effect and when it's not
        /// <summary>
        /// Replaced with a fresh array before each raycast, so unused slots have a null collider,
        /// which the scan loop treats as the end of the results.
        /// </summary>
        private RaycastHit2D[] hits;

        [SerializeField]
        private float meleeDamage = 500f;
        [SerializeField]
        private float meleeCritChance = 0.1f;
        [SerializeField]
        private Transform[] arcPositions;
        [SerializeField]
        private Renderer[] redTigerClaws;
        /// <summary>
        /// Index-aligned with redTigerClaws: slot i holds the MeshFilter of the renderer in slot i.
        /// </summary>
        private MeshFilter[] clawMeshFilters;

        /// <summary>
        /// Empty means not yet built; the first normal attack builds it and later attacks reuse it.
        /// </summary>
        private string meleeSoundBankName = string.Empty;

		/// <summary>
		/// Rigidbodies whose non-trigger colliders are inside this trigger; TryDealDamage only
		/// damages members of this list.
		/// </summary>
		List<Rigidbody2D> enemiesInsideMeleeRange = new List<Rigidbody2D>();
		/// <summary>
		/// Rigidbodies already damaged in the current window. It is replaced with a new list each
		/// time DamageRoutine opens a window, so a target is hit at most once per window.
		/// </summary>
		List<Rigidbody2D> damagedEnemies = new List<Rigidbody2D>();
        
        private bool meleeActive = false;
        public bool MeleeActive
        {
            get { return meleeActive; }
            set { meleeActive = value; }
        }
		public bool IsInMeleeState
		{
			// Looks only at animator layer 0 and is true while its current state carries the
			// "melee" tag.
			get { return myAnim.GetCurrentAnimatorStateInfo(0).IsTag("melee"); }
		}
        
        [Range(0f, 1f)]
        [SerializeField]
        private float comboWindowStart = 0.2f;
        /// <summary>
        /// With comboWindowStart 0.2, a melee state at normalizedTime 0.25 allows a combo, while
        /// one at 0.1 does not.
        /// </summary>
        private bool canCombo
		{
			get { return IsInMeleeState && myAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= comboWindowStart; }
		}
        /// <summary>
        /// Blocks movement only while melee is active and the combo window has not opened; outside
        /// melee, or once combos are allowed, movement is free.
        /// </summary>
        public bool IsMovementBlocked
        {
            get { return canCombo || !meleeActive ? false : true; }
        }
		void ResetRaycastHits()
		{
			hits = new RaycastHit2D[raycastArrayLength];
		}
        public bool GunEnabled
        {
            get
            {
                return rigManager.GunEnabled;
            }
            set
            {
                rigManager.GunEnabled = value;
            }
        }
        public bool SwordEnabled
        {
            get
            {
                return rigManager.SwordEnabled;
            }
            set
            {
                rigManager.SwordEnabled = value;
            }
        }
		/// <summary>
		/// Finds its collaborators relative to its place in the hierarchy: the Animator under the
		/// parent, and PlayerManager and PlayerRigManager through the PlayerInputManager above.
		/// redTigerClaws must be assigned, because the claw filter array is sized from it.
		/// </summary>
		void Awake()
		{
			myAnim = transform.parent.GetComponentInChildren<Animator>();
			healthManager = GetComponentInParent<PlayerHealthManager>();
			inputManager = transform.GetComponentInParent<PlayerInputManager>();
            playerManager = inputManager.GetComponent<PlayerManager>();
			rigManager = inputManager.GetComponentInChildren<PlayerRigManager>();
			myTrans = transform;
			layerMask = Utility.GetBulletLayerMask(LayerMask.NameToLayer("PlayerBullets"), false);
            clawMeshFilters = new MeshFilter[redTigerClaws.Length];
            for (int i = 0; i < clawMeshFilters.Length; i++)
            {
                clawMeshFilters[i] = redTigerClaws[i].GetComponent<MeshFilter>();
            }
		}

        #endregion

		void Update()
		{
			if(Singleton<GameManager>.Instance.CurrentGameState != GameState.InGame)
				return;

			// Example: with an attack speed multiplier of 1.5 and time slow at timeScale 0.5, the
			// speed is 1.5 / 0.5 = 3. Melee then plays at its boosted rate in real time,
			// regardless of the slowed game clock.
			float animSpeed = 1f;

			//Melee attack speed adjustment
			if(MeleeActive)
				animSpeed *= playerManager.MyPlayer.AttackSpeedMultiplier;
			//Red Tiger time slow adjustment
			if(RedTigerTimeSlow.timeSlowEnabled)
				animSpeed /= Time.timeScale;

			//If the resultant value is different than the current animator speed, set it.
			if(myAnim.speed != animSpeed)
				myAnim.speed = animSpeed;

            // Ends the held Black Bear special, but only if its toggle is currently set.
            if (inputManager.SpecialMeleeButtonReleased() || inputManager.SuperWeaponPressed())
            {
                if (myAnim.GetBool("blackbear_toggle"))
                {
                    StartCoroutine(StopBlackBearSpecialMelee());
                }
            }
		}

		/// <summary>
		/// StopAllCoroutines also cancels a pending StopBlackBearSpecialMelee before it can clear
		/// its helper flag, so the flags and claws are reset directly here.
		/// </summary>
		void OnDisable()
		{
            healthManager.ShieldsChanged -= HandleShieldsChanged;

            GameManager.GameStateChanged -= HandleGameStateChanged;

            StopAllCoroutines();

            myAnim.SetBool("blackbear_toggle", false);
            blackBearSpecialMeleeHelper = false;
            RedTigerClawsEnabled = false;
		}
		
		void OnEnable()
		{
            // Subscriptions are paired with the removals in OnDisable, so re-enabling does not add
            // a handler twice.
            healthManager.ShieldsChanged += HandleShieldsChanged;

            GameManager.GameStateChanged += HandleGameStateChanged;

            // Returns the rig to gun mode and clears isDamaging, which a DamageRoutine stopped
            // mid-window by OnDisable can leave true.
            SetupMeleeWeapon();
			myAnim.speed = 1f;
			ResetRaycastHits();
		}

        private bool redTigerClawsEnabled = false;
        public bool RedTigerClawsEnabled
        {
            get { return redTigerClawsEnabled; }
            set
            {
                // Renderers are touched only on an actual change, so repeated writes of the same
                // value cost nothing.
                if(redTigerClawsEnabled != value)
                {
                    redTigerClawsEnabled = value;
                    foreach (Renderer r in redTigerClaws)
                        r.enabled = redTigerClawsEnabled;
                }
            }
        }
        private Color clawColour = Color.white;
        /// <summary>
        /// The untinted vertex colours, copied from the first claw's mesh on the first tint.
        /// Because every later tint multiplies these cached colours, tints do not stack.
        /// </summary>
        private Color[] clawColours;
        public Color RedTigerClawColour
        {
            get
            {
                return clawColour;
            }
            set
            {
                //Only do colour manipulation if the colour has changed.
                if(clawColour != value)
                {
                    clawColour = value;
                    for(int i = 0; i < clawMeshFilters.Length; i++)
                    {
                        TintClaw(ref clawMeshFilters[i], clawColour);
                    }
                }
            }
        }
        /// <summary>
        /// Multiplies each cached base vertex colour by the tint. For example, a white vertex
        /// (1,1,1,1) times red (1,0,0,1) gives red. Every claw receives an array the length of the
        /// first claw's colour array, so the claws are expected to share a vertex layout.
        /// </summary>
        void TintClaw(ref MeshFilter claw, Color tintColour)
        {
            if(Utility.IsNullOrEmpty(clawColours))
            {
                clawColours = clawMeshFilters[0].mesh.colors;
            }

            Color[] newColours = new Color[clawColours.Length];
            for(int i = 0; i < newColours.Length; i++)
            {
                newColours[i] = clawColours[i] * tintColour;
            }
            claw.mesh.colors = newColours;
        }
        void HandleShieldsChanged(PlayerHealthManager healthManager, bool doFlash, PlayerHealthManager.ShieldState state)
        {
            // Runs whether or not the Black Bear special is active, and the coroutine still calls
            // StopMelee after its 0.25 s wait.
            if(state == PlayerHealthManager.ShieldState.Empty)
            {
                StartCoroutine(StopBlackBearSpecialMelee());
            }
        }

        void HandleGameStateChanged(GameState newState, GameState oldState)
        {
            if(newState == GameState.GameOverEffect
                || newState == GameState.BetweenStages) //Should address the case of entering name on high score board.
            {
                // The "specialheld" parameter is cleared here as well as the Black Bear toggle, so
                // no held special carries into the next state.
                myAnim.SetBool("blackbear_toggle", false);
                myAnim.SetBool("specialheld", false);
                StartCoroutine(StopBlackBearSpecialMelee());
            }
        }

        void HandleBossDied()
		{
			enemiesInsideMeleeRange.Clear();
			StopMelee();
		}


		#region Animation Events

        /// <summary>
        /// Enables gun, disables sword and spear, resets bools.
        /// </summary>
        private void SetupMeleeWeapon()
        {
            // Clears the flag that DamageRoutine sets, so no damage window is considered open
            // after enable.
            isDamaging = false;
            rigManager.GunEnabled = true;
            rigManager.SwordEnabled = false;
            rigManager.SpearEnabled = false;
        }
		
		#endregion

        #region Blue Falcon Special Melee

        public void StartBlueFalconAim()
        {
            // Blue Falcon's "specialmelee" trigger is fired here, because DoSpecialMeleeAttack
            // skips that trigger for Blue Falcon.
            Utility.AnimatorTrigger(myAnim, "specialmelee");
            rigManager.SpearEnabled = true;
        }

        public void UpdateBlueFalconAim(float x, float y)
        {
        }

        #endregion

		#region Melee Input
		
		/// <summary>
		/// Starts the special melee attack. This happens for ALL MECHS, it is just their special melee.
		/// Make sure the animation manager is set up to face the correct direction, and at the correct angle.
		/// </summary>
		/// <param name="x">The x component of Player Input</param>
		/// <param name="y">The y component of Player Input</param>
		public void DoSpecialMeleeAttack(float x, float y)
		{
			// Red Tiger can always start its special; the other mechs are refused while a melee is
			// active and the combo window has not opened.
			if(playerManager.MyPlayer.SelectedMech.MechClass != MechClass.RedTiger &&
				meleeActive &&
				!canCombo)
				return;

            // Fetched lazily from the animator's GameObject on the first special attack.
            if (animationManager == null)
                animationManager = myAnim.GetComponent<PlayerAnimationManager>();

            bool animationTriggered = false;

			switch(playerManager.MyPlayer.SelectedMech.MechClass)
			{
				case MechClass.BlueFalcon:
                    animationTriggered = BlueFalconSpecial(x, y);
					break;
				case MechClass.RedTiger:
                    // For example, x = -0.7 becomes 0 and x = 1.4 becomes 1, so Red Tiger's dash
                    // never goes backwards.
                    animationTriggered = RedTigerSpecial(Mathf.Clamp01(x), y); //Mathf.Clamp01 to get rid of the backwards dash
					break;
				case MechClass.SilverWolf:
                    animationTriggered = SilverWolfSpecial(x, y);
					break;
				case MechClass.BlackBear:
                    animationTriggered = BlackBearSpecial();
					break;
			}

            // When a mech's start reports failure, such as Black Bear with empty shields, the rig
            // and animator are left as they were.
            if (!animationTriggered)
                return;

            rigManager.GunEnabled = false;
            // The sword is shown only for Silver Wolf and Black Bear; the other mechs get neither
            // gun nor sword here.
            rigManager.SwordEnabled = playerManager.MyPlayer.SelectedMech.MechClass == MechClass.SilverWolf
                                        || playerManager.MyPlayer.SelectedMech.MechClass == MechClass.BlackBear;

			//BF uses trigger due to charge time.
			if(playerManager.MyPlayer.SelectedMech.MechClass != MechClass.BlueFalcon)
				Utility.AnimatorTrigger(myAnim, "specialmelee");
        }

        private bool BlueFalconSpecial(float x, float y)
        {
            return animationManager.StartSpecialMelee(x, y);
        }
        private bool RedTigerSpecial(float x, float y)
        {
            return animationManager.StartSpecialMelee(x, y);
        }
        private bool SilverWolfSpecial(float x, float y)
        {
            return animationManager.StartSpecialMelee(x, y);
        }
        private bool BlackBearSpecial()
        {
            // Refuses to start with empty shields, which would otherwise end the special at once
            // through HandleShieldsChanged.
            if (healthManager.currentShieldState == PlayerHealthManager.ShieldState.Empty)
                return false;

            healthManager.BlackBearSpecialMelee = true;

            myAnim.SetBool("blackbear_toggle", true);

            return true;
        }

        /// <summary>
        /// Clears the toggle, sword and shield mode immediately, then holds off normal attacks for
        /// 0.25 s before returning to gun mode through StopMelee.
        /// </summary>
        private IEnumerator StopBlackBearSpecialMelee()
        {
            myAnim.SetBool("blackbear_toggle", false);
            rigManager.SwordEnabled = false;
            healthManager.BlackBearSpecialMelee = false;
            blackBearSpecialMeleeHelper = true;
            yield return new WaitForSeconds(0.25f);
            blackBearSpecialMeleeHelper = false;
            StopMelee();
        }

        /// <summary>
        /// Force cancels the special melee and returns to gun mode.
        /// </summary>
        public void StopBlueFalconSpecialMelee()
        {
            rigManager.GunEnabled = true;
            rigManager.SpearEnabled = false;
            inputManager.EnableFiring();
        }

        public bool TryNormalMeleeAttack()
        {
            // Refused while a swing is still before its combo window, and during the short Black
            // Bear wind-down.
            if ((meleeActive && !canCombo) || blackBearSpecialMeleeHelper)
                return false;

            if (meleeSoundBankName == string.Empty)
            {
                // Builds the name from the mech class's enum value plus one; for example, value 2
                // gives "melee_3_swing". Black Bear always uses "melee_1_swing".
                string mechName = ((playerManager.MyPlayer.SelectedMech.MechClass != MechClass.BlackBear) ? ((int)playerManager.MyPlayer.SelectedMech.MechClass + 1).ToString() : "1");
                meleeSoundBankName = "melee_" + mechName + "_swing";
            }

            Utility.AnimatorTrigger(myAnim, "melee");
            DoMeleeDamage();
            rigManager.GunEnabled = false;
            rigManager.SwordEnabled = true;

            return true;
        }
        
        #endregion

        #region Effects and Damage

        private bool TryDealDamage(Collider2D c)
        {
            return TryDealDamage(c.attachedRigidbody);
        }

        /// <summary>
        /// Refuses targets that are null, outside the range list or already hit this window. It
        /// then raycasts from the sword to the target, so a blocking body along the line stops the
        /// hit.
        /// </summary>
        bool TryDealDamage(Rigidbody2D r)
		{
			if(r == null || enemiesInsideMeleeRange.Count == 0 || !enemiesInsideMeleeRange.Contains(r) || damagedEnemies.Contains(r))
				return false;

			ResetRaycastHits();

			Vector2 swordPosition = rigManager.Position;
			Vector2 targetPos = r.position;
			Vector2 direction = (targetPos - swordPosition).normalized;
			float swordMaxTargetDistance = Vector2.Distance(swordPosition, targetPos);

			Physics2D.RaycastNonAlloc(swordPosition, direction, hits, swordMaxTargetDistance, layerMask);
			Debug.DrawRay(new Vector3(swordPosition.x, swordPosition.y), new Vector3(direction.x, direction.y) * swordMaxTargetDistance, Color.magenta, 1.0f);
		
			Vector2 hitPoint = r.position;//The point we hit the intended target
			// The scan ends at the first empty slot. A blocker stops it and produces spark effects
			// without damage; reaching the target stops it too.
			for (int h = 0; h < hits.Length; h++)
			{
				if (hits[h].collider == null)
					break;
                else if(!HealthManager.IndestructabilityCheck(hits[h].rigidbody, hits[h].point))
                {
                    VisualManager.DoDirectionalVFX(hits[h].point, (hits[h].point - swordPosition).normalized, (int)VisualManager.DirectionalVFXType.MeleeHit);
                    return false;
                }
				else if (hits[h].rigidbody == r)
				{
                    // The hit point moves from the target's centre to the spot where the ray meets
                    // its collider.
                    if (hits[h].distance < swordMaxTargetDistance)
                    {
                        swordMaxTargetDistance = hits[h].distance;
                        hitPoint = hits[h].point;
                    }
					
					break;
				}
			} 

			damagedEnemies.Add(r);

			// Example: 500 base damage × 1.2 player multiplier × 1.0 option multiplier gives 600
			// damage, or 1200 on a crit.
			float damageAmount = meleeDamage * playerManager.MyPlayer.MeleeDamageMultiplier * Singleton<OptionsManager>.Instance.CurrentCustomOptions.MeleeDamageMultiplier;
			bool isCrit = IsMeleeCrit;
			if(isCrit)
				damageAmount *= 2f;
			HealthManager.DealDamage(r, new Damage(damageAmount, GetComponentInParent<PlayerManager>().MyPlayer.PlayerType, DamageType.Melee, isCrit, hitPoint));
			VisualManager.DoDirectionalVFX(hitPoint, (hitPoint - swordPosition).normalized, (int)VisualManager.DirectionalVFXType.MeleeHit);

			return true;
		}

        /// <summary>
        /// Each read rolls again through the selected mech, so read it once per hit.
        /// </summary>
        public bool IsMeleeCrit{ get{ return GetIsMeleeCrit(meleeCritChance); } }
        public bool GetIsMeleeCrit(float baseChance)
        {
            return playerManager.MyPlayer.SelectedMech.GetIsMeleeCrit(baseChance);
        }

		/// <summary>
		/// Goes over everyone currently in range; targets hit earlier in the window are skipped
		/// inside TryDealDamage.
		/// </summary>
		void DealDamage ()
		{
			for (int e = 0; e < enemiesInsideMeleeRange.Count; e++)
			{
				TryDealDamage(enemiesInsideMeleeRange[e]);
			}
		}

		/// <summary>
		/// Ends any ongoing melee state and returns player to gun mode.
		/// </summary>
		public void StopMelee()
		{
            rigManager.GunEnabled = true;
			rigManager.SpearEnabled = false;
            rigManager.SwordEnabled = false;
            inputManager.EnableFiring();
			ExitMeleeState();
		}

		/// <summary>
		/// Resets only the melee flags, animator speed and range list; the rig's weapons are left
		/// as they are. StopMelee also handles the rig.
		/// </summary>
		public void ExitMeleeState()
		{
			meleeActive = false;
            myAnim.speed = 1f;
			enemiesInsideMeleeRange.Clear();
		}

		/// <summary>
		/// With the call in DoMeleeDamage (duration 0.15, delay 0.1), the window is open from 0.1 s
		/// to 0.25 s after the attack.
		/// </summary>
		IEnumerator DamageRoutine(float duration, float delay = 0f)
		{
			yield return new WaitForSeconds(delay);
			isDamaging = true;
			damagedEnemies = new List<Rigidbody2D>();
			yield return new WaitForSeconds(duration);
			isDamaging = false;
		}

        #endregion

        public void DoMeleeDamage()
        {
            meleeActive = true;
            // Damages targets already in range straight away; later entrants are hit in
            // OnTriggerStay2D while isDamaging is true.
            DealDamage();
            StartCoroutine(DamageRoutine(.15f, .1f));
        }

        public void DoMeleeEffects(int index, float duration, string soundBank = "", bool playSound = true, bool setParent = false)
        {
            DoMeleeEffects(index, duration, Color.white, soundBank, playSound, setParent);
        }
        /// <summary>
        /// An empty soundBank falls back to the mech's swing bank. index must be a valid slot in
        /// arcPositions, and the arc's lifetime is scaled by the weapon cooldown multiplier.
        /// </summary>
        public void DoMeleeEffects(int index, float duration, Color colour, string soundBank = "", bool playSound = true, bool setParent = false)
        {
            if (playSound)
                Utility.PlaySoundAt(soundBank != string.Empty ? soundBank : meleeSoundBankName, myTrans.position);

            GameObject p = Singleton<PoolManager>.Instance.Spawn("Melee Arc", arcPositions[index].position);
            MeleeArc m = p.GetComponent<MeleeArc>();
            m.Setup(duration * playerManager.MyPlayer.WeaponCooldownMultiplier, arcPositions[index], colour, setParent);
        }

		void OnTriggerStay2D (Collider2D otherCollider)
		{
			Rigidbody2D otherRigidbody = otherCollider.attachedRigidbody;
			// The Contains guard registers each rigidbody, and its despawn handler, only once
			// while it stays in range; trigger colliders are never tracked.
			if (enemiesInsideMeleeRange.Contains(otherRigidbody) || otherCollider.isTrigger)
				return;
			
			// Expects a PoolObject on the collider or one of its parents, so that a despawned
			// enemy leaves the list.
			otherCollider.GetComponentInParent<PoolObject>().ObjectDespawned += HandleObjectDespawned;
			enemiesInsideMeleeRange.Add(otherRigidbody);

			if (isDamaging)
			{
                TryDealDamage(otherCollider);
			}
		}

        void HandleObjectDespawned(PoolObject poolObject)
        {
            enemiesInsideMeleeRange.Remove(poolObject.GetComponent<Rigidbody2D>());
        }
		
		/// <summary>
		/// Mirrors OnTriggerStay2D: it ignores trigger colliders, then removes the despawn handler
		/// and the list entry.
		/// </summary>
		void OnTriggerExit2D (Collider2D coll)
		{
			if (coll.isTrigger)
				return;

            coll.GetComponentInParent<PoolObject>().ObjectDespawned -= HandleObjectDespawned;
			enemiesInsideMeleeRange.Remove(coll.attachedRigidbody);
		}
	}
