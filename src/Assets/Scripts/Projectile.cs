/*
 * Runs one pooled projectile from the moment it is fired until it despawns. Setup reads weapon and
 * WeaponData properties into fields, picks a visual, collider and Pulse for the weapon type, and
 * starts any coroutines. FixedUpdate then updates speed, steers and moves the Rigidbody2D, while
 * Update rebuilds procedural meshes and places visuals between physics steps. Hits arrive through
 * collision callbacks or a first-step circle cast and go through HandleCollision, which deals
 * damage, reflects, emits shrapnel or starts an explosion coroutine on ProjectileManager.
 * Instances are reused, so Setup must reset every per-shot field, and isActive stops a projectile
 * from acting twice once despawn is requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake fetches both required components with GetComponent. CircleCollider2D is also fetched in
/// Awake but is not enforced by an attribute.
/// </summary>
[RequireComponent(typeof(PoolObject))]
[RequireComponent(typeof(Rigidbody2D))]
public class Projectile : MonoBehaviour {
    /// <summary>
    /// Scratch values whose meaning depends on weapon type. For a beam, customFloat1 is the setup
    /// time plus a random offset that sets the shake phase, and customFloat2 is the current beam
    /// length. For the pulse rifle they are the spawn angle and the fraction of range to the first
    /// hit. The pulse emitter uses customFloat1 as wave growth, the flamethrower as accumulated hit
    /// slowdown, and the flare as a random wobble phase.
    /// </summary>
    public float customFloat1 { get; private set; }
    public float customFloat2 { get; private set; }
    /// <summary>
    /// speed is fixed in Setup once the option multiplier is applied. currentSpeed is recomputed
    /// from curves each frame or step for several weapon types, and turning and flame sizing use it
    /// as a fraction of speed.
    /// </summary>
    public float currentSpeed { get; private set; }
    public float speed { get; private set; }
    /// <summary>
    /// Seconds since the last Setup. RotateMissile uses it to fade the homing turn rate over time.
    /// </summary>
    private float LifeTime {
        get {
            return Time.time - spawnTime;
        }
    }

    protected GameObject myObj;
    protected Transform myTrans;
    protected Rigidbody2D myBody;

    /// <summary>
    /// Awake gives each filter its own new Mesh, and the ProjectileManager builders then overwrite
    /// it by ref.
    /// </summary>
    [SerializeField] private MeshFilter mainMeshFilter;
    [SerializeField] private MeshFilter glowMeshFilter;
    /// <summary>
    /// SetMaterials chooses between the overlay pair and the zwrite pair of these materials, based
    /// on weapon type.
    /// </summary>
    [SerializeField] private Material overlayProjectileMaterial;
    [SerializeField] private Material zwriteProjectileMaterial;
    [SerializeField] private Material overlayGlowMaterial;
    [SerializeField] private Material zwriteGlowMaterial;
    private Transform glowTrans;
    private Transform spriteTrans;
    private Transform targetTrans;
    private Transform originTransform;

    private Renderer glowRenderer;
    private Renderer mainRenderer;
    private Color primaryColour;
    private Color secondaryColour;

    private PoolObject poolObject;

    private WeaponData myData;
    private Weapon weapon;
    private ShrapnelWeapon shrapnelWeapon;

    /// <summary>
    /// Velocity gained from gravity. It builds up over FixedUpdate steps, is added to every move
    /// and interpolation, and is reset to zero in Setup.
    /// </summary>
    private Vector2 gravityVelocity;
    private float size;
    private float homing;
    private float aoe;
    private float tailLength;
    private float stabilization;
    private float gravity;

    /// <summary>
    /// Curve-driven timer whose Value and IsDone drive speed, width and lifetime. It is null for
    /// plain bullets and for a torpedo until it finds a target, so only the types that create one
    /// may read it.
    /// </summary>
    private Pulse myPulse;

    private CircleCollider2D myCollider;

    /// <summary>
    /// Captured once in Awake. Setup restores it before building forward, so a reused instance does
    /// not start from the last shot's orientation.
    /// </summary>
    private Quaternion startRot;
    private Quaternion glowRot;
    
    private float myDamage;
    private float spawnTime;
    private float spawnAngle;

    /// <summary>
    /// currentDamping starts at 1 each shot and multiplies the forward speed.
    /// HandleProjectileMovement decays it toward zero using speedDamping. A positive
    /// deathDampThreshold makes the projectile detonate once the damping falls to that value.
    /// </summary>
    private float speedDamping;
    private float currentDamping;
    private float deathDampThreshold;

    /// <summary>
    /// distanceMoved builds up each step and is compared with distanceLimit. The x and y limits are
    /// fractions of the camera bounds. A value of zero or less turns that check off.
    /// </summary>
    private float distanceMoved;
    private float distanceLimit;
    private float xPositionLimit;
    private float yPositionLimit;

    private Damage damage;

    private Vector3 glowScale;
    private Vector2 startOffset;

    private WeaponSystem mySystem;
    private Rigidbody2D originBody;

    /// <summary>
    /// Setup clears this to null every shot, and UpdateTrailPoints records points only while the
    /// list is non-null.
    /// </summary>
    [SerializeField] private List<TrailPoint> trailPoints;
    private int layerMask;
    private string targetTag;
    /// <summary>
    /// A fresh list for each shot. The shooter's body is added so the shot does not hit its owner.
    /// Pulse emitter waves add each body they damage so it is hit only once.
    /// </summary>
    private List<Rigidbody2D> ignoredTargets;

    private Transform extraTransform;
    private Collider2D extraCollider;
    private bool hasTail;
    private string loopSoundbank;
    private string hitSound;

    /// <summary>
    /// Sign applied to the vertical wobble of player rockets. Setup sets it to 1, then copies the
    /// origin transform's up.y for player shots.
    /// </summary>
    private float upDir = 1f;

    /// <summary>
    /// One buffer of 64 results shared by every CircleCastNonAlloc here. Hits beyond the buffer
    /// size are not reported, and hitCount gives how many entries are valid.
    /// </summary>
    private RaycastHit2D[] hits;
    private int hitCount;
    private int raycastHitArraySize = 64;
    /// <summary>
    /// Time.time at the most recent FixedUpdate. Update extrapolates visuals forward from the body
    /// by the time elapsed since then.
    /// </summary>
    private float lastPhysicsUpdateTime;

    /// <summary>
    /// Setup can reach SetupBulletAppearance from two branches. This flag makes only the first call
    /// in each Setup do any work.
    /// </summary>
    private bool appearanceSet;
    /// <summary>
    /// True after the zwrite pair has been assigned. While it is false, renderers keep their
    /// current materials, so the serialized prefab material is assumed to be the overlay one.
    /// </summary>
    private bool isOverlay;
    private bool isActive = true;

    /// <summary>
    /// Runs once per pooled instance, not once per shot. It caches components, the starting
    /// rotations and the glow scale that Setup and Update reuse on every spawn.
    /// </summary>
    private void Awake() {
        myObj = gameObject;
        myTrans = transform;
        myBody = GetComponent<Rigidbody2D>();
        myCollider = GetComponent<CircleCollider2D>();

        startRot = myTrans.rotation;
        glowRenderer = glowMeshFilter.GetComponent<Renderer>();
        mainRenderer = mainMeshFilter.GetComponent<Renderer>();
        glowTrans = glowMeshFilter.transform;
        glowRot = glowTrans.localRotation;
        glowScale = glowTrans.localScale;
        spriteTrans = mainMeshFilter.transform;

        // Fresh meshes stop instances from writing into a shared mesh asset when the builders
        // regenerate geometry.
        glowMeshFilter.mesh = new Mesh();
        mainMeshFilter.mesh = new Mesh();

        poolObject = GetComponent<PoolObject>();

        hits = new RaycastHit2D[raycastHitArraySize];
    }

    /// <summary>
    /// Runs when the pool despawns the object. It stops the loop sound and removes the game-state
    /// handler, which Setup subscribes only for grenades. StopAllCoroutines halts trails, homing,
    /// beam and timer routines on this behaviour. Explosion coroutines keep running because they
    /// were started on ProjectileManager.
    /// </summary>
    private void OnDisable() {
        if (loopSoundbank != null && loopSoundbank != string.Empty) {
            Utility.StopSound(loopSoundbank, myTrans);
        }

        if (myData != null) {
            if (myData.WeaponType == WeaponType.Secondary_GrenadeLauncher) {
                GameManager.GameStateChanged -= HandleGameStateChanged;
            }
        }

        StopAllCoroutines();
    }

    /// <summary>
    /// When a scene load begins, live grenades are removed through Destroy, which plays the hit
    /// visual and despawns them.
    /// </summary>
    private void HandleGameStateChanged(GameState newState, GameState oldState) {
        if (newState != GameState.LoadingScene) {
            return;
        }

        Destroy();
    }

    /// <summary>
    /// Reads myData, so it is valid only after Setup has assigned myData.
    /// </summary>
    public bool IsPlayerProjectile {
        get {
            return myData.IsPlayerWeapon;
        }
    }

    /// <summary>
    /// Rebuilds the per-frame visuals for each weapon type, scales the glow, then places the
    /// visible child at the interpolated position.
    /// </summary>
    private void Update() {
        if (myData.WeaponType == WeaponType.Secondary_Beam) {
            // The beam stays attached to its emitter, turned by spawnAngle about its right axis.
            // If the emitter is gone or inactive, the beam is despawned.
            if (originTransform != null && originTransform.gameObject.activeSelf) {
                myTrans.position = originTransform.position;
                myTrans.forward = Quaternion.AngleAxis(spawnAngle, myTrans.right) * originTransform.forward;
            } else {
                PoolManager.Instance.Despawn(myObj);
            }

            // The beam narrows as the pulse decays. For example, size 2 and pulse 0.5 give width
            // 0.5, which makes the main mesh 1 wide and the glow 2 wide.
            float width = (size / 2f) * myPulse.Value;

            // customFloat1 was set to the setup time plus a random value in [0,1], so the time
            // argument is the elapsed time minus that value, and each beam gets its own shake
            // phase.
            ProjectileManager.SetCircleCappedCurveBeamMesh(ref mainMeshFilter, primaryColour, secondaryColour,
                                                            customFloat2, 1f, 32f, Time.time - customFloat1,
                                                            Curves.Instance.randomShakeCurve, (width * 2f),
                                                            layers: 45,
                                                            doBillboarding: true);

            ProjectileManager.SetCircleCappedCurveBeamMesh(ref glowMeshFilter, primaryColour, secondaryColour,
                                                            customFloat2, 0.75f, 45f, Time.time - customFloat1,
                                                            Curves.Instance.randomShakeCurve, width * 4f, 
                                                            layers: 51, 
                                                            doBillboarding: true);
        } else if (myData.WeaponType == WeaponType.Primary_PulseRifle) {
            float width = (size / 2f);
            ProjectileManager.SetPulseMesh(ref mainMeshFilter, primaryColour, Color.black, CameraManager.CameraBounds.divider, width, myPulse.Value, customFloat2);
            ProjectileManager.SetPulseGlowMesh(ref glowMeshFilter, primaryColour, secondaryColour, CameraManager.CameraBounds.divider / glowTrans.localScale.x, width * 2f, myPulse.Value * 1.5f, customFloat2);

            // Spread across Pulse.Duration seconds, the rotation adds up to about -customFloat1
            // degrees. A 10 degree spawn angle with a 0.5 s pulse turns at -20 degrees per second.
            myTrans.Rotate(Vector3.forward, -customFloat1 * Time.deltaTime / myPulse.Duration, Space.World);

            if (myPulse.IsDone) {
                PoolManager.Instance.Despawn(myObj);
            }
        } else if (myData.WeaponType == WeaponType.Primary_Railgun) {
            // The railgun mesh and glow use 1 minus the pulse value, and the shot despawns when
            // the pulse finishes.
            ProjectileManager.SetRailgunMesh(ref mainMeshFilter, primaryColour, secondaryColour, (1f - myPulse.Value), size, 0.05f);
            ProjectileManager.SetPulseGlowMesh(ref glowMeshFilter, primaryColour, secondaryColour, CameraManager.CameraBounds.divider / glowTrans.localScale.x, size, 1f - myPulse.Value, 1f);

            if (myPulse.IsDone) {
                PoolManager.Instance.Despawn(myObj);
            }
        } else if (myData.WeaponType == WeaponType.Primary_PulseEmitter) {
            // Eases wave growth toward 6 by 2% of the gap each frame. The mesh and collider scale
            // follow (2+c)*size by (1+2c)*size, so with size 1 the wave grows from 2x1 toward
            // 8x13. Speed eases toward half of its base value.
            customFloat1 = Mathf.Lerp(customFloat1, 6f, 0.02f);
            ProjectileManager.SetWaveMesh(ref mainMeshFilter, primaryColour, Color.black, (2f + customFloat1) * size, (1f + customFloat1 * 2f) * size);
            extraTransform.localScale = new Vector3((2f + customFloat1) * size, (1f + customFloat1 * 2f) * size, 1f);
            currentSpeed = Mathf.Lerp(currentSpeed, speed / 2f, 0.01f);
        } else if (myData.WeaponType == WeaponType.Primary_Flamethrower) {
            // Flame speed follows the pulse value minus the hit slowdown in customFloat1. For
            // example, pulse 0.8 after one hit gives 0.55*speed. When it reaches zero, isActive is
            // cleared first so FixedUpdate stops, and then the flame despawns.
            currentSpeed = Mathf.Lerp(0f, speed, Mathf.Max(myPulse.Value - customFloat1, 0f));

            if (currentSpeed <= 0f) {
                isActive = false;
                PoolManager.Instance.Despawn(myObj);
            }

            // The flame size curve is evaluated at the fraction of speed already lost, so the
            // flame grows or shrinks as it slows.
            extraTransform.localScale = Vector3.one * size * Curves.Instance.flameSizeCurve.Evaluate(1f - (currentSpeed / speed));
        }

        // The glow swings between 2 and 2.5 times size using GlowPulseFactor. Flares also multiply
        // by 1 plus half a blink-curve sample, taken on a one-second cycle.
        if (glowRenderer.enabled && myData.WeaponType != WeaponType.Secondary_Beam && myData.WeaponType != WeaponType.Primary_PulseRifle) {
            float sizePulse = GlowPulseFactor;
            float factor = 1f;

            if (myData.WeaponType == WeaponType.Secondary_FlareLauncher) {
                factor = 1f + (Curves.Instance.randomBlinkCurve.Evaluate(Time.time % 1f) / 2f);
            }

            glowTrans.localScale = Vector3.Lerp(glowScale * size * 2f, glowScale * size * 2.5f, sizePulse) * factor;
        }

        // Visible projectiles move their sprite. Projectiles that draw through a spawned visual,
        // such as grenades, rockets and flames, move that visual instead.
        if (mainRenderer.enabled) {
            HandleMovementInterpolation(spriteTrans);
        } else if (extraTransform != null) {
            HandleMovementInterpolation(extraTransform);
        }
    }

    /// <summary>
    /// Maps a sine in [-1,1] into [0,1], so a stationary projectile reads 0.5. The second
    /// BulletTimeSine argument is 20 or 60 divided by currentSpeed, so it shrinks as the projectile
    /// speeds up.
    /// </summary>
    public float GlowPulseFactor {
        get {
            float factor = 0f;

            if (currentSpeed > 0f) {
                if (!IsPlayerProjectile) {
                    factor = Utility.BulletTimeSine(spawnTime, 20f / currentSpeed);
                } else {
                    factor = Utility.BulletTimeSine(spawnTime, 60f / currentSpeed);
                }
            }

            return ((factor + 1f) / 2f);
        }
    }

    #region Movement
    /// <summary>
    /// Uses the same velocity as HandleProjectileMovement, scaled by the time since the last
    /// physics step. At speed 20, damping 1 and 0.01 s elapsed, the visual sits 0.2 units ahead of
    /// the body.
    /// </summary>
    private void HandleMovementInterpolation(Transform interpolationTarget) {
        interpolationTarget.position = (Vector3)myBody.position + ((myTrans.forward * currentSpeed * currentDamping) + (Vector3)gravityVelocity) * (Time.time - lastPhysicsUpdateTime);
    }

    /// <summary>
    /// Snaps the child back onto the body at each physics step, so extrapolation always starts from
    /// the real physics position.
    /// </summary>
    private void ResetMovementInterpolation() {
        if (mainRenderer.enabled) {
            spriteTrans.localPosition = Vector3.zero;
        } else if (extraTransform != null) {
            extraTransform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Order within a step: stamp the time, reset interpolation, update speed for the weapon type,
    /// steer by homing, stabilization or flare wobble, then move. Inactive projectiles skip
    /// everything.
    /// </summary>
    private void FixedUpdate() {
        if (!isActive) {
            return;
        }

        lastPhysicsUpdateTime = Time.time;
        ResetMovementInterpolation();

        if (myData.WeaponType == WeaponType.Secondary_RocketLauncher) {
            // The tiny constant keeps currentSpeed above zero when the pulse value is 0, so
            // GlowPulseFactor keeps using its sine branch.
            currentSpeed = (myPulse.Value * speed) + 0.00001f;

            if (IsPlayerProjectile) {
                // Player rockets wobble vertically. A sine term scaled by currentSpeed/1000 and
                // signed by upDir is added to forward, which Unity turns back into a rotation.
                myTrans.forward += Vector3.up * upDir * Utility.BulletTimeSine(spawnTime, 20f / speed) * (currentSpeed / 1000f);
            }
        } else if (myData.WeaponType == WeaponType.Secondary_GrenadeLauncher) {
            // Grenades slow down along their curve and explode once the pulse finishes. isActive
            // is cleared before anything else so later callbacks do nothing. The explosion runs on
            // ProjectileManager so it outlives this object's despawn. Debris is
            // floor(clamp((aoe-3)/2, 0, 8)): aoe 10 gives 3, aoe 2 gives 0, and aoe 25 caps at 8.
            currentSpeed = myPulse.Value * speed;

            if (myPulse.IsDone) {
                isActive = false;
                EmitShrapnel(myTrans.position);
                ProjectileManager.Instance.StartCoroutine(AoEDamageExplosion(damage, myTrans.position, aoe, secondaryColour, primaryColour, 1, weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.AoE), Mathf.FloorToInt(Mathf.Clamp((aoe - 3f) / 2f, 0f, 8f))));
                PoolManager.Instance.Despawn(myObj);
            }
        } else if (myData.WeaponType == WeaponType.Primary_Shotgun || myData.WeaponType == WeaponType.Primary_Chaingun || myData.WeaponType == WeaponType.Secondary_FlareLauncher) {
            ; // Nothing
        } else if (myData.WeaponType == WeaponType.Secondary_MissileLauncher) {
            if (myPulse != null) {
                currentSpeed = myPulse.Value * speed;
            }
        } else if (myData.WeaponType == WeaponType.Primary_Cannon || myData.WeaponType == WeaponType.Secondary_Needler) {
            ; // Nothing
        } else if (myData.WeaponType == WeaponType.Secondary_TorpedoLauncher) {
            if (myPulse != null) {
                currentSpeed = myPulse.Value * speed;
            }
        }

        // Homing takes priority over stabilization. Beams and pulse rifles are positioned by their
        // own code, so both are skipped.
        if (homing > 0f && myData.WeaponType != WeaponType.Secondary_Beam && myData.WeaponType != WeaponType.Primary_PulseRifle) {
            RotateMissile(homing, myData.HasProperty("HomingToMostHealth"));
        } else if (!Mathf.Approximately(stabilization, 0f) && myData.WeaponType != WeaponType.Secondary_Beam && myData.WeaponType != WeaponType.Primary_PulseRifle) {
            // Lerps forward toward the firing side, which is right for players and left for
            // enemies, by |stabilization| each step. A negative value pulls toward the opposite
            // side. Setup clamps the value to [-1,1], so ±1 snaps at once.
            Vector3 lockDirection = Vector3.right;
            if (!IsPlayerProjectile) {
                lockDirection = -lockDirection;
            }
            myTrans.forward = Vector3.Lerp(myTrans.forward, Mathf.Sign(stabilization) * lockDirection, Mathf.Abs(stabilization));
        }

        if (myData.WeaponType == WeaponType.Secondary_FlareLauncher) {
            // The flare samples the shake curve with its random phase. Speed runs from 25% to 100%
            // of base as the pulse rises, reduced by |sample|/5. The turn is sample * sign(phase)
            // * 135 degrees per second, and inside FixedUpdate Time.deltaTime reads as the fixed
            // step.
            float sineValue = Curves.Instance.randomShakeCurve.Evaluate(Utility.NormalizedPeriodTime(2f, customFloat1));
            currentSpeed = (myPulse.Value * 0.75f + 0.25f) * speed * (1f - Mathf.Abs(sineValue) / 5f);
            sineValue *= Mathf.Sign(customFloat1) * 135f * Time.deltaTime;
            myTrans.Rotate(Vector3.forward, sineValue, Space.World);
        }

        HandleProjectileMovement();
    }

    /// <summary>
    /// Beams and pulse rifles are skipped because they never move here. Damping and its threshold
    /// are checked before any move, so a projectile detonates without taking a final step.
    /// </summary>
    private void HandleProjectileMovement() {
        if (myData.WeaponType != WeaponType.Secondary_Beam && myData.WeaponType != WeaponType.Primary_PulseRifle) {
            currentDamping = Utility.UnlimitedLerp(currentDamping, 0f, speedDamping);

            if (deathDampThreshold > 0f && currentDamping <= deathDampThreshold) {
                Detonate();
                return;
            }

            // Movement is forward speed times damping for one fixed step. Gravity builds up
            // separately and is added when the body moves.
            Vector2 movement = myTrans.forward * currentSpeed * currentDamping * Time.fixedDeltaTime;
            gravityVelocity += ProjectileManager.ProjectileGravity * gravity * Time.fixedDeltaTime;
            // Distance adds the forward step and the length of the gravity step as separate
            // values. At speed 30, damping 1, a 0.02 s step and no gravity, that is 0.6 per step,
            // so a limit of 12 detonates on the 20th step.
            distanceMoved += currentSpeed * currentDamping * Time.fixedDeltaTime + gravityVelocity.magnitude * Time.fixedDeltaTime;
            
            if (distanceLimit > 0f && distanceMoved >= distanceLimit) {
                Detonate();
                return;
            }

            // startOffset is applied on the first step only. Tailed bullets replace their movement
            // with it and turn the sprite back on, after BulletTailOffset hid it. Other shots add
            // it to their movement. The swept cast over that jump catches anything the projectile
            // skipped past.
            if (startOffset != Vector2.zero) {
                if (hasTail) {
                    mainRenderer.enabled = true;
                    movement = startOffset;
                } else {
                    movement += startOffset;
                }

                startOffset = Vector2.zero;

                DoCollisionLineCast(myTrans.position, myTrans.position + (Vector3)movement + ((Vector3)gravityVelocity * Time.fixedDeltaTime));
            }

            // MovePosition sets where the body ends up after this physics step. The transform
            // position read above is still the start of the step.
            myBody.MovePosition(((Vector2)myTrans.position + movement + (gravityVelocity * Time.fixedDeltaTime)));

            if (xPositionLimit > 0f) {
                // Turns x into a fraction of camera width, assuming the bounds are centred on
                // zero. With width 40 and x=10 this gives 0.75. Enemy shots mirror it to 0.25, so
                // a limit of 0.7 detonates a player shot there but not an enemy one.
                float xDistance = (myTrans.position.x + (CameraManager.Instance.bounds.width / 2)) / CameraManager.Instance.bounds.width;

                if (!IsPlayerProjectile) {
                    xDistance = 1f - xDistance;
                }

                if (xDistance >= xPositionLimit) {
                    Detonate();
                    return;
                }
            }

            if (yPositionLimit > 0f) {
                // |y| over half the camera height, so the centre line is 0 and the top or bottom
                // edge is 1. With height 30 and y=-12 this gives 0.8.
                float yDistance = (Mathf.Abs(myTrans.position.y)) / (CameraManager.Instance.bounds.height / 2);

                if (yDistance >= yPositionLimit) {
                    Detonate();
                    return;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Gives the projectile to a new owner: layer, cast mask and target tag, then reflects forward.
    /// When the current forward is passed as the normal, Reflect returns -forward, so the shot
    /// flies straight back.
    /// </summary>
    private void GetReflected(Vector2 reflectionNormal, PlayerType newPlayerType) {
        damage.SetOrigin(newPlayerType);
        myObj.layer = newPlayerType == PlayerType.Enemy ? LayerMask.NameToLayer("EnemyBullets") : LayerMask.NameToLayer("PlayerBullets");
        layerMask = Utility.GetBulletLayerMask(myObj, false);
        targetTag = (newPlayerType == PlayerType.Enemy) ? "Player" : "Enemy";
        myTrans.forward = Vector2.Reflect(myTrans.forward, reflectionNormal);
    }

    /// <summary>
    /// Does nothing for inactive, beam or intangible projectiles. Waves keep going and weaken on
    /// each contact, flames slow after dealing damage, and every other type hits once and then
    /// despawns or is reflected.
    /// </summary>
    private void HandleCollision(Rigidbody2D hitBody, Vector3 hitPosition, bool doVFXAtHit = false) {
        if (!isActive || myData.WeaponType == WeaponType.Secondary_Beam || weapon.GetSpecialProperty(WeaponProperty.Type.Intangible) > 0f) {
            return;
        }

        bool isIgnored = ignoredTargets.Contains(hitBody);

        if (hitBody == null) {
            return;
        } else {
            if (myData.WeaponType == WeaponType.Primary_PulseEmitter) {
                if (!isIgnored) {
                    VisualizeHit(hitPosition);
                    damage.SetPosition(hitPosition);
                    damage.SetDirection((myTrans.forward + Utility.DirectionVector(myTrans.position, hitPosition)) / 2f);

                    if (HealthManager.DealDamage(hitBody, damage)) {
                        ignoredTargets.Add(hitBody);
                    }
                }

                // Every contact step halves wave strength, including contacts with ignored bodies.
                // Starting from 6 it goes 3, 1.5, 0.75 and then 0.375, so the wave despawns on the
                // fourth contact step.
                customFloat1 = Mathf.Lerp(customFloat1, 0f, 0.5f);

                if (customFloat1 <= 0.5f) {
                    isActive = false;
                    PoolManager.Instance.Despawn(myObj);
                }
            } else if (myData.WeaponType == WeaponType.Primary_Flamethrower) {
                if (!isIgnored) {
                    // A flame that is not yet slowed by 0.5 deals damage, disables its flame
                    // collider and adds 0.25 to customFloat1. Update subtracts that from the
                    // pulse, so the flame slows and shrinks sooner.
                    if (customFloat1 < 0.5f) {
                        extraCollider.enabled = false;
                        customFloat1 += 0.25f;
                        damage.SetPosition(hitPosition);
                        damage.SetDirection((myTrans.forward + Utility.DirectionVector(myTrans.position, hitPosition)) / 2f);
                        HealthManager.DealDamage(hitBody, damage);
                    }
                }
            } else {
                if (!isIgnored) {
                    // The effect plays at the projectile's position, or at the contact point when
                    // doVFXAtHit is true. Swept casts pass true by default.
                    Vector3 visualPos = myTrans.position;

                    if (doVFXAtHit) {
                        visualPos = hitPosition;
                    }

                    VisualizeHit(visualPos);

                    damage.SetPosition(hitPosition);
                    damage.SetDirection(myTrans.forward);

                    // A reflecting target turns the shot around for Player1. The original shooter
                    // is removed from the ignore list so the reflected shot can hit it, and the
                    // projectile keeps flying instead of despawning.
                    if (HealthManager.ReflectDamage(hitBody, ref damage)) {
                        ignoredTargets.Remove(originBody);
                        GetReflected(myTrans.forward, PlayerType.Player1);
                        return;
                    } else {
                        // With no area of effect, the hit body takes direct damage. Otherwise
                        // damage comes only from the explosion radius. Torpedoes and grenades
                        // blend both colours into their explosion, while other weapons use the
                        // secondary colour twice.
                        if (aoe <= 0f) {
                            EmitShrapnel(myTrans.position);
                            HealthManager.DealDamage(hitBody, damage);
                        } else {
                            EmitShrapnel(visualPos);

                            if (myData.WeaponType == WeaponType.Secondary_TorpedoLauncher || myData.WeaponType == WeaponType.Secondary_GrenadeLauncher) {
                                ProjectileManager.Instance.StartCoroutine(AoEDamageExplosion(damage, visualPos, aoe, secondaryColour, primaryColour, 1, weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.AoE), Mathf.FloorToInt(Mathf.Clamp((aoe - 3f) / 2f, 0f, 8f))));
                            } else {
                                ProjectileManager.Instance.StartCoroutine(AoEDamageExplosion(damage, visualPos, aoe, secondaryColour, secondaryColour, 1, weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.AoE), Mathf.FloorToInt(Mathf.Clamp((aoe - 3f) / 2f, 0f, 8f))));
                            }
                        }
                    }

                    // isActive is cleared before the despawn request so other callbacks in the
                    // same step do nothing.
                    isActive = false;
                    PoolManager.Instance.Despawn(myObj);
                }
            }
        }
    }

    /// <summary>
    /// Sweeps a circle the size of the collider along the segment, using the current layer mask.
    /// Only the first hit is passed to HandleCollision.
    /// </summary>
    private void DoCollisionLineCast(Vector3 startPoint, Vector3 endPoint, bool doVFXatHit = true) {
        RaycastHit2D movementHit = Physics2D.CircleCast(startPoint, myCollider.radius, Utility.DirectionVector2D(startPoint, endPoint), Vector2.Distance(startPoint, endPoint), layerMask);

        if (movementHit.collider != null) {
            HandleCollision(movementHit.rigidbody, movementHit.point, doVFXatHit);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        // The first contact point stands in for the hit position.
        HandleCollision(collision.rigidbody, collision.contacts[0].point);
    }

    /// <summary>
    /// Only waves respond to ongoing contact. That lets them keep damaging any body not yet ignored
    /// and keep losing strength.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision) {
        if (myData.WeaponType == WeaponType.Primary_PulseEmitter) {
            HandleCollision(collision.rigidbody, collision.contacts[0].point);
        }
    }

    /// <summary>
    /// Must be called after the pool spawns the object and before its first Update, because Update
    /// reads myData. angle is a spread in degrees about the right axis. interpolationTime
    /// pre-advances the shot, and originTrans is the transform a beam follows.
    /// </summary>
    public void Setup(WeaponSystem weaponSystem, Weapon w, Vector3 direction, float angle = 0f, float interpolationTime = 0f, Transform originTrans = null) {
        mySystem = weaponSystem;
        weapon = w;
        shrapnelWeapon = weapon.shrapnel;

        // Shrapnel gets a new WeaponData built from the origin and its own weapon type, so
        // type-based branches follow the shrapnel weapon rather than the firing system.
        if (weapon as ShrapnelWeapon != null) {
            myData = new WeaponData(weaponSystem.weaponData.Origin, weapon.weaponType);
        } else {
            myData = weaponSystem.weaponData;
        }

        // Cleared every shot. Only homing toward the highest-health enemy turns it back on.
        poolObject.ignoreOutsideScreenDespawn = false;
        lastPhysicsUpdateTime = Time.time;

        // When UsePlayerColors is on and the owner has a manager, player shots use the selected
        // mech's colours instead of the weapon's colours.
        primaryColour = ((ProjectileManager.Instance.UsePlayerColors) && IsPlayerProjectile && weaponSystem.manager != null) ? weaponSystem.manager.GetComponent<PlayerManager>().MyPlayer.SelectedMech.mechInfo.primaryColour : weapon.GetPrimaryColour(myData);
        secondaryColour = ((ProjectileManager.Instance.UsePlayerColors) && IsPlayerProjectile && weaponSystem.manager != null) ? weaponSystem.manager.GetComponent<PlayerManager>().MyPlayer.SelectedMech.mechInfo.secondaryColour : weapon.GetSecondaryColour(myData);
        size = weapon.GetProjectileSize(myData);
        // The option multiplier scales base speed here and gravity below, depending on whether the
        // owner is the player or an enemy.
        float speedVal = (weapon.GetProjectileSpeed(myData) * (IsPlayerProjectile ? OptionsManager.Instance.CurrentCustomOptions.PlayerBulletSpeedMultiplier : OptionsManager.Instance.CurrentCustomOptions.EnemyBulletSpeedMultiplier));
        currentSpeed = speedVal;
        speed = speedVal;

        // Each modifier is the weapon's special property plus the same-named WeaponData property.
        // For example, homing 90 plus 30 gives 120. Zero or less leaves the related limit or
        // threshold off.
        speedDamping = weapon.GetSpecialProperty(WeaponProperty.Type.Damping) + myData.GetProperty(WeaponProperty.Type.Damping.ToString(), 0f);
        deathDampThreshold = weapon.GetSpecialProperty(WeaponProperty.Type.DeathByDampThreshold) + myData.GetProperty(WeaponProperty.Type.DeathByDampThreshold.ToString(), 0f);
        currentDamping = 1f;

        distanceLimit = weapon.GetSpecialProperty(WeaponProperty.Type.DeathByDistance) + myData.GetProperty(WeaponProperty.Type.DeathByDistance.ToString(), 0f);
        distanceMoved = 0f;

        xPositionLimit = weapon.GetSpecialProperty(WeaponProperty.Type.DeathPastX) + myData.GetProperty(WeaponProperty.Type.DeathPastX.ToString(), 0f);
        yPositionLimit = weapon.GetSpecialProperty(WeaponProperty.Type.DeathPastY) + myData.GetProperty(WeaponProperty.Type.DeathPastY.ToString(), 0f);

        homing = weapon.GetSpecialProperty(WeaponProperty.Type.Homing) + myData.GetProperty(WeaponProperty.Type.Homing.ToString(), 0f);
        // Clamped so the stabilization lerp factor stays within [-1,1].
        stabilization = Mathf.Clamp(weapon.GetSpecialProperty(WeaponProperty.Type.Stabilization) + myData.GetProperty(WeaponProperty.Type.Stabilization.ToString(), 0f), -1f, 1f);
        aoe = weapon.GetSpecialProperty(WeaponProperty.Type.AreaOfEffect) + myData.GetProperty(WeaponProperty.Type.AreaOfEffect.ToString(), 0f);
        tailLength = weapon.TailLength;
        gravity = weapon.GetSpecialProperty(WeaponProperty.Type.Gravity) + myData.GetProperty(WeaponProperty.Type.Gravity.ToString(), 0f);
        gravity *= IsPlayerProjectile ? OptionsManager.Instance.CurrentCustomOptions.PlayerBulletSpeedMultiplier : OptionsManager.Instance.CurrentCustomOptions.EnemyBulletSpeedMultiplier;
        gravityVelocity = Vector2.zero;
        hasTail = false;
        glowTrans.localRotation = glowRot;
        // A new list, so bodies ignored by this instance's previous shot are not carried over.
        ignoredTargets = new List<Rigidbody2D>();
        
        if (mySystem.manager != null) {
            originBody = mySystem.manager.GetComponent<Rigidbody2D>();
            ignoredTargets.Add(originBody);
        }

        originTransform = originTrans;
        extraTransform = null;
        spriteTrans.localPosition = Vector3.zero;

        spawnAngle = angle;
        appearanceSet = false;

        if (myPulse != null) {
            myPulse = null;
        }

        // If the fire direction differs from the origin's forward, the difference is added to
        // spawnAngle. A beam that follows its origin then keeps the same angular offset.
        if (originTransform != null && direction != originTrans.forward) {
            spawnAngle += Utility.Angle2D(direction, originTransform.forward);
        }

        startOffset = Vector2.zero;

        if (spriteTrans != null) {
            // Most sprites are tipped 90 degrees about x to face the camera. The missile sprite
            // keeps zero local rotation.
            if (myData.WeaponType != WeaponType.Secondary_MissileLauncher) {
                spriteTrans.localEulerAngles = new Vector3(90f, 0f, 0f);
            } else {
                spriteTrans.localEulerAngles = Vector3.zero;
            }
        }

        myTrans.rotation = startRot;
        // Forward is the direction turned by angle about right, then flattened onto the xy plane
        // and normalised. Angle 0 and direction (1,0,0) give forward (1,0,0).
        myTrans.forward = ((Vector2)(Quaternion.AngleAxis(angle, myTrans.right) * direction)).normalized;

        // Flattens z to 0, so 2D physics and the casts all work in one plane.
        if (!Mathf.Approximately(myTrans.position.z, 0f)) {
            myTrans.position = (Vector2)myTrans.position;
        }

        isActive = true;
        spawnTime = Time.time;

        trailPoints = null;

        upDir = 1f;
        loopSoundbank = weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.ProjectileLoop);
        hitSound = weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.Hit);

        if (hitSound == string.Empty) {
            hitSound = "hit";
        }

        // The loop sound plays attached to the transform, and OnDisable stops it.
        if (loopSoundbank != string.Empty) {
            Utility.PlayLoopAt(loopSoundbank, myTrans, true);
        }

        // Sets the owner's bullet layer and target tag. Player shots also take upDir from the
        // origin's up.y.
        if (myData.IsPlayerWeapon) {
            myObj.layer = LayerMask.NameToLayer("PlayerBullets");
            targetTag = "Enemy";
            damage = weapon.GetDamage(myData);

            if (originTransform != null) {
                upDir = originTransform.up.y;
            }
        } else {
            myObj.layer = LayerMask.NameToLayer("EnemyBullets");
            targetTag = "Player";
            damage = weapon.GetDamage(myData);
        }

        // Computed after the layer is set, because the mask is derived from this object's layer.
        layerMask = Utility.GetBulletLayerMask(myObj, weapon.ignoreFriendlyFire);

        float trailEmissionRate = weapon.GetSpecialProperty(WeaponProperty.Type.TrailEmission);

        if (trailEmissionRate > 0f) {
            SetupTrail(trailEmissionRate);
        }

        // Weapon plus data timer. If positive, the projectile detonates after that many seconds
        // unless it despawns first.
        float deathTimer = weapon.GetSpecialProperty(WeaponProperty.Type.DeathTimer) + myData.GetProperty(WeaponProperty.Type.DeathTimer.ToString(), 0f);

        if (deathTimer > 0f) {
            StartCoroutine(DelayedDetonation(deathTimer));
        }

        if (homing > 0f) {
            if (IsPlayerProjectile) {
                /*
                 * 
                 *   if the player missile does not home in within 3 seconds, despawn to avoid
                 *   having one that is completely unseen off-screen 
                 * 
                 */
                poolObject.StartDespawnTimer(3f);
            }

            // Homing toward the highest-health enemy ignores off-screen despawn and locks on that
            // enemy. Other homing shots pick a target by tag. Player shots re-pick every 0.1 s,
            // while enemy shots re-pick only in RotateMissile when the target is lost.
            if (myData.HasProperty("HomingToMostHealth")) {
                poolObject.ignoreOutsideScreenDespawn = true;
                targetTrans = ActiveObjectManager.Instance.GetEnemyWithMostHealth();
            } else {
                targetTrans = ActiveObjectManager.Instance.GetMissileTarget(targetTag, myTrans);

                if (IsPlayerProjectile) {
                    StartCoroutine(HomingRoutine(0.1f));
                }
            }
        }
        
        // Beams have no collider. BeamRoutine casts for damage each step, and the first meshes are
        // built with zero width.
        if (myData.WeaponType == WeaponType.Secondary_Beam) {
            myCollider.enabled = false;

            BeamWeapon beamWeapon = weapon as BeamWeapon;

            myPulse = new Pulse(beamWeapon.PulseDuration + myData.GetProperty("PulseDuration", 0f), Curves.Instance.beamPulseCurve);

            StartCoroutine(BeamRoutine());

            if (originTransform != null) {
                myTrans.localPosition = originTransform.position;
            }

            glowTrans.localScale = Vector3.one;
            glowTrans.localRotation = Quaternion.identity;
            glowRenderer.enabled = true;
            mainRenderer.enabled = true;

            customFloat1 = Time.time + Random.value;
            ProjectileManager.SetCircleCappedCurveBeamMesh(ref mainMeshFilter, 
                                                            primaryColour, secondaryColour, 
                                                            CameraManager.CameraBounds.divider, 1f, 4f, Time.time + customFloat1,
                                                            Curves.Instance.randomShakeCurve, 0f,
                                                            layers: 48,
                                                            doBillboarding: true);
            ProjectileManager.SetCircleCappedCurveBeamMesh(ref glowMeshFilter, primaryColour, secondaryColour, 
                                                            CameraManager.CameraBounds.divider, 1f, 4f, Time.time + customFloat1, 
                                                            Curves.Instance.randomShakeCurve, 0f,
                                                            layers: 48, 
                                                            doBillboarding: true);

        } else if (myData.WeaponType == WeaponType.Primary_PulseRifle) {
            // The pulse rifle deals its damage once, straight away. customFloat2 is the fraction
            // of range to the first damaged target, or 1 if none, and the meshes use it as their
            // drawn length.
            myCollider.enabled = false;
            PulseRifle pulseWeapon = weapon as PulseRifle;
            customFloat1 = angle;
            myPulse = new Pulse(pulseWeapon.PulseDuration + myData.GetProperty("PulseDuration", 0f), Curves.Instance.pulseRifleCurve);
            glowTrans.localScale = new Vector3(4f, 4f, 4f);
            glowRenderer.enabled = true;
            mainRenderer.enabled = true;

            customFloat2 = DealSingleCircleCastDamage();
            ProjectileManager.SetPulseGlowMesh(ref glowMeshFilter, primaryColour, secondaryColour, CameraManager.CameraBounds.divider / glowTrans.localScale.x, size, customFloat2);
            ProjectileManager.SetPulseMesh(ref mainMeshFilter, primaryColour, Color.clear, CameraManager.CameraBounds.divider, size, 0f);
        } else if (myData.WeaponType == WeaponType.Primary_Railgun) {
            // Railgun damage and sparks happen once here. Afterwards Update only fades the meshes.
            myCollider.enabled = false;
            RailGun railGun = weapon as RailGun;
            myPulse = new Pulse(railGun.PulseDuration + myData.GetProperty("PulseDuration", 0f), Curves.Instance.linearFalloffCurve);
            glowTrans.localScale = new Vector3(4f, 4f, 4f);
            glowRenderer.enabled = true;
            mainRenderer.enabled = true;

            ProjectileManager.SetPulseGlowMesh(ref glowMeshFilter, primaryColour, secondaryColour, CameraManager.CameraBounds.divider / glowTrans.localScale.x, size, 0f);
            ProjectileManager.SetRailgunMesh(ref mainMeshFilter, primaryColour, secondaryColour, 0f, size, 0.05f);
            RailGunRoutine(railGun.SparkCount);
        } else {
            myCollider.enabled = true;

            // Multiplies any positive ProximityDetonation values from the weapon and the data,
            // then subtracts ProjectileSizeMultiplier with a floor of 1. For example, 2 * 1.5 = 3,
            // minus 0.5 = 2.5, and with size 0.6 the radius is max(0.6,1) * 2.5 = 2.5.
            float myRadiusFactor = 1f;

            if (weapon.GetSpecialProperty(WeaponProperty.Type.ProximityDetonation) > 0f) {
                myRadiusFactor *= weapon.GetSpecialProperty(WeaponProperty.Type.ProximityDetonation);
            }

            if (myData.GetProperty(WeaponProperty.Type.ProximityDetonation.ToString(), 0f) > 0f) {
                myRadiusFactor *= myData.GetProperty(WeaponProperty.Type.ProximityDetonation.ToString(), 0f);
            }

            if (myRadiusFactor > 1f && myData.HasProperty("ProjectileSizeMultiplier")) {
                myRadiusFactor = Mathf.Max(myRadiusFactor - myData.GetProperty("ProjectileSizeMultiplier", 0f), 1f);
            }

            myCollider.radius = (Mathf.Max(size, 1f) * myRadiusFactor);

            // Grenades subscribe to state changes, and OnDisable removes the handler. myPulse is
            // created before SetupBulletAppearance because the grenade visual receives it.
            if (myData.WeaponType == WeaponType.Secondary_GrenadeLauncher) {
                GameManager.GameStateChanged += HandleGameStateChanged;

                GrenadeLauncher gl = weapon as GrenadeLauncher;

                if (gl != null) {
                    myPulse = new Pulse(gl.explosionDelay, Curves.Instance.grenadeDecelerationCurve);
                } else {
                    myPulse = new Pulse(1f, Curves.Instance.grenadeDecelerationCurve);
                }

                SetupBulletAppearance();
            } else if (myData.WeaponType == WeaponType.Secondary_RocketLauncher) {
                myPulse = new Pulse(0.5f, Curves.Instance.rocketAccelerationCurve);
                SetupBulletAppearance();
            } else if (myData.WeaponType == WeaponType.Secondary_MissileLauncher) {
                if (IsPlayerProjectile || (!IsPlayerProjectile && !myData.HasProperty("PulseDuration"))) {
                    myPulse = new Pulse(0.5f, Curves.Instance.rocketAccelerationCurve);
                } else {
                    myPulse = new Pulse(myData.GetProperty("PulseDuration", 0f), Curves.Instance.rocketAccelerationCurve);
                }

                SetupBulletAppearance();
            } else if (myData.WeaponType == WeaponType.Secondary_TorpedoLauncher) {
                // The torpedo starts with no pulse and zero speed. TorpedoRoutine drifts it until
                // a target is found, then creates the launch pulse.
                myPulse = null;
                currentSpeed = 0f;
                SetupBulletAppearance();
                StartCoroutine(TorpedoRoutine(direction));
           } else if (myData.WeaponType == WeaponType.Primary_PulseEmitter) {
                mainRenderer.enabled = true;
                // The starting wave mesh matches Update's formula with customFloat1 at zero:
                // 2*size by size.
                ProjectileManager.SetWaveMesh(ref mainMeshFilter, primaryColour, Color.black, 2f * size, size);
            } else if (myData.WeaponType == WeaponType.Primary_Flamethrower) {
                // Appearance must run first because it spawns the extraTransform that is scaled
                // below. Speed is full here, so the curve is evaluated at 1.
                SetupBulletAppearance();
                mainRenderer.enabled = false;
                myPulse = new Pulse(0.6f, Curves.Instance.steepFalloffCurve);
                extraTransform.localScale = Vector3.one * size * Curves.Instance.flameSizeCurve.Evaluate(currentSpeed / speed);
            } else {
                SetupBulletAppearance();
            }
        }

        // A second pass for every type. appearanceSet makes repeat calls do nothing, and flares
        // receive their pulse and random wobble phase here.
        if (myData.WeaponType == WeaponType.Primary_PulseEmitter) {
            SetupBulletAppearance();
        } else if (myData.WeaponType == WeaponType.Primary_Flamethrower) {
            SetupBulletAppearance();
        } else {
            if (myData.WeaponType == WeaponType.Secondary_FlareLauncher) {
                myPulse = new Pulse(0.25f, Curves.Instance.rocketAccelerationCurve);
                customFloat1 = Utility.RandomValue;
            }

            SetupBulletAppearance();
        }

        // Narrows the random tail spread at wider angles. With deviation 20 and angle 5 the factor
        // is 0.75, and BulletTailOffset scales the shotgun and flare random offset by it.
        float deviationFactor = weapon.GetSpecialProperty(WeaponProperty.Type.Deviation);

        if (deviationFactor != 0f) {
            deviationFactor = 1f - Mathf.Abs(angle) / deviationFactor;
        }

        // The first-step jump is the tail offset plus currentSpeed * interpolationTime. For
        // example, speed 40 and 0.01 s add 0.4 units. It is stored for HandleProjectileMovement to
        // apply on the first step.
        Vector3 offsetMovementAmount = (myTrans.forward * BulletTailOffset(myData, deviationFactor));
        
        if (interpolationTime > 0f) {
            offsetMovementAmount += (myTrans.forward * currentSpeed * interpolationTime);
        }
        
        if (offsetMovementAmount != Vector3.zero) {
            startOffset = offsetMovementAmount;
        }

        // Intangible shots turn off both colliders, and HandleCollision also ignores them.
        if (weapon.GetSpecialProperty(WeaponProperty.Type.Intangible) > 0f) {
            myCollider.enabled = false;

            if (extraCollider != null) {
                extraCollider.enabled = false;
            }
        }

        SetMaterials(myData.WeaponType);
    }

    /// <summary>
    /// With no override, missiles and rockets trail smoke and everything else trails sparks. These
    /// coroutines run on this object, so despawning stops them.
    /// </summary>
    private void SetupTrail(float emissionRate) {
        TrailType trailType = weapon.TrailOverride;

        if (trailType == TrailType.None) {
            if (myData.WeaponType == WeaponType.Secondary_MissileLauncher || myData.WeaponType == WeaponType.Secondary_RocketLauncher) {
                trailType = TrailType.Smoke;
            } else {
                trailType = TrailType.Sparkle;
            }
        }

        if (trailType == TrailType.Smoke) {
            StartCoroutine(VisualManager.SmokeEmissionRoutine(myTrans, primaryColour, emissionRate, size, true));
        } else {
            if (myData.WeaponType == WeaponType.Secondary_FlareLauncher) {
                StartCoroutine(VisualManager.TrailSparkEmissionRoutine(myTrans, secondaryColour, emissionRate, size, true, 1f, 0.75f));
            } else {
                StartCoroutine(VisualManager.TrailSparkEmissionRoutine(myTrans, secondaryColour, emissionRate, size, true));
            }
        }
    }

    /// <summary>
    /// First picks a visual type from the override or from the weapon type, then builds it. Spawned
    /// visuals are parented to this transform. Types with no visual fall through to the
    /// flamethrower and wave collider setups.
    /// </summary>
    private void SetupBulletAppearance() {
        if (appearanceSet) {
            return;
        }

        appearanceSet = true;
        BulletVisualType visualType = weapon.BulletVisualOverride;

        if (visualType == BulletVisualType.None) {
            switch (weapon.weaponType) {
                case WeaponType.Primary_Cannon:
                    visualType = BulletVisualType.Teardrop;
                    break;
                case WeaponType.Primary_Chaingun:
                    visualType = BulletVisualType.Chaingun;
                    break;
                case WeaponType.Primary_Shotgun:
                    visualType = BulletVisualType.Pellet;
                    break;
                case WeaponType.Secondary_FlareLauncher:
                    visualType = BulletVisualType.Flare;
                    break;
                case WeaponType.Secondary_GrenadeLauncher:
                    visualType = BulletVisualType.Grenade;
                    break;
                case WeaponType.Secondary_MissileLauncher:
                    visualType = BulletVisualType.Missile;
                    break;
                case WeaponType.Secondary_RocketLauncher:
                    visualType = BulletVisualType.Rocket;
                    break;
                case WeaponType.Secondary_TorpedoLauncher:
                    visualType = BulletVisualType.Torpedo;
                    break;
                case WeaponType.Primary_Flamethrower:
                    visualType = BulletVisualType.None;
                    break;
                case WeaponType.Primary_PulseEmitter:
                    visualType = BulletVisualType.None;
                    break;
                case WeaponType.Secondary_Needler:
                    visualType = BulletVisualType.Needle;
                    break;
                default:
                    visualType = BulletVisualType.None;
                    break;
            }
        }

        if (visualType != BulletVisualType.None) {
            switch (visualType) {
                case BulletVisualType.Grenade:
                    mainRenderer.enabled = false;
                    extraTransform = PoolManager.Instance.Spawn("Grenade Visual", myTrans.position).transform;
                    extraTransform.parent = myTrans;

                    if (weapon.weaponType == WeaponType.Secondary_GrenadeLauncher) {
                        // Only the grenade launcher passes its deceleration pulse to the grenade
                        // visual.
                        extraTransform.GetComponent<GrenadeVisual>().Setup(myPulse, secondaryColour, this);
                    } else {
                        extraTransform.GetComponent<GrenadeVisual>().Setup(null, secondaryColour, this);
                    }               

                    glowRenderer.enabled = true;
                    ProjectileManager.SetBulletGlowMesh(ref glowMeshFilter, secondaryColour, (int)weapon.BulletGlowType, weapon.GlowSizeMultiplier);
                    glowTrans.localScale = glowScale * size * 2f;
                    break;
                case BulletVisualType.Rocket:
                    mainRenderer.enabled = false;
                    extraTransform = PoolManager.Instance.Spawn("Rocket Visual", myTrans.position).transform;
                    extraTransform.parent = myTrans;
                    extraTransform.GetComponent<MissileVisual>().Setup();
                    glowRenderer.enabled = true;
                    ProjectileManager.SetBulletGlowMesh(ref glowMeshFilter, secondaryColour, (int)weapon.BulletGlowType, weapon.GlowSizeMultiplier);
                    glowTrans.localScale = glowScale * size * 2f;
                    break;
                case BulletVisualType.Missile:
                    mainRenderer.enabled = false;
                    extraTransform = PoolManager.Instance.Spawn("Missile Visual", myTrans.position).transform;
                    extraTransform.parent = myTrans;
                    extraTransform.GetComponent<MissileVisual>().Setup();
                    glowRenderer.enabled = true;
                    ProjectileManager.SetBulletGlowMesh(ref glowMeshFilter, secondaryColour, (int)weapon.BulletGlowType, weapon.GlowSizeMultiplier);
                    glowTrans.localScale = glowScale * size * 2f;
                    break;
                // The torpedo turns off its own circle collider and collides through the spawned
                // visual's BoxCollider2D, which is moved to the owner's bullet layer.
                case BulletVisualType.Torpedo:
                    mainRenderer.enabled = false;
                    myCollider.enabled = false;
                    extraTransform = PoolManager.Instance.Spawn("Torpedo Visual", myTrans.position).transform;
                    extraTransform.parent = myTrans;
                    extraTransform.GetComponent<MissileVisual>().Setup();
                    extraCollider = extraTransform.GetComponentInChildren<BoxCollider2D>();
                    glowRenderer.enabled = true;
                    ProjectileManager.SetBulletGlowMesh(ref glowMeshFilter, secondaryColour, (int)weapon.BulletGlowType, weapon.GlowSizeMultiplier);

                    if (IsPlayerProjectile) {
                        extraTransform.gameObject.layer = LayerMask.NameToLayer("PlayerBullets");
                        extraCollider.gameObject.layer = LayerMask.NameToLayer("PlayerBullets");
                    } else {
                        extraTransform.gameObject.layer = LayerMask.NameToLayer("EnemyBullets");
                        extraCollider.gameObject.layer = LayerMask.NameToLayer("EnemyBullets");
                    }

                    glowTrans.localScale = glowScale * size * 2f;
                    break;
                case BulletVisualType.Teardrop:
                    mainRenderer.enabled = true;
                    myCollider.enabled = true;
                    ProjectileManager.SetTeardropBulletMesh(ref mainMeshFilter, primaryColour, secondaryColour, size, tailLength, 0f, 0.75f, 1.5f);
                    glowRenderer.enabled = true;
                    ProjectileManager.SetBulletGlowMesh(ref glowMeshFilter, secondaryColour, (int)weapon.BulletGlowType, weapon.GlowSizeMultiplier);
                    glowTrans.localScale = glowScale * size * 2f;
                    break;
                case BulletVisualType.Flare:
                    mainRenderer.enabled = true;
                    myCollider.enabled = true;
                    ProjectileManager.SetCometBulletMesh(ref mainMeshFilter, primaryColour, secondaryColour, size, tailLength, 3f, 0.8f);
                    glowRenderer.enabled = true;
                    ProjectileManager.SetBulletGlowMesh(ref glowMeshFilter, secondaryColour, (int)weapon.BulletGlowType, weapon.GlowSizeMultiplier);
                    glowTrans.localScale = glowScale * size * 2f;
                    break;
                case BulletVisualType.Pellet:
                    mainRenderer.enabled = true;
                    myCollider.enabled = true;
                    ProjectileManager.SetCometBulletMesh(ref mainMeshFilter, primaryColour, secondaryColour, size, tailLength, 1f, 0.8f);
                    glowRenderer.enabled = true;
                    ProjectileManager.SetBulletGlowMesh(ref glowMeshFilter, secondaryColour, (int)weapon.BulletGlowType, weapon.GlowSizeMultiplier);
                    glowTrans.localScale = glowScale * size * 2f;
                    break;
                case BulletVisualType.Chaingun:
                    mainRenderer.enabled = true;
                    myCollider.enabled = true;
                    ProjectileManager.SetCometBulletMesh(ref mainMeshFilter, primaryColour, secondaryColour, size, tailLength, 1f, 0.8f);
                    glowRenderer.enabled = false;
                    break;
                case BulletVisualType.Needle:
                    mainRenderer.enabled = true;
                    myCollider.enabled = true;
                    ProjectileManager.SetDiamondMesh(ref mainMeshFilter, primaryColour, secondaryColour, size, tailLength);
                    glowRenderer.enabled = true;
                    ProjectileManager.SetBulletGlowMesh(ref glowMeshFilter, secondaryColour, (int)weapon.BulletGlowType, weapon.GlowSizeMultiplier);
                    glowTrans.localScale = glowScale * size * 2f;
                    break;
            }
        } else {
            // Flames and waves hit through a spawned collider object on the owner's layer instead
            // of the circle collider, and neither draws the glow.
            if (weapon.weaponType == WeaponType.Primary_Flamethrower) {
                myCollider.enabled = false;
                customFloat1 = 0f;
                extraTransform = PoolManager.Instance.Spawn("Flamethrower Flame", myTrans.position).transform;
                extraTransform.GetComponent<FlameThrowerFlame>().Setup(this);
                extraTransform.parent = myTrans;
                extraTransform.localScale = Vector3.one * size;
                extraCollider = extraTransform.GetComponent<Collider2D>();
                extraCollider.enabled = true;
                
                if (IsPlayerProjectile) {
                    extraTransform.gameObject.layer = LayerMask.NameToLayer("PlayerBullets");
                } else {
                    extraTransform.gameObject.layer = LayerMask.NameToLayer("EnemyBullets");
                }

                glowRenderer.enabled = false;
            } else if (weapon.weaponType == WeaponType.Primary_PulseEmitter) {
                myCollider.enabled = false;
                customFloat1 = 0f;
                extraTransform = PoolManager.Instance.Spawn("Wave Collider", myTrans.position).transform;
                extraTransform.parent = myTrans;
                extraTransform.localScale = Vector3.one * size;
                extraCollider = extraTransform.GetComponent<Collider2D>();
                extraCollider.enabled = true;
                
                if (IsPlayerProjectile) {
                    extraTransform.gameObject.layer = LayerMask.NameToLayer("PlayerBullets");
                } else {
                    extraTransform.gameObject.layer = LayerMask.NameToLayer("EnemyBullets");
                }

                glowRenderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Re-picks a target every interval. The loop ends when isActive goes false or when OnDisable
    /// stops coroutines.
    /// </summary>
    private IEnumerator HomingRoutine(float tickInterval) {
        while (!Mathf.Approximately(homing, 0f) && isActive) {
            yield return new WaitForSeconds(tickInterval);
            targetTrans = ActiveObjectManager.Instance.GetMissileTarget(targetTag, myTrans);
        }
    }

    /// <summary>
    /// Returns how far forward the first step should jump, and as a side effect may mark a tail and
    /// hide the sprite. Tail 3 and size 0.5 give 1.5. A shotgun pellet with factor 0.75 and a
    /// RandomValue of 0.4 gives (3 + 1.5) * 0.5 = 2.25.
    /// </summary>
    private float BulletTailOffset(WeaponData data, float angleFactor) {
        float offset = 0f;

        if (weapon.BulletVisualOverride == BulletVisualType.None) {
            if (myData.WeaponType == WeaponType.Primary_Cannon || myData.WeaponType == WeaponType.Primary_Chaingun || myData.WeaponType == WeaponType.Secondary_Needler) {
                offset += tailLength * size;
            } else if (myData.WeaponType == WeaponType.Primary_Shotgun || myData.WeaponType == WeaponType.Secondary_FlareLauncher) {
                offset += (tailLength + angleFactor * Utility.RandomValue * 5f) * size;
            }
        } else if (tailLength > 0f) {
            if (weapon.BulletVisualOverride == BulletVisualType.Teardrop || weapon.BulletVisualOverride == BulletVisualType.Flare
                    || weapon.BulletVisualOverride == BulletVisualType.Chaingun || weapon.BulletVisualOverride == BulletVisualType.Teardrop) {
                hasTail = true;
                mainRenderer.enabled = false;
                offset += tailLength * size;
            }
        }

        // Any non-zero offset hides the sprite until the first movement step turns it back on.
        if (offset != 0f) {
            hasTail = true;
            mainRenderer.enabled = false;
        }

        return offset;
    }

    private void VisualizeHit() {
        VisualizeHit(myTrans.position);
    }

    /// <summary>
    /// Area-of-effect shots skip the direct hit effect, except beams, because their explosion
    /// provides its own visuals.
    /// </summary>
    private void VisualizeHit(Vector3 position) {
        if (aoe != 0f && weapon.weaponType != WeaponType.Secondary_Beam) {
            return;
        }

        Utility.PlaySoundAt(hitSound, position);
        VisualManager.DoMobileVFX(HitEffectIndex.Gunfire, position, GetHitVisualSize(myData), 1, secondaryColour, 0.3f);
        VisualManager.DoDirectionalVFX(position, myTrans.forward, GetHitVisualSize(myData), secondaryColour, HitEffectIndex.Gunfire);
    }

    /// <summary>
    /// Beams use size, and railguns use 2.5 * size. Everything else uses max(1.5 * size, 0.5), so
    /// size 0.2 still gives 0.5.
    /// </summary>
    private float GetHitVisualSize(WeaponData data) {
        float visualSize = 1f;

        if (myData.WeaponType == WeaponType.Secondary_Beam) {
            visualSize = size;
        } else if (myData.WeaponType == WeaponType.Primary_Railgun) {
            visualSize = size * 2.5f;
        } else {
            visualSize *= Mathf.Max(size * 1.5f, 0.5f);
        }

        return visualSize;
    }

    /// <summary>
    /// Public. Plays the hit visual and despawns, and calling it again after deactivation does
    /// nothing.
    /// </summary>
    public void Destroy() {
        if (!isActive) {
            return;
        }

        isActive = false;
        VisualizeHit();
        PoolManager.Instance.Despawn(myObj);
    }

    /// <summary>
    /// Assigns the shared materials only when the wanted pair differs from the pair recorded in
    /// isOverlay.
    /// </summary>
    private void SetMaterials(WeaponType weaponType) {
        if (weaponType == WeaponType.Secondary_Beam || weaponType == WeaponType.Primary_Railgun || weaponType == WeaponType.Primary_PulseEmitter) {
            if (!isOverlay) {
                mainRenderer.sharedMaterial = zwriteProjectileMaterial;
                glowRenderer.sharedMaterial = zwriteGlowMaterial;
                isOverlay = true;
            }
        } else {
            if (isOverlay) {
                mainRenderer.sharedMaterial = overlayProjectileMaterial;
                glowRenderer.sharedMaterial = overlayGlowMaterial;
                isOverlay = false;
            }
        }
    }

    /// <summary>
    /// Newest point at index 0, with the oldest points trimmed to maxTrailLength.
    /// </summary>
    private void UpdateTrailPoints(int maxTrailLength) {
        if (trailPoints == null) {
            return;
        }

        trailPoints.Insert(0, new TrailPoint(myTrans, 1f));

        while (trailPoints.Count > maxTrailLength) {
            trailPoints.RemoveAt(trailPoints.Count - 1);
        }
    }

    #region Special Weapon Mechanics
    /// <summary>
    /// Deals damage with a cast twice as wide, then emits sparks. A weighted colour value below one
    /// third blends primary toward secondary, and above it fades secondary toward clear, so 0.5
    /// gives 25% clear. Each spark is delayed 0 to 0.2 s, placed 5% to 100% along the range, and
    /// pushed to a random side by size * 2 * value.
    /// </summary>
    private void RailGunRoutine(int sparkCount) {
        DealCircleCastDamage(2f);
        float damageDistance = CameraManager.CameraBounds.divider;

        for (int i = 0; i < sparkCount; i++) {
            float colorChance = Utility.GetWeightedRandomValue(1.5f);
            float randValue = Random.value;
            Color sparkColour;

            if (colorChance < 0.33333333333f) {
                sparkColour = Color.Lerp(primaryColour, secondaryColour, colorChance * 3f);
            } else {
                sparkColour = Color.Lerp(secondaryColour, Color.clear, (colorChance - 0.33333333333f) * 1.5f);
            }

            VisualManager.DelayedEmitSpark(Mathf.Lerp(0f, 0.2f, randValue),
                                            myTrans.position + (myTrans.forward * Mathf.Lerp(0.05f, 1f, randValue) * damageDistance) + (myTrans.up * size * 2f * colorChance * Utility.RandomSign),
                                            sparkColour, 1, size * (0.15f + (colorChance / 1.2f)), Mathf.Lerp(1f, 3f, 1f - colorChance));
        }
    }

    /// <summary>
    /// Casts along forward over the full range. Ignored bodies are skipped, each HealthManager is
    /// damaged once even if several of its colliders are hit, and the loop stops at the first empty
    /// result.
    /// </summary>
    private void DealCircleCastDamage(float raycastWidthMultiplier = 1f) {
        List<HealthManager> hitTargets = new List<HealthManager>();
        float damageDistance = CameraManager.CameraBounds.divider;

        hitCount = Physics2D.CircleCastNonAlloc(new Vector2(myTrans.position.x, myTrans.position.y), size * raycastWidthMultiplier, myTrans.forward, hits, damageDistance, layerMask);

        for (int i = 0; i < hitCount; i++) {
            if (hits[i].collider == null) {
                break;
            } else if (hits[i].rigidbody != null && !ignoredTargets.Contains(hits[i].rigidbody)) {
                HealthManager hitTarget = hits[i].rigidbody.GetComponent<HealthManager>();

                if (hitTarget != null && !hitTargets.Contains(hitTarget)) {
                    hitTargets.Add(hitTarget);
                    damage.SetPosition(hits[i].point);
                    damage.SetDirection(myTrans.forward);

                    HealthManager.DealDamage(hits[i].rigidbody, damage);
                    VisualizeHit(hits[i].point);
                }
            }
        }
    }

    /// <summary>
    /// A special-case CircleCast damage for Pulse Rifle projectiles that returns the percentage of its range that the aoe reached
    /// </summary>
    private float DealSingleCircleCastDamage(float raycastWidthMultiplier = 1f) {
        // The flag starts true and goes false after the first damaging hit, so only one target is
        // damaged. With range 40 and a hit 10 units along forward, the result is 0.25.
        List<HealthManager> hitTargets = new List<HealthManager>();
        float damageDistance = CameraManager.CameraBounds.divider;
        float colourIntensity = 1f;
        bool finishedDamaging = true;

        hitCount = Physics2D.CircleCastNonAlloc(new Vector2(myTrans.position.x, myTrans.position.y), size * raycastWidthMultiplier, myTrans.forward, hits, damageDistance, layerMask);

        for (int i = 0; i < hitCount; i++) {
            if (finishedDamaging && hits[i].rigidbody != null && !ignoredTargets.Contains(hits[i].rigidbody)) {
                HealthManager hitTarget = hits[i].rigidbody.GetComponent<HealthManager>();

                if (hitTarget != null) {
                    finishedDamaging = false;
                    damage.SetPosition(hits[i].point);
                    damage.SetDirection(myTrans.forward);

                    HealthManager.DealDamage(hits[i].rigidbody, damage);
                    VisualizeHit(hits[i].point);
                    colourIntensity = Utility.GetDistanceFromAToBAlongAxis((Vector2)myTrans.position, hits[i].point, myTrans.forward) / damageDistance;
                }
            }
        }

        return colourIntensity;
    }

    /// <summary>
    /// Each physics step while the pulse stays above 0.15, the beam re-attaches and measures its
    /// length. It casts at the pulse-scaled radius and damages at most one new target per step, and
    /// each target only once per beam. After a hit the beam is cut to that distance, so Update
    /// draws it ending there. Targets already hit, and indestructible ones, get the beam hit effect
    /// instead.
    /// </summary>
    private IEnumerator BeamRoutine() {
        List<HealthManager> hitTargets = new List<HealthManager>();

        while (myPulse.Value > 0.15f) {
            if (originTransform != null && originTransform.gameObject.activeSelf) {
                myTrans.position = originTransform.position;
                myTrans.forward = Quaternion.AngleAxis(spawnAngle, myTrans.right) * originTransform.forward;
            } else {
                PoolManager.Instance.Despawn(myObj);
            }

            bool targetHitThisFrame = false;
            customFloat2 = Utility.GetBeamLength(myTrans.position, myTrans.forward, (size / 2f) * myPulse.Value, layerMask);

            hitCount = Physics2D.CircleCastNonAlloc(new Vector2(myTrans.position.x, myTrans.position.y), (size / 2f) * myPulse.Value, myTrans.forward, hits, customFloat2, layerMask);

            for (int i = 0; i < hitCount; i++) {
                if (hits[i].rigidbody != null && !ignoredTargets.Contains(hits[i].rigidbody)) {
                    HealthManager hitTarget = hits[i].rigidbody.GetComponent<HealthManager>();

                    if (hitTarget != null) {
                        // Rejects hits that project beyond the current beam length along its axis.
                        if (Vector3.Project((Vector3)hits[i].point - myTrans.position, myTrans.forward).magnitude <= customFloat2) {
                            if (!hitTargets.Contains(hitTarget) && !targetHitThisFrame) {
                                targetHitThisFrame = true;
                                hitTargets.Add(hitTarget);
                                damage.SetPosition(hits[i].point);
                                damage.SetDirection(myTrans.forward);

                                HealthManager.DealDamage(hits[i].rigidbody, damage);
                                customFloat2 = Vector3.Project((Vector3)hits[i].point - myTrans.position, myTrans.forward).magnitude;

                                if (hitTarget as Indestructible != null) {
                                    DoBeamHitVisual(hits[i].point);
                                } else {
                                    VisualizeHit(hits[i].point);
                                }
                            } else {
                                DoBeamHitVisual(hits[i].point);
                            }
                        }
                    }
                }
            }

            yield return new WaitForFixedUpdate();
        }

        // Stops the beam's other routines, such as trails, before returning it to the pool.
        StopAllCoroutines();
        PoolManager.Instance.Despawn(myObj);
    }

    /// <summary>
    /// Scales the colour so its brightest channel becomes 1, for example (0.5,0.25,0) becomes
    /// (1,0.5,0). Effect size grows from size/2 to size as the pulse rises.
    /// </summary>
    private void DoBeamHitVisual(Vector3 position) {
        Color col = weapon.GetSecondaryColour(myData);
        col *= (1f / col.maxColorComponent);
        VisualManager.DoDirectionalVFX(position, -myTrans.forward, (size / 2f) + ((size / 2f) * myPulse.Value), col, HitEffectIndex.Mining);
        VisualManager.DoDirectionalVFX(position, -myTrans.forward, (size / 2f) + ((size / 2f) * myPulse.Value), weapon.GetSecondaryColour(myData), HitEffectIndex.LightBlast);
    }

    /// <summary>
    /// Explodes if it has an area of effect, emits shrapnel, then calls Destroy. The isActive guard
    /// stops a timer firing together with a distance or damping limit from detonating twice.
    /// </summary>
    private void Detonate() {
        if (!isActive) {
            return;
        }

        if (aoe != 0f) {
            ProjectileManager.Instance.StartCoroutine(AoEDamageExplosion(damage, myTrans.position, aoe, secondaryColour, primaryColour, 1, weapon.GetSoundbankName(WeaponAudioData.WeaponSoundType.AoE), Mathf.FloorToInt(Mathf.Clamp((aoe - 3f) / 2f, 0f, 8f))));
        }

        EmitShrapnel(myTrans.position);
        Destroy();
    }

    private void EmitShrapnel(Vector3 position) {
        if (shrapnelWeapon != null) {
            shrapnelWeapon.EmitShrapnel(weapon, position, myTrans.forward, mySystem);
        }
    }

    /// <summary>
    /// Runs on this object, so despawning first cancels the delayed detonation.
    /// </summary>
    private IEnumerator DelayedDetonation(float delay) {
        yield return new WaitForSeconds(delay);
        Detonate();
    }

    /// <summary>
    /// Enemy torpedoes face left and drift along local up at 16 units per second. Player torpedoes
    /// face right and start still, then accelerate by eight times the gravity y. Each physics step
    /// they search within about one step of travel. On the first target found they create a launch
    /// pulse, which FixedUpdate turns into speed, turn on the glow and smoke, play a sound and stop
    /// seeking.
    /// </summary>
    private IEnumerator TorpedoRoutine(Vector3 direction) {
        bool seekingTarget = true;
        Transform target = null;
        glowRenderer.enabled = false;

        if (myObj.layer == LayerMask.NameToLayer("EnemyBullets")) {
            myTrans.LookAt(myTrans.position - Vector3.right, direction);
        } else {
            direction = Vector3.up;
            myTrans.LookAt(myTrans.position + Vector3.right, direction);
        }

        float ySpeed = 16f;

        if (IsPlayerProjectile) {
            ySpeed = 0f;
        }

        while (seekingTarget) {
            if (!IsPlayerProjectile) {
                target = ActiveObjectManager.Instance.GetTorpedoTarget(targetTag, myTrans.position, (speed * Time.fixedDeltaTime) + 1f);
            } else {
                target = ActiveObjectManager.Instance.GetTorpedoTarget(targetTag, myTrans.position, Mathf.Abs(ySpeed) * Time.fixedDeltaTime, true);
            }           

            if (target == null) {
                if (IsPlayerProjectile) {
                    ySpeed += ProjectileManager.ProjectileGravity.y * 8f * Time.fixedDeltaTime;
                }

                myTrans.Translate(Vector3.up * ySpeed * Time.fixedDeltaTime);
            } else {
                if (seekingTarget) {
                    float trailEmissionRate = weapon.GetSpecialProperty(WeaponProperty.Type.TrailEmission);

                    if (!IsPlayerProjectile) {
                        myPulse = new Pulse(1f, Curves.Instance.rocketAccelerationCurve);
                    } else {
                        myPulse = new Pulse(0.5f, Curves.Instance.rocketAccelerationCurve);
                    }

                    glowRenderer.enabled = true;
                    StartCoroutine(VisualManager.SmokeEmissionRoutine(myTrans, primaryColour, 128f, size, true));
                }

                Utility.PlaySoundAt("Enemy Mola-Mola Torpedo Thrust", myTrans.position);
                seekingTarget = false;
            }

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// The turn rate is scaled by a curve sample taken at 1 - clamp((LifeTime/2 - 0.5) * 2, 0, 1).
    /// That sample is 1 up to 1 s, 0.5 at 1.5 s and 0 from 2 s, so homing stops once the curve
    /// reaches zero. A lost target is re-picked. Without a target, the projectile steers toward the
    /// firing side.
    /// </summary>
    private void RotateMissile(float turnSpeed, bool getTargetWithMostHealth = false) {
        turnSpeed *= Curves.Instance.rocketAccelerationCurve.Evaluate(1f - Mathf.Clamp((LifeTime / 2f - 0.5f) * 2f, 0f, 1f));

        if (turnSpeed <= 0f) {
            return;
        }

        if (targetTrans == null || !targetTrans.gameObject.activeSelf) {
            if (getTargetWithMostHealth) {
                targetTrans = ActiveObjectManager.Instance.GetEnemyWithMostHealth();
            } else {
                targetTrans = ActiveObjectManager.Instance.GetMissileTarget(targetTag, myTrans);
            }
        }

        if (targetTrans != null && targetTrans.gameObject.activeSelf) {
            Vector3 direction = Utility.DirectionVector(myTrans.position, targetTrans.position);
            float angle = -Utility.Angle2D(myTrans.forward, direction);
            // For players and missiles, the maximum turn per step scales with the speed fraction
            // and damping. For example, 180 * 0.02 * 0.5 gives 1.8 degrees. If the target
            // direction is within that angle, forward snaps to it.
            float turnMaxValue = (IsPlayerProjectile || myData.WeaponType == WeaponType.Secondary_MissileLauncher) ? turnSpeed * Time.fixedDeltaTime * (currentSpeed / speed) * currentDamping : turnSpeed * Time.fixedDeltaTime;
            angle = Mathf.Min(Mathf.Abs(angle), turnMaxValue) * Mathf.Sign(angle);

            if (Utility.IsDirectionWithinAngle(myTrans.forward, direction, turnMaxValue)) {
                myTrans.forward = direction;
            } else {
                myTrans.Rotate(Vector3.forward, angle, Space.World);
            }
        } else {
            Vector3 targetDir;

            if (IsPlayerProjectile) {
                targetDir = Vector3.right;
            } else {
                targetDir = Vector3.left;
            }

            float angle = -Utility.Angle2D(myTrans.forward, targetDir);
            float turnMaxValue = (IsPlayerProjectile || myData.WeaponType == WeaponType.Secondary_MissileLauncher) ? turnSpeed * Time.fixedDeltaTime * (currentSpeed / speed) : turnSpeed * Time.fixedDeltaTime;
            angle = Mathf.Min(Mathf.Abs(angle), turnMaxValue) * Mathf.Sign(angle);

            if (Utility.IsDirectionWithinAngle(myTrans.forward, targetDir, turnMaxValue)) {
                myTrans.forward = targetDir;
            } else {
                myTrans.Rotate(Vector3.forward, angle, Space.World);
            }
        }
    }
    #endregion

    #region AoE Damages
    /// <summary>
    /// Waits for the end of a frame before handling each collider, so damage is spread over frames.
    /// Each body is hit once, at a point found by a 32-unit ray toward it.
    /// </summary>
    public static IEnumerator AoEDamage(Damage damage, Vector3 position, float radius, Color colour) {
        List<Rigidbody2D> hitTargets = new List<Rigidbody2D>();
        damage.SetColour(colour);

        foreach (Collider2D hitCollider in Physics2D.OverlapCircleAll(new Vector2(position.x, position.y), radius, damage.BitMask)) {
            yield return new WaitForEndOfFrame();
            Rigidbody2D hitBody = hitCollider.attachedRigidbody;

            if (hitBody != null && !hitTargets.Contains(hitBody)) {
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(position.x, position.y), Utility.DirectionVector2D(position, hitCollider.transform.position), 32f);

                damage.SetPosition(hit.point);
                damage.SetDirection(Utility.DirectionVector(position, hit.point));

                HealthManager.DealDamage(hitBody, damage);
                hitTargets.Add(hitBody);
            }
        }
    }

    /// <summary>
    /// Plays the explosion effects, shakes the screen, scatters debris, then damages each living
    /// body in the radius once, one body per frame. Shake is log10(clamp(amount/250 - 3, 0, 10)),
    /// so amounts up to 1000 give no shake and 2000 gives about 0.7. If the ray misses, the body's
    /// own position is used.
    /// </summary>
    public static IEnumerator AoEDamageExplosion(Damage damage, Vector3 position, float radius, Color primaryColour, Color secondaryColour, int visualIndex = 1, string soundBankName = "", int debrisCount = 0) {
        VisualManager.DoMobileVFX(HitEffectIndex.OnHit, position, radius * 0.2f, 3, Color.white, 0.6f);
        VisualManager.DoMobileVFX(HitEffectIndex.Fire, position, radius * 0.275f, 2, primaryColour);
        VisualManager.DoDirectionalVFX(position, Vector3.forward, radius / 10f, primaryColour, visualIndex, soundBankName);
        float shake = Mathf.Log10(Mathf.Clamp((damage.Amount / 250f) - 3f, 0f, 10f));
        damage.Type = DamageType.AoE;

        if (shake > 0f) {
            CameraManager.ScreenShake(position, 0.5f + shake, 0.2f + (shake / 5f));
        }

        List<Rigidbody2D> hitTargets = new List<Rigidbody2D>();

        for (int i = 0; i < debrisCount; i++) {
            VisualManager.EmitDebris(position, Random.onUnitSphere, radius * 3f,
                                      radius * 5f, secondaryColour, primaryColour, 1f, 
                                      Mathf.Clamp((radius / 15f) * Random.Range(0.8f, 1.25f), 0.5f, 2f), 0.04f, 6f);
        }

        foreach (Collider2D hitCollider in Physics2D.OverlapCircleAll(new Vector2(position.x, position.y), radius, damage.BitMask)) {
            Rigidbody2D hitBody = hitCollider.attachedRigidbody;

            if (hitBody != null && !hitTargets.Contains(hitBody) && !HealthManager.IsTargetDead(hitBody)) {
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(position.x, position.y), Utility.DirectionVector2D(position, hitCollider.transform.position), 32f);

                if (hit.collider != null) {
                    damage.SetPosition(hit.point);
                    damage.SetDirection(Utility.DirectionVector(position, hit.point));
                } else {
                    damage.SetPosition(hitBody.position);
                    damage.SetDirection(Utility.DirectionVector(position, hitBody.position));
                }

                HealthManager.DealDamage(hitBody, damage);
                hitTargets.Add(hitBody);
                yield return new WaitForEndOfFrame();
            }
        }
    }
    #endregion
}
