// Settings of the stand-ins: the folders and files they read and write. Each starts from an
// environment variable (named beside it) and the host or a test may set it before the game starts.
using System;

namespace StandIns
{
    public static class Settings
    {
        /// <summary>What Resources.Load reads (SLOTS_RESOURCES).</summary>
        public static string ResourcesFolder = Env("SLOTS_RESOURCES", "002_Engine/Resources");

        /// <summary>The folder that serves http(s) addresses: host + path under it (SLOTS_CONTENT). None: no network.</summary>
        public static string ContentFolder = Env("SLOTS_CONTENT", null);

        /// <summary>Application.persistentDataPath, where the saves go (SLOTS_SAVE).</summary>
        public static string SaveFolder = Env("SLOTS_SAVE", "save");

        /// <summary>The Facebook account file, read at FB.Init (SLOTS_FACEBOOK; shape in stubs/Facebook/FB.cs). None: not logged in.</summary>
        public static string FacebookFile = Env("SLOTS_FACEBOOK", null);

        /// <summary>The Tango account file, read at Session.init (SLOTS_TANGO; shape in stubs/TangoSDK/Session.cs). None: not installed.</summary>
        public static string TangoFile = Env("SLOTS_TANGO", null);

        /// <summary>The ad networks' answers: a JSON file, see stubs/Ads/AdNetworks.cs (SLOTS_ADS). None: no ads, no video, no points.</summary>
        public static string AdsFile = Env("SLOTS_ADS", null);

        /// <summary>Screen.width and Screen.height in pixels (SLOTS_SCREEN_WIDTH, SLOTS_SCREEN_HEIGHT).</summary>
        public static int ScreenWidth = int.Parse(Env("SLOTS_SCREEN_WIDTH", "1024"));
        public static int ScreenHeight = int.Parse(Env("SLOTS_SCREEN_HEIGHT", "768"));

        /// <summary>The game time one frame of the player loop advances, in seconds (SLOTS_FRAME_STEP).</summary>
        public static float FrameStep = Env("SLOTS_FRAME_STEP", null) == null ? 1f / 30 : float.Parse(Env("SLOTS_FRAME_STEP", null), System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>SystemInfo.deviceUniqueIdentifier (SLOTS_DEVICE_ID).</summary>
        public static string DeviceId = Env("SLOTS_DEVICE_ID", "standin-device-0001");

        /// <summary>The length in seconds of a blank AudioClip that Resources.Load makes for a missing sound (SLOTS_CLIP_LENGTH).</summary>
        public static float PlaceholderClipLength = float.Parse(Env("SLOTS_CLIP_LENGTH", "1"), System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>The seed of UnityEngine.Random (SLOTS_SEED; default: from the clock).</summary>
        public static int RandomSeed = int.Parse(Env("SLOTS_SEED", Environment.TickCount.ToString()));

        public static string Env(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
