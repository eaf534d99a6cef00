/*
 * Plays a sized explosion at a point by moving one reusable set of three particle systems there,
 * emitting bursts from them, playing a sound and requesting extra effects from VisualManager.
 * Awake records the inspector start sizes and speeds as a baseline. Every DoExplosion call
 * rewrites all five particle settings from that baseline before emitting, so scaling never builds
 * up across calls. The static Explode helpers go through the shared instance, which the first
 * MobileExplosion to wake claims while it is unset, so one must have woken before they are called.
 */
using UnityEngine;

public class MobileExplosion : MonoBehaviour
{
	//A singleton of sorts, so you can call Explode() in the instance, if one is set present.
	public static MobileExplosion instance;
	
	/// <summary>
	/// When true, DoExtraVFX makes two effect calls (ids 3 and 2) in place of the single id 0 call.
	/// </summary>
	[SerializeField] private bool extraFire;
	
	[SerializeField]
	private string soundBankName = "Explosion (Default)";
	
	[SerializeField] private Color explosionColour;
	
	[SerializeField] private ParticleSystem core;
	[SerializeField] private ParticleSystem debris;
	[SerializeField] private ParticleSystem sparks;
	
	[SerializeField] private int coreCount = 4;
	[SerializeField] private int debrisParticleCount = 32;
	[SerializeField] private int sparkCount = 32;
	
	private Transform myTrans;
	
	/// <summary>
	/// Baseline values read in Awake. The particle systems' own settings are overwritten on each
	/// explosion, so these fields are the only record of the inspector values.
	/// </summary>
	private float coreSize;
	private float debrisSize;
	private float sparkSize;
	private float debrisSpeed;
	private float sparkSpeed;
	
	private void Awake()
	{
		//When a MobileExplosion is instantiated, make sure if there's no reference to it, set it to this one.
		if (instance == null)
			instance = this;
		myTrans = transform;
		
		coreSize = core.startSize;
		debrisSize = debris.startSize;
		sparkSize = sparks.startSize;
		debrisSpeed = debris.startSpeed;
		sparkSpeed = sparks.startSpeed;
	}
	
	/// <summary>
	/// Full-size path: it restores every baseline value before emitting, which undoes any scaling a
	/// previous sized call left on the particle systems.
	/// </summary>
	public void DoExplosion(Vector3 position)
	{
		myTrans.position = position;
		Utility.PlaySoundAt(soundBankName, position);
		
		DoExtraVFX(position, 1f);
		core.startSize = coreSize;
		debris.startSize = debrisSize;
		debris.startSpeed = debrisSpeed;
		sparks.startSize = sparkSize;
		sparks.startSpeed = sparkSpeed;
		core.Emit(coreCount);
		debris.Emit(debrisParticleCount);
		sparks.Emit(sparkCount);
	}
	
	/// <summary>
	/// A size of exactly 1 defers to the full-size overload, which drops debrisCount and uses
	/// DoExtraVFX's default of four pieces. Otherwise the core size and the debris and spark speeds
	/// and counts scale linearly with size, while debris and spark particle size uses size clamped
	/// to 0.2–1.2. For example, size 0.5 with counts of 32 gives 16 debris and 16 sparks at half
	/// size, and size 2 gives 64 of each with particle size capped at 1.2x.
	/// </summary>
	public void DoExplosion(Vector3 position, float size, int debrisCount = 4)
	{
		if (size == 1f)
		{
			DoExplosion(position); return;
		}
		Utility.PlaySoundAt(soundBankName, position);
		DoExtraVFX(position, size, debrisCount);
		
		myTrans.position = position;
		
		core.startSize = coreSize * size;
		core.Emit(coreCount);
		
		float clampedSize = Mathf.Clamp(size, 0.2f, 1.2f);
		debris.startSize = debrisSize * clampedSize;
		debris.startSpeed = debrisSpeed * size;
		debris.Emit(Mathf.FloorToInt(debrisParticleCount * size));
		sparks.startSize = sparkSize * clampedSize;
		sparks.startSpeed = sparkSpeed * size;
		sparks.Emit(Mathf.FloorToInt(sparkCount * size));
	}
	
	/// <summary>
	/// Uses the same scaling as the sized overload, but passes direction on to the debris emitted
	/// in DoExtraVFX; the three particle systems are not aimed. A size of 1 falls back to the
	/// non-directional full-size overload, so direction is dropped.
	/// </summary>
	public void DoExplosion(Vector3 position, Vector3 direction, float size, int debrisCount = 4)
	{
		if (size == 1f)
		{
			DoExplosion(position); return;
		}
		Utility.PlaySoundAt(soundBankName, position);
		DoExtraVFX(position, direction, size, debrisCount);
		
		myTrans.position = position;
		
		core.startSize = coreSize * size;
		core.Emit(coreCount);
		
		float clampedSize = Mathf.Clamp(size, 0.2f, 1.2f);
		debris.startSize = debrisSize * clampedSize;
		debris.startSpeed = debrisSpeed * size;
		debris.Emit(Mathf.FloorToInt(debrisParticleCount * size));
		sparks.startSize = sparkSize * clampedSize;
		sparks.startSpeed = sparkSpeed * size;
		sparks.Emit(Mathf.FloorToInt(sparkCount * size));
	}
	
	/// <summary>
	/// Effect values scale linearly with size, for example 4.5 * size in the first call. Debris
	/// scales its first two values by size clamped to 0.5–2, so size 3 gives 128 and 192. It adds
	/// (size - 0.5) / 2 to a random 0.8–1.25, so size 0.5 adds nothing and size 1.5 adds 0.5. A
	/// debrisCount of 0 emits no debris pieces.
	/// </summary>
	private void DoExtraVFX(Vector3 position, float size, int debrisCount = 4)
	{
		VisualManager.DoMobileVFX(1, position, 4.5f * size, 4, Color.white, string.Empty);
		
		if (extraFire)
		{
			VisualManager.DoMobileVFX(3, position, 2f * size, 2, explosionColour, string.Empty);
			VisualManager.DoMobileVFX(2, position, 4f * size, 4, Color.white, string.Empty);
		}
		else
			VisualManager.DoMobileVFX(0, position, 3f * size, 1, explosionColour, string.Empty);
		
		float sparkSize = Mathf.Clamp(size, 0.5f, 2f);
		for (int i = 0; i < debrisCount; i++)
			VisualManager.EmitDebris(
				position, 
				64f * sparkSize,
				96f * sparkSize,
				Random.Range(0.8f, 1.25f) + (size - 0.5f)/2f,
				sparkSize,
				0.04f,
				6f);
	}
	
	/// <summary>
	/// Mirrors the non-directional DoExtraVFX but hands direction to each EmitDebris call.
	/// </summary>
	private void DoExtraVFX(Vector3 position, Vector3 direction, float size, int debrisCount = 4)
	{
		VisualManager.DoMobileVFX(1, position, 4.5f * size, 4, Color.white, string.Empty);
		
		if (extraFire)
		{
			VisualManager.DoMobileVFX(3, position, 2f * size, 2, explosionColour, string.Empty);
			VisualManager.DoMobileVFX(2, position, 4f * size, 4, Color.white, string.Empty);
		}
		else
			VisualManager.DoMobileVFX(0, position, 3f * size, 1, explosionColour, string.Empty);
		
		float sparkSize = Mathf.Clamp(size, 0.5f, 2f);
		for (int i = 0; i < debrisCount; i++)
			VisualManager.EmitDebris(
				position,
				direction,
				64f * sparkSize,
				96f * sparkSize,
				Random.Range(0.8f, 1.25f) + (size - 0.5f)/2f,
				sparkSize,
				0.04f,
				6f);
	}
	
	//This is a direct call to our current active MobileExplosion instance. Calling this function does the same as if calling
	//myMobileExplosion.DoExplosion() in its instance.
	public static void Explode(Vector3 position, float minSize, float maxSize, int debrisCount = 0)
	{
		// Picks a size between minSize and maxSize. The default debrisCount of 0 means no extra
		// debris pieces, unless the size lands exactly on 1 and the full-size path emits its four.
		instance.DoExplosion(position, UnityEngine.Random.Range(minSize, maxSize), debrisCount);
	}
	
	public static void Explode(Vector3 position, float sizeMultiplier, int debrisCount = 0)
	{
		instance.DoExplosion(position, sizeMultiplier, debrisCount);
	}
	
	/// <summary>
	/// Same as the ranged Explode, with direction carried through to the directional DoExplosion.
	/// </summary>
	public static void Explode(Vector3 position, Vector3 direction, float minSize, float maxSize, int debrisCount = 0)
	{
		instance.DoExplosion(position, direction, UnityEngine.Random.Range(minSize, maxSize), debrisCount);
	}
}
