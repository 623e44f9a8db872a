/*
 * Keeps one flag per key color that lasts for a single frame. The first CheckKey or SetKey call in
 * a new frame clears every flag.
 */
using UnityEngine;

public static class QuickKeyManager {
	public enum KeyColor {Red, Blue, Green, Yellow}

	/// <summary>
	/// Four slots match the four KeyColor values, which are indexed by their cast integer.
	/// </summary>
	private static bool[] isActive = new bool[4];
	private static int lastCleared = 0;

	public static bool CheckKey (KeyColor key) {
		if (lastCleared != Time.frameCount) {
			ResetStates ();
		}
		return isActive [(int)key];
	}

	public static void SetKey (KeyColor key, bool state) {
		if (lastCleared != Time.frameCount) {
			ResetStates ();
		}
		// The flags are ORed, so SetKey(key, false) never clears a flag already set this frame.
		isActive [(int)key] = state || isActive [(int)key];
	}

	static void ResetStates () {
		for (int i = 0; i < isActive.Length; i++) {
			isActive [i] = false;
		}
		lastCleared = Time.frameCount;
	}
}
