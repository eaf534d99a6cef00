using UnityEngine;

/// <summary>
/// Requires the object to own a player animation manager, but initiates an animation,
/// and that animation will handle the effect of the special ability.
/// </summary>
public abstract class MechSpecialAbility: SpecialAbility {
	protected PlayerAnimationManager animationManager;
	
	protected override void Start () {
		base.Start();
	}

	protected override void OnDestroy () {
		base.OnDestroy();
	}

	/// <summary>
	/// This override leaves out the base per-frame logic.
	/// </summary>
	protected override void Update() {
		// Nothing.
	}
	
	/// <summary>
	/// The animation triggered here carries out the ability's effect. A PlayerAnimationManager must
	/// exist among the children by the first successful activation.
	/// </summary>
	public override bool Activate() {
		Debug.Log ("MechSpecialAbility.Activate");
		if (!base.Activate ()) {
			return false;
		}
		if (animationManager == null) {
			animationManager = GetComponentInChildren<PlayerAnimationManager>();
		} 
		animationManager.TriggerSpecialAbility ();
		return true;
	}

	public override void Deactivate() {
		base.Deactivate();
	}

	public override void CloneValues (SpecialAbility cloneFrom)
	{
		base.CloneValues (cloneFrom);
	}
}
