/*
 * Inspector-set data for a mech accessory: mount point, menu and in-game scale, mesh, material and
 * description.
 */
using UnityEngine;

public class MechAccessoryInfo : MonoBehaviour
{
	public MechAccessoryMountPoint mountPoint;

	public Vector3 uiOffset;

	public float uiScale;

	public float ingameScale = 1f;

	public Mesh mesh;

	public Material material;

	public string description;
}
