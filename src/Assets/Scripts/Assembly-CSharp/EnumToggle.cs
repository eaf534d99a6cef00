/*
 * Stores a ToggleValue on a scene object; it has no behaviour of its own.
 */
using UnityEngine;

public class EnumToggle : MonoBehaviour
{
    public ToggleValue MyValue;
}
