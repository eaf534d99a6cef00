/*
 * Moves the player each frame from input. Move eases a virtual axis toward the input direction and
 * feeds it to the animator blend values and the drone. The transform itself moves by the
 * normalized raw input, scaled by speed, a mech stat and unscaled time, then blended with
 * knockback. Knockback pulses queued by Knockback are combined in GetKnockbackVector, and
 * LateUpdate logs an error if that runs more than once in a frame. On the first Move after enable,
 * Setup tints the foot glows and starts FireThrusters, which emits chest and foot particles every
 * frame. In game, the position is clamped inside the camera's zero plane.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	public class PlayerMovementManager : MovementManager
	{
        /// <summary>
        /// Recreated in OnEnable, so pending knockback does not survive a disable.
        /// </summary>
        private List<DirectionalPulse> knockbackPulses;

		/// <summary>
		/// A smoothed copy of input, each axis in [-1, 1]. It drives the animator's xSpeed/ySpeed,
		/// the drone and the thruster size.
		/// </summary>
		private Vector2 virtualAxis;
        private Vector3 thrusterDirection;

		private PlayerRigManager rigManager;
        private PlayerHealthManager healthManager;
		[SerializeField]
		private Animator myAnim;
		[SerializeField]
		private ParticleSystem thrusterSystem;
		private Transform leftGlow;
		private Transform rightGlow;
		private MeshFilter leftGlowMeshFilter;
		private MeshFilter rightGlowMeshFilter;

		private Mech playerMech;
		private DroneBehaviour myDrone;

        [SerializeField]
        private float knockbackForce = 2.0f;

        /// <summary>
        /// Cleared in OnDisable, so the next Move after re-enable runs Setup again and restarts the
        /// thrusters.
        /// </summary>
        private bool isSetup = false;
        private Coroutine thrusterCoroutine = null;

		void Awake()
		{
			rigManager = myAnim.GetComponentInChildren<PlayerRigManager>();
            healthManager = GetComponent<PlayerHealthManager>();
			leftGlowMeshFilter = rigManager.LeftFoot.GetComponentInChildren<MeshFilter>();
			rightGlowMeshFilter = rigManager.RightFoot.GetComponentInChildren<MeshFilter>();
			myDrone = GetComponentInChildren<DroneBehaviour>();
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
            knockbackPulses = new List<DirectionalPulse>();
            thrusterDirection = (Vector3.down / 4f) + Vector3.left;
		}
		
		void OnDisable()
		{
            isSetup = false;
            StopAllCoroutines();
		}

        int knockbackCount = 0;
        /// <summary>
        /// knockbackCount counts GetKnockbackVector calls; more than one in a frame means Move or
        /// StayLocked ran twice.
        /// </summary>
        void LateUpdate()
        {
            if(knockbackCount > 1)
                Debug.LogError(Time.time + ": Knockback applied to " + name + " " + knockbackCount + " times this last frame! That's more than once! And that's horrible!");
            knockbackCount = 0;
        }
		
		void Setup()
		{
            if(!isSetup)
            {
                playerMech = GetComponent<PlayerManager>().MyPlayer.SelectedMech;
                // Stops any earlier thruster coroutine first, so only one runs at a time.
                if(thrusterCoroutine != null)
                {
                    StopCoroutine(thrusterCoroutine);
                    thrusterCoroutine = null;
                }
                isSetup = true;
                leftGlow = leftGlowMeshFilter.transform;
                rightGlow = rightGlowMeshFilter.transform;
                Utility.ColourizeMesh(ref leftGlowMeshFilter, playerMech.mechInfo.secondaryColour);
                Utility.ColourizeMesh(ref rightGlowMeshFilter, playerMech.mechInfo.secondaryColour);
                thrusterCoroutine = StartCoroutine(FireThrusters());
            }
		}
		
		public override void Move(float horizontalInput = 0f, float verticalInput = 0f)
		{
			Setup();
	
			Vector3 movementVector = new Vector3(horizontalInput, verticalInput, 0f);
			
			if(Mathf.Abs(movementVector.x) >= 0.01f)
			{
				// Example: with input held right at deltaTime 0.02, the axis gains 0.08 per frame
				// and reaches 1 from 0 in 0.25 s. After release it decays at 2 per second and
				// returns to 0 in 0.5 s.
				virtualAxis.x = Mathf.Clamp(virtualAxis.x + (Mathf.Sign(movementVector.x) * Time.deltaTime * 4), -1, 1);
			}
			else
			{
				if(virtualAxis.x > 0)
					virtualAxis.x = Mathf.Max(virtualAxis.x - (Time.deltaTime * 2), 0);
				if(virtualAxis.x < 0)
					virtualAxis.x = Mathf.Min(virtualAxis.x + (Time.deltaTime * 2), 0);
			}
			if(Mathf.Abs(movementVector.y) >= 0.01f)
			{
				virtualAxis.y = Mathf.Clamp(virtualAxis.y + (Mathf.Sign(movementVector.y) * Time.deltaTime * 4), -1, 1);
			}
			else
			{
				if(virtualAxis.y > 0)
					virtualAxis.y = Mathf.Max(virtualAxis.y - (Time.deltaTime * 2), 0);
				if(virtualAxis.y < 0)
					virtualAxis.y = Mathf.Min(virtualAxis.y + (Time.deltaTime * 2), 0);
			}

			SetMovementDirection(virtualAxis.x, virtualAxis.y);

			if(myDrone != null)
				myDrone.InputMovement(virtualAxis.x, virtualAxis.y);
			
			//Normalizing vector if needed.
			if(movementVector.magnitude > 1)
				movementVector.Normalize();

			TriggerOnInput(horizontalInput, verticalInput);

			// Uses unscaled delta time, so the walk speed is not slowed when Time.timeScale is
			// reduced.
			Vector3 movement = (movementVector * speed * playerMech.Stats[3].Multiplier) * Time.unscaledDeltaTime;

            if (myAnim.GetBool("blackbear_toggle"))
                movement *= BlackBearShield.SpecialMeleeMovementSlowdown;

            movement = GetKnockbackVector(movement);

            myTrans.Translate(movement);

            if(Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame)
                ClampPosition();
		}

        /// <summary>
        /// Sorts pulses by FloatValue, starts from the largest, and folds each smaller one in 60%
        /// of the way toward the sum. The result's magnitude is capped at 1. Input movement is
        /// scaled by (1 − magnitude) and then the knockback is added on. Nothing is applied while
        /// timeScale is 0, but the call still counts.
        /// </summary>
        Vector3 GetKnockbackVector(Vector3 movement)
        {
            // apply knockback effects
            if (knockbackPulses.Count > 0 && Time.timeScale > 0)
            {
                if (knockbackPulses.Count > 1)
                    knockbackPulses.Sort((DirectionalPulse x, DirectionalPulse y) => { return x.FloatValue.CompareTo(y.FloatValue); });
                Vector3 knockbackVect = knockbackPulses[knockbackPulses.Count-1].Value;
                for (int i = knockbackPulses.Count - 2; i >= 0; i--)
                {
                    // Example: a largest pulse (0.4, 0) and a smaller one (0.2, 0) give
                    // lerp((0.4,0), (0.6,0), 0.6) = (0.52, 0).
                    knockbackVect = Vector3.Lerp(knockbackVect, knockbackVect + knockbackPulses[i].Value, 0.6f);
                    if (knockbackPulses[i].IsDone)
                        knockbackPulses.RemoveAt(i);
                }
                float magnitude = knockbackVect.magnitude;
                if(magnitude >= 1f)
                {
                    knockbackVect = knockbackVect.normalized;
                    magnitude = 1f;
                }
                movement *= (1f - magnitude);
                // Example: with magnitude 0.52 and knockbackForce 2, input keeps 48% of its
                // movement and the player is pushed by 1.04 units along the knockback direction.
                movement += knockbackVect * knockbackForce;
            }

            knockbackCount++;

            return movement;
        }
		
		public void SetVirtualAxis(float x, float y)
		{
			virtualAxis = new Vector2(x, y);
		}

		/// <summary>
		/// Keeps the animator, drone and knockback running without input movement. It fetches
		/// playerMech itself in case Move has not yet run Setup.
		/// </summary>
		public void StayLocked()
		{
			if(playerMech == null)
				playerMech = GetComponent<PlayerManager>().MyPlayer.SelectedMech;

			SetMovementDirection(virtualAxis.x, virtualAxis.y);
			if(myDrone != null)
				myDrone.InputMovement(virtualAxis.x, virtualAxis.y);
			
			Vector3 movement = Vector3.zero;
            
            movement = GetKnockbackVector(movement);
            myTrans.Translate(movement);

			if(Singleton<GameManager>.Instance.CurrentGameState == GameState.InGame)
				ClampPosition();
		}
		
        /// <summary>
        /// Emits an opening burst, then loops at the end of every frame. size maps virtualAxis.x
        /// from −1..1 to 0..2, and s doubles the particle speed at x = −1. Example: size 1 with
        /// sine 1 gives glow (0.75 + 0.25) × 3.125 = 3.125.
        /// </summary>
        private IEnumerator FireThrusters(int emissionsPerFrame = 2, float speed = 32)
		{
			Vector3 previousBackPos = rigManager.Chest.position;
			Vector3 previousLeftPos = rigManager.LeftFoot.position;
			Vector3 previousRightPos = rigManager.RightFoot.position;
			Color32 colour = playerMech.mechInfo.secondaryColour;
			float size = Mathf.Clamp(virtualAxis.x, -1, 1) + 1;
			float sineValue = (1f + (Utility.TimeSine(2f, 0)/5f));
            float glow = (0.75f + (size/4)) * sineValue * 3.125f;
            float s = speed * (1f - Mathf.Clamp(virtualAxis.x, -1f, 0));

            thrusterSystem.Emit(rigManager.Chest.position,					thrusterDirection * s,			size + 1.5f,		0.25f,	colour);
            thrusterSystem.Emit(rigManager.LeftFoot.position, 				thrusterDirection * s,   		size + 1f,		0.15f,	colour);
            thrusterSystem.Emit(rigManager.RightFoot.position, 				thrusterDirection * s,   		size + 1f,		0.15f,	colour);

            leftGlow.localScale = Vector3.one*glow;
            rightGlow.localScale = Vector3.one * glow;
            leftGlow.position = rigManager.LeftFoot.position + (thrusterDirection / 2f);
            rightGlow.position = rigManager.RightFoot.position + (thrusterDirection / 2f);
			
			while(true)
			{
                yield return new WaitForEndOfFrame();

				// While incapacitated the stored previous positions are not updated, so the first
				// frame afterward interpolates across the whole gap.
				if(healthManager.IsIncapacitated)
                    continue;

				size = Mathf.Clamp(virtualAxis.x, -1, 1) + 1;
				sineValue = (1f + (Utility.TimeSine(2f, 0)/5f));
                s = speed * (1f-Mathf.Clamp(virtualAxis.x, -1f, 0));
				glow = (0.75f + (size/4)) * sineValue * 3.125f;
				leftGlow.localScale = Vector3.one*glow;
				rightGlow.localScale = Vector3.one*glow;
                leftGlow.position = rigManager.LeftFoot.position + (thrusterDirection / 2f);
                rightGlow.position = rigManager.RightFoot.position + (thrusterDirection / 2f);

				// Spreads emissions between the previous and current positions, at lerp 0.5 and 1
				// for two per frame, so fast movement leaves no gaps in the trail.
				for(int i = 1; i <= emissionsPerFrame; i++)
				{
					float lerp = (float)i / (float)emissionsPerFrame;
                    Vector3 offset = lerp * thrusterDirection * speed * Time.fixedDeltaTime;

                    thrusterSystem.Emit(Vector3.Lerp(previousBackPos,   rigManager.Chest.position,     lerp) + offset, 
                                        thrusterDirection * s,          ((size * 2f) + 3) * sineValue,          0.25f, colour);
                    thrusterSystem.Emit(Vector3.Lerp(previousLeftPos,   rigManager.LeftFoot.position,   lerp) + offset, 
                                        thrusterDirection * s,          ((size * 1.5f*.75f) + 2) * sineValue,   0.15f, colour);
                    thrusterSystem.Emit(Vector3.Lerp(previousRightPos,  rigManager.RightFoot.position,  lerp) + offset, 
                                        thrusterDirection * s,          ((size * 1.5f*.75f) + 2) * sineValue,   0.15f, colour);
				}

				previousBackPos = rigManager.Chest.position;
				previousLeftPos = rigManager.LeftFoot.position;
				previousRightPos = rigManager.RightFoot.position;

                thrusterSystem.Emit(rigManager.Chest.position, thrusterDirection * s,           (size * 2f) + 3,    0.25f, colour);
                thrusterSystem.Emit(rigManager.LeftFoot.position, thrusterDirection * s,        (size * 1.5f * 0.75f) +  2,     0.2f, colour);
                thrusterSystem.Emit(rigManager.RightFoot.position, thrusterDirection * s,       (size * 1.5f * 0.75f) + 2,     0.2f, colour);
			}
		}
		
		public void SetMovementDirection(float x, float y)
		{
			myAnim.SetFloat("xSpeed", x);
			myAnim.SetFloat("ySpeed", y);
		}
        /// <summary>
        /// Reads the values back from the animator, so it reflects the eased virtual axis rather
        /// than raw input.
        /// </summary>
        public Vector2 MovementDirection{get{return new Vector2(myAnim.GetFloat("xSpeed"), myAnim.GetFloat("ySpeed"));}}

		public void MoveTo(Vector3 targetPoint)
		{
			// Clamps even when the game state is not InGame, unlike Move and StayLocked.
			myTrans.position = targetPoint;
            ClampPosition();
		}

        public void Knockback (Vector3 direction, float duration = .15f)
        {
            // Uses the shared bump curve; the overload below takes a custom curve.
            knockbackPulses.Add(new DirectionalPulse(direction, duration, Curves.Instance.bumpCurve));
        }

        public void Knockback(Vector3 direction, AnimationCurve curve, float duration = .15f)
        {
            knockbackPulses.Add(new DirectionalPulse(direction, duration, curve));
        }

        public void ClampPosition()
        {
            // Example: a zero plane of (20, 12) keeps x within [−14, 14] and y within [−7.5, 9.5].
            Vector2 cameraZeroPlane = CameraManager.ZeroPlane;
            myTrans.position = new Vector3(Mathf.Clamp(myTrans.position.x, -cameraZeroPlane.x + 6f, cameraZeroPlane.x - 6f),
                Mathf.Clamp(myTrans.position.y, -cameraZeroPlane.y + 4.5f, cameraZeroPlane.y - 2.5f), myTrans.position.z);
        }
    }
