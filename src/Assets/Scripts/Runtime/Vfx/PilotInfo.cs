/*
 * Adds no members; everything it carries comes from EquipmentInfo.
 */
using UnityEngine;

public class PilotInfo : EquipmentInfo
{
}
