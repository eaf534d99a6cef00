/*
 * Inspector-set texture and description for one mech skin.
 */
using UnityEngine;

public class MechSkin : MonoBehaviour
{
	public Texture skin;

	public string description;
}
