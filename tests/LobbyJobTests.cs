/*
 * Starts the game host as a separate process for each run, drives it with a scripted list of
 * commands, and then checks the printed screens, the game's log and the last saved user. Screens
 * are numbered from zero, one for each `show` in the script. Some tests pass a kept folder as
 * SLOTS_SAVE so that later runs load what earlier runs saved. Those tests must delete the folder
 * themselves, because HostRun only removes folders it created. Tango files and content folders are
 * built before a run and passed in as SLOTS_TANGO or SLOTS_CONTENT.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Engine;
using Xunit;

/// <summary>
/// The start, the Tango sign-in, the lobby, choosing a machine, the lobby's network updates and the
/// daily bonus, through the host.
/// </summary>
public class LobbyJobTests
{
    /// <summary>
    /// Only builds a unique temp path and creates nothing. HostRun.Start uses it as the save folder
    /// when it is passed as SLOTS_SAVE, and Tango adds ".json" to it to name its file.
    /// </summary>
    static string Kept() => Path.Combine(Path.GetTempPath(), "lobbyjob-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Returns null when the screen has no line for the path. Lines ending in "&lt;button&gt;" are
    /// skipped too, so a null does not prove that the button is absent.
    /// </summary>
    static string Shown(HostRun run, int screen, string path) => HostRun.Shown(run.Screens[screen], path);

    /// <summary>
    /// GetProperty throws when the resource is missing from the save, so this only suits resources
    /// the game always saves.
    /// </summary>
    static double Count(HostRun run, string resource) =>
        run.SavedUser.GetProperty("Resources").GetProperty(resource).GetProperty("Count").GetDouble();

    /// <summary>
    /// Reads from the same tests/Data folder that HostRun.Resources copies replacement workbooks
    /// from.
    /// </summary>
    static byte[] Data(string name) => File.ReadAllBytes(Path.Combine(Workbooks.Root, "tests", "Data", name + ".bytes"));

    /// <summary>
    /// Rewrites every rotating save so that the edit holds whichever one the game treats as newest.
    /// Backup.dat does not match the pattern and stays untouched.
    /// </summary>
    static void EditSaves(string save, Func<string, string> edit)
    {
        foreach (string file in Directory.GetFiles(save, "User*.dat"))
            File.WriteAllText(file, edit(File.ReadAllText(file)));
    }

    /// <summary>A Tango file with a profile, two friends who play and one who doesn't, and these flags.</summary>
    static string Tango(string flags)
    {
        // A composite format string: the doubled braces print literal braces, {0} fills both the
        // account ID and the first name, and {1} is written as a raw JSON boolean for
        // AppInstalled.
        string file = Kept() + ".json", friend = "{{ \"AccountId\": \"{0}\", \"FirstName\": \"{0}\", \"LastName\": \"L\", \"ProfilePhotoUrl\": \"\", \"AppInstalled\": {1}, \"SupportedPlatforms\": [\"ANDROID\"] }}";
        // The flags are inserted as raw JSON members ahead of "profile", so callers pass them
        // already quoted, e.g. "\"signIn\": false".
        File.WriteAllText(file, "{ " + flags + ", \"profile\": { \"AccountId\": \"t1\", \"FirstName\": \"Ann\", \"LastName\": \"Lee\", \"ProfilePhotoUrl\": \"\", \"Gender\": \"FEMALE\", \"Birthday\": \"1990-04-01\" }, \"friends\": ["
            + string.Format(friend, "t2", "true") + ", " + string.Format(friend, "t3", "true") + ", " + string.Format(friend, "t4", "false") + "] }");
        // The file is kept outside HostRun's cleanup, so each caller deletes it after its run.
        return file;
    }

    /// <summary>The remote machine's bundle address, as the game computes it.</summary>
    static string HimalayasUrl() =>
        new BundleConfig(Workbooks.Res("Bundles")).GetBundle("Himalayas").GetURL("Android/", PlatformConstants.GAME_VERSION + "/");

    /// <summary>A content server with a newer Bundles file (Himalayas, remote, at level 1) and, if given, the machine's bundle.</summary>
    static string Server(bool withBundle)
    {
        var files = new[] { (PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Bundles.bytes", Data("BundlesHimalayas1")), (HimalayasUrl(), new byte[1]) };
        // With withBundle false only the Bundles file is served. The machine shows as remote, but
        // its download cannot succeed, which is the network-issues case.
        return HostRun.Content(files.Take(withBundle ? 2 : 1).ToArray());
    }

    [Fact]
    public void ANewPlayerCollectsTheBonusOnceIn4HoursAndComesBackFromTheSavesOrTheBackup()
    {
        string save = Kept();
        try
        {
            // The second press comes while the 4-hour wait is running and pays nothing, so screens
            // 1 and 2 both show 1,000 + 500 = 1,500.
            HostRun first = HostRun.Run("wait 3\nshow\npress Lobby/CollectButton\nwait 7\nshow\npress Lobby/CollectButton\nwait 7\nshow\n", ("SLOTS_SAVE", save));
            Assert.Contains("NEW USER", first.Log);
            Assert.Equal("1,000.00", Shown(first, 0, "Lobby/CreditsText"));
            Assert.Equal("1,500.00", Shown(first, 1, "Lobby/CreditsText"));
            Assert.Equal("button_bonus_disabled", Shown(first, 1, "Lobby/CollectButton"));
            Assert.StartsWith("3:59:5", Shown(first, 1, "Lobby/CollectButton/Label"));
            Assert.Equal("1,500.00", Shown(first, 2, "Lobby/CreditsText"));
            // Four hours is 14,400 s, and the pattern accepts 14,300 to 14,499 s. This allows for
            // the seconds that pass before the notification is scheduled.
            Assert.Matches(@"\[Notifications\] scheduled #2000 in 14[34]\d\d s", first.Log);
            // each save went to the next of the three files
            Assert.Equal(new[] { 0, 1, 2 }, new[] { "User4", "User5", "User6" }.Select(f =>
                JsonDocument.Parse(File.ReadAllText(Path.Combine(save, f + ".dat"))).RootElement.GetProperty("Data").GetProperty("SaveCycle").GetInt32()));

            // the saved player, 5 hours later, collects again and quits in a machine after a spin
            EditSaves(save, s => Regex.Replace(s, "\"LastCollection\": \"[^\"]*\"", "\"LastCollection\": \"" + DateTime.Now.AddHours(-5).ToString("o") + "\""));
            // The quest dialog opened by the collect is closed first, so that Jungle's play button
            // can be pressed.
            HostRun second = HostRun.Run("wait 3\nshow\npress Lobby/CollectButton\nwait 7\nshow\npress QuestCompleteDialog/Content/CollectButton\npress Jungle/PlayButton\nwait 5\npress HelpCloseButton\npress SpinButton\nwait 10\n", ("SLOTS_SAVE", save));
            Assert.DoesNotContain("NEW USER", second.Log);
            Assert.Equal("button_bonus_collect", Shown(second, 0, "Lobby/CollectButton"));
            Assert.Equal("1,500.00", Shown(second, 0, "Lobby/CreditsText"));
            // The bonus is collectable again because LastCollection was moved 5 hours back, so
            // 1,500 + 500 = 2,000.
            Assert.Equal("2,000.00", Shown(second, 1, "Lobby/CreditsText"));
            Assert.Equal(1, second.SavedUser.GetProperty("Stats").GetProperty("SpinCount").GetInt32());

            // broken saves: the backup made at the last lobby start, brought forward by Mini.dat
            EditSaves(save, s => "broken");
            // Every User*.dat now holds unparseable text, so only Backup.dat and Mini.dat are left
            // to load from.
            HostRun third = HostRun.Run("wait 3\nshow\n", ("SLOTS_SAVE", save));
            Assert.Contains("Blob_Load_Backup_Success", third.Log);
            Assert.Contains("LoadFromMiniData", third.Log);
            // The lobby text is parsed with grouping separators in the invariant culture and
            // compared with the second run's last saved count.
            Assert.Equal(Count(second, "Credits"), double.Parse(Shown(third, 0, "Lobby/CreditsText"), NumberStyles.Number, CultureInfo.InvariantCulture));
            Assert.Equal(Count(second, "Exp"), Count(third, "Exp"));

            // the backup broken too: a new player
            EditSaves(save, s => "broken");
            // EditSaves does not touch Backup.dat, so it is broken here separately to leave the
            // game nothing to load.
            File.WriteAllText(Path.Combine(save, "Backup.dat"), "broken");
            HostRun fourth = HostRun.Run("wait 3\nshow\n", ("SLOTS_SAVE", save));
            Assert.Contains("NEW USER", fourth.Log);
            Assert.Equal("1,000.00", Shown(fourth, 0, "Lobby/CreditsText"));
        }
        finally
        {
            // Deleted here because a save folder passed in the settings is never removed by
            // HostRun.
            Directory.Delete(save, true);
        }
    }

    [Fact]
    public void ASignedInTangoPlayerCollectsTheBonusWithTheFriendBonus()
    {
        string tango = Tango("\"authenticated\": true");
        // The dialog opens on the first press, and its own CollectButton pays the bonus.
        HostRun run = HostRun.Run("wait 3\nshow\npress Lobby/CollectButton\nwait 1\nshow\npress CollectBonusDialog/Content/CollectButton\nwait 7\nshow\n", ("SLOTS_TANGO", tango));
        File.Delete(tango);
        Assert.Contains("Lobby/InviteFriendsButton = <button>", run.Screens[0]);
        Assert.Equal("2", Shown(run, 1, "Lobby/CollectBonusDialog/Content/TotalFriends"));
        Assert.Equal("500", Shown(run, 1, "Lobby/CollectBonusDialog/Content/BaseBonus"));
        // The test expects the two friends whose AppInstalled is true to add 200 to the base 500,
        // so the credits become 1,000 + 700 = 1,700.
        Assert.Equal("700", Shown(run, 1, "Lobby/CollectBonusDialog/Content/TotalBonus"));
        Assert.Equal("1,700.00", Shown(run, 2, "Lobby/CreditsText"));
        Assert.Equal("Ann", run.SavedUser.GetProperty("TangoProfile").GetProperty("FirstName").GetString());
        // All three friends are saved, including the one without the app.
        Assert.Equal(3, run.SavedUser.GetProperty("TangoFriends").EnumerateObject().Count());
    }

    [Fact]
    public void AFailedTangoSignInOffersLoginAgainOrGuest()
    {
        string tango = Tango("\"signIn\": false");
        // The first OK dismisses the failure, Login tries again and fails, the next OK dismisses
        // that, and Guest carries on to the lobby.
        HostRun run = HostRun.Run("wait 3\nshow\npress OkButton\nwait 1\nshow\npress LoginButton\nwait 1\npress OkButton\nwait 1\npress GuestButton\nwait 3\nshow\n", ("SLOTS_TANGO", tango));
        File.Delete(tango);
        Assert.StartsWith("PreLobby", run.Screens[0]);
        Assert.Equal("sign-in was not completed", Shown(run, 0, "UI/GiftDialog/Text"));
        Assert.Contains("UI/TangoAuthDialog/LoginButton = <button>", run.Screens[1]);
        Assert.Contains("UI/TangoAuthDialog/GuestButton = <button>", run.Screens[1]);
        // One attempt at the start and one from LoginButton.
        Assert.Equal(2, Regex.Matches(run.Log, "AUTH TANGO").Count);
        Assert.StartsWith("Lobby1", run.Screens[2]);
        Assert.DoesNotContain("InviteFriendsButton", run.Screens[2]);
    }

    [Fact]
    public void TheLobbyPagesAndMapPins()
    {
        // Pressing the pin a second time hides its sign again.
        HostRun run = HostRun.Run("wait 3\npress MayanPin\nwait 1\nshow\npress MayanPin\nwait 1\nshow\npress NextLobbyButton\nwait 3\nshow\npress LastLobbyButton\nwait 3\nshow\n");
        Assert.Contains("Lobby/Map/MayanPin/MayanSign = <button>", run.Screens[0]);
        Assert.DoesNotContain("JungleSign", run.Screens[0]);
        Assert.DoesNotContain("Sign =", run.Screens[1]);
        Assert.StartsWith("Lobby2", run.Screens[2]);
        Assert.Equal("level_24", Shown(run, 2, "Lobby/Himalayas/PlayButton"));
        Assert.StartsWith("Lobby1", run.Screens[3]);
        Assert.Contains("Lobby/Jungle/PlayButton = <button>", run.Screens[3]);
        // Going back with LastLobbyButton leaves page 1 as the saved lobby.
        Assert.Equal(1, run.SavedUser.GetProperty("CurrentLobby").GetInt32());
    }

    [Fact]
    public void AUserModChangesTheProfileOnceAndItsOkReloadsTheLobby()
    {
        string save = Kept();
        try
        {
            // This first run only creates a user so that its ID can be read, because the UserMod
            // address is built from that ID. The save folder is kept for the next run.
            string id = HostRun.Run("wait 3\n", ("SLOTS_SAVE", save)).SavedUser.GetProperty("UserID").GetString();
            string content = HostRun.Content((PlatformConstants.S3_BASE + "/Users/" + id + "/UserMod.bytes", Data("UserModLevel12")));
            HostRun run = HostRun.Run("wait 3\nshow\npress OKButton\nwait 3\nshow\npress Jungle/PlayButton\nwait 5\npress HelpCloseButton\nkey Escape\nwait 3\nshow\n",
                ("SLOTS_SAVE", save), ("SLOTS_CONTENT", content));
            Assert.Equal("Your account was restored", Shown(run, 0, "Lobby/UserModNotif/Text"));
            Assert.Equal("1,000.00", Shown(run, 0, "Lobby/CreditsText"));
            // No tens digit is shown before the mod. After OK, level 12 shows as text_1 and
            // text_2.
            Assert.Null(Shown(run, 0, "Lobby/LevelUI/LevelTens"));
            // level 12 and the new credits, and the mod does not run again
            Assert.Equal("25,000.00", Shown(run, 1, "Lobby/CreditsText"));
            Assert.Equal("text_1", Shown(run, 1, "Lobby/LevelUI/LevelHundreds"));
            Assert.Equal("text_2", Shown(run, 1, "Lobby/LevelUI/LevelTens"));
            Assert.DoesNotContain("UserModNotif", run.Screens[1]);
            // after the reload a machine still plays and Escape leads back to the lobby
            Assert.StartsWith("Lobby1", run.Screens[2]);
            Assert.DoesNotContain("UserModNotif", run.Screens[2]);
            // The history entry is what stops the mod running on later loads.
            Assert.Equal("fix-12", run.SavedUser.GetProperty("UserModHistory")[0].GetString());
        }
        finally
        {
            Directory.Delete(save, true);
        }
    }

    [Fact]
    public void ARemoteMachineUnlockedByTheServersBundlesDownloadsWithItsBarOrShowsNetworkIssues()
    {
        // The `show` straight after the press catches the download bar at 0.00, before the
        // 5-second wait reaches the slot scene.
        HostRun run = HostRun.Run("wait 3\npress NextLobbyButton\nwait 3\nshow\npress Himalayas/PlayButton\nshow\nwait 5\nshow\n", ("SLOTS_CONTENT", Server(true)));
        Assert.Contains("BundleFile_Applied", run.Log);
        Assert.StartsWith("Lobby2", run.Screens[0]);
        // A null here means there is no sprite line for the play button. A button line, which
        // Shown skips, could still be present.
        Assert.Null(Shown(run, 0, "Lobby/Himalayas/PlayButton"));
        Assert.Equal("<bar 0.00>", Shown(run, 1, "Lobby/Himalayas/DownloadProgressBar"));
        Assert.StartsWith("Slot", run.Screens[2]);
        Assert.Contains("Himalayas(Clone)/", run.Screens[2]);

        // A fresh save and a server without the bundle, so the download fails and the dialog's OK
        // returns to page 2.
        HostRun failed = HostRun.Run("wait 3\npress NextLobbyButton\nwait 3\npress Himalayas/PlayButton\nwait 1\nshow\npress OKButton\nwait 1\nshow\n", ("SLOTS_CONTENT", Server(false)));
        Assert.Contains("Lobby/NetworkIssuesDialog/OKButton = <button>", failed.Screens[0]);
        Assert.DoesNotContain("DownloadProgressBar", failed.Screens[0]);
        Assert.StartsWith("Lobby2", failed.Screens[1]);
        Assert.DoesNotContain("NetworkIssuesDialog", failed.Screens[1]);
    }

    [Fact]
    public void PlayingAMachinePreloadsRemoteBundlesSoTheyOpenAtOnce()
    {
        // The 15 seconds in Jungle give the preload time to finish, so Himalayas is already a Slot
        // screen on the `show` right after its press.
        HostRun run = HostRun.Run("wait 3\npress Jungle/PlayButton\nwait 15\nkey Escape\nwait 3\npress NextLobbyButton\nwait 3\npress Himalayas/PlayButton\nshow\n", ("SLOTS_CONTENT", Server(true)));
        Assert.Contains("DONE PRELOADING: " + HimalayasUrl(), run.Log);
        Assert.StartsWith("Slot", run.Screens[0]);
    }
}
