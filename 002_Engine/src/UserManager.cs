/*
 * Loads, saves and hands out the player's User record through a singleton built on first use of
 * Instance, and ties experiments, achievements, deep links and the Facebook SDK to it. Saves
 * rotate over three files, with a verified backup copy every hundred or so saves and a small text
 * file of credits and experience that loading can adopt when it is slightly ahead. The private
 * constructor loads or creates the user, assigns experiment variants from a hash of the user ID,
 * builds achievements from GameConfig quest triples, handles a game version change, then starts
 * the Facebook SDK, whose callback checks deep links, the page like and the friend list. Graph
 * replies are read from their JSON "data" list, and rewards come from gifts in
 * User.LastBundleConfig. PurchaseFailedPayload only feeds the support mail's Base64 data block.
 */
using System;
using System.Text;
using Serialization;
using UnityEngine;
using Engine;
using Facebook;
using Facebook.MiniJSON;
using System.IO;
using System.Collections.Generic;



/// <summary>
/// Plain holder read only by GenerateDataHash; passing null there just leaves out the payment
/// lines.
/// </summary>
public class PurchaseFailedPayload
{
    public PurchaseFailedPayload ()
    {

    }

    public string PackageName {
        get;
        set;
    }

    public DateTime PurchaseTime {
        get;
        set;
    }

    public string TimeZone {
        get;
        set;
    }

}

/// <summary>
/// The private constructor means the only way in is Instance, whose first read runs the whole load
/// and setup sequence below.
/// </summary>
public class UserManager
{
	public static string FAN_PAGE_ID = "YOUR_FACEBOOK_PAGE_ID" ;
	public static string BACKUP_DATA_FILE = "Backup.dat";
	public static string MINI_DATA_FILE = "Mini.dat";
	/// <summary>
	/// Filled by the constructor; Save writes one entry per call, chosen by User.SaveCycle, and
	/// LoadUser hands the whole list to DeserializeFromFiles.
	/// </summary>
	public static List<string> DATA_FILES;
    /// <summary>
    /// Links CheckDeepLink has already acted on, so a LINK_SCHEME link that LinkCheck fetches again
    /// pays out only once; it is held in memory only and is not part of the saved User.
    /// </summary>
    public List<string> checkedDeepLinks = new List<string>();

    /// <summary>
    /// Raised with true whenever a quest completes, and with false when
    /// CheckForCompletedAchievements finds no completed current quest.
    /// </summary>
    public event Action<bool> QuestsUpdated;
	public event Action<Achievement> QuestComplete;
    public event Action QuestCompleteReminder;
	public event Action<Achievement> QuestProgress;

    public event Action<string> OnRewardLink;
    /// <summary>
    /// Raised after a verified gift link has paid out, with the friend and the gesture ID that
    /// named the gift.
    /// </summary>
    public event Action<TangoFriend, string> OnGiftLink;
    public event Action<TangoGiftStatus> OnGiftLinkFailed;

    public event Action OnFBFriendsUpdated;

    public User User {
		get;
		set;
	}
	
	public List<Achievement> Achievements {
		get;
		set;
	}

    /// <summary>
    /// Variant number per experiment name, rebuilt on every start; GetExperiment lets
    /// LastBundleConfig overrides win over it.
    /// </summary>
    public Dictionary<string, int> Experiments;

    public string CurrentTheme;

    /// <summary>
    /// True only when a saved version existed and differed from GAME_VERSION; a null saved version
    /// leaves it false.
    /// </summary>
    public bool UpdatedThisSession {
        get;
        set;
    }

    /// <summary>
    /// Set when every load source failed; the constructor then starts the player as a new user.
    /// </summary>
    public bool LoadFailed {
        get;
        set;
    }

    /// <summary>
    /// Set only inside the FB.Init callback; LinkCheck and CheckLike do nothing with the SDK until
    /// then.
    /// </summary>
    public bool FacebookReady;

	private static UserManager instance;

    private UserManager ()
	{
		try
		{
            // Must be filled before LoadUser, Save and saveFile run, since all of them index this
            // list.
            DATA_FILES = new List<string>() { "User4.dat", "User5.dat", "User6.dat" };

            Debug.Log (Application.persistentDataPath);
            try { User = LoadUser(); }
            catch (Exception) { LoadFailed = true; }
            
			// LoadUser returns null when there is no save yet (a first start) or a file deserializes
			// to null. When every source fails it throws, and the player starts as a new user.
			if (User == null)
				NewUser();

            // Runs on loaded saves as well as on users NewUser just built.
            User.EnsureSetup();

            if (!User.Dates.ContainsKey("MoreGamesNotif"))
            {
                // Picks a moment 1 to 3 days from now, for example 1.5 gives 36 hours; the key
                // then stays in the saved Dates, so the draw happens once per user.
                User.Dates["MoreGamesNotif"] = DateTime.UtcNow.AddDays(UnityEngine.Random.Range(1f, 3f));
            }
            
            // Both need the loaded User: InitVariants hashes User.UserID and InitAchievements
            // evaluates quests against User, so they must follow the load.
            InitExperiments();
            InitAchievements();

            if (User.CurrentVersion == null || User.CurrentVersion != PlatformConstants.GAME_VERSION) {
                // Moving into 1.3.0 from any other version, a null one included, forces a level-up
                // check with its argument set to true.
                if (User.CurrentVersion != "1.3.0" && PlatformConstants.GAME_VERSION == "1.3.0")
                {
                    User.CheckLevelUp(true);
                }

                if (User.CurrentVersion != null)
                    UpdatedThisSession = true;

                Debug.Log ("CLEARING CACHE FOR NEW VERSION");
                User.CurrentVersion = PlatformConstants.GAME_VERSION;
                // Unity's Caching.CleanCache drops the locally cached asset bundles, so they are
                // fetched again for the new version.
                Caching.CleanCache ();
            }

            // Runs after any NewUser call, so the incentive manager always sees the User this
            // manager keeps.
            IncentiveManager.Instance.Init (User);
            
            // The callback runs later, once the SDK is ready; CheckLike is given an empty callback
            // only so that a liked page pays its reward.
            FB.Init(delegate (){
                FacebookReady = true;
                FB.GetDeepLink(CheckDeepLink);

                if (FB.IsLoggedIn)
                {
                    CheckLike((bool result, double amount) => { });

                    UpdateFriends();
                }

                StatsManager.Instance.SendSocialData();
            }, null, null);
		}
		catch (Exception e)
		{
            // Any exception above lands here and skips the remaining steps; the constructor still
            // returns, so Instance keeps this partly set up manager.
            StatsManager.Instance.QuickEvent("User_Init_Failed", true);
		}
		
	}

    /// <summary>
    /// Fetches the deep link again after start; checkedDeepLinks keeps an already handled app link
    /// from paying twice.
    /// </summary>
    public void LinkCheck()
    {
        if (FacebookReady)
            FB.GetDeepLink(CheckDeepLink);
    }

    /// <summary>
    /// Tries the rotating save files twice, then the backup file, logging an event for each failed
    /// step. Each success sets User before miniLoad, which may lift Credits and Exp from the mini
    /// file. A null result from the rotating files is returned as it is, which the constructor
    /// treats as a first start; a null backup falls through to the throw.
    /// </summary>
    Engine.User LoadUser ()
	{
        Engine.User data = null;

		try
		{
            Serialization.UnitySerializer.Verbose = true;
			data = UnitySerializer.DeserializeFromFiles<Engine.User> (DATA_FILES);
			// User has to be set first because miniLoad compares the mini file with it.
			User = data; miniLoad ();
            return data;
		}
        catch (Exception ex)
		{
            StatsManager.Instance.QuickEvent("Blob_Load_Failed", true);
        }

        try
        {
            // Same call again, as a second attempt after the first one threw.
            data = UnitySerializer.DeserializeFromFiles<Engine.User> (DATA_FILES);
            User = data; miniLoad();
            return data;
        }
        catch (Exception ex)
        {
            StatsManager.Instance.QuickEvent("Blob_Load_Retry_Failed", true);
        }

        try
        {
            // Backup.dat is the copy BackupSave makes of a save that was read back successfully.
            data = UnitySerializer.DeserializeFromFile<Engine.User>(BACKUP_DATA_FILE);
            
            if(data != null)
            {
                StatsManager.Instance.QuickEvent("Blob_Load_Backup_Success", true);
                User = data; miniLoad();
                return data;
            }
        }
        catch (Exception ex)
        {
            StatsManager.Instance.QuickEvent("Blob_Load_Backup_Failed", true);
        }

        // Caught in the constructor, which sets LoadFailed and creates a new user.
        throw new System.Exception("User Load Failed");
	}

    private void achieve_OnQuestProgress(Achievement achieve)
    {
        if (QuestProgress != null)
            QuestProgress(achieve);
    }

    /// <summary>
    /// QuestsUpdated(true) goes out before QuestComplete, so listeners see the updated flag before
    /// the completed achievement.
    /// </summary>
    private void achieve_OnQuestComplete(Achievement achieve)
    {
        if (QuestsUpdated != null)
            QuestsUpdated(true);

        if (QuestComplete != null)
            QuestComplete(achieve);
    }

    public void RaiseQuestCompleteReminder()
    {
        if (QuestCompleteReminder != null)
            QuestCompleteReminder();
    }

    /// <summary>
    /// Fixed variants come first, then three hashed ones; called after the load because
    /// InitVariants reads User.UserID.
    /// </summary>
    public void InitExperiments ()
	{
		Experiments = new Dictionary<string, int>();
        Experiments["RateMyApp"] = 1;
        Experiments["RefreshNotifs"]=1;
        Experiments["DON"] = 1;
        Experiments["ExpSpeed"]=0;
        Experiments["E2"] = 0;
        Experiments["OfferWall"] = 1;
        Experiments["GameCenter"] = 0;
        
        InitVariants("WatchToEarn", 2, "w2esalt");
        InitVariants("Ads", 4, "adsalt");
        InitVariants("Sales", 4, "salessalt");
	}

	/// <summary>
	/// Seeds System.Random with a stable hash of user ID, name and salt, then takes Next(variants),
	/// which lies in 0 to variants - 1. For "Ads" with 4 variants the result is 0 to 3, and the
	/// same user ID always gives the same seed. An empty salt hashes the ID and name alone.
	/// </summary>
	public void InitVariants (string experimentName, int variants, string salt = "")
	{
		int hash;
		
		if (string.IsNullOrEmpty (salt)) {
			hash = StableHash (User.UserID + experimentName);
		} else {
			hash = StableHash (User.UserID + experimentName + salt);		
		}
		
		if (hash < 0)
			hash = -hash;

		System.Random rnd = new System.Random (hash);
		int val = rnd.Next (variants);
		Experiments[experimentName] = val;
	}

	/// <summary>
	/// The same string gives the same value in every run; string.GetHashCode is randomized per
	/// process on .NET, which would move a user to another variant on each start.
	/// </summary>
	static int StableHash (string s)
	{
		int hash = 0;
		foreach (char c in s)
			hash = unchecked (hash * 31 + c);
		return hash;
	}

	/// <summary>
	/// Replaces the list with twenty achievement sets, hooks each one's events to this manager and
	/// evaluates them all once against the current User.
	/// </summary>
	public void InitAchievements ()
	{
		Achievements = new List<Achievement>();

		BuildAchievements ("Collect_Bonus");
		BuildAchievements ("Concurrent_Days");
        BuildAchievements("Concurrent_Win");
        BuildAchievements("Concurrent_Loss");
        BuildAchievements("Jungle_Credits");
        BuildAchievements ("Jungle_Bonus");
        BuildAchievements ("Win_Multiplier");
		BuildAchievements ("Mayan_Credits");
        BuildAchievements ("Mayan_FreeSpin");
        BuildAchievements("TempleGates_Credits");
        BuildAchievements("TempleGates_FreeSpin");
        BuildAchievements("Win_Absolute");
        BuildAchievements("TreasureRoom_Credits");
        BuildAchievements("TreasureRoom_FreeSpin");
        BuildAchievements("ChineseGarden_Credits");
        BuildAchievements("ChineseGarden_Bonus");
        BuildAchievements("GreatWall_Credits");
        BuildAchievements("GreatWall_HiLo");
        BuildAchievements("Have_Credits");
        BuildAchievements("Collect_Diamonds");

        foreach (Achievement achieve in Achievements) {
			achieve.OnQuestComplete += achieve_OnQuestComplete;
		    achieve.OnQuestProgress += achieve_OnQuestProgress;
		}
        
		UpdateAchievements ();
	}
	
	/// <summary>
	/// Raises QuestsUpdated(true) and QuestComplete once for every achievement whose current quest
	/// is done, so several completions give several events.
	/// </summary>
	public void CheckForCompleteQuests ()
	{
		foreach (Achievement achieve in Achievements) {
			Quest q = achieve.CurrentQuest (User);
			
			if (q != null && q.IsCompleted (User)) {
				achieve_OnQuestComplete (achieve);
			}
		}
	}

    /// <summary>
    /// For the set "Mayan_Credits" this asks GameConfig for "Mayan_Credits_1", "Mayan_Credits_2"
    /// and "Mayan_Credits_3", in that order.
    /// </summary>
    public void BuildAchievements(string set)
    {
        Achievements.Add(new Achievement { Set = set, 
                                           SubQuests = new List<Quest> { GameConfig.Instance.GetQuest(set + "_1"), 
                                                                         GameConfig.Instance.GetQuest(set + "_2"), 
                                                                         GameConfig.Instance.GetQuest(set + "_3") } });
    }

    public void SortAchievements()
    {

    }

    /// <summary>
    /// Zeroes the collection and completion resources of every quest; it does not call
    /// UpdateAchievements afterwards.
    /// </summary>
    public void ResetAchievements ()
	{
		foreach (Achievement achieve in Achievements) {
			foreach(Quest quest in achieve.SubQuests)
			{
				User.GetResource(quest.GetCollectionToken()).Count = 0;
				User.GetResource(quest.GetCompletionToken()).Count = 0;
			}
		}
	}

	public void UpdateAchievements ()
	{
		foreach (Achievement achieve in Achievements) {
            achieve.Update(User);
		}
	}
	
	/// <summary>
	/// Stops at the first completed current quest and raises only QuestsUpdated(true); with none
	/// completed it raises QuestsUpdated(false).
	/// </summary>
	public void CheckForCompletedAchievements ()
	{
		foreach (Achievement achieve in Achievements) {
			Quest q = achieve.CurrentQuest (User);
			
			if (q != null && q.IsCompleted (User)) {
				if (QuestsUpdated != null)
					QuestsUpdated (true);
				return;
			}
		}
		
		if (QuestsUpdated != null)
			QuestsUpdated (false);
	}

    /// <summary>
    /// With the defaults the resource count goes up by 1; with delta false, value replaces the
    /// count. Every call then evaluates all achievements again.
    /// </summary>
    public void SetQuestResource (string resource, double value = 1, bool delta = true)
	{
        if (delta)
            User.GetResource(resource).Count += value;
        else
            User.GetResource(resource).Count = value;
			
		UpdateAchievements ();
	}
	
	/// <summary>
	/// Overrides win, then the hashed variants, then 0. Example: an override "Ads" = 2 with a
	/// hashed Ads of 3 returns 2, and an unknown key returns 0. LastBundleConfig itself is read
	/// without a null check.
	/// </summary>
	public int GetExperiment (string key)
	{
        if (User.LastBundleConfig.ExperimentOverrides != null && User.LastBundleConfig.ExperimentOverrides.ContainsKey(key))
            return User.LastBundleConfig.ExperimentOverrides[key];
		else if (Experiments != null && Experiments.ContainsKey (key))
			return Experiments [key];
		else
			return 0;
	}

	/// <summary>
	/// The Final section lists what GetExperiment returns for every known key; the first line is
	/// the string GetHashCode of the user ID, not the StableHash used for variants.
	/// ExperimentOverrides is read here without a null check.
	/// </summary>
	public string BuildExperimentText ()
	{
		List<string> keyList = new List<string>();
		
		string overideString = "---Overrides---";
		string idString = "---ID Variant---";
		string finalString = "---Final---";
		
		foreach(string key in User.LastBundleConfig.ExperimentOverrides.Keys)
		{
			if(!keyList.Contains(key))
				keyList.Add(key);
			
			overideString += "\r\n" + key + " : " + User.LastBundleConfig.ExperimentOverrides[key].ToString();
		}
		
		foreach(string key in Experiments.Keys)
		{
			if(!keyList.Contains(key))
				keyList.Add(key);
			
			idString += "\r\n" + key + " : " + Experiments[key].ToString();
		}
		
		foreach(string key in keyList)
		{
			finalString += "\r\n" + key + " : " + GetExperiment(key).ToString();
		}
		
		return User.UserID.GetHashCode().ToString() + "\r\n" + finalString + "\r\n" + overideString + "\r\n" + idString;
	}

    /// <summary>
    /// Union of override and variant names, override keys first, each name once.
    /// </summary>
    public List<string> GetAllExperimentNames ()
	{
        List<string> keyList = new List<string>();

		foreach (string key in User.LastBundleConfig.ExperimentOverrides.Keys) {
			if (!keyList.Contains (key))
				keyList.Add (key);
		}
		
		foreach (string key in Experiments.Keys) {
			if (!keyList.Contains (key))
				keyList.Add (key);
		}
		
        return keyList;
	}

	public static UserManager Instance {
		get {
			if (instance == null)
				instance = new UserManager ();

			return instance;
		}
	}

	/// <summary>
	/// Returns what User.BetAmount holds after the assignment, so any change the setter makes shows
	/// in the result.
	/// </summary>
	public double SetBet (double bet)
	{
		User.BetAmount = bet;
		
		return User.BetAmount;
	}

    /// <summary>
    /// SaveCycle moves before the write, so successive saves go to User5.dat, User6.dat, User4.dat
    /// and round again; a broken write costs one file of the three. Failures, including ones
    /// rethrown by miniSave, are reported at most three times per session.
    /// </summary>
    public void Save (bool instant = true)
	{
		if (User == null)
			return;

        User.PrepForSave();

		try
		{
            saveCount++;

			User.SaveCycle = (User.SaveCycle + 1) % DATA_FILES.Count;
			UnitySerializer.SerializeToFile (User, saveFile);

            // From the 101st save on, each save tries a backup. Success resets the count; on
            // failure the next save tries again, until the count passes 150 and resets, which
            // allows about fifty retries before the next pause of a hundred saves.
            if (saveCount > 100)
            {
                if (BackupSave()) {
                    saveCount = 0;
                }
                else
                {
                    if (saveCount > 150)
                        saveCount = 0;
                }
            }

            miniSave();
		}
        catch (Exception ex)
        {
            if (saveFailReports < 3)
            {
                saveFailReports++;
                StatsManager.Instance.QuickEvent("Blob_Save_Failed", true);
            }
        }

	}
    /// <summary>
    /// Saves since the last successful backup.
    /// </summary>
    private int saveCount = 0;
    /// <summary>
    /// Caps Blob_Save_Failed events per session; it is never reset.
    /// </summary>
    private int saveFailReports = 0;
    /// <summary>
    /// Backup failures this session, sent with each backup failure event.
    /// </summary>
    private int failCommits = 0;

    /// <summary>
    /// Writes "Credits,Exp" as plain text, for example "1500,230"; the catch rethrows, so a failure
    /// reaches Save's catch.
    /// </summary>
    private void miniSave()
    {
        try
        {
            if (User != null)
            {
                string miniString = User.Credits + "," + User.Exp;

                File.WriteAllText(Application.persistentDataPath + "/" + MINI_DATA_FILE, miniString);
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Takes the mini file's values only when its Exp is higher, the user is below the top level,
    /// the Exp gain is less than the gap to the next level, and the credit gain is above 0 and
    /// below 1,000,000. Example: Exp 500 at level 3 (400 required), level 4 needs 900, so the gap
    /// is 500; a file of "12000,700" over 10000 credits gives gains of 200 Exp and 2000 credits and
    /// is taken. Errors are ignored.
    /// </summary>
    private void miniLoad()
    {
        try
        {
            if (User != null && File.Exists(Application.persistentDataPath + "/" + MINI_DATA_FILE))
            {
                string miniString = File.ReadAllText(Application.persistentDataPath + "/" + MINI_DATA_FILE);

                string[] pieces = miniString.Split(',');

                if (pieces.Length == 2)
                {
                    double miniCreds = Convert.ToDouble(pieces[0]);
                    double miniExp = Convert.ToDouble(pieces[1]);

                    if (miniExp > User.Exp && User.Level.LevelNum < GameConfig.Instance.HighestLevel().LevelNum)
                    {
                        // If no level has the next number, Find returns null and the next line
                        // throws; the empty catch then leaves the User as it was loaded.
                        Level nxtLevel = GameConfig.Instance.Levels.Find(l => l.LevelNum == User.Level.LevelNum + 1);

                        double levelBumpMax = nxtLevel.RequiredExp - User.Level.RequiredExp;
                        double deltaExp = miniExp - User.Exp;

                        if (deltaExp < levelBumpMax)
                        {
                            double deltaCreds = miniCreds - User.Credits;

                            if (deltaCreds < 1000000 && deltaCreds > 0)
                            {
                                User.Credits = miniCreds;
                                User.Exp = miniExp;

                                StatsManager.Instance.LogEvent("LoadFromMiniData", new Dictionary<string, object> { { "CreditDelta", deltaCreds.ToString() } });
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Save moves SaveCycle before it reads this, and BackupSave reads it afterwards, so a backup
    /// copies the file that was just written.
    /// </summary>
    string saveFile
    {
        get
        {
            if (User != null)
            {
                return DATA_FILES[User.SaveCycle];
            }

            return DATA_FILES[0];
        }
    }

    /// <summary>
    /// Reads the newest save back and copies it over Backup.dat only if it comes back non-null, so
    /// a save that cannot be read never replaces the backup. A null result also forces a stats
    /// upload, and every failure logs the running count and its reason.
    /// </summary>
    public bool BackupSave()
    {
        bool success = false;
        string reason = string.Empty;

        try
        {
            User testSave = UnitySerializer.DeserializeFromFile<User>(saveFile);

            if (testSave != null)
            {
                UnitySerializer.CopySerializedFile(saveFile, BACKUP_DATA_FILE);
                success = true;
            }
            else
            {
                reason = "NullData";
                StatsManager.Instance.ForceUpload();
            }
        }
        catch
        {
            reason = "Exception";
        }

        if (!success)
        {
            failCommits++;

            StatsManager.Instance.LogEvent("Blob_Backup_Save_Failed", new Dictionary<string, object> { { "count", failCommits.ToString() }, { "failType", reason } }, false, 0L, true);
        }

        return success;
    }

	/// <summary>
	/// Starts the player with 1000 credits. Saves once before the incentive setup and again after
	/// it, so a save file exists even if building the install incentives throws.
	/// </summary>
	public void NewUser ()
	{
        Debug.Log("NEW USER");

        User = new User {
			Credits = 1000
		};

        User.EnsureSetup();

		//Make sure to clear retention task
		User.GetResource("RatingSessionDays").Count = 0;

        Save();

        IncentiveManager.Instance.Init(User);
        IncentiveManager.Instance.BuildInstallIncentives();

        Save();

    }

    /// <summary>
    /// With Levels ordered from level 1 at index 0, levelNum 5 sets HighestGrantedLevel to 4 and
    /// Exp to one below level 5's requirement.
    /// </summary>
    public void SetLevelToBefore(int levelNum)
    {
        User.HighestGrantedLevel = levelNum - 1;
        User.Exp = GameConfig.Instance.Levels[levelNum - 1].RequiredExp - 1;
    }

    public void ResetBonuses ()
	{
		User.GetResource ("FreeSpin").Count = 0;
		User.GetResource ("Bonus").Count = 0;
	}

    /// <summary>
    /// Joins labelled fields with "----" and Base64-encodes the UTF-8 text; decoding gives the
    /// report back unchanged. Resources named WinPoints and resources with a zero count are left
    /// out.
    /// </summary>
    public string GenerateDataHash(PurchaseFailedPayload paymentData)
    {
        string concats = string.Empty;

        if (paymentData != null)
        {
            concats += "Payment Package:" + paymentData.PackageName + "----";
            concats += "Payment Time:" + paymentData.PurchaseTime.ToString() + "----";
            concats += "Payment Timezone:" + paymentData.TimeZone + "----";
        }


        concats += "Level:" + User.Level.LevelNum.ToString() + "----";
        concats += "GameVersion:" + PlatformConstants.GAME_VERSION + "----";

        concats += "OS:" + SystemInfo.operatingSystem + "----";
        concats += "DeviceModel:" + SystemInfo.deviceModel + "----";
        concats += "DeviceName:" + SystemInfo.deviceName + "----";
        concats += "DeviceType:" + SystemInfo.deviceType + "----";
        concats += "DeviceID:" + SystemInfo.deviceUniqueIdentifier + "----";

        concats += "Mem:" + SystemInfo.graphicsMemorySize + "/" + SystemInfo.systemMemorySize + "/" + SystemInfo.maxTextureSize.ToString() + "----";

        concats += "PayerStatus:" + User.Stats.PayerStatus.ToString() + "----";
        concats += "TotalPurchased:" + User.Stats.SumPurchases.ToString() + "----";

        foreach (KeyValuePair<string, Resource> res in User.Resources)
        {
            if (res.Value.Name != "WinPoints" && res.Value.Count != 0)
            {
                concats += res.Value.Name + ":" + res.Value.Count + "----";
            }
        }

        byte[] bytesToEncode = Encoding.UTF8.GetBytes(concats);
        string encodedText = Convert.ToBase64String(bytesToEncode);

        return encodedText;
    }

    /// <summary>
    /// Subject and body are URL-encoded already; a purchase payload only adds a marker line, while
    /// its details go into the encoded block from GenerateDataHash.
    /// </summary>
    public void InvokeSupportEmail(string source, PurchaseFailedPayload purchaseData = null)
    {
        string tailUrl = @"subject=In%20Game%20Support%20Request%20-%20" + source + "%20-%20" + instance.User.UserID + "";
        string body = @"&body=[Please%20Describe%20what%20is%20happening%20here]%0D%0A%0D%0A%0D%0A%0D%0APlease%20leave%20the%20following%20information%20intact%20as%20it%20helps%20us%20diagnose%20your%20issue%0D%0A------------------%0D%0A";

        if(purchaseData != null)
        {
            body += @"%20CalreTro_Purchase_Support_DO_NOT_DELETE%20%0D%0A";
        }

        Application.OpenURL("mailto:" + PlatformConstants.SUPPORT_EMAIL + "?" + tailUrl + body + Instance.User.UserID + "%0D%0A" + Instance.GenerateDataHash(purchaseData) + "%0D%0A%0D%0A");
    }

    /// <summary>
    /// Answers (true, 0) at once when the like reward was already granted. When Facebook is not
    /// ready or the player is not logged in, the callback is never called. Otherwise a non-empty
    /// "data" list from the Graph likes call grants the LikeReward gift once and reports its
    /// amount; an error or an empty list gives (false, 0).
    /// </summary>
    public void CheckLike(Action<bool, double> resultCallback)
    {
		if (Instance.User.GetResource("LikeRewardGranted").Count >= 1){
			resultCallback(true, 0);
			return;
		}

        if (FacebookReady && FB.IsLoggedIn)
        {
            FB.API("me/likes/" + FAN_PAGE_ID, HttpMethod.GET, delegate (FBResult result) {
                
                if (string.IsNullOrEmpty(result.Error))
                {
                    var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
                    object list;

                    if (dict.TryGetValue("data", out list))
                    {
                        List<object> valList = (List<object>)list;

                        if (valList.Count > 0)
                        {
                            StatsManager.Instance.LogEvent("fbFanPageLiked", new Dictionary<string, object> { { "playerLevel", User.Level.LevelNum.ToString()}}, false, 0L, true);

                            User.UpdateResource(User.LastBundleConfig.GetGift("LikeReward"));
                            User.UpdateResource(new Resource { Name = "LikeRewardGranted", Count = 1});

                            resultCallback(true, User.LastBundleConfig.GetGift("LikeReward").Count);

                            return;
                        }
                    }
                }

                resultCallback(false, 0);
            },
           null);
        }
    }

    /// <summary>
    /// One-time grant: returns the FBLoginReward amount on the first logged-in call, and 0 on every
    /// call after that or when logged out.
    /// </summary>
    public double GrantLoginReward()
    {
        if (FB.IsLoggedIn && User.GetResource("FBLoginRewardGranted").Count < 1)
        {
            User.UpdateResource(User.LastBundleConfig.GetGift("FBLoginReward"));
            User.UpdateResource(new Resource { Name = "FBLoginRewardGranted", Count = 1 });

            return User.LastBundleConfig.GetGift("FBLoginReward").Count;
        }

        return 0;
    }

    /// <summary>
    /// A facebook.com link checks app requests, logging in first if needed. A LINK_SCHEME link seen
    /// for the first time is split on '/': "reward/x" raises OnRewardLink("x"), and
    /// "gift/friend/time/gesture" pays a gift that TangoManager verifies. The link is marked
    /// checked before it is parsed, so one that throws is not tried again; exceptions, such as a
    /// gift link with fewer than four parts, are only logged.
    /// </summary>
    public void CheckDeepLink(FBResult response)
    {
        Debug.Log("CHECKING DEEP LINK" + response.Text);

        try
        {
            if (!string.IsNullOrEmpty(response.Text))
            {
                Uri uri = new Uri(response.Text);

                if (uri != null)
                {
                    if (uri.Host == "www.facebook.com")
                    {
                        if (FB.IsLoggedIn)
                        {
                            CheckFBRequests();
                        }
                        else
                        {
                            FB.Login("", result => { CheckFBRequests(); });
                        }
                    }
                    else if (uri.Scheme == PlatformConstants.LINK_SCHEME && !checkedDeepLinks.Contains(response.Text))
                    {
                        checkedDeepLinks.Add(response.Text);

                        // For "<scheme>://reward/abc" this leaves "reward/abc", which splits into
                        // "reward" and "abc".
                        string link = response.Text.Substring((PlatformConstants.LINK_SCHEME + "://").Length);

                        string [] pieces = link.Split('/');

                        if (pieces.Length >= 2)
                        {
                            if (pieces[0] == "reward")
                            {
                                if (OnRewardLink != null)
                                    OnRewardLink(pieces[1]);
                            }
                            else if (pieces[0] == "gift")
                            {
                                string friendId = pieces[1];
                                string timeStamp = pieces[2];
                                string gestureId = pieces[3];

                                Debug.Log("GIFT LINK FOUND: " + friendId + " " + timeStamp + " " + gestureId);

                                TangoFriend friend;
                                TangoGiftStatus status;

                                if (TangoManager.Instance.VerifyGift(friendId, timeStamp, gestureId, out friend, out status))
                                {
                                    // At 10 or more received gifts nothing is paid, and listeners
                                    // get GlobalDailyLimitHit instead.
                                    if (User.GetResource("TangoGiftReceived").Count >= 10)
                                    {
                                        status = TangoGiftStatus.GlobalDailyLimitHit;

                                        if (OnGiftLinkFailed != null)
                                            OnGiftLinkFailed(status);
                                    }
                                    else
                                    {
                                        User.GetResource("TangoGiftReceived").Count++;
                                        User.UpdateResource(User.LastBundleConfig.GetGift(gestureId));
                                        User.Stats.TrackInflow("tangoGifts", User.LastBundleConfig.GetGift(gestureId).Count);

                                        // The timestamp is read as a 64-bit Windows file time in
                                        // UTC.
                                        friend.GiftReceived(gestureId, DateTime.FromFileTimeUtc(Convert.ToInt64(timeStamp)), DateTime.UtcNow);

                                        if (OnGiftLink != null)
                                            OnGiftLink(friend, gestureId);
                                    }
                                }
                                else
                                {
                                    if (OnGiftLinkFailed != null)
                                        OnGiftLinkFailed(status);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch(Exception ex)
        {
            Debug.Log("Exception Deep Link: " + ex.Message);
        }
    }

    /// <summary>
    /// Only logs the ID of each pending app request; nothing is granted or deleted here.
    /// </summary>
    public void CheckFBRequests()
    {
        if(FB.IsLoggedIn)
        {
            FB.API("me/apprequests",HttpMethod.GET, delegate (FBResult result) {
                
                if (string.IsNullOrEmpty(result.Error))
                {
                    var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
                    object list;

                    if (dict.TryGetValue("data", out list))
                    {
                        List<object> valList = (List<object>)list;

                        foreach (var val in valList)
                        {
                            Debug.Log("REQUEST: " + ((Dictionary<string, object>)val)["id"]);
                        }
                    }
                }
            },
           null);
        }
    }

    /// <summary>
    /// Deleting the request through the Graph API comes first; only after that succeeds are the
    /// gift and the callback given, and nothing is saved here.
    /// </summary>
    public void RedeemRequest(string id, string giftId, Action callback)
    {
        if (FB.IsLoggedIn)
        {
            FB.API(id, HttpMethod.DELETE, delegate (FBResult result) {

                if (string.IsNullOrEmpty(result.Error))
                {
                    User.UpdateResource(User.LastBundleConfig.GetGift(giftId));
                    
                    
					callback();
                }
            },
            null);
        }
    }

    /// <summary>
    /// Asks for the user_likes and email permissions. The friend refresh started on success runs on
    /// its own, so the callback may run before the friend list arrives.
    /// </summary>
    public void FBLogin(Action<bool> callback)
    {
        if(!FB.IsLoggedIn)
        {
            StatsManager.Instance.QuickEvent("fbLoginAttempt", true);

            FB.Login("user_likes,email", delegate (FBResult result) {
                Debug.Log(result.Text);
                if (!string.IsNullOrEmpty(result.Error))
                {
                    StatsManager.Instance.QuickEvent("fbLoginFail", true);

                    callback(false);
                }
                else
                {
                    StatsManager.Instance.QuickEvent("fbLoginSuccess", true);

                    User.IsFBUser = true;

                    UpdateFriends();
                    
                    callback(true);
                }
            });
        }
        else
            callback(true);
    }

    /// <summary>
    /// Passes every friend entry that has an "id" to UpdateFriend, then saves and raises
    /// OnFBFriendsUpdated, but only when the reply held a "data" list.
    /// </summary>
    public void UpdateFriends()
    {
        if (FB.IsLoggedIn)
        {
            FB.API("me/friends?fields=installed,first_name,last_name,name,gender", HttpMethod.GET, delegate (FBResult result) {

                if (string.IsNullOrEmpty(result.Error))
                {
                    var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
                    object list;

                    if (dict.TryGetValue("data", out list))
                    {
                        List<object> valList = (List<object>)list;

                        foreach (var val in valList)
                        {
                            Dictionary<string, object> friend = val as Dictionary<string, object>;

                            string id = null, name = null, fName = null, lName = null, gender = null;
                            bool installed = false;

                            object trash;

                            if (friend.TryGetValue("id", out trash))
                            {
                                id = (string)trash;

                                if (friend.TryGetValue("name", out trash))
                                    name = (string)trash;

                                if (friend.TryGetValue("first_name", out trash))
                                    fName = (string)trash;

                                if (friend.TryGetValue("last_name", out trash))
                                    lName = (string)trash;

                                if (friend.TryGetValue("gender", out trash))
                                    gender = (string)trash;

                                if(friend.TryGetValue("installed", out trash))
                                    installed = (bool)trash;

                                UpdateFriend(id, installed, name, fName, lName, gender);
                            }
                        }
                        
                        Save();

                        if (OnFBFriendsUpdated != null)
                            OnFBFriendsUpdated();
                    }
                }
            }, null);
        }
    }

    public List<FBFriend> GetValidInviteFriends()
    {
        List<FBFriend> results = new List<FBFriend>();
        foreach(string s in User.FBFriends.Keys)
        {
            FBFriend f = User.FBFriends[s];

            // With a zero-day gap, any earlier LastInvite passes, so only installed friends and
            // friends with a collected bounty are left out.
            if (!f.CollectedInviteBounty && !f.CollectedInstallBounty && !f.Installed && (!f.LastInvite.HasValue || f.LastInvite < DateTime.UtcNow - TimeSpan.FromDays(0)))
            {
                results.Add(f);
            }
        }

        return results;
    }

    /// <summary>
    /// Creates or refreshes the stored friend. The install bounty is paid once, when the friend was
    /// invited, has a bounty name, and neither bounty was collected; Installed is never set back to
    /// false here.
    /// </summary>
    public void UpdateFriend(string id, bool installed, string name, string fname, string lname, string gender)
    {
        FBFriend fFriend;

        if (User.FBFriends.ContainsKey(id))
        {
            fFriend = User.FBFriends[id];
        }
        else
        {
            fFriend = new FBFriend { ID = id };
            User.FBFriends[id] = fFriend;
        }

        fFriend.Name = name;
        fFriend.FirstName = fname;
        fFriend.LastName = lname;
        fFriend.Gender = gender;

        if (installed)
        {
            fFriend.Installed = true;

            if (fFriend.LastInvite.HasValue && !string.IsNullOrEmpty(fFriend.InstallBounty) && !fFriend.CollectedInstallBounty && !fFriend.CollectedInviteBounty)
            {
                User.UpdateResource(User.LastBundleConfig.GetGift(fFriend.InstallBounty));
                User.GetResource("InviteBountyTotal").Count += User.LastBundleConfig.GetGift(fFriend.InstallBounty).Count;
                fFriend.CollectedInstallBounty = true;
            }
        }
    }
	
	/// <summary>
	/// Offers the friends in Facebook's request dialog. Each friend the player sends to is marked
	/// invited and either pays the inviteBounty gift now or keeps the installBounty name, which
	/// UpdateFriend pays once the friend installs. callback gets the count sent and the credits paid.
	/// </summary>
	public void InviteFriends (List<FBFriend> friends, string inviteBounty, string installBounty, Action<int, double> callback)
	{
        FB.AppRequest("Come play with me!", to: friends.ConvertAll(f => f.ID).ToArray(), title: "Invite friends", callback: delegate (FBResult result) {
            int count = 0;
            double reward = 0;
            // An error or an answer that is not a dictionary counts as nothing sent, but Save and
            // the callback still run, with (0, 0).
            var dict = string.IsNullOrEmpty(result.Error) ? Json.Deserialize(result.Text) as Dictionary<string, object> : null;
            object sent;

            if (dict != null && dict.TryGetValue("to", out sent))
            {
                foreach (object id in (List<object>)sent)
                {
                    FBFriend friend;
                    // IDs missing from User.FBFriends are skipped and not counted.
                    if (!User.FBFriends.TryGetValue((string)id, out friend))
                        continue;

                    friend.LastInvite = DateTime.UtcNow;
                    friend.InstallBounty = installBounty;
                    if (!string.IsNullOrEmpty(inviteBounty))
                    {
                        friend.CollectedInviteBounty = true;
                        // Sums one gift per friend: three friends with a gift Count of 50 give
                        // 150, granted below as one Resource under the gift's name. With the
                        // invite bounty paid, UpdateFriend later skips the install bounty.
                        reward += User.LastBundleConfig.GetGift(inviteBounty).Count;
                    }
                    count++;
                }
            }

            if (reward > 0)
            {
                User.UpdateResource(new Resource { Name = User.LastBundleConfig.GetGift(inviteBounty).Name, Count = reward });
                User.GetResource("InviteBountyTotal").Count += reward;
            }
            Save();

            callback(count, reward);
        });
    }

    /// <summary>
    /// Variant 1 of "Tango_E2" picks ExpMultiplier3; any other value, including the 0 GetExperiment
    /// returns for an unknown key, picks ExpMultiplier0. Results below 1 become 1, and so do
    /// results above 3: 0.5 gives 1, 2.5 stays 2.5, 4 gives 1.
    /// </summary>
    public double GetExpMultiplier()
    {
        double val = 1;

        if(User != null)
        {
            int expVar = GetExperiment("Tango_E2");
            switch(expVar)
            {
                default:
                    val = User.Level.ExpMultiplier0;
                break;
                case 1:
                    val = User.Level.ExpMultiplier3;
                break;
            }
        }

        if(val < 1)
            val = 1;

        if(val > 3)
            val = 1;

        return val;
    }

    /// <summary>
    /// Whole days since install as text: 3.7 days gives "3". InstallDate must hold a value, since
    /// .Value on an empty nullable throws InvalidOperationException.
    /// </summary>
    public string GetPlayerTenure()
    {
        return Math.Floor((DateTime.UtcNow - User.Stats.InstallDate.Value).TotalDays).ToString();
    }
}
