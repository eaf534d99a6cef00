/*
 * Inspector-set description texts and a UI sprite for a piece of equipment.
 */
using UnityEngine;

public class EquipmentInfo : MonoBehaviour {
	public string description;
	public string classDescription;
	public Sprite uiGraphic;
}
