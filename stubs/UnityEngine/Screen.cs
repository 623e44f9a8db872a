// Stand-in for UnityEngine.Screen, Resolution and Display (a fixed 1920x1080 desktop with a short list of modes).
using System;

namespace UnityEngine
{
    public struct Resolution : IEquatable<Resolution>
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public bool Equals(Resolution other) { return width == other.width && height == other.height && refreshRate == other.refreshRate; }
        public override bool Equals(object obj) { return obj is Resolution r && Equals(r); }
        public override int GetHashCode() { return (width * 397 ^ height) * 397 ^ refreshRate; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static Resolution currentResolution
        {
            // This reports the current window size even when not full screen, while Unity reports
            // the desktop resolution in windowed mode.
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        /// <summary>
        /// The new size applies at once here, while Unity switches the resolution only when the
        /// current frame is finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void ResetState()
        {
            SetResolution(1920, 1080, true);
        }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemWidth { get { return 1920; } }
        public int systemHeight { get { return 1080; } }
    }
}
