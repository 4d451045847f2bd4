// Stand-in for the Facebook SDK (FB): a sign-in service that answers from a local account file and invents nothing.
//
// The account file is named by StandIns.Settings.FacebookFile (SLOTS_FACEBOOK) and read at FB.Init. None or
// missing: nobody is logged in, FB.Login fails and FB.API answers "not logged in". Its shape:
//   { "loggedIn": false,            // logged in already when the game starts
//     "loginSucceeds": true,        // what FB.Login answers (default true)
//     "userId": "1001",             // sent back by FB.Login
//     "likes": ["PAGE_ID"],         // ids of the pages the user likes      -> GET me/likes/<page id>
//     "friends": [ { "id": "2", "name": "Ann Lee", "first_name": "Ann", "last_name": "Lee",
//                    "gender": "female", "installed": true } ]            -> GET me/friends?...
//     "apprequests": [ { "id": "r1", "message": "..." } ],               -> GET me/apprequests, DELETE <id>
//     "requestPicks": [ ["2", "3"] ] }  // whom the player sends each app-request dialog to, one list per dialog
// Every answer reaches its callback on a later frame; each call and answer is written to the log.
using System.Collections.Generic;
using System.IO;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public sealed class FB
{
    private static Dictionary<string, object> account;
    private static bool loggedIn;

    private FB()
    {
    }

    public static bool IsLoggedIn
    {
        get { return loggedIn; }
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        account = null;
        string file = StandIns.Settings.FacebookFile;
        if (!string.IsNullOrEmpty(file) && File.Exists(file))
            account = Json.Deserialize(File.ReadAllText(file)) as Dictionary<string, object>;
        loggedIn = Flag("loggedIn", false);
        Debug.Log("[Facebook] Init: " + (account == null ? "no account file, not logged in" : "account " + file + (loggedIn ? ", logged in" : ", not logged in")));
        FBCallbacks.Later(delegate { if (onInitComplete != null) onInitComplete(); });
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        FBResult result;
        if (account == null)
            result = new FBResult("", "Facebook is not available (no account file)");
        else if (!Flag("loginSucceeds", true))
            result = new FBResult("", "login was not completed");
        else
        {
            loggedIn = true;
            result = new FBResult(Json.Serialize(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", Value("userId") } }), null);
        }
        Answer("Login(" + scope + ")", result, callback);
    }

    /// <summary>Answers GET me/likes/&lt;page&gt;, me/friends, me/apprequests and DELETE &lt;request id&gt; from the account file.</summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        string path = query.TrimStart('/');
        int q = path.IndexOf('?');
        if (q >= 0)
            path = path.Substring(0, q);

        FBResult result;
        if (!loggedIn)
            result = new FBResult("", "not logged in");
        else if (method == HttpMethod.GET && path.StartsWith("me/likes/"))
        {
            string page = path.Substring("me/likes/".Length);
            List<object> data = new List<object>();
            if (List("likes").Contains(page))
                data.Add(new Dictionary<string, object> { { "id", page } });
            result = Data(data);
        }
        else if (method == HttpMethod.GET && path == "me/friends")
            result = Data(List("friends"));
        else if (method == HttpMethod.GET && path == "me/apprequests")
            result = Data(List("apprequests"));
        else if (method == HttpMethod.DELETE)
        {
            List<object> requests = List("apprequests");
            int index = requests.FindIndex(r => r is Dictionary<string, object> && Equals(((Dictionary<string, object>)r).ContainsKey("id") ? ((Dictionary<string, object>)r)["id"] : null, path));
            if (index >= 0)
            {
                requests.RemoveAt(index);
                result = new FBResult("true", null);
            }
            else
                result = new FBResult("", "no app request " + path);
        }
        else
            result = new FBResult("", "the Facebook stand-in has no answer for " + method + " " + path);
        Answer("API " + method + " " + query, result, callback);
    }

    /// <summary>
    /// The app-request dialog offering the friends in to: the player sends to those of the next "requestPicks"
    /// list that are offered (each list answers one dialog); with none left they close it unsent.
    /// Answers {"request": id, "to": [ids]}, or {"cancelled": true}.
    /// </summary>
    public static void AppRequest(string message, string[] to = null, string title = "", FacebookDelegate callback = null)
    {
        FBResult result;
        List<object> picks = List("requestPicks");
        if (!loggedIn)
            result = new FBResult("", "not logged in");
        else if (picks.Count == 0)
            result = new FBResult(Json.Serialize(new Dictionary<string, object> { { "cancelled", true } }), null);
        else
        {
            List<object> sent = ((List<object>)picks[0]).FindAll(id => to == null || System.Array.IndexOf(to, id as string) >= 0);
            picks.RemoveAt(0);
            result = new FBResult(Json.Serialize(new Dictionary<string, object> { { "request", "request" + picks.Count }, { "to", sent } }), null);
        }
        Answer("AppRequest(" + title + ": " + message + ")", result, callback);
    }

    /// <summary>The link the app was last opened through (StandIns.DeepLink), else empty.</summary>
    public static void GetDeepLink(FacebookDelegate callback)
    {
        Answer("GetDeepLink", new FBResult(StandIns.DeepLink.Last ?? "", null), callback);
    }

    private static FBResult Data(List<object> data)
    {
        return new FBResult(Json.Serialize(new Dictionary<string, object> { { "data", data } }), null);
    }

    private static void Answer(string call, FBResult result, FacebookDelegate callback)
    {
        Debug.Log("[Facebook] " + call + " -> " + (string.IsNullOrEmpty(result.Error) ? result.Text : "error: " + result.Error));
        FBCallbacks.Later(delegate { if (callback != null) callback(result); });
    }

    private static object Value(string key)
    {
        object value;
        return account != null && account.TryGetValue(key, out value) ? value : null;
    }

    private static bool Flag(string key, bool fallback)
    {
        object value = Value(key);
        return value is bool ? (bool)value : (account != null && fallback);
    }

    private static List<object> List(string key)
    {
        List<object> list = Value(key) as List<object>;
        if (list == null && account != null)
            account[key] = list = new List<object>();
        return list ?? new List<object>();
    }
}
