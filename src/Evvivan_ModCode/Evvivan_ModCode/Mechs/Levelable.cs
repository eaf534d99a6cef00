/*
 * Empty serializable class that declares no fields, properties or methods.
 */
using UnityEngine;

[System.Serializable]
public class Levelable
{
    
}
