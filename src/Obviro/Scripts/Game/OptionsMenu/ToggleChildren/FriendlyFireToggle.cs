/*
 * Stores one FriendlyFireMode value on a GameObject; no other logic.
 */
using UnityEngine;

public class FriendyFireToggle : MonoBehaviour
{
	#region Fields

	public FriendlyFireMode FriendlyFireOption;

	#endregion
}
