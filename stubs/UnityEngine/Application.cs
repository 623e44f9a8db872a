// Stand-in for UnityEngine.Application (a desktop player; platform settable; data folders from GAME_DATA_DIR).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        PS4 = 25,
        XboxOne = 27,
        Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic = 19, Indonesian, Italian, Japanese,
        Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public const RuntimePlatform DefaultPlatform = RuntimePlatform.WindowsPlayer;

        public static RuntimePlatform platform { get; set; } = DefaultPlatform;
        /// <summary>
        /// Fixed to English until set; Unity reports the operating system's language and lets no
        /// script set it.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always true here; in the Unity editor it is false outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        // GAME_DATA_DIR, else a folder under the temp dir.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static void ResetState()
        {
            platform = DefaultPlatform;
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
        }
    }
}
