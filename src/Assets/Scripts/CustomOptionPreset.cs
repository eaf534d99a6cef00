/*
 * Holds one CustomizableOptions set as a component field, editable in the inspector.
 */
using UnityEngine;

public class CustomOptionPreset : MonoBehaviour
{
    public CustomizableOptions options;
}
