/*
 * Shows a pulsing colored vignette on the camera while the player's health is at or below 30% of
 * its maximum, and restores the camera's own post-processing profile otherwise. Start finds or
 * adds the PostProcessingBehaviour, keeps its profile, and builds a second profile that takes the
 * same effect models plus a low-health vignette. Update runs every frame, checks the health ratio,
 * and switches the behaviour between the two profiles.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class CameraLowHealth : MonoBehaviour {

    PostProcessingBehaviour myPostProcessing;
    PostProcessingProfile myProfile;
    PostProcessingProfile lowHealthProfile;

    VignetteModel.Settings vignetteSettings;

    public Color lowHealthColor = Color.red;
    public float maxIntensity = 0.5f;

    private float startingSmoothness = 0.5f;
    /// <summary>
    /// Moves back and forth between about -0.3 and 0.3, and sets the vignette smoothness in Update.
    /// </summary>
    private float smoothnessVariance;
    private bool smoothnessIncreasing;

    void Start () {
        myPostProcessing = GetComponent<PostProcessingBehaviour>();
        vignetteSettings = new VignetteModel.Settings ();
        lowHealthProfile = new PostProcessingProfile ();

        if (myPostProcessing) {
            myProfile = myPostProcessing.profile;
        } else {
            myProfile = new PostProcessingProfile ();
            myPostProcessing = gameObject.AddComponent<PostProcessingBehaviour> ();
        }

        SetVignette (myProfile);
    }

    void Update () {
        if (myPostProcessing && Player.player) {

            // Casting to float avoids integer division. For example, 30/100 gives 0.3, which is
            // not above 0.3, so the low-health branch runs.
            float ratio = ((float)Player.player.hurtBox.GetHealth()) / ((float)Player.player.hurtBox.GetMaxHealth());
            if (ratio > 0.3f) {
                myPostProcessing.profile = myProfile;
            } else {
                // Changes by half a unit per second and turns around once it passes ±0.3.
                // Smoothness = 0.5 + variance/2, so it sweeps from about 0.35 to 0.65.
                smoothnessVariance += smoothnessIncreasing ? Time.deltaTime / 2 : -Time.deltaTime / 2;
                if (smoothnessVariance > 0.3f) {
                    smoothnessIncreasing = false;
                }
                if (smoothnessVariance < -0.3f) {
                    smoothnessIncreasing = true;
                }
                vignetteSettings.smoothness = 0.5f + (smoothnessVariance / 2);
                vignetteSettings.intensity = 0.62f;
                // Writes the changed settings back to the profile every frame so the new
                // smoothness takes effect.
                lowHealthProfile.vignette.settings = vignetteSettings;
                myPostProcessing.profile = lowHealthProfile;
            }
        }
    }

    void SetVignette (PostProcessingProfile tempProfile) {
        vignetteSettings.color = lowHealthColor;
        vignetteSettings.center = new Vector2 (0.5f, 0.5f);
        // Starting at zero keeps the vignette invisible until Update sets 0.62.
        vignetteSettings.intensity = 0;
        vignetteSettings.smoothness = 0.35f;
        vignetteSettings.roundness = 0.33f;
        vignetteSettings.rounded = false;

        // Just copy the properties over
        if (tempProfile != null) {
            lowHealthProfile.ambientOcclusion = tempProfile.ambientOcclusion;
            lowHealthProfile.antialiasing = tempProfile.antialiasing;
            lowHealthProfile.bloom = tempProfile.bloom;
            lowHealthProfile.chromaticAberration = tempProfile.chromaticAberration;
            lowHealthProfile.colorGrading = tempProfile.colorGrading;
            lowHealthProfile.debugViews = tempProfile.debugViews;
            lowHealthProfile.depthOfField = tempProfile.depthOfField;
            lowHealthProfile.dithering = tempProfile.dithering;
            lowHealthProfile.eyeAdaptation = tempProfile.eyeAdaptation;
            lowHealthProfile.fog = tempProfile.fog;
            lowHealthProfile.grain = tempProfile.grain;
            lowHealthProfile.motionBlur = tempProfile.motionBlur;
            lowHealthProfile.screenSpaceReflection = tempProfile.screenSpaceReflection;
            lowHealthProfile.userLut = tempProfile.userLut;
            if (tempProfile.vignette.enabled) {
                lowHealthProfile.vignette.enabled = true;
                lowHealthProfile.vignette.settings = vignetteSettings;
            } else {
                lowHealthProfile.vignette.enabled = true;
                lowHealthProfile.vignette.settings = vignetteSettings;
            }
        } else {
            lowHealthProfile.vignette.enabled = true;
            lowHealthProfile.vignette.settings = vignetteSettings;
        }

        // Until Update switches profiles, for example while Player.player is null, the camera
        // shows this profile with its zero-intensity vignette.
        myPostProcessing.profile = lowHealthProfile;
    }
}
