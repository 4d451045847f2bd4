// Stand-in for the Tango SDK (TangoSDK.Platform): the platforms a message action is given for.
namespace TangoSDK
{
    public enum Platform
    {
        IOS,
        ANDROID,
        WP8
    }
}
