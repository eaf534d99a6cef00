/*
 * Equipment data that adds a mesh and a weapon definition for a drone.
 */
using UnityEngine;

public class DroneInfo : EquipmentInfo {
	public Mesh mesh;
	public WeaponData droneWeapon;
}
