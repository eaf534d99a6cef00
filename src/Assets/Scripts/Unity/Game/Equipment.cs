/*
 * Gives equipment types an empty abstract, serializable component base to derive from.
 */
using UnityEngine;

[System.Serializable]
public abstract class Equipment : MonoBehaviour
{

}
