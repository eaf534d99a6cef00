using UnityEngine;

/// <summary>
/// Base of the passive card behaviours added to a player's mech by CardUpgrade.Use.
/// </summary>
public abstract class CardUpgradeBehaviour : MonoBehaviour {
	public abstract void CopyValues(CardUpgradeBehaviour prefabBehaviour);
	public abstract void Apply(CardUpgrade card, PlayerManager player);
}
