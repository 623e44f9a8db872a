/*
 * Plays an ambient loop that fades in over fadeTime seconds while the manager is initialized and
 * enabled, and fades out and stops once enabled is cleared. It also fires one-shot cues at random
 * intervals. Init seeds each cue's countdown, and Update ticks the cues before driving the loop's
 * fade. When a loop source exists, cues play through its mixer group.
 */
using UnityEngine;
using System;

public class AmbienceManager : MonoBehaviour {
	public AudioSource loopSource;
	public bool enabled = true;
	public AudioCue[] audioCues;
	public float fadeTime = 4f;
	private bool initialized;

	private float fadeTimer;

	[Serializable]
	public class AudioCue {
		public AudioClip clip;
		[Range(0f, 1f)]
		public float pitchVariance, volumeVariance;
		public float playTimer;
		/// <summary>
		/// Seconds range, minimum in x and maximum in y, from which the next countdown is drawn
		/// after each play.
		/// </summary>
		public Vector2 frequency = Vector2.up;
		[Range(0f, 1f)]
		public float masterVolume = 1f;
	}

	private void Start() {
		if (!initialized) Init();
	}

	private void Init() {
		if (loopSource != null) {
			loopSource.volume = fadeTimer / fadeTime;
			loopSource.outputAudioMixerGroup = MixerSwap.Swap(loopSource.outputAudioMixerGroup);
		}
		for (int i = 0; i < audioCues.Length; i++) {
			audioCues[i].playTimer = UnityEngine.Random.Range(audioCues[i].frequency.x, audioCues[i].frequency.y);
		}
		initialized = true;
	}

	private void Update() {
		if (initialized && enabled) {
			for(int i = 0; i < audioCues.Length; i++) {
				UpdateAudioCue(audioCues[i]);
			}
		}
		UpdateLoopSource();
	}

	private void UpdateLoopSource() {
		if (loopSource == null) return;
		if (initialized && enabled && fadeTimer < fadeTime) {
			if (!loopSource.isPlaying) loopSource.Play();
			// Moves one frame's seconds toward fadeTime, so with fadeTime 4 the volume climbs from
			// 0 to 1 over four seconds; the fade-out below mirrors this.
			fadeTimer = Mathf.MoveTowards(fadeTimer, fadeTime, Time.deltaTime);
			loopSource.volume = fadeTimer / fadeTime;
		}

		if (!initialized || !enabled) {
			if (fadeTimer > 0f) {
				fadeTimer = Mathf.MoveTowards(fadeTimer, 0f, Time.deltaTime);
				loopSource.volume = fadeTimer / fadeTime;
				if (fadeTimer <= 0f) loopSource.Stop();
			}
		}
	}

	private void UpdateAudioCue(AudioCue cue) {
		if (cue.clip == null) return;
		cue.playTimer -= Time.deltaTime;
		if (cue.playTimer <= 0f) {
			float volume = cue.masterVolume - UnityEngine.Random.Range(0f, cue.volumeVariance);
			SoundManager.Play(cue.clip, -cue.pitchVariance, false, volume, loopSource != null ? loopSource.outputAudioMixerGroup : null);
			cue.playTimer = UnityEngine.Random.Range(cue.frequency.x, cue.frequency.y);
		}
	}
}
