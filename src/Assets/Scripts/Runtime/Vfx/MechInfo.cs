/*
 * Inspector-set mech data added to EquipmentInfo: class, display and ability texts, announcer
 * sound bank, mesh, materials, colours and default weapon types.
 */
using UnityEngine;

public class MechInfo : EquipmentInfo
{
	public MechClass mechClass;

	public string uiName;

	public string specialMeleeName;

	public string specialMeleeDescription;

	public string distortionTechName;

	public string distortionTechDescription;

	public string announcerSoundBank;

	public Mesh mesh;

	public Material inGameMaterial;

	public Material menuMaterial;

	public Color primaryColour;

	public Color secondaryColour;

	public Color uiColour;

	public WeaponType defaultPrimaryType;

	public WeaponType defaultSecondaryType;
}
