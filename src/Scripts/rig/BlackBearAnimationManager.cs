/*
 * Player animation manager whose special melee does nothing but report success. Stopping it just
 * unlocks input, and Update runs only the base behaviour.
 */
using UnityEngine;

public class BlackBearAnimationManager : PlayerAnimationManager
{
	private PlayerMeleeManager meleeManager;
	private Rigidbody2D myBody;
	
	protected override void Awake()
	{
		base.Awake();
		myBody = myInputManager.GetComponent<CircleCollider2D>().attachedRigidbody;
		meleeManager = myBody.GetComponentInChildren<PlayerMeleeManager>();
	}

	protected override void Update()
	{
		base.Update();
	}
	
	public override bool StartSpecialMelee(float x, float y)
	{
		return true;
	}
	
	public override void StopSpecialMelee()
	{
		myInputManager.UnlockInput();
	}
}
