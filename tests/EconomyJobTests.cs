/*
 * Most tests run the game through HostRun.Run with a script of commands and optional SLOTS_*
 * settings. The commands are wait seconds, press a button by path, link, key and show. The tests
 * then read the screens captured by each show in order, the log, and the saved user as JSON.
 * Settings files are written into the HostRun.Content() folder. The last test instead starts the
 * game once inside this process and drives it through Player, Tk2d and Billing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Engine;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>
/// The economy and social jobs: purchases, videos and the offer wall, Tango
/// gifts and invites, gift and reward links, quests, the leaderboard, cross-promotion, incentives,
/// experiment overrides and the Facebook dialog. The link scheme and addresses come from
/// PlatformConstants at run time.
/// </summary>
public class EconomyJobTests
{
    static string Scheme => PlatformConstants.LINK_SCHEME;

    /// <summary>
    /// Reads Resources.Credits.Count of a saved user; GetProperty throws KeyNotFoundException when
    /// a key is absent, which fails the test.
    /// </summary>
    static double Credits(JsonElement user) => user.GetProperty("Resources").GetProperty("Credits").GetProperty("Count").GetDouble();

    /// <summary>
    /// Credits recorded under Stats.CreditInflow by source, such as a machine name ("Jungle"),
    /// "quests", "Incentive" or "purchase".
    /// </summary>
    static double Inflow(JsonElement user, string source) => user.GetProperty("Stats").GetProperty("CreditInflow").GetProperty(source).GetDouble();

    /// <summary>What the screen shows at the path, line breaks as "\\n".</summary>
    static string Shown(string screen, string path) => HostRun.Shown(screen, path)?.Replace("\r", "");

    /// <summary>A settings file in a folder the next run removes.</summary>
    static string File(string name, string text)
    {
        string path = Path.Combine(Directory.CreateDirectory(HostRun.Content()).FullName, name);
        System.IO.File.WriteAllText(path, text);
        return path;
    }

    /// <summary>Signed in to Tango as Ann (t1), with Bo (t2, has the game) and Cy (t3, hasn't).</summary>
    static string Tango() => File("tango.json", @"{ ""authenticated"": true,
        ""profile"": { ""AccountId"": ""t1"", ""FirstName"": ""Ann"", ""LastName"": ""Lee"", ""ProfilePhotoUrl"": """", ""Gender"": ""FEMALE"", ""Birthday"": ""1990-04-01"" },
        ""friends"": [ { ""AccountId"": ""t2"", ""FirstName"": ""Bo"", ""LastName"": ""Chan"", ""ProfilePhotoUrl"": """", ""AppInstalled"": true, ""SupportedPlatforms"": [""ANDROID""] },
                     { ""AccountId"": ""t3"", ""FirstName"": ""Cy"", ""LastName"": ""Dee"", ""ProfilePhotoUrl"": """", ""AppInstalled"": false, ""SupportedPlatforms"": [""ANDROID""] } ] }");

    [Fact]
    public void BuyingWithoutPaymentShowsTheFailureAndGrantsNothing()
    {
        // No approval is given before Buy, so the purchase of the Row4 pack fails and nothing is
        // granted.
        HostRun run = HostRun.Run("wait 3\npress PurchaseButton\nshow\npress Row4\npress BuyButton\nshow\n");
        string[] s = run.Screens;
        Assert.Equal("2,500,000", Shown(s[0], "UI/PurchaseDialog/Content/Row0/Final"));
        Assert.Equal("$4.99", Shown(s[0], "UI/PurchaseDialog/Content/Row4/Cost"));
        // all six regular packs are listed
        Assert.Equal("$1.99", Shown(s[0], "UI/PurchaseDialog/Content/Row5/Cost"));
        Assert.DoesNotContain("FailedNotice", s[0]);
        Assert.Equal("buy_bar_select", Shown(s[1], "UI/PurchaseDialog/Content/Row4/Bar"));
        Assert.Contains("UI/PurchaseDialog/Content/FailedNotice/SupportButton = <button>", s[1]);
        Assert.Contains("purchaseFailed", run.Log);
        Assert.Equal(1000, Credits(run.SavedUser));
        Assert.False(run.SavedUser.GetProperty("Stats").GetProperty("PayerStatus").GetBoolean());
        // the shipped experiments (GameCenter 0, no override) give no leaderboard button; see the override below
        Assert.DoesNotContain("LeaderboardButton", s[0]);
    }

    [Fact]
    public void VideosAndOfferWallPointsPayThroughTheRedeemedCreditsDialog()
    {
        // EconomyBundles overrides WatchToEarn to 1 (the local variant is hashed) and GameCenter to 2
        HostRun run = HostRun.Run("wait 3\nshow\npress OKButton\npress OffersButton\npress CollectButton\nwait 4\nshow\n"
            + "press WatchToEarnDialog/Content/WatchButton\nwait 1\nshow\npress OKButton\nwait 6\npress WatchButton\nshow\n",
            ("SLOTS_RESOURCES", HostRun.Resources(("Bundles", "EconomyBundles"))), ("SLOTS_ADS", File("ads.json", "{ \"videoCredits\": 250, \"offerWallPoints\": 40 }")));
        // s[0] is taken after start, with the 40 offer wall points redeemed. s[1] follows the
        // offers and collect buttons, with the dialog inviting a video. s[2] follows the video,
        // with its 250. s[3] comes after reopening, with the cooldown.
        string[] s = run.Screens;
        const string redeemed = "UI/RedeemedCreditsDialog/Content/CreditsText", message = "UI/WatchToEarnDialog/Content/Message";
        Assert.Equal("You have earned\\n40 Credits!", Shown(s[0], redeemed));
        Assert.Equal("Watch a video to earn free credits!", Shown(s[1], message));
        // The lobby's watch label already counts down from just under four hours.
        Assert.StartsWith("3:59:", Shown(s[1], "Lobby/WatchButton/Label"));
        Assert.Equal("You have earned\\n250 Credits!", Shown(s[2], redeemed));
        Assert.StartsWith("Your bonus is ready in 3:59:", Shown(s[3], message));
        Assert.Contains("offerWallShown", run.Log);
        // 40 points, the 500 daily bonus of level 1 and the 250 of the video
        Assert.Equal(1790, Credits(run.SavedUser));
    }

    [Fact]
    public void GiftsAndInvitesGoToTheTangoFriendsOnceADay()
    {
        HostRun run = HostRun.Run("wait 3\npress EarnButton\nwait 1\nshow\npress SendButton\nwait 1\npress EarnButton\nwait 1\nshow\n"
            + "press MFSDialog/CloseButton\npress InviteFriendsButton\nwait 1\nshow\npress SendButton\nwait 1\npress NextLobbyButton\nwait 3\n", ("SLOTS_TANGO", Tango()));
        // s[0] is the gift list with both friends, the second row's path carrying the #2 suffix.
        // s[1] is that list reopened after sending. s[2] is the invite list. The script then sends
        // the invite and moves to the next lobby.
        string[] s = run.Screens;
        Assert.Equal("button_sendgifts", Shown(s[0], "UI/MFSDialog/SendButtonSprite"));
        Assert.Equal("Bo Chan", Shown(s[0], "UI/MFSDialog/ScrollContent/MFSRow(Clone)/NameText"));
        Assert.Equal("Cy Dee", Shown(s[0], "UI/MFSDialog/ScrollContent/MFSRow(Clone)#2/NameText"));
        Assert.StartsWith("You have sent gifts to all your friends", Shown(s[1], "UI/MFSDialog/NoFriendText"));
        // only the friend without the game is invited
        Assert.Equal("button_send_invites", Shown(s[2], "UI/MFSDialog/SendButtonSprite"));
        Assert.Equal("Cy Dee", Shown(s[2], "UI/MFSDialog/ScrollContent/MFSRow(Clone)/NameText"));
        Assert.DoesNotContain("Bo Chan", s[2]);
        // The gift went to t2 and t3 in one message whose link carries the sender's id t1, while
        // the invite went only to t3.
        Assert.Contains("\"You have a new gift!\" to t2,t3: IOS=" + Scheme + "://gift/t1/", run.Log);
        Assert.Contains(" to t3: IOS=" + Scheme + "://invite ", run.Log);
        // saved by the next lobby
        Assert.Equal(1, run.SavedUser.GetProperty("Resources").GetProperty("Invites_Sent").GetProperty("Count").GetDouble());
    }

    [Fact]
    public void GiftLinksPayTwicePerFriendTenInAllAndNotWhenExpired()
    {
        // Link times are FILETIME ticks, 100 ns units since 1601 UTC, so a minute is
        // TimeSpan.TicksPerMinute.
        long now = DateTime.UtcNow.ToFileTimeUtc(), minute = TimeSpan.TicksPerMinute;
        Func<string, long, string> link = (friend, time) => "link " + Scheme + "://gift/" + friend + "/" + time + "/TangoGift\nwait 1\nshow\n";
        // Each link adds a screen. s[0] and s[1] pay for t2, s[2] refuses t2's third gift and s[3]
        // refuses t3's four-day-old gift. The loop adds s[4] to s[11], and f9 makes s[12].
        string script = "wait 3\n" + link("t2", now) + link("t2", now - minute) + link("t2", now - 2 * minute) + link("t3", now - 4 * TimeSpan.TicksPerDay);
        // i / 2 is integer division, giving f0, f0, f1, f1 up to f3, f3, each a minute older:
        // eight more paid gifts, ten in all with t2's two.
        for (int i = 0; i < 8; i++)
            script += link("f" + i / 2, now - i * minute);
        HostRun run = HostRun.Run(script + link("f9", now), ("SLOTS_TANGO", Tango()));
        string[] s = run.Screens;
        const string text = "UI/GiftDialog/Text";
        Assert.Equal("You have received a gift of 200 Credits from Bo", Shown(s[0], text));
        Assert.Equal("You have received a gift of 200 Credits from Bo", Shown(s[1], text));
        Assert.Contains("limit of gifts from this friend today (2)", Shown(s[2], text));
        Assert.Equal("Sorry, this gift has expired.", Shown(s[3], text));
        Assert.Equal("You have received a gift of 200 Credits from a friend", Shown(s[11], text));
        Assert.Contains("limit for gifts collected (10)", Shown(s[12], text));
        // Ten paid gifts of 200 on the starting 1,000: 1000 + 2000 = 3000.
        Assert.Equal(3000, Credits(run.SavedUser));
    }

    [Fact]
    public void ARewardLinkRaisesTheLevelAndTheNextLobbyOffersTheCrossPromotion()
    {
        // Bytes served as the cross-promotion image in the content map below.
        byte[] png = { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 32 };
        // HostRun.Content maps addresses to bytes: the level reward file under
        // PlatformConstants.S3_BASE and the image. Its folder reaches the run as SLOTS_CONTENT.
        string content = HostRun.Content((PlatformConstants.S3_BASE + "/Rewards/lvl6.bytes", System.IO.File.ReadAllBytes(Path.Combine(Workbooks.Root, "tests", "Data", "LevelReward.bytes"))),
            ("https://cdn.example/slots/Promo/slotsquest.png", png));
        // The first show precedes the reward link and the second follows it by six seconds. The
        // third captures the next lobby before its cross-promotion sprite is pressed.
        HostRun run = HostRun.Run("wait 3\nshow\nlink " + Scheme + "://reward/lvl6\nwait 6\nshow\npress NextLobbyButton\nwait 5\nshow\npress CrossPromoSprite\n", ("SLOTS_CONTENT", content));
        string[] s = run.Screens;
        Assert.Equal("text_1", Shown(s[0], "Lobby/LevelUI/LevelHundreds"));
        Assert.DoesNotContain("CrossPromoSprite", s[0]);
        // LevelReward: Exp set to 500 (level 6) and 250 credits added
        Assert.Equal("text_6", Shown(s[1], "Lobby/LevelUI/LevelHundreds"));
        Assert.Equal("1,250.00", Shown(s[1], "Lobby/CreditsText"));
        Assert.StartsWith("Lobby2", s[2]);
        Assert.Equal("Image", Shown(s[2], "Lobby/CrossPromoSprite"));
        Assert.Contains("OpenURL: market://details?id=com.examplestudio.SlotsQuest", run.Log);
    }

    [Fact]
    public void ABigWinCompletesQuestsThatPayAndGoesOnTheLeaderboard()
    {
        // every reel all Tigers; EconomyBundles overrides GameCenter to 2, which signs in to the leaderboard
        string resources = HostRun.Resources(("SlotMachineConfigs/Jungle", "JungleTigers"), ("Bundles", "EconomyBundles"));
        // Plays Jungle once and shows the quest dialog (s[1]), then the quest list inside the slot
        // (s[2]). After Escape returns to the lobby it shows the list again (s[3]). The last press
        // opens the leaderboard.
        HostRun run = HostRun.Run("wait 3\nshow\npress Jungle/PlayButton\nwait 5\npress HelpCloseButton\npress SpinButton\nwait 30\nshow\n"
            + "press CollectButton\nwait 1\npress CollectButton\nwait 10\npress QuestButton\nshow\npress CloseButton\nkey Escape\nwait 5\n"
            + "press QuestButton\nshow\npress CloseButton\npress LeaderboardButton\n", ("SLOTS_RESOURCES", resources));
        string[] s = run.Screens;
        Assert.Contains("Lobby/LeaderboardButton = <button>", s[0]);
        Assert.Equal("Multiplier Master I", Shown(s[1], "UI/QuestCompleteDialog/Content/Title"));
        Assert.Equal("500 Credits\\n10 Diamonds", Shown(s[1], "UI/QuestCompleteDialog/Content/Reward"));
        JsonElement user = run.SavedUser;
        // The exact win is read back from the saved Jungle inflow, and progress text and credits
        // follow from it. A win of 7,200 reads "7,200 / 5,000". Credits come to 1000 − 5 + 7200 +
        // 1000 = 9,195, the 5 being the spin's cost.
        double win = Inflow(user, "Jungle");
        string progress = "/Text2 = \"" + win.ToString("#,0") + " / 5,000\"";
        Assert.StartsWith("Slot", s[2]);
        Assert.Contains(progress, s[2]);
        Assert.StartsWith("Lobby1", s[3]);
        Assert.Contains(progress, s[3]);
        // two quests paid 500 each: Multiplier Master I and High Roller I
        Assert.Equal(1000, Inflow(user, "quests"));
        Assert.Equal(1000 - 5 + win + 1000, Credits(user));
        Assert.Contains("[Leaderboard] showing " + PlatformConstants.HIGHEST_WIN_LEADERBOARD_NAME + ": best " + win + " of 1 scores", run.Log);
    }

    [Fact]
    public void InstallIncentivesNotifyAndPayOnTheirDay()
    {
        // A save folder of its own, shared by both runs so the second loads the user the first
        // saved; it is deleted at the end only when every assertion passes.
        string save = Path.Combine(Path.GetTempPath(), "economy-" + Guid.NewGuid().ToString("N"));
        HostRun first = HostRun.Run("wait 3\n", ("SLOTS_SAVE", save));
        foreach (int id in new[] { 11000, 12000, 13000, 14000, 15000 })
            Assert.Contains("scheduled #" + id + " in ", first.Log);
        // the day-1 incentive falls due: its target an hour ago in every save
        foreach (string file in Directory.GetFiles(save, "User*.dat"))
        {
            var saved = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(file));
            saved["Data"]["PendingIncentives"][0]["TargetTime"] = DateTime.UtcNow.AddHours(-1);
            System.IO.File.WriteAllText(file, saved.ToJsonString());
        }
        // The due incentive pays 500 on the starting 1,000, shown as 1,500.00. It then leaves the
        // pending list, four remaining, and is not scheduled again while #12000 still is.
        HostRun second = HostRun.Run("wait 6\nshow\n", ("SLOTS_SAVE", save));
        Assert.Equal("1,500.00", Shown(second.Screens[0], "Lobby/CreditsText"));
        Assert.DoesNotContain("scheduled #11000", second.Log);
        Assert.Contains("scheduled #12000 in ", second.Log);
        Assert.Equal(4, second.SavedUser.GetProperty("PendingIncentives").GetArrayLength());
        Assert.Equal(500, Inflow(second.SavedUser, "Incentive"));
        // the same user keeps the variants hashed from its id
        Func<HostRun, string> experiments = r => r.Log.Split('\n').First(l => l.Contains("Event experiments"));
        Assert.Equal(experiments(first), experiments(second));
        Directory.Delete(save, true);
    }

    [Fact]
    public void TheFacebookDialogPaysForLoggingInLikingAndInvitingOnce()
    {
        // an account that likes the fan page, with two friends without the game whom the first request dialog invites;
        // the like is seen when the dialog opens again
        string account = File("fb.json", "{ \"userId\": \"1001\", \"likes\": [\"" + UserManager.FAN_PAGE_ID + "\"], \"requestPicks\": [[\"2\", \"3\"]],"
            + " \"friends\": [{ \"id\": \"2\", \"first_name\": \"Bo\", \"installed\": false }, { \"id\": \"3\", \"first_name\": \"Cy\", \"installed\": false }] }");
        string again = "press FBViralDialog/Content/CloseButton\npress FacebookButton\nwait 1\nshow\n";
        // s[0] is taken on opening and s[1] after logging in. s[2] follows liking and reopening,
        // s[3] inviting, and s[4] reopening again. So the like reads done only from s[2] and the
        // invite from s[3].
        HostRun run = HostRun.Run("wait 3\npress FacebookButton\nshow\npress LogInButton\nwait 1\nshow\npress LikeButton\nwait 1\n" + again
            + "press InviteButton\nwait 1\nshow\n" + again + "wait 5\n", ("SLOTS_FACEBOOK", account));
        string[] s = run.Screens;
        Func<int, string, string> shown = (i, name) => Shown(s[i], "Lobby/FBViralDialog/Content/" + name);
        Assert.Equal(("2,000", "1,000", "50,000"), (shown(0, "LogInRewardAmount"), shown(0, "LikeRewardAmount"), shown(0, "FriendRewardAmount")));
        Assert.Equal(new[] { "facebookconnect", "done", "done", "done", "done" }, s.Select((_, i) => shown(i, "LogInButton")));
        Assert.Equal(new[] { "like", "like", "done", "done", "done" }, s.Select((_, i) => shown(i, "LikeButton")));
        Assert.Equal(new[] { "invitefriends", "invitefriends", "invitefriends", "done", "done" }, s.Select((_, i) => shown(i, "InviteButton")));
        Assert.Contains("OpenURL: https://www.facebook.com/" + UserManager.FAN_PAGE_ID + "?ref=app", run.Log);
        // log in 2,000, like 1,000 and the invite bounty of 50 for each friend, once
        Assert.Equal(1000 + 2000 + 1000 + 100, Credits(run.SavedUser));
    }

    // ---- in this process: what only a test may do ----

    static bool started;

    /// <summary>The game in this process, up to the lobby, once (its singletons can't start twice).</summary>
    static void Lobby()
    {
        // GameConfig.Instance is shared across tests, so Game's workbook is reloaded on every
        // call, ahead of the started guard, whatever another test loaded last.
        GameConfig.Instance.LoadConfig(Workbooks.Res("Game")); // other tests load their own
        if (started) return;
        started = true;
        string dir = Path.Combine(Path.GetTempPath(), "economy-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Settings.ResourcesFolder = Path.Combine(Workbooks.Root, "002_Engine", "Resources");
        Settings.SaveFolder = dir;
        Player.EchoLog = false;
        // Scenes and machines are registered before PreLobby loads; three seconds of play then
        // reach the lobby, as "wait 3" does in the scripts.
        Scenes.Register();
        Machines.Register();
        Player.LoadScene("PreLobby");
        Player.Run(3);
    }

    /// <summary>
    /// Returns the first object of that name whose path contains parent + "/", so the same name
    /// under another parent is skipped; First throws when none matches.
    /// </summary>
    static GameObject Find(string parent, string name) => Player.FindAll(name).First(g => Player.PathOf(g).Contains(parent + "/"));

    static void Press(string parent, string name)
    {
        // The press must be accepted, or the test fails here; one second of play then lets it take
        // effect.
        Assert.True(Tk2d.Click(Find(parent, name).GetComponent<tk2dUIItem>()));
        Player.Run(1);
    }

    [Fact]
    public void ATestsOwnApprovalBuysOnePackAndMakesAPayer()
    {
        Lobby();
        User user = UserManager.Instance.User;
        double credits = user.Credits;
        Press("Lobby", "PurchaseButton");
        Press("PurchaseDialog", "Row4");
        // Approval comes just before Buy, so unlike the scripted run this purchase succeeds.
        Billing.ApproveNextPurchase();
        Press("PurchaseDialog", "BuyButton");
        Player.Run(6);
        // The Row4 pack at 4.99 grants 12,000 credits, all recorded as purchase inflow.
        Assert.Equal(credits + 12000, user.Credits);
        // The lobby text uses "{0:#,###0.00}", so credits of 13,000 read "13,000.00".
        Assert.Equal(string.Format("{0:#,###0.00}", user.Credits), Tk2d.Text(Find("Lobby", "CreditsText").GetComponent<tk2dTextMesh>()));
        Assert.False(Find("PurchaseDialog", "Content").activeSelf);
        Assert.True(user.Stats.PayerStatus);
        Assert.Equal((4.99, 4.99, 1), (user.Stats.SumPurchases, user.Stats.FirstPurchasePrice, user.Stats.TotalTransactions));
        Assert.Equal(12000, user.Stats.CreditInflow["purchase"]);
    }
}
