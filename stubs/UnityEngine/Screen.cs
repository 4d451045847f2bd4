// Stand-in for Unity (UnityEngine.Screen): a fixed screen size (StandIns.Settings.ScreenWidth/Height);
// orientation and sleep settings are kept but change nothing.
namespace UnityEngine
{
    public static class Screen
    {
        static ScreenOrientation m_orientation = ScreenOrientation.LandscapeLeft;
        static int m_sleepTimeout = SleepTimeout.SystemSetting;
        static bool m_landscapeLeft, m_landscapeRight, m_portrait, m_portraitUpsideDown;

        public static int width { get { return StandIns.Settings.ScreenWidth; } }
        public static int height { get { return StandIns.Settings.ScreenHeight; } }

        /// <summary>
        /// Write-only here: Unity lets these be read back; the stored values are never returned.
        /// </summary>
        public static ScreenOrientation orientation { set { m_orientation = value; } }
        public static int sleepTimeout { set { m_sleepTimeout = value; } }
        public static bool autorotateToLandscapeLeft { set { m_landscapeLeft = value; } }
        public static bool autorotateToLandscapeRight { set { m_landscapeRight = value; } }
        public static bool autorotateToPortrait { set { m_portrait = value; } }
        public static bool autorotateToPortraitUpsideDown { set { m_portraitUpsideDown = value; } }
    }
}
