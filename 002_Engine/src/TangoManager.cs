/*
 * Wraps the Tango SDK session. Awake initialises it and hooks the auth dialog, and either a
 * successful Auth or the guest choice raises OnAuthComplete. The profile and friend callbacks copy
 * SDK JSON into UserManager's user data. The invite and gift flows filter that friend list, open
 * the friend picker, message the chosen IDs, record per-friend send times and log stats. The send
 * callbacks then log success or failure from MFSSendInfo, which the flow fills and the callback
 * resets. SDK results arrive through methods named by string in each session call, so those names
 * must match the methods here.
 */
using System;
using System.Collections.Generic;
using Engine;
using SimpleJSON;
using TangoSDK;
using UnityEngine;

public class TangoManager : MonoBehaviour
{
    public event Action OnAuthComplete;

    public MFSDialog MFSDialog;
    public TangoAuthDialog TangoAuthDialog;
    public GiftDialog GiftDialog;

    /// <summary>
    /// The Instance getter caches this and falls back to a scene search while it is empty. It stays
    /// null if the scene has no TangoManager.
    /// </summary>
    private static TangoManager instance;

    public static TangoManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(TangoManager)) as TangoManager;
            }

            return instance;
        }
    }

    public bool IsNewInstall = false;

    /// <summary>
    /// GetMyProfile and GetFriends set these flags. Whichever callback arrives second triggers
    /// SendUserStat, and UserStatSent limits that to one send.
    /// </summary>
    private bool GotProfileData = false;
    private bool GotFriendData = false;
    private bool UserStatSent = false;

    /// <summary>
    /// Stays false if session.init fails, which makes ShouldDisplayAuth return false.
    /// </summary>
    private bool SessionInitialized = false;
    private Session session;

    /// <summary>
    /// Stats payload shared between the send delegate in InvokeInvite or InvokeGift and the
    /// matching inviteSent or messageSent callback, which logs it and replaces it with an empty
    /// dictionary.
    /// </summary>
    Dictionary<string, object> MFSSendInfo = new Dictionary<string, object>();

    public bool ShouldDisplayAuth()
    {
        // Because of short-circuit order, the install, SDK-support and auth checks only run after
        // init has succeeded. The prompt is wanted only when Tango is present and supported but
        // the user is not yet signed in.
        if(SessionInitialized && session.tangoIsInstalled() && session.tangoHasSdkSupport() && !session.isAuthenticated()) {
            return true;
        }
        return false;
    }

    #region Auth
    public void Auth()
    {
        Debug.Log("AUTH TANGO");
        // The string names the method that receives the result, AuthenticateCallback below.
        session.authenticate("AuthenticateCallback");
        StatsManager.Instance.TangoQuickEvent("tangoAuthenticationAttempt");
    }

    private void AuthenticateCallback(string message)
    {
        Response response = new Response(message);
        if (response.errorCode == ErrorCode.SUCCESS)
        {
            // On success, the profile is requested before listeners hear OnAuthComplete. The
            // profile itself arrives later, in GetMyProfile.
            UpdateMyData();
            if(OnAuthComplete != null) {
                OnAuthComplete();
            }
            StatsManager.Instance.TangoQuickEvent("tangoAuthenticationSuccessful");
        }
        else
        {
            StatsManager.Instance.TangoLogEvent("tangoAuthenticationFailure", new Dictionary<string, object>() { {"errorCode", response.errorCode.ToString()} } );
            // These two codes send the user to install Tango. Any other error shows the SDK error
            // text and passes a callback that reopens the auth dialog.
            if (response.errorCode == ErrorCode.TANGO_NOT_INSTALLED || response.errorCode == ErrorCode.TANGO_CONNECT_NOT_ENABLED)
            {
                SessionFactory.getSession().installTango();
            }
            else
            {
                GiftDialog.OpenWithSDKError(response.errorText, delegate{
                    TangoAuthDialog.Show();
                });
            }
        }
    }
    #endregion
    public bool IsAuthenticated()
    {
        return session.isAuthenticated();
    }

    /// <summary>
    /// Asks the session for the friend list, and the result arrives in GetFriends.
    /// </summary>
    public void UpdateFriendData()
    {
        session.getFriendsProfiles("GetFriends");
    }

    public void UpdateMyData()
    {
        session.getMyProfile("GetMyProfile");
    }

    /// <summary>
    /// Fills the user's TangoProfile from the first entry of the Profile array, creating the
    /// profile object if needed. It also derives age and gender for stats.
    /// </summary>
    public void GetMyProfile(string message)
    {
        Debug.Log(message);
        Response response = new Response(message);

        if (response.errorCode == ErrorCode.SUCCESS)
        {
            //this message will be returned within a little json
            //inside a json
            JSONNode my_data = JSON.Parse(response.result);

            if(UserManager.Instance.User.TangoProfile == null) {
                UserManager.Instance.User.TangoProfile = new TangoProfile();
            }

            UserManager.Instance.User.TangoProfile.ID = my_data["Profile"][0]["AccountId"];
            UserManager.Instance.User.TangoProfile.FirstName = my_data["Profile"][0]["FirstName"];
            UserManager.Instance.User.TangoProfile.LastName = my_data["Profile"][0]["LastName"];
            UserManager.Instance.User.TangoProfile.ProfileImage = my_data["Profile"][0]["ProfilePhotoUrl"];
            // Falling back to an empty string keeps the Contains checks below from running on
            // null.
            UserManager.Instance.User.TangoProfile.Gender = (string)my_data["Profile"][0]["Gender"] ?? "";
            UserManager.Instance.User.TangoProfile.Birthday = my_data["Profile"][0]["Birthday"];
            int gender = -1;
            // FEMALE is tested first because it also contains MALE. Any other value leaves gender
            // at -1, and SetGender is skipped.
            if(UserManager.Instance.User.TangoProfile.Gender.Contains("FEMALE")) {
                gender = 1;
            } else if(UserManager.Instance.User.TangoProfile.Gender.Contains("MALE")) {
                gender = 0;
            }
            // Age is whole 365-day years rounded by Convert.ToInt32. For example, 7500 days / 365
            // ≈ 20.55, which gives 21.
            int age = Convert.ToInt32((System.DateTime.UtcNow - Convert.ToDateTime(UserManager.Instance.User.TangoProfile.Birthday)).TotalDays / 365.0);
            StatsManager.Instance.SetAge(age);
            if(gender >= 0) { 
                StatsManager.Instance.SetGender(gender);
            }

            GotProfileData = true;

            if(GotProfileData && GotFriendData) {
                SendUserStat();
            }
        }
    }

    /// <summary>
    /// Merges each entry of the Friends array into UserManager's TangoFriends, keyed by AccountId.
    /// Existing entries are updated in place and keep their send history, and new ones are added.
    /// Entries missing from this response are left untouched.
    /// </summary>
    public void GetFriends(string message)
    {
        Response response = new Response(message);

        if (response.errorCode == ErrorCode.SUCCESS)
        {
            //this message will be returned within a little json
            //inside a json
            JSONNode friend_results = JSON.Parse(response.result);

            for (int i = 0; i < friend_results["Friends"].Count; i++)
            {
                string friend_tango_id = friend_results["Friends"][i]["AccountId"];

                List<TangoPlatforms> platforms = new List<TangoPlatforms>();
                // Each platform string is matched by substring, and values containing neither IOS
                // nor ANDROID are dropped.
                for(int j = 0; j < friend_results["Friends"][i]["SupportedPlatforms"].Count; j++)
                {
                    if(friend_results["Friends"][i]["SupportedPlatforms"][j].ToString().Contains("IOS"))
                    {
                        platforms.Add(TangoPlatforms.iOS);
                    }
                    else if(friend_results["Friends"][i]["SupportedPlatforms"][j].ToString().Contains("ANDROID"))
                    {
                        platforms.Add(TangoPlatforms.Android);
                    }
                }

                Debug.Log("Friend: " + friend_results["Friends"][i]["FirstName"].ToString() + " - "+ friend_results["Friends"][i]["AppInstalled"].AsBool);

                if(UserManager.Instance.User.TangoFriends.ContainsKey(friend_tango_id)) {
                    UserManager.Instance.User.TangoFriends[friend_tango_id].HasInstalled = friend_results["Friends"][i]["AppInstalled"].AsBool;
                    UserManager.Instance.User.TangoFriends[friend_tango_id].FirstName = friend_results["Friends"][i]["FirstName"];
                    UserManager.Instance.User.TangoFriends[friend_tango_id].LastName = friend_results["Friends"][i]["LastName"];
                    UserManager.Instance.User.TangoFriends[friend_tango_id].ProfileImage = friend_results["Friends"][i]["ProfilePhotoUrl"];
                    UserManager.Instance.User.TangoFriends[friend_tango_id].IsFriend = true;
                    UserManager.Instance.User.TangoFriends[friend_tango_id].Platforms = platforms;
                } else {
                    UserManager.Instance.User.TangoFriends.Add(friend_tango_id, new TangoFriend() {
                        HasInstalled = friend_results["Friends"][i]["AppInstalled"].AsBool,
                        FirstName = friend_results["Friends"][i]["FirstName"],
                        LastName = friend_results["Friends"][i]["LastName"],
                        ProfileImage = friend_results["Friends"][i]["ProfilePhotoUrl"],
                        Platforms = platforms,
                        ID = friend_tango_id,
                        IsFriend = true
                    });    
                }
                
            }

            GotFriendData = true;

            if(GotProfileData && GotFriendData) {
                SendUserStat();
            }
        }
    }

    /// <summary>
    /// Awake runs before any Start, so the session exists and the auth dialog's events are hooked
    /// before other components use this manager. init receives this GameObject's name and
    /// SdkEventHandler for SDK events.
    /// </summary>
    void Awake() {
        SessionInitialized = false;
        session = SessionFactory.getSession();

        if (!session.init(PlatformConstants.TANGO_NAME, PlatformConstants.LINK_SCHEME, gameObject.name, "SdkEventHandler"))
        {
            SessionInitialized = false;
        }
        else
        {
            SessionInitialized = true;   
        }

        TangoAuthDialog.OnGuest += TangoAuthDialog_OnGuest;
        TangoAuthDialog.OnLogin += TangoAuthDialog_OnLogin;
    }

    void TangoAuthDialog_OnLogin ()
    {
        Auth();
        StatsManager.Instance.TangoQuickEvent("tangoClickLogin");
    }

    /// <summary>
    /// Guest mode counts as finishing auth, so listeners get the same OnAuthComplete as after a
    /// successful login.
    /// </summary>
    void TangoAuthDialog_OnGuest ()
    {
        if(OnAuthComplete != null) {
            OnAuthComplete();
        }
        StatsManager.Instance.TangoQuickEvent("tangoClickGuestMode");
    }

    #region Invites and Gifts
    /// <summary>
    /// Returns true when it has started authentication, and false when no auth prompt is needed.
    /// </summary>
    public bool CheckAuth() {
        if(ShouldDisplayAuth()) {
            //do auth
            Auth();
            return true;
        }
        return false;
    }

    public void InvokeInvite()
    {
        // Needs both a loaded profile and a signed-in session; otherwise the picker never opens.
        if(UserManager.Instance.User.TangoProfile == null || !session.isAuthenticated()) {
            return;
        }

        List<TangoFriend> CanSendInvite = new List<TangoFriend>();
        foreach(TangoFriend friend in UserManager.Instance.User.TangoFriends.Values) {
            // When the TangoAndroidOnly experiment is 1, friends without Android in Platforms are
            // left out.
            if(UserManager.Instance.GetExperiment("TangoAndroidOnly") == 1 && !friend.Platforms.Contains(TangoPlatforms.Android)) {
                continue;
            }
            if(friend.IsFriend && CanSendInviteTo(friend)) {
                CanSendInvite.Add(friend);
            }
        }
        // The delegate runs with the friends chosen in the picker. It sends one message to all of
        // them, stamps each with an Invite send time, and fills MFSSendInfo for inviteSent.
        MFSDialog.PopulateAndOpen(CanSendInvite, delegate(List<TangoFriend> friends) {
            List<string> ListOfIDs = new List<string>();
            foreach(TangoFriend friend in friends) {
                ListOfIDs.Add(friend.ID);
            }
            session.sendMessageToRecipients(
                ListOfIDs,
                "Come play King's Fortune!",
                "http://assets.example/KingsFortune/msg_banner_460x106.jpg",
                "Check out this great new game with me!",
                new Dictionary<Platform, MessagingAction>
                {
                    {Platform.IOS, new MessagingAction("Play Now!", PlatformConstants.LINK_SCHEME + "://invite", "text/html")},
                    {Platform.ANDROID, new MessagingAction("Play Now!", PlatformConstants.LINK_SCHEME + "://invite", "text/html")},
                    {Platform.WP8, new MessagingAction("Play Now!", PlatformConstants.LINK_SCHEME + "://invite", "text/html")}
                }, 
                "inviteSent");

            // Example: inviting 5 friends, 1 of whom has installed, logs 5 messages, 1 app user
            // and 4 non-app users.
            int appCount = 0;
            foreach (TangoFriend friend in friends) {
                SentTo(friend, "Invite");
                if(friend.HasInstalled) {
                    appCount++;
                }
            }

            MFSSendInfo = new Dictionary<string, object>() {
                { "messageQuantity", friends.Count.ToString() },
                { "appUserQuantity", appCount.ToString() },
                { "nonAppUserQuantity", (friends.Count - appCount).ToString() },
                { "playerLevel",  UserManager.Instance.User.Level.LevelNum.ToString()}
            };

            StatsManager.Instance.TangoLogEvent("tangoInviteMFSSendAttempt", MFSSendInfo);
            // Credits the Invites_Sent quest resource with the number of friends chosen.
            UserManager.Instance.SetQuestResource("Invites_Sent", friends.Count, true);
        },
        "Play with friends to increase your Daily Bonus!", false);

        
    }

    /// <summary>
    /// Follows the same flow as InvokeInvite, but a candidate only needs to be a friend outside the
    /// 22-hour cooldown for this giftName, installed or not. The message carries a gift link.
    /// </summary>
    public void InvokeGift (string giftName)
    {
        if(UserManager.Instance.User.TangoProfile == null || !session.isAuthenticated()) {
            return;
        }

        List<TangoFriend> CanSendGift = new List<TangoFriend>();
        foreach(TangoFriend friend in UserManager.Instance.User.TangoFriends.Values) {
            if(UserManager.Instance.GetExperiment("TangoAndroidOnly") == 1 && !friend.Platforms.Contains(TangoPlatforms.Android)) {
                continue;
            }
            if(CanSendGiftTo(friend, giftName)) {
                CanSendGift.Add(friend);
            }
        }
        MFSDialog.PopulateAndOpen(CanSendGift, delegate(List<TangoFriend> friends) {
            List<string> ListOfIDs = new List<string>();
            foreach(TangoFriend friend in friends) {
                ListOfIDs.Add(friend.ID);
            }

            // The link holds the sender ID, the send time as a UTC file time and the gift name.
            // VerifyGift later reads the time back with FromFileTimeUtc.
            string giftLink = PlatformConstants.LINK_SCHEME + "://gift/" + UserManager.Instance.User.TangoProfile.ID + "/" + System.DateTime.UtcNow.ToFileTimeUtc() + "/" + giftName;
            session.sendMessageToRecipients(
                ListOfIDs,
                "You have a new gift!",
                "http://assets.example/KingsFortune/msg_banner_460x106.jpg",
                "I just sent you some Credits to play King's Fortune!", 
                new Dictionary<Platform, MessagingAction>
                {
                    {Platform.IOS, new MessagingAction("Tap to Redeem Gift", giftLink, "text/html")},
                    {Platform.ANDROID, new MessagingAction("Tap to Redeem Gift", giftLink, "text/html")},
                    {Platform.WP8, new MessagingAction("Tap to Redeem Gift", giftLink, "text/html")}
                },
                "messageSent");

            int appCount = 0;
            foreach (TangoFriend friend in friends) {
                SentTo(friend, giftName);
                if(friend.HasInstalled) {
                    appCount++;
                }
            }

            MFSSendInfo = new Dictionary<string, object>() {
                { "messageQuantity", friends.Count.ToString() },
                { "appUserQuantity", appCount.ToString() },
                { "nonAppUserQuantity", (friends.Count - appCount).ToString() },
                { "playerLevel",  UserManager.Instance.User.Level.LevelNum.ToString()}
            };

            StatsManager.Instance.TangoLogEvent("tangoGiftMFSSendAttempt", MFSSendInfo);
        },
        "Send gifts to your friends!", true);
    }

    /// <summary>
    /// Sends a gift message with gift name TangoGift to one fixed recipient, without recording send
    /// history or logging stats.
    /// </summary>
    public void SendTestGift()
    {
        string giftLink = PlatformConstants.LINK_SCHEME + "://gift/" + UserManager.Instance.User.TangoProfile.ID + "/" + System.DateTime.UtcNow.ToFileTimeUtc() + "/TangoGift";
        session.sendMessageToRecipients(
            new List<string>() { "TEST_RECIPIENT_ACCOUNT_ID" },
            "Test gift!",
            "http://assets.example/KingsFortune/msg_banner_460x106.jpg",
            "Test King's Fortune!",
            new Dictionary<Platform, MessagingAction>
            {
                    {Platform.IOS, new MessagingAction("Tap to Redeem Gift", giftLink, "text/html")},
                    {Platform.ANDROID, new MessagingAction("Tap to Redeem Gift", giftLink, "text/html")},
                    {Platform.WP8, new MessagingAction("Tap to Redeem Gift", giftLink, "text/html")}
            },
            "messageSent");
    }

    /// <summary>
    /// Applies a cooldown per friend and per gift. A gift sent 21 hours ago blocks another of the
    /// same name, while one sent 22 or more hours ago does not. A name never sent is always
    /// allowed.
    /// </summary>
    private bool CanSendGiftTo(TangoFriend friend, string giftName) {
        if(!friend.IsFriend) {
            return false;
        } 
        if(friend.SendHistory.ContainsKey(giftName)) {
            if((System.DateTime.UtcNow - friend.SendHistory[giftName]).TotalHours < 22) { //one gift every 22 hours
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Invites go only to friends who have not installed the app, with the same 22-hour cooldown
    /// under the key Invite that SentTo records.
    /// </summary>
    private bool CanSendInviteTo(TangoFriend friend) {
        return (!friend.HasInstalled && CanSendGiftTo(friend, "Invite"));
    }

    private void SentTo (TangoFriend friend, string giftName) {
        // Overwrites any earlier time for this friend and gift name, which restarts the 22-hour
        // cooldown.
        friend.SendHistory[giftName] = System.DateTime.UtcNow;
    }

    /// <summary>
    /// InvokeGift and SendTestGift name this callback. It logs the payload from the last gift send,
    /// adding errorCode on failure, then resets the payload for the next send.
    /// </summary>
    public void messageSent(string message)
    {
        Response response = new Response(message);
        if (response.errorCode == ErrorCode.SUCCESS)
        {
            //send tracking events here for success
            StatsManager.Instance.TangoLogEvent("tangoGiftMFSSendSuccess", MFSSendInfo);
        }
        else
        {
            MFSSendInfo.Add("errorCode", response.errorCode.ToString());
            StatsManager.Instance.TangoLogEvent("tangoGiftMFSSendFailure", MFSSendInfo);
        }
        MFSSendInfo = new Dictionary<string, object>();
    }
    /// <summary>
    /// Invite counterpart of messageSent, using the invite event names.
    /// </summary>
    public void inviteSent(string message)
    {
        Response response = new Response(message);
        if (response.errorCode == ErrorCode.SUCCESS)
        {
            //send tracking events here for success
            StatsManager.Instance.TangoLogEvent("tangoInviteMFSSendSuccess", MFSSendInfo);
        }
        else
        {
            MFSSendInfo.Add("errorCode", response.errorCode.ToString());
            StatsManager.Instance.TangoLogEvent("tangoInviteMFSSendFailure", MFSSendInfo);
        }
        MFSSendInfo = new Dictionary<string, object>();
    }

    

    /// <summary>
    /// An unknown sender ID is first added as a non-friend entry named "a friend", so the sender is
    /// always found and its IsGiftValid result decides success. The date argument is the file-time
    /// string from the gift link.
    /// </summary>
    public bool VerifyGift (string friendID, string date, string giftName, out TangoFriend friend, out TangoGiftStatus FailType) {
        friend = null;
        if(!UserManager.Instance.User.TangoFriends.ContainsKey(friendID)) {
            UserManager.Instance.User.TangoFriends.Add(friendID, new TangoFriend() { IsFriend = false, ID = friendID, FirstName = "a friend" });
        }

        if(UserManager.Instance.User.TangoFriends.ContainsKey(friendID)) {
            friend = UserManager.Instance.User.TangoFriends[friendID];
            if(friend.IsGiftValid(giftName, System.DateTime.FromFileTimeUtc(Convert.ToInt64(date)), System.DateTime.UtcNow, 2, out FailType)) {
                return true;
            }
        } else {
            FailType = TangoGiftStatus.NotFriend;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Only logs the event code and content of events delivered by the SDK.
    /// </summary>
    private void SdkEventHandler(string message)
    {
        Event sdk_event = new Event(message);
        Debug.Log(" eventCode : " + sdk_event.getEventCode());
        Debug.Log(" content : " + sdk_event.getContent());
    }

    /// <summary>
    /// Adds 100 for each installed entry in TangoFriends and stops after the fifth, so the result
    /// runs from 0 to 500. It is 0 when not authenticated. Installed entries count whether or not
    /// IsFriend is set.
    /// </summary>
    public double GetFriendBonus() {
        double bonus = 0;
        if(IsAuthenticated()) {
            int friendCount = 0;
            foreach(TangoFriend friend in UserManager.Instance.User.TangoFriends.Values) {
                if(friend.HasInstalled) {
                    bonus += 100; //100%
                    friendCount++;
                    if(friendCount == 5) {
                        break;
                    }
                }
            }
        }
        return bonus;
    }

    /// <summary>
    /// Installed entries always count. With nonAppIncluded, friends who have not installed also
    /// count, but only if IsFriend is set.
    /// </summary>
    public double GetFriendCount(bool nonAppIncluded = false) {
        int count = 0;
        foreach(TangoFriend friend in UserManager.Instance.User.TangoFriends.Values) {
            if(friend.HasInstalled) {
                count++;
            } else if(nonAppIncluded && friend.IsFriend) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts only entries with IsFriend set and reports each total as a FriendCountBucket label.
    /// </summary>
    public void GetStatFriendCount(out string appFriends, out string nonAppFriends, out string allFriends) {
        int appCount = 0;
        int totalCount = 0;
        int nonAppCount = 0;
        foreach(TangoFriend friend in UserManager.Instance.User.TangoFriends.Values) {
            if(!friend.IsFriend) {
                continue;
            }
            if(friend.HasInstalled) {
                appCount++;
            } else {
                nonAppCount++;
            }
            totalCount++;
        }
        appFriends = FriendCountBucket(appCount);
        nonAppFriends = FriendCountBucket(nonAppCount);
        allFriends = FriendCountBucket(totalCount);
    }

    /// <summary>
    /// Upper bounds are inclusive: 3 gives 1-3, 7 gives 4-10, 501 gives 500+, and zero or negative
    /// gives 0.
    /// </summary>
    public string FriendCountBucket(int count) {
        if(count <= 0) {
            return "0";
        } else if(count <= 3) {
            return "1-3";
        } else if(count <= 10) {
            return "4-10";
        } else if(count <= 20) {
            return "11-20";
        } else if(count <= 50) {
            return "21-50";
        } else if(count <= 100) {
            return "51-100";
        } else if(count <= 250) {
            return "101-250";
        } else if(count <= 500) {
            return "251-500";
        } else {
            return "500+";
        }
    }

    /// <summary>
    /// Age here is fractional 365-day years measured from local time. Bounds are inclusive, so 13.0
    /// gives &lt;13, 25.5 gives 26-30, 75 gives 60+, and anything above 90 gives Unknown.
    /// </summary>
    public string GetAge() {
        DateTime bday = Convert.ToDateTime(UserManager.Instance.User.TangoProfile.Birthday);
        double age = (System.DateTime.Now - bday).TotalDays / 365.0;
        if(age <= 13) {
            return "<13";
        } else if(age <= 17) {
            return "14-17";
        } else if(age <= 21) {
            return "18-21";
        } else if(age <= 25) {
            return "22-25";
        } else if(age <= 30) {
            return "26-30";
        } else if(age <= 40) {
            return "31-40";
        } else if(age <= 50) {
            return "41-50";
        } else if(age <= 60) {
            return "51-60";
        } else if(age <= 90) {
            return "60+";
        } else {
            return "Unknown";
        }
    }

    public bool IsInstalled() {
        return session.tangoIsInstalled();
    }

    /// <summary>
    /// Reports once per run, because UserStatSent is set before the stats are built. It reads
    /// TangoProfile, so profile data must already be loaded.
    /// </summary>
    public void SendUserStat() {
        if(UserStatSent) {
            return;
        }
        UserStatSent = true;
        StatsManager.Instance.SetSocialStats(new Dictionary<string, object> {
            {"tangoEligible", IsInstalled().ToString()},
            {"tangoConnected", IsAuthenticated().ToString()},
            {"tangoFriends", GetFriendCount(true).ToString()},
            {"playerGender", UserManager.Instance.User.TangoProfile.Gender.ToString()},
            {"playerAge", GetAge()},
            {"numAppFriends", GetFriendCount(false).ToString()}
        });
        StatsManager.Instance.TangoQuickEvent("tangoUserInfo");
        if(IsNewInstall) {
            StatsManager.Instance.TangoQuickEvent("tangoUserInstall");
        }
    }

    public void InstallTango () {
        session.installTango();
    }
}
