// Stand-in for the Tango SDK (TangoSDK.ErrorCode): the outcome carried by a reply message.
namespace TangoSDK
{
    public enum ErrorCode
    {
        SUCCESS,
        TANGO_NOT_INSTALLED,
        TANGO_CONNECT_NOT_ENABLED,
        /// <summary>The user is not signed in (sign-in refused, or a call that needs it came first).</summary>
        NOT_AUTHENTICATED
    }
}
