/*
 * Attribute holding the settings for conditionally hiding a field based on another field's enum
 * value. The settings are a source field name, one or two integer enum values, and a hide flag.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
public class ConditionalEnumHideAttribute : PropertyAttribute {

    public string ConditionalSourceField = "";
    public int EnumValue1;
    public int EnumValue2;
    public bool HideInInspector = false;
    public bool Inverse = false;


    public ConditionalEnumHideAttribute( string conditionalSourceField, int enumValue1, bool hideInInspector = true)
    {
        this.ConditionalSourceField = conditionalSourceField;
        this.EnumValue1 = enumValue1;
        // With one value, that value goes into both slots, so a single value acts as a pair of
        // equal values.
        this.EnumValue2 = enumValue1;
        this.HideInInspector = hideInInspector;
    }

    public ConditionalEnumHideAttribute(string conditionalSourceField, int enumValue1, int enumValue2, bool hideInInspector = true)
    {
        this.ConditionalSourceField = conditionalSourceField;
        this.EnumValue1 = enumValue1;
        this.EnumValue2 = enumValue2;
        this.HideInInspector = hideInInspector;
    }

}
