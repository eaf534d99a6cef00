/*
 * Plain data holder for a weapon's mesh, texture, UI offset and scale, description and sound bank
 * name.
 */
using UnityEngine;

public class WeaponVisual : MonoBehaviour
{
	public Mesh mesh;
	public Texture texture;
	public Vector3 uiOffset;
	public float uiScale;
	public string description;
	public string soundBankName;
}
