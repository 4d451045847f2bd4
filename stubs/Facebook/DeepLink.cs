// Host-facing part of the Facebook stand-in: the deep link the app was last opened through (host command `link URL`).
namespace StandIns
{
    public static class DeepLink
    {
        /// <summary>The link last delivered, or null; FB.GetDeepLink answers it (empty when null).</summary>
        public static string Last { get; private set; }

        /// <summary>The app was opened (or resumed) through this link.</summary>
        public static void Deliver(string url)
        {
            Last = url;
            UnityEngine.Debug.Log("[Facebook] deep link delivered: " + url);
        }
    }
}
