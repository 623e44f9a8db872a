/*
 * Holds a screen resolution, a window-mode flag and an update-on-close flag.
 */
using UnityEngine;

public class WindowSettings {
	public Resolution screenRes;
	public bool windowMode;

	public bool updateOnClose;
}
