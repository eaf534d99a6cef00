/*
 * Stores which FriendlyFireMode value this toggle object represents.
 */
using UnityEngine;

public class FriendlyFireToggle : MonoBehaviour
{
	#region Fields

	public FriendlyFireMode FriendlyFireOption;

	#endregion
}
