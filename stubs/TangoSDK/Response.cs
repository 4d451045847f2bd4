// Stand-in for the Tango SDK (TangoSDK.Response): reads a reply message of the Session stand-in.
// A reply is JSON: { "errorCode": "SUCCESS", "errorText": "", "result": "<JSON text>" } (errorCode an ErrorCode name).
using System;
using System.Text.Json.Nodes;

namespace TangoSDK
{
    public class Response
    {
        public Response(string message)
        {
            JsonObject reply = JsonNode.Parse(message).AsObject();
            errorCode = (ErrorCode)Enum.Parse(typeof(ErrorCode), (string)reply["errorCode"]);
            errorText = (string)reply["errorText"];
            result = (string)reply["result"];
        }

        public ErrorCode errorCode { get; private set; }

        public string errorText { get; private set; }

        /// <summary>JSON text: { "Profile": [ {...} ] } for getMyProfile, { "Friends": [ ... ] } for getFriendsProfiles.</summary>
        public string result { get; private set; }
    }
}
