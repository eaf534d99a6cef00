/*
 * Drives a lance special melee. While the spear is shown, Update aims it along the animator's
 * xSpeed/ySpeed. StartSpecialMelee locks input, hides the spear and runs LanceAttack, which casts
 * a wide circle along that direction and shortens the lance to the nearest target that survives
 * the hit. It then damages and marks everything up to that point, one physics step at a time.
 * StopSpecialMelee and UnlockInput release input again.
 */
using UnityEngine;
using System.Collections;

public class BlueFalconAnimationManager : PlayerAnimationManager
{
	public static string targetingEffectName = "BlueFalconTargeting";
	public static float targetingEffectDuration = 5f;
	public static int targetingEffectAmount = 10;
	
	private PlayerHealthManager myHealthManager;
	private PlayerMeleeManager meleeManager;
	private float meleeDamage;
	private Rigidbody2D myBody;
	private int layerMask;
	
	private Vector3 lanceDirection;
	
	private string lanceSoundGroup = string.Empty;
	
	private string[] targetTags = new string[] { "Enemy", "Neutral" };
	
	private float critChance = 0.2f;
	
	protected override void Awake()
	{
		base.Awake();
		myBody = myInputManager.GetComponent<CircleCollider2D>().attachedRigidbody;
		myHealthManager = myBody.GetComponent<PlayerHealthManager>();
		meleeManager = myBody.GetComponentInChildren<PlayerMeleeManager>();
		layerMask = Utility.GetBulletLayerMask(9, true);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Refreshed on each enable so it follows the selected mech. For example, a multiplier of
		// 1.2 gives 600, and a crit doubles that to 1200.
		meleeDamage = 500f * playerManager.MyPlayer.SelectedMech.DamageMultiplier;
	}

	protected override void Update()
	{
		base.Update();
		if (rigManager.SpearEnabled)
		{
			lanceDirection = new Vector2(myAnimator.GetFloat("xSpeed"), myAnimator.GetFloat("ySpeed"));
			rigManager.Spear.LookAt(rigManager.Spear.position + lanceDirection * 6f);
		}
	}
	
	public override bool StartSpecialMelee(float x, float y)
	{
		myInputManager.LockInput(x, y, false);
		rigManager.SpearEnabled = false;

		StartCoroutine(LanceAttack());
		return true;
	}
	
	public void TryEnableSpear()
	{
		if (!rigManager.SpearEnabled)
			rigManager.SpearEnabled = true;
	}
	
	public override void StopSpecialMelee()
	{
		meleeManager.StopMelee();
		myInputManager.UnlockInput();
	}
	
	public void UnlockInput()
	{
		myInputManager.UnlockInput();
	}
	
	public void Intangibility(float duration)
	{
		myHealthManager.Intangibility(duration);
	}

	
	
	private IEnumerator LanceAttack()
	{
		// The reach starts at the camera bounds divider and can only shrink in the first loop.
		float distance = CameraManager.CameraBounds.divider;
		// Copied at the start so the attack keeps one direction while the coroutine yields, even
		// if the spear is enabled again and Update changes lanceDirection.
		Vector3 direction = lanceDirection;
		Vector3 myPos = mainTrans.position;

		RaycastHit2D[] hits = Physics2D.CircleCastAll(myPos, 2f, direction, distance, layerMask);
		bool isCrit = meleeManager.GetIsMeleeCrit(critChance);
		// The player type is the player index plus one, so index 0 gives PlayerType value 1.
		Damage damage = new Damage(isCrit ? meleeDamage * 2f : meleeDamage, (PlayerType)(myHealthManager.GetComponent<PlayerManager>().MyPlayer.PlayerIndex+1), DamageType.General, isCrit, Vector3.zero);
		Vector3 pos = rigManager.Position;

		meleeManager.DoMeleeEffects(5, 0.2f, string.Empty, false, false);

		//slightly unoptimised but eh, it's fine
		foreach (RaycastHit2D hit in hits)
		{
			// First pass: any hit body for which DoesTargetDie returns false caps the reach at its
			// distance along the direction. The lance therefore passes through targets the hit
			// would kill and ends at the nearest one it would not.
			Rigidbody2D hitBody = hit.rigidbody;
			if (hitBody != null && !HealthManager.DoesTargetDie(hitBody, damage))
			{
				float dist = Utility.GetDistanceFromAToBAlongAxis(pos, hit.point, direction);
				if (dist < distance)
					distance = dist;
			}
		}

		// The beam starts six units ahead, the same distance the spear is aimed at in Update, and
		// ends at the shortened reach.
		VisualManager.DoBeamVFX(rigManager.Position + direction * 6f, rigManager.Position + direction * distance, 0.4f, Curves.Instance.bounceCurve, Color.white, playerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour, 1f, 256);
		Utility.PlaySoundAt("bluefalcon_spear", myTrans.position);
		
		//then damage!
		foreach (RaycastHit2D hit in hits)
		{
			Rigidbody2D hitBody = hit.rigidbody;
			if (hitBody != null)
			{
				float dist = Utility.GetDistanceFromAToBAlongAxis(pos, hit.point, direction);
				if (dist <= distance)
				{
					// Survivors that are not indestructible get one stack of the targeting effect
					// for five seconds.
					if (!HealthManager.DoesTargetDie(hitBody, damage) && !HealthManager.IsTargetIndestructible(hitBody))
					{
						HealthManager.ApplyTemporaryEffect(hitBody, targetingEffectName, 1, targetingEffectDuration);
						Utility.PlaySoundAt("bluefalcon_spear_target", hitBody.position);
					}

					VisualManager.DoMobileVFX(0, pos + direction * dist, 2f, 1, playerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour, 0.3f, string.Empty);
					VisualManager.DoDirectionalVFX(pos + direction * dist, direction, 1f, playerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour, 0, string.Empty);
					VisualManager.DoDirectionalVFX(pos + direction * dist, direction, 0.5f, playerManager.MyPlayer.SelectedMech.mechInfo.primaryColour, 6, 3f, string.Empty);
					VisualManager.DoDirectionalVFX(pos + direction * dist, direction, 1f, playerManager.MyPlayer.SelectedMech.mechInfo.secondaryColour, 6, 2f, string.Empty);
					VisualManager.DoDirectionalVFX(pos + direction * dist, direction, 2f, playerManager.MyPlayer.SelectedMech.mechInfo.primaryColour, 6, 1f, string.Empty);	
					
					HealthManager.DealDamage(hitBody, new Damage(damage, (Vector3) hit.point));
				}
			}
			// Waits one physics step after every hit, in range or not, so impacts spread out over
			// time along the lance.
			yield return new WaitForFixedUpdate();
		}

		yield return new WaitForEndOfFrame();
	}
}
