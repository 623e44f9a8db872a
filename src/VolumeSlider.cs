/*
 * A volume slider that maps its position to a decibel step on an audio mixer parameter. It saves
 * the inverted position each time its value is set or stepped, and its handle mirrors the current
 * level and selection state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class VolumeSlider : ExtendedSlider {

    MenuObjectOptions optionsScreen;
    VolumeSliderHandle volHandle;
    string mixGroup;
    public int[] dBSteps = new int[10];

    public override void Initialize() {
		volHandle = handle.GetComponentInChildren<VolumeSliderHandle>(true);
		if (volHandle != null) {
			volHandle.Initialize();
		}
		// In MenuMain the mixer comes from the main-menu options screen; elsewhere it comes from
		// the in-game one.
		optionsScreen = GameManager.instance.GetActiveSceneName() == "MenuMain" ? MenuObject.optionsScreen : MenuObject.inGameOptionsScreen;
		initialized = true;
		base.Initialize();
	}

    void UpdateAndSaveVolume() {
        if (!initialized) {
            Initialize();
        }
        // Lerp clamps the fraction, then rounding picks a dBSteps index: with a range of 0 to 9
        // and 0.7, 6.3 rounds to step 6. dBSteps needs an entry for every whole number in the
        // range.
        optionsScreen.GetAudioMixer().SetFloat(mixGroup, dBSteps[Mathf.RoundToInt(Mathf.Lerp(minMaxSliderValues.x, 
            minMaxSliderValues.y, currentAmountInPerc))]);
        SaveManager.Set("Settings" + mixGroup, minMaxSliderValues.y - (currentAmountInPerc * minMaxSliderValues.y));
    }

    public override void IncreaseDecreaseSlider(bool increase) {
        base.IncreaseDecreaseSlider(increase);
        UpdateAndSaveVolume();
    }

    public override void UpdateHandlePosition() {
        base.UpdateHandlePosition();
        if (volHandle != null) {
            volHandle.UpdateVisual((int)Mathf.Lerp(minMaxSliderValues.x, minMaxSliderValues.y, currentAmountInPerc));
        }
    }

    public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData) {
        base.OnSelect(eventData);
        if (volHandle != null) {
            volHandle.UpdateColors(true);
        }
    }

    public override void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData) {
        base.OnDeselect(eventData);
        if (volHandle != null) {
            volHandle.UpdateColors(false);
        }
    }

    public void SetMixGroup(string newGroup) {
        mixGroup = newGroup;
    }

    public override void SetSliderValue(float inValue) {
        base.SetSliderValue(inValue);
        UpdateAndSaveVolume();
    }
}
