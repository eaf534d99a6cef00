/*
 * Serializable holder for one value of a chosen kind. MyValueType records which of the boolean,
 * integer, float or GameObject fields applies, and all four fields are serialized regardless.
 */
using System;
using UnityEngine;

[Serializable]
public class ToggleValue
{
    public enum ValueType
    {
        Boolean, Integer, Float, GameObject
    }

    public ValueType MyValueType;

    public bool MyBooleanValue;

    public int MyIntegerValue;

    public float MyFloatValue;

    public GameObject MyGameObjectValue;
}
