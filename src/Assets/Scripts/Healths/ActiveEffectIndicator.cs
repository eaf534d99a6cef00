using UnityEngine;

/// <summary>
/// The mark shown on a body while an effect (Blue Falcon's targeting) is on it. It rides along with the body.
/// </summary>
public class ActiveEffectIndicator : MonoBehaviour
{
	private Renderer myRend;

	public void Setup(HealthManager healthManager) {
		myRend = GetComponentInChildren<Renderer>();
		transform.parent = healthManager.transform;
		transform.localPosition = Vector3.zero;
		Disable();
	}

	public void Enable(Color colour) {
		myRend.material.SetColor("_TintColor", colour);
		myRend.enabled = true;
	}

	public void Disable() {
		myRend.enabled = false;
	}
}
