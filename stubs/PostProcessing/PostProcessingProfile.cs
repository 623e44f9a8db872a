// Stand-in for UnityEngine.PostProcessing.PostProcessingProfile and its effect models (enabled flags; the vignette's settings).
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled;
    }

    /// <summary>
    /// These models keep only the enabled flag here; the package's models also hold their own
    /// settings.
    /// </summary>
    [Serializable] public class AmbientOcclusionModel : PostProcessingModel { }
    [Serializable] public class AntialiasingModel : PostProcessingModel { }
    [Serializable] public class BloomModel : PostProcessingModel { }
    [Serializable] public class BuiltinDebugViewsModel : PostProcessingModel { }
    [Serializable] public class ChromaticAberrationModel : PostProcessingModel { }
    [Serializable] public class ColorGradingModel : PostProcessingModel { }
    [Serializable] public class DepthOfFieldModel : PostProcessingModel { }
    [Serializable] public class DitheringModel : PostProcessingModel { }
    [Serializable] public class EyeAdaptationModel : PostProcessingModel { }
    [Serializable] public class FogModel : PostProcessingModel { }
    [Serializable] public class GrainModel : PostProcessingModel { }
    [Serializable] public class MotionBlurModel : PostProcessingModel { }
    [Serializable] public class ScreenSpaceReflectionModel : PostProcessingModel { }
    [Serializable] public class UserLutModel : PostProcessingModel { }

    [Serializable]
    public class VignetteModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public Color color;
            public Vector2 center;
            public float intensity;
            public float smoothness;
            public float roundness;
            public bool rounded;
        }

        /// <summary>
        /// A new model here has all-zero settings, unlike the package, which starts from its
        /// default settings; this struct also lacks the package's mode, mask and opacity.
        /// </summary>
        public Settings settings;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public BuiltinDebugViewsModel debugViews = new BuiltinDebugViewsModel();
        public FogModel fog = new FogModel();
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
        public ScreenSpaceReflectionModel screenSpaceReflection = new ScreenSpaceReflectionModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public EyeAdaptationModel eyeAdaptation = new EyeAdaptationModel();
        public BloomModel bloom = new BloomModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public UserLutModel userLut = new UserLutModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public GrainModel grain = new GrainModel();
        public VignetteModel vignette = new VignetteModel();
        public DitheringModel dithering = new DitheringModel();
    }
}
