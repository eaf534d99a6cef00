/*
 * Shows one digit of a floating damage number. The manager gives each child a digit mesh, a colour
 * and a horizontal offset through Enable, and hides it again through Disable.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(Renderer))]
public class DamageNumber : MonoBehaviour {
	public enum Type { Default, Healing, ShieldDamage, Normal = Default, Shield = ShieldDamage }
	private Transform myTrans;
	private Renderer myRend;
	private MeshFilter myMeshFilter;
	private void Awake() {
		myTrans = transform;
		myRend = GetComponent<Renderer>();
		myMeshFilter = GetComponent<MeshFilter>();
	}
	public void Enable(Mesh mesh, float offset, Color colour) {
		myTrans.localPosition = new Vector3(offset, 0f, 0f);
		Utility.SetMesh(ref myMeshFilter, mesh, colour);
		myRend.enabled = true;
	}
	/// <summary>
	/// The null check covers a call made before Awake has run, which Unity skips for objects never
	/// activated, by fetching the components here instead.
	/// </summary>
	public void Disable() {
		if (myTrans == null) {
			myTrans = transform;
			myRend = GetComponent<Renderer>();
			myMeshFilter = GetComponent<MeshFilter>();
		}
		myTrans.localPosition = Vector3.zero;
		myRend.enabled = false;
	}
}
