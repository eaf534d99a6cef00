/*
 * Central hub for one-off visual effects: static wrappers forward to the shared instance, which
 * holds the inspector-assigned prefabs, effect arrays, gradients and two shared particle emitters.
 * Pooled effects (dash trails, slashes, beams, lines, debris) are spawned through PoolManager and
 * then configured by their own component's setup call. Spark and smoke calls briefly reconfigure
 * one shared ParticleSystem, emit, then put back most of the settings they changed. The static
 * IEnumerator routines are not started here; callers run them as coroutines, and they emit one
 * particle per 1/emissionRate seconds, interpolated along the source's path between frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
[ExecuteInEditMode]
public class VisualManager : Singleton<VisualManager>
{
	#region EDITOR AND INSTANCE CREATORS

	/// <summary>
	/// Sampled at a random point by RandomHue and by elapsed time in TimeHue.
	/// </summary>
	public Gradient rainbowGradient;
	public Gradient qualityGradient;

	public GameObject dashTrailPrefab;
	/// <summary>
	/// Indexed by the numeric values of DirectionalVFXType, as EmitFire does with the Fire entry
	/// (5), so the array order must follow the enum.
	/// </summary>
	public DirectionalVFX[] directionalVFXs;
	public MobileVFX[] mobileVFXs;
	public SpecialEffect[] specialEffects;
	public MobileExplosion mobileExplosion;

	public GameObject muzzleFlashPrefab;
	public GameObject weaponChargeVFXPrefab;
	public GameObject debrisPrefab;
	public GameObject lineVFXPrefab;
	public GameObject hitFlashPrefab;
	public GameObject activeEffectIndicatorPrefab;

	/// <summary>
	/// One emitter shared by every spark call; each call overwrites its start settings before
	/// emitting.
	/// </summary>
	[SerializeField]
	private ParticleSystem triangleEmitter;
	[SerializeField]
	private ParticleSystem smokeEmitter;
	[SerializeField]
	private Mesh[] damageNumberMeshes;

	/// <summary>
	/// Filled lazily on first use by the emit methods.
	/// </summary>
	private Transform triangleEmitterTransform;
	private Transform smokeEmitterTransform;

	public enum DirectionalVFXType
	{
		MobileHit,
		MobileAoeExplo,
		MobileCollectResource,
		MeleeHit,
		SuperBomb,
		Fire,
		OverlayGlow,
		HitSparks,
		Smoke,
		AsteroidExplo,
		OrganicExplo,
		ZWriteGlow,
		OrganicSpurt
	}

	public static class ID
	{
		public const int TriStreak = 13;
	}
	#endregion			

	public Color globalUIColor;
	public Color upgradeStoreColor;
	protected Color atmosphereTint;
	/// <summary>
	/// Both accessors go through the singleton instance, so the manager must exist before either is
	/// used.
	/// </summary>
	public static Color AtmosphereTint { get { return instance.atmosphereTint; } }
	public static void SetAtmosphereTint(Color tint) { instance.atmosphereTint = tint; }

	/// <summary>
	/// Only digits 0 to 9 map to a mesh; anything else returns null, so damageNumberMeshes needs at
	/// least ten entries.
	/// </summary>
	public Mesh GetNumberMesh(int number)
	{
		if (number < 0 || number > 9)
			return null;

		return damageNumberMeshes[number];
	}

	public static Mesh GetDamageNumberMesh(int number)
	{
		return instance.GetNumberMesh(number);
	}

	/// <summary>
	/// The DoMobileVFX overloads pick an entry of mobileVFXs by position and hand the rest to its
	/// DoVFX; an index outside the array throws.
	/// </summary>
	public static void DoMobileVFX(int index, Vector3 position, float size, int particleCount, Color colour, float duration, string sfxName = "")
	{
		instance.mobileVFXs[index].DoVFX(position, size, colour, particleCount, duration, string.Empty);
	}
	public static void DoMobileVFX(int index, Vector3 position, float size, int particleCount, Color colour, string sfxName = "")
	{
		instance.mobileVFXs[index].DoVFX(position, size, colour, particleCount, string.Empty);
	}
	public static void DoMobileVFX(int index, Vector3 position, Color colour, string sfxName = "")
	{
		instance.mobileVFXs[index].DoVFX(position, colour, 1, string.Empty);
	}

	/// <summary>
	/// With no index this uses slot 0, the MobileHit position in DirectionalVFXType.
	/// </summary>
	public static void DoDirectionalVFX(Vector3 position, Vector3 direction)
	{
		instance.directionalVFXs[0].Emit(position, direction);
	}

	public static void DoDirectionalVFX(Vector3 position, Vector3 direction, int index)
	{
		instance.directionalVFXs[index].Emit(position, direction);
	}

		
	public static void DoDirectionalVFX(Vector3 position, Vector3 direction, float sizeMultiplier, int index)
	{
		instance.directionalVFXs[index].Emit(position, direction, sizeMultiplier);
	}
	public static void DoDirectionalVFX(Vector3 position, Vector3 direction, float sizeMultiplier, Color colour, int index, string soundBankName = "")
	{
		instance.directionalVFXs[index].Emit(position, direction, sizeMultiplier, colour, soundBankName, 1f);
	}
	public static void DoDirectionalVFX(Vector3 position, Vector3 direction, float sizeMultiplier, Color colour, int index, float lifetimeMultiplier, string soundBankName = "")
	{
		instance.directionalVFXs[index].Emit(position, direction, sizeMultiplier, colour, soundBankName, lifetimeMultiplier);
	}
	public static void DoExplosion(Vector3 position, float sizeMultiplier, int index = 0)
	{
		instance.mobileExplosion.DoExplosion(position);
	}

	/// <summary>
	/// The prefab reference is swapped for the pooled copy Spawn returns, and that copy must carry
	/// a DashTrail component.
	/// </summary>
	public static void DoDashTrail(Vector3 startPosition, Vector3 endPosition, Vector3 direction, Color flashColour, float flashWidth, float flashDuration)
	{
		GameObject dashEffect = instance.dashTrailPrefab;
		dashEffect = PoolManager.Instance.Spawn(dashEffect, startPosition);
		dashEffect.GetComponent<DashTrail>().Setup(startPosition, endPosition, direction, flashColour, flashWidth, flashDuration);
	}
	public static void DoDashTrail(Vector3 startPosition, Vector3 endPosition, Vector3 direction, Color flashColour, float flashWidth, float flashDuration, Vector3 coneVisualPosition)
	{
		GameObject dashEffect = instance.dashTrailPrefab;
		dashEffect = PoolManager.Instance.Spawn(dashEffect, startPosition);
		dashEffect.GetComponent<DashTrail>().Setup(startPosition, endPosition, direction, flashColour, flashWidth, flashDuration, coneVisualPosition);
	}

	/// <summary>
	/// Spawned by pool name rather than by prefab field, so a pool entry named "Slash VFX" with a
	/// SlashVFX component must exist.
	/// </summary>
	public static void DoSlashEffect(Vector3 position, Vector3 direction, float tailLength, float width, Color colour, float duration)
	{
		PoolManager.Instance.Spawn("Slash VFX", position).GetComponent<SlashVFX>().Setup(direction, tailLength, width, colour, duration);
	}

	public static Color RandomHue
	{
		get
		{
			// Random.value lies in [0,1], which covers the whole gradient.
			return instance.rainbowGradient.Evaluate(Random.value);
		}
	}


	/// <summary>
	/// Blends from white toward a random hue: saturation 0 gives white, 1 the pure hue, 0.5 halfway
	/// between.
	/// </summary>
	public static Color GetRandomColour(float saturation)
	{
		return Color.Lerp(Color.white, RandomHue, saturation);
	}
	public static Color GetRandomColourBlend(Color colour, float blend)
	{
		return Color.Lerp(colour, RandomHue, blend);
	}

	/// <summary>
	/// Time.time % 1 runs through the gradient once per second; at 2.25 s it samples the gradient
	/// at 0.25.
	/// </summary>
	public static Color TimeHue
	{
		get
		{
			return instance.rainbowGradient.Evaluate(Time.time % 1);
		}
	}

	/// <summary>
	/// Plays an explosion at one random vertex of the mesh, converted to world space.
	/// </summary>
	public static void DoMeshExplosion(Transform trans, Mesh mesh)
	{
		if (trans == null || mesh == null)
			return;

		// Random.Range with int arguments excludes the maximum, so the index stays below
		// vertexCount.
		Vector3 position = mesh.vertices[Random.Range(0, mesh.vertexCount)];
		position = trans.TransformPoint(position);
		// Flattened onto the z = 0 plane.
		position.z = 0;

		MobileExplosion.Explode(position, 0.5f, 1, 0);
	}

	#region VFX METHODS

	/// <summary>
	/// The speed argument replaces the emitter's start speed outright, unlike the multiplier used
	/// in EmitSparkAtPosition.
	/// </summary>
	public void EmitDirectionalSpark(Vector3 position, Vector3 direction, Color colour, int amount, float scale = 1, float durationMultiplier = 1, float speed = 1)
	{
		if (triangleEmitterTransform == null)
 			triangleEmitterTransform = triangleEmitter.transform;

		float defaultSpeed = triangleEmitter.startSpeed;
		triangleEmitter.startSpeed = speed;

		float defaultSize = triangleEmitter.startSize;
		// Particles come out at twice the default size times scale; scale 1 gives 2× the
		// configured size.
		triangleEmitter.startSize = defaultSize * scale * 2;

		// Colour and position are left as set for the next call to overwrite.
		triangleEmitter.startColor = colour;
		triangleEmitterTransform.position = position;
 

		// The forward direction is saved so the emitter's orientation can be put back after
		// emitting along the given direction.
		Vector3 defaultForward = triangleEmitterTransform.forward;
  		
		triangleEmitterTransform.forward = direction;

		// Lifetime is scaled only for this emission and divided back afterwards; the != 1 checks
		// skip the round trip in the common case.
		if (durationMultiplier != 1)
			triangleEmitter.startLifetime *= durationMultiplier;
		triangleEmitter.Emit(amount);
		if (durationMultiplier != 1)
			triangleEmitter.startLifetime /= durationMultiplier;
		
		triangleEmitter.startSpeed = defaultSpeed;
		triangleEmitter.startSize = defaultSize;

		triangleEmitterTransform.forward = defaultForward;
	}
	/// <summary>
	/// Start speed becomes default × speedMultiplier + 10: with a default of 5 and multiplier 1,
	/// particles start at 15.
	/// </summary>
	public void EmitSparkAtPosition(Vector3 position, Color colour, int amount, float scale = 1, float durationMultiplier = 1, float speedMultiplier = 1)
	{
		if (triangleEmitterTransform == null)
			triangleEmitterTransform = triangleEmitter.transform;
		
		float defaultAccel = 10;
		float defaultSpeed = triangleEmitter.startSpeed;
		triangleEmitter.startSpeed = defaultSpeed * speedMultiplier + defaultAccel;

		float defaultSize = triangleEmitter.startSize;
		triangleEmitter.startSize = defaultSize * scale * 2;

		triangleEmitter.startColor = colour;
		triangleEmitterTransform.position = position;

		if (durationMultiplier != 1)
			triangleEmitter.startLifetime *= durationMultiplier;
		triangleEmitter.Emit(amount);
		if (durationMultiplier != 1)
			triangleEmitter.startLifetime /= durationMultiplier;
	

		triangleEmitter.startSpeed = defaultSpeed;
		triangleEmitter.startSize = defaultSize;
	}
	/// <summary>
	/// Works like EmitSparkAtPosition on the smoke emitter, but sets the emitter's facing, does not
	/// scale size by 2 and has no lifetime multiplier; the facing is not restored.
	/// </summary>
	public void EmitSmokeAtPosition(Vector3 position, Vector3 direction, Color colour, int amount, float scale = 1, float speedMultiplier = 1)
	{
		if (smokeEmitterTransform == null)
			smokeEmitterTransform = smokeEmitter.transform;

		float defaultAccel = 10;
		float defaultSize = smokeEmitter.startSize;
		smokeEmitter.startSize = defaultSize * scale;

		smokeEmitter.startColor = colour;

		float defaultSpeed = smokeEmitter.startSpeed;
		smokeEmitter.startSpeed = defaultSpeed * speedMultiplier + defaultAccel;

		smokeEmitterTransform.position = position;
		smokeEmitterTransform.forward = direction;


		smokeEmitter.Emit(amount);

		smokeEmitter.startSpeed = defaultSpeed;
		smokeEmitter.startSize = defaultSize;
	}

	/// <summary>
	/// The debris overloads draw one force uniformly from [minForce, maxForce] and pass it, with
	/// the other settings, to Debris.Spawn on the pooled copy.
	/// </summary>
	public static void EmitDebris(Vector3 position, float minForce, float maxForce, float duration = 1, float scale = 1, float damping = 0.002f, float gravityMultiplier = 1)
	{
		GameObject debrisPiece = instance.debrisPrefab;
		debrisPiece = PoolManager.Instance.Spawn(debrisPiece, position);
		debrisPiece.GetComponent<Debris>().Spawn(Random.Range(minForce, maxForce), scale, damping, gravityMultiplier, duration);
	}
	
	public static void EmitDebris(Vector3 position, Vector3 direction, float minForce, float maxForce, float duration = 1, float scale = 1, float damping = 0.002f, float gravityMultiplier = 1)
	{
		GameObject debrisPiece = instance.debrisPrefab;
		debrisPiece = PoolManager.Instance.Spawn(debrisPiece, position);
		debrisPiece.GetComponent<Debris>().Spawn(direction, Random.Range(minForce, maxForce), scale, damping, gravityMultiplier, duration);
	}
	public static void EmitDebris(Vector3 position, Vector3 direction, float minForce, float maxForce, Color primaryColour, Color secondaryColour, float duration = 1, float scale = 1, float damping = 0.002f, float gravityMultiplier = 1)
	{
		GameObject debrisPiece = instance.debrisPrefab;
		debrisPiece = PoolManager.Instance.Spawn(debrisPiece, position);
		debrisPiece.GetComponent<Debris>().Spawn(direction, Random.Range(minForce, maxForce), primaryColour, secondaryColour, scale, damping, gravityMultiplier, duration);
	}

	public static void EmitFire(Vector3 position, Vector3 direction, Color colour, float scale)
	{
		// Casting the enum gives index 5, the Fire slot in directionalVFXs.
		DoDirectionalVFX(position, direction, scale, colour, (int)DirectionalVFXType.Fire);
	}

	public static void EmitSmoke(Vector3 position, Vector3 direction, Color colour, int amount, float scale, float speedMultiplier = 1)
	{
		instance.EmitSmokeAtPosition(position, direction, colour, amount, scale, speedMultiplier);
	}

	public static void EmitSpark(Vector3 position, Color colour, int amount, float scale, float durationMultiplier = 1, float speedMultiplier = 1)
	{
		instance.EmitSparkAtPosition(position, colour, amount, scale, durationMultiplier, speedMultiplier);
	}

	public static void EmitTrailSpark(Vector3 position, Vector3 direction, Color colour, int amount, float scale, float durationMultiplier = 1, float speed = 1)
	{
		instance.EmitDirectionalSpark(position, direction, colour, amount, scale, durationMultiplier, speed);
	}

	/// <summary>
	/// Spawned by pool name "Beam VFX"; the BeamVFX is returned so the caller can keep control of
	/// it.
	/// </summary>
	public static BeamVFX DoBeamVFX(Vector3 position, Vector3 direction, float duration, AnimationCurve curve, Color primaryColour, Color secondaryColour, float width = 1, int particleCount = 0)
	{
		GameObject lineVFX = PoolManager.Instance.Spawn("Beam VFX", position);

		BeamVFX lVFX = lineVFX.GetComponent<BeamVFX>();
		lVFX.Setup(position, direction, duration, curve, width, primaryColour, secondaryColour, particleCount);
		
		return lVFX;
	}

	/// <summary>
	/// Returns null when either end is missing or inactive, so callers must handle a null result;
	/// activeSelf checks only the object's own active flag.
	/// </summary>
	public static LineVFX DoLineVFX(Transform originTransform, Transform targetTransform, Color primaryColour, Color secondaryColour, float width = 1)
	{
		if (originTransform == null || targetTransform == null || !originTransform.gameObject.activeSelf || !targetTransform.gameObject.activeSelf)
			return null;

		GameObject lineVFX = PoolManager.Instance.Spawn(instance.lineVFXPrefab, originTransform.position);

		LineVFX lVFX = lineVFX.GetComponent<LineVFX>();
		lVFX.Spawn(originTransform, targetTransform, primaryColour, secondaryColour, width, 1);
		return lVFX;
	}

	public static LineVFX DoLineVFX(Transform originTransform, Transform targetTransform, float width = 1)
	{
		// Colour-less overloads default to white fading to clear.
		return DoLineVFX(originTransform, targetTransform, Color.white, Color.clear, width);
	}

	public static LineVFX DoLineVFX(Transform originTransform, Transform targetTransform, float duration, Color primaryColour, Color secondaryColour, float width = 1 )
	{
		if (originTransform == null || targetTransform == null || !originTransform.gameObject.activeSelf || !targetTransform.gameObject.activeSelf)
			return null;

		GameObject lineVFX = PoolManager.Instance.Spawn(instance.lineVFXPrefab, originTransform.position);

		LineVFX lVFX = lineVFX.GetComponent<LineVFX>();
		lVFX.Spawn(originTransform, targetTransform, duration, primaryColour, secondaryColour, width, 1);
		return lVFX;
	}

	public static LineVFX DoLineVFX(Transform originTransform, Transform targetTransform, float duration, float width = 1)
	{
		return DoLineVFX(originTransform, targetTransform, duration, Color.white, Color.clear, width);
	}

	public static LineVFX DoLineVFX(Transform originTransform, Transform targetTransform, float duration, AnimationCurve pulseCurve, Color primaryColour, Color secondaryColour, float width = 1)
	{
		if (originTransform == null || targetTransform == null || !originTransform.gameObject.activeSelf || !targetTransform.gameObject.activeSelf)
			return null;

		GameObject lineVFX = PoolManager.Instance.Spawn(instance.lineVFXPrefab, originTransform.position);

		LineVFX lVFX = lineVFX.GetComponent<LineVFX>();
		lVFX.Spawn(originTransform, targetTransform, duration, pulseCurve, primaryColour, secondaryColour, width, 1);
		return lVFX;
	}

	public static LineVFX DoLineVFX(Vector3 position, Transform targetTransform, float duration, AnimationCurve pulseCurve, Color primaryColour, Color secondaryColour, float width = 1)
	{
		if (targetTransform == null || !targetTransform.gameObject.activeSelf)
			return null;

		GameObject lineVFX = PoolManager.Instance.Spawn(instance.lineVFXPrefab, position);

		LineVFX lVFX = lineVFX.GetComponent<LineVFX>();
		lVFX.Spawn(position, targetTransform, duration, pulseCurve, primaryColour, secondaryColour, width, 1);
		return lVFX;
	}

	public static LineVFX DoLineVFX(Transform originTransform, Transform targetTransform, float duration, 
		AnimationCurve pulseCurve, float width = 1)
	{
		return DoLineVFX(originTransform, targetTransform, duration, pulseCurve, Color.white, Color.clear, width);
	}
	
	/// <summary>
	/// The line is spawned at the target and drawn as a ray arriving from fromDirection; a zero
	/// direction is rejected because it gives no ray.
	/// </summary>
	public static LineVFX DoOutsideScreenRayVFX(Vector3 fromDirection, Transform targetTransform, float duration, AnimationCurve pulseCurve, Color primaryColour, Color secondaryColour, float width = 1)
	{
		if (targetTransform == null || !targetTransform.gameObject.activeSelf || fromDirection == Vector3.zero)
			return null;

		GameObject lineVFX = PoolManager.Instance.Spawn(instance.lineVFXPrefab, targetTransform.position);

		LineVFX lVfx = lineVFX.GetComponent<LineVFX>();
		lVfx.SpawnAsRay(fromDirection, targetTransform, duration, pulseCurve, primaryColour, secondaryColour, width, 1);
		return lVfx;
	}
	#endregion

	#region COROUTINES

	/// <summary>
	/// A non-positive delay emits at once without starting a coroutine.
	/// </summary>
	public static void DelayedEmitSpark(float delay, Vector3 position, Color colour, int amount, float scale, float durationMultiplier = 1)
	{
		if (delay <= 0)
		{
			EmitSpark(position, colour, amount, scale, durationMultiplier);
			return;
		}
		instance.StartCoroutine(instance.DelayedSparkEmissionRoutine(delay, position, colour, amount, scale, durationMultiplier));
	}

	IEnumerator DelayedSparkEmissionRoutine(float delay, Vector3 position, Color colour, int amount, float scale,
		float durationMultiplier = 1)
	{
		yield return new WaitForSeconds(delay);
		EmitSpark(position, colour, amount, scale, durationMultiplier);
	}

	/// <summary>
	/// The transform must be non-null when the routine starts, because its position is read before
	/// the loop's null check; after that, a destroyed source ends the routine.
	/// </summary>
	public static IEnumerator SparkEmissionRoutine(Transform sourceTransform, Color colour,
		float emissionRate, float scale = 1, bool fixedUpdate = false, float speedMultiplier = 1, float durationMultiplier = 1)
	{
		float previousEmissionTime = Time.time;
		Vector3 previousPosition = sourceTransform.position;
		
		while(true)
		{
			if (sourceTransform == null)
				break;

			// Time since the last emission, less any overshoot carried over from the previous
			// frame.
			float elapsedTime = Time.time - previousEmissionTime;
			float unprocessedTime = elapsedTime;

			int breaker = 0;
			// Emits one spark per 1/emissionRate seconds: at rate 20 with 0.12 s elapsed it emits
			// at 0.12, 0.07 and 0.02, ends at -0.03, and stops after at most 100 sparks per frame.
			while (unprocessedTime > 0 && breaker < 100)
			{
				// The lerp factor starts at 1 (the current position) and falls toward the previous
				// position, spreading the frame's sparks along the path; an elapsed time of zero
				// skips the loop, so there is no division by zero.
				EmitSpark(Vector3.Lerp(previousPosition, sourceTransform.position, unprocessedTime / elapsedTime), colour, 1,
					scale, durationMultiplier, speedMultiplier);

				unprocessedTime -= 1f / emissionRate;

				breaker++;

				if (breaker == 100)
				{
					Debug.Log("SparkEmissionRoutine hit loop breaker");
				}
			}
			// unprocessedTime ends at zero or below, so this moves the reference time ahead by the
			// overshoot (0.03 s in the example) and the next frame waits that much longer.
			previousEmissionTime = Time.time - unprocessedTime;
			previousPosition = sourceTransform.position;
		
			// Choosing the physics step keeps emission in step with a Rigidbody-driven source.
			if (fixedUpdate)
				yield return new WaitForFixedUpdate();
			else
				yield return new WaitForEndOfFrame();
		}
	}
		/// <summary>
		/// Same timing scheme as SparkEmissionRoutine, but it also interpolates the facing between
		/// frames so each trail spark points along the source's turning path.
		/// </summary>
		public static IEnumerator TrailSparkEmissionRoutine(Transform sourceTransform, Color colour, float emissionRate, float scale = 1, bool fixedUpdate = false, 
			float speed = 1, float durationMultiplier = 1)
		{
			float previousEmissionTime = Time.time;
			Vector3 previousPosition = sourceTransform.position;
			Vector3 previousForward = sourceTransform.forward;
		
			while(true)
			{
				if (sourceTransform == null)
					break;

				float elapsedTime = Time.time - previousEmissionTime;
				float unprocessedTime = elapsedTime;

				int breaker = 0;
				while (unprocessedTime > 0 && breaker < 100)
				{
					EmitTrailSpark(Vector3.Lerp(previousPosition, sourceTransform.position, unprocessedTime / elapsedTime), 
						Vector3.Lerp(previousForward, sourceTransform.forward, unprocessedTime/elapsedTime), colour, 1, scale, durationMultiplier, speed);

					unprocessedTime -= 1f / emissionRate;
					
					breaker++;

					if (breaker == 100)
					{
						Debug.Log("TrailSparkEmissionRoutine hit loop breaker");
					}
				}
			previousEmissionTime = Time.time - unprocessedTime;
			previousPosition = sourceTransform.position;
			previousForward = sourceTransform.forward;
		
				if (fixedUpdate)
					yield return new WaitForFixedUpdate();
				else
					yield return new WaitForEndOfFrame();
			}
	}

	/// <summary>
	/// Same timing scheme as SparkEmissionRoutine; smoke always faces the source's current forward,
	/// and lifeTimeMultiplier is not passed on.
	/// </summary>
	public static IEnumerator SmokeEmissionRoutine(Transform sourceTransform, Color colour, float emissionRate, float scale = 1, bool fixedUpdate = false, 
		float speedMultiplier = 1, float lifeTimeMultiplier = 1)
	{
		float previousEmissionTime = Time.time;
		Vector3 previousPosition = sourceTransform.position;
		
		while(true)
		{
			if (sourceTransform == null)
				break;

			float elapsedTime = Time.time - previousEmissionTime;
			float unprocessedTime = elapsedTime;

			int breaker = 0;
			while (unprocessedTime > 0 && breaker < 100)
			{
				EmitSmoke(Vector3.Lerp(previousPosition, sourceTransform.position, unprocessedTime / elapsedTime), sourceTransform.forward, colour, 1, 
					scale, speedMultiplier);

				unprocessedTime -= 1f / emissionRate;

				breaker++;

				if (breaker == 100)
				{
					Debug.Log("SmokeEmissionRoutine hit loop breaker");
				}
			}
			previousEmissionTime = Time.time - unprocessedTime;
			previousPosition = sourceTransform.position;
		
			if (fixedUpdate)
				yield return new WaitForFixedUpdate();
			else
				yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Emits fire pointing opposite the source's forward at the source position plus offset; unlike
	/// the other routines it subtracts an interval before each emission and emits only while a
	/// whole interval remains.
	/// </summary>
	public static IEnumerator BurningRoutine(Transform sourceTransform, float emissionRate, Color colour, Vector3 offset, float scale = 1, bool fixedUpdate = false)
	{
		float previousEmissionTime = Time.time;
		Vector3 previousPosition = sourceTransform.position + offset;

		while(true)
		{
			if (sourceTransform == null)
				break;

		
			float elapsedTime = Time.time - previousEmissionTime;
			float unprocessedTime = elapsedTime;

			int breaker = 0;
			// At rate 10 with 0.25 s elapsed, it emits at remainders 0.15 and 0.05 (lerp factors
			// 0.6 and 0.2) and stops with 0.05 s left over.
			while (unprocessedTime >= 1f / emissionRate && breaker < 100)
			{
				unprocessedTime -= 1f / emissionRate;
				
				EmitFire(Vector3.Lerp(previousPosition, sourceTransform.position + offset, unprocessedTime / 
					elapsedTime), -sourceTransform.forward, colour, scale);

				breaker++;

				if (breaker == 100)
				{
					Debug.Log("BurningRoutine hit loop breaker");
				}
			}

			// The positive remainder is carried forward, so the next frame's elapsed time includes
			// it.
			previousEmissionTime = Time.time - unprocessedTime;
			previousPosition = sourceTransform.position + offset;

			if (fixedUpdate)
				yield return new WaitForFixedUpdate();
			else
				yield return new WaitForEndOfFrame();
		}
	}
	public static void DoMeshExplosion(Transform trans, Mesh mesh, float delay)
	{
		instance.DelayedMeshExplosion(delay, trans, mesh);
	}

	/// <summary>
	/// The null check happens when the call is made; the coroutine runs on this instance after the
	/// delay.
	/// </summary>
	public void DelayedMeshExplosion(float delay, Transform trans, Mesh mesh)
	{
		if (trans == null || mesh == null)
			return;

		StartCoroutine(DelayedMeshExplosionRoutine(delay, trans, mesh));
	}


	private IEnumerator DelayedMeshExplosionRoutine(float delay, Transform trans, Mesh mesh)
	{
		yield return new WaitForSeconds(delay);

		// Picks a random vertex in world space, without the z flattening done by the immediate
		// DoMeshExplosion.
		Vector3 position = mesh.vertices[Random.Range(0, mesh.vertexCount)];
		position = trans.TransformPoint(position);
		
		Vector3 direction = Utility.DirectionVector(trans.position, position);
		// The int literal binds to the index overload, so this uses directionalVFXs[10], the
		// OrganicExplo value in DirectionalVFXType.
		DoDirectionalVFX(position, direction, 10);
	}
	#endregion
}
