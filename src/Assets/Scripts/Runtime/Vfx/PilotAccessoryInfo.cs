/*
 * Inspector-set mount point, scale, sprite and description for a pilot accessory.
 */
using UnityEngine;

public class PilotAccessoryInfo : MonoBehaviour
{
	public PilotAccessoryMountPoint mountPoint;

	public float scale;

	public Sprite graphic;

	public string description;
}
