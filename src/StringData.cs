/*
 * Attaches a single inspector-editable string to a GameObject.
 */
using UnityEngine;

public class StringData : MonoBehaviour
{
    public string data;
}
