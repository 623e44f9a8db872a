/*
 * Tags an object with a key color and holds no behavior of its own.
 */
using UnityEngine;

public class QuickKey : MonoBehaviour {
	public QuickKeyManager.KeyColor keyColor;
}
