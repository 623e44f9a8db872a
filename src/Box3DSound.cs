/*
 * Sets an AudioSource's volume from the per-axis distance to the player or the camera. Volume is
 * full inside an inner box and silent beyond an outer box.
 */
using UnityEngine;

public class Box3DSound : MonoBehaviour {
	public AudioSource source;
	public Vector2 innerBounds = Vector2.zero, outerBounds = Vector2.one;
	public bool watchesPlayer = true;
	public bool showBounds;
	private int updateFrequency = 4;
	private float initVol = 1f;

	private void Start() {
		if (source == null) source = GetComponent<AudioSource>();
		initVol = source.volume;
		source.outputAudioMixerGroup = MixerSwap.Swap(source.outputAudioMixerGroup);
		CheckVol();
	}

	private void Update() {
		if (Time.frameCount % updateFrequency == 0) {
			// Checks every fourth frame, and only while the outer box is on screen or the sound is
			// still audible, so the sound can fade to zero after leaving view.
			if (Tools.OnCamera((Vector2)transform.position, outerBounds.magnitude) || source.volume > 0f) {
				CheckVol();
			}
		}
	}

	private void CheckVol() {
		Vector2 distance = ((Vector2)transform.position) - ((Vector2)(watchesPlayer ? Player.player.transform.position : Camera.main.transform.position));
		Vector2 volPercentage = Vector2.zero;
		// With inner (2,1), outer (6,3) and distance (4,0.5), x gives 0.5 and y clamps to 1, so
		// the volume is half of initVol.
		volPercentage.x = Mathf.InverseLerp(outerBounds.x, innerBounds.x, Mathf.Abs(distance.x));
		volPercentage.y = Mathf.InverseLerp(outerBounds.y, innerBounds.y, Mathf.Abs(distance.y));
		source.volume = volPercentage.x * volPercentage.y * initVol;
	}
	
	private void OnDrawGizmosSelected() {
		if (showBounds) {
			Vector2 pos = transform.position;
			Tools.DrawBounds(pos, innerBounds * 2f, Color.green);
			Tools.DrawBounds(pos, outerBounds * 2f, Color.red);
			Debug.DrawLine(pos + innerBounds, pos + outerBounds, Color.yellow);
			Debug.DrawLine(pos - innerBounds, pos - outerBounds, Color.yellow);
		}
	}
}
