// Stand-in for the Tango SDK (TangoSDK.Session): a sign-in/social service that answers from a local file.
//
// The file is named by StandIns.Settings.TangoFile (SLOTS_TANGO) and read at init. None or missing: Tango is not
// installed and nobody is signed in, so the game takes its guest path. Its shape (flags default to true when the
// file exists, except "authenticated"):
//   { "installed": true,            // tangoIsInstalled; false: authenticate answers TANGO_NOT_INSTALLED
//     "sdkSupport": true,           // tangoHasSdkSupport; false: authenticate answers TANGO_CONNECT_NOT_ENABLED
//     "signIn": true,               // whether authenticate succeeds (else NOT_AUTHENTICATED)
//     "authenticated": false,       // signed in already when the game starts
//     "profile": { "AccountId": "t1", "FirstName": "Ann", "LastName": "Lee", "ProfilePhotoUrl": "",
//                  "Gender": "FEMALE", "Birthday": "1990-04-01" },
//     "friends": [ { "AccountId": "t2", "FirstName": "Bo", "LastName": "Chan", "ProfilePhotoUrl": "",
//                    "AppInstalled": true, "SupportedPlatforms": ["ANDROID", "IOS"] } ] }
// Each call answers by SendMessage(callbackName, reply) to the GameObject named at init, one frame later, with a reply
// that Response reads. Calls and replies are written to the log.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace TangoSDK
{
    public class Session
    {
        private JsonObject file;
        private string receiver;
        private bool authenticated;

        internal Session()
        {
        }

        /// <summary>Reads the file and remembers the GameObject that gets the replies.</summary>
        public bool init(string appName, string linkScheme, string gameObjectName, string eventHandlerName)
        {
            file = null;
            string path = StandIns.Settings.TangoFile;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                file = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            receiver = gameObjectName;
            authenticated = Flag("authenticated", false);
            Debug.Log("[Tango] init " + appName + " (" + linkScheme + "), replies to " + gameObjectName + ": "
                + (file == null ? "no Tango file, not installed" : path + (authenticated ? ", signed in" : ", not signed in")));
            return true;
        }

        public bool tangoIsInstalled()
        {
            return Flag("installed", true);
        }

        public bool tangoHasSdkSupport()
        {
            return Flag("sdkSupport", true);
        }

        public bool isAuthenticated()
        {
            return authenticated;
        }

        public void installTango()
        {
            Debug.Log("[Tango] installTango: the store page would open");
        }

        public void authenticate(string callbackName)
        {
            if (!tangoIsInstalled())
                Reply("authenticate", callbackName, ErrorCode.TANGO_NOT_INSTALLED, "Tango is not installed", "");
            else if (!tangoHasSdkSupport())
                Reply("authenticate", callbackName, ErrorCode.TANGO_CONNECT_NOT_ENABLED, "this Tango has no SDK support", "");
            else if (!Flag("signIn", true))
                Reply("authenticate", callbackName, ErrorCode.NOT_AUTHENTICATED, "sign-in was not completed", "");
            else
            {
                authenticated = true;
                Reply("authenticate", callbackName, ErrorCode.SUCCESS, "", "");
            }
        }

        public void getMyProfile(string callbackName)
        {
            if (SignedIn("getMyProfile", callbackName))
                Reply("getMyProfile", callbackName, ErrorCode.SUCCESS, "", new JsonObject { { "Profile", new JsonArray(Copy("profile")) } }.ToJsonString());
        }

        public void getFriendsProfiles(string callbackName)
        {
            if (SignedIn("getFriendsProfiles", callbackName))
                Reply("getFriendsProfiles", callbackName, ErrorCode.SUCCESS, "", new JsonObject { { "Friends", Copy("friends") ?? new JsonArray() } }.ToJsonString());
        }

        public void sendMessageToRecipients(List<string> recipients, string title, string imageUrl, string description, Dictionary<Platform, MessagingAction> actions, string callbackName)
        {
            string links = "";
            foreach (KeyValuePair<Platform, MessagingAction> action in actions)
                links += " " + action.Key + "=" + action.Value.Url;
            Debug.Log("[Tango] message \"" + title + "\" to " + string.Join(",", recipients.ToArray()) + ":" + links);
            if (SignedIn("sendMessageToRecipients", callbackName))
                Reply("sendMessageToRecipients", callbackName, ErrorCode.SUCCESS, "", "");
        }

        private bool SignedIn(string call, string callbackName)
        {
            if (!authenticated)
                Reply(call, callbackName, ErrorCode.NOT_AUTHENTICATED, "not signed in", "");
            return authenticated;
        }

        private bool Flag(string key, bool fallback)
        {
            if (file == null)
                return false;
            JsonNode value = file[key];
            return value == null ? fallback : (bool)value;
        }

        private JsonNode Copy(string key)
        {
            return file == null || file[key] == null ? null : file[key].DeepClone();
        }

        /// <summary>Sends the reply to the receiver's callback one frame later (from a coroutine on the receiver).</summary>
        private void Reply(string call, string callbackName, ErrorCode code, string errorText, string result)
        {
            string message = new JsonObject { { "errorCode", code.ToString() }, { "errorText", errorText }, { "result", result } }.ToJsonString();
            Debug.Log("[Tango] " + call + " -> " + receiver + "." + callbackName + " " + message);
            foreach (Object found in Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                MonoBehaviour behaviour = (MonoBehaviour)found;
                if (behaviour.gameObject.name == receiver)
                {
                    behaviour.StartCoroutine(Deliver(behaviour.gameObject, callbackName, message));
                    return;
                }
            }
            Debug.Log("[Tango] no active GameObject named " + receiver + ": reply dropped");
        }

        private static IEnumerator Deliver(GameObject target, string callbackName, string message)
        {
            yield return null;
            target.SendMessage(callbackName, message, SendMessageOptions.RequireReceiver);
        }
    }
}
