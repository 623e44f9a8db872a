/*
 * Tags a game object with one of six goo types set as a public, inspector-visible field.
 */
using UnityEngine;

public class Goo : MonoBehaviour
{
    public enum GooType { Swallowing, Acidic, Bouncy, Sticky, Slippery, Stretchy }

    [Header("General Goo Settings")]
    public GooType gooType;
}
