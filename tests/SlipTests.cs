using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

/// <summary>
/// Slips mended in 002_Engine, each through the game as the host runs it.
/// </summary>
public class SlipTests
{
    static double Resource(JsonElement user, string name) =>
        user.GetProperty("Resources").TryGetProperty(name, out JsonElement r) ? r.GetProperty("Count").GetDouble() : 0;

    [Fact]
    public void AWinOrALossResetsTheOtherStreakPerSpinValuesHoldOneSpinAndDiamondsAddUp()
    {
        string resources = HostRun.Resources(("SlotMachineConfigs/Jungle", "SpinAlwaysWins"), ("SlotMachineConfigs/Mayan", "SpinNeverWins"), ("Bundles", "SpinBundlesMayan1"));
        // a loss on Mayan, two wins of 20 (4 x the bet of 5) on Jungle - the second press ends the first win's display - and a loss on Mayan
        string mayan = "press Mayan/PlayButton\nwait 5\npress HelpCloseButton\npress SpinButton\nwait 4\nkey Escape\nwait 3\n";
        HostRun run = HostRun.Run("wait 3\n" + mayan + "press Jungle/PlayButton\nwait 5\npress HelpCloseButton\npress SpinButton\nwait 6\npress SpinButton\npress SpinButton\nwait 6\nkey Escape\nwait 3\n" + mayan + "press QuestButton\nshow\n",
            ("SLOTS_RESOURCES", resources));
        JsonElement user = run.SavedUser;
        Assert.Equal(4, user.GetProperty("Stats").GetProperty("SpinCount").GetInt32());
        Assert.Equal(0, Resource(user, "Concurrent_Win"));
        Assert.Equal(1, Resource(user, "Concurrent_Loss"));
        Assert.Equal(20, Resource(user, "Single_Spin_Absolute"));
        Assert.Equal(4, Resource(user, "Single_Spin_Multiplier"));
        // every spin brings 7.5 diamonds, which the Diamond Hunter quest counts over all spins
        Assert.Equal(30, Resource(user, "Single_Spin_Diamonds"));
        Assert.Matches(@"QuestRow\(Clone\)(#\d+)?/Text0 = ""Diamond Hunter I""\n.*Text1 = .*\n.*Text2 = ""30 / 500""", run.Out);
    }

    [Fact]
    public void EscapeWhileTheMachineLoadsGoesBackToTheLobby()
    {
        // the machine appears a second after the Slot scene loads; Escape comes on its first frame
        HostRun run = HostRun.Run("wait 3\npress Jungle/PlayButton\nshow\nkey Escape\nwait 3\nshow\n");
        Assert.StartsWith("Slot", run.Screens[0]);
        Assert.DoesNotContain("Jungle(Clone)", run.Screens[0]);
        Assert.StartsWith("Lobby1", run.Screens[1]);
    }

    /// <summary>
    /// The game reaches SlotLoader with a machine missing from the user's bundle config one way: the
    /// remote Himalayas card (first, at level 1) is tapped, its promoted download lands, and the card's own
    /// tap to enter comes on the frame the lobby's downloaded Bundles (Himalayas renamed Everest) replace
    /// the bundled ones. The first tap is tried on five frames from the lobby's first; one lands so.
    /// </summary>
    [Fact]
    public void AMachineTheDownloadedBundlesDropGoesBackToTheLobby()
    {
        var settings = new Func<(string, string)[]>(() => new[] {
            ("SLOTS_RESOURCES", HostRun.Resources(("Bundles", "SpinBundlesRemoteFirst"))),
            ("SLOTS_CONTENT", HostRun.Content((PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Bundles.bytes", File.ReadAllBytes(Path.Combine(Workbooks.Root, "tests", "Data", "SpinBundlesWithoutHimalayas.bytes"))),
                ("https://cdn.example/slots/Bundles/1.11.0/Android/Himalayas.unity3d", new byte[1]))) });
        string frames = string.Concat(Enumerable.Repeat("wait 0.0333\nshow\n", 30));
        int lobby = Array.FindIndex(HostRun.Run(frames, settings()).Screens, s => s.StartsWith("Lobby1")) + 1;
        HostRun[] runs = Enumerable.Range(lobby, 5).Select(n => HostRun.Run(string.Concat(Enumerable.Repeat("wait 0.0333\n", n)) + "press Himalayas/PlayButton\nwait 3\nshow\n", settings())).ToArray();
        HostRun missing = Assert.Single(runs, r => r.Log.Contains("Downloading: Himalayas") && !r.Log.Split("Downloading: Himalayas")[1].Contains("LOADING:"));
        Assert.StartsWith("Lobby1", missing.Screens[0]);
        Assert.DoesNotContain("Exception", missing.Log);
    }

    [Fact]
    public void ASecondStartTakesAHigherMiniDatWithinItsBounds()
    {
        string save = Path.Combine(Path.GetTempPath(), "slips-" + Guid.NewGuid().ToString("N"));
        try
        {
            HostRun.Run("wait 3\n", ("SLOTS_SAVE", save));
            // 500 credits and 40 Exp ahead of the save: less than a level (50 Exp) and 1,000,000 credits
            File.WriteAllText(Path.Combine(save, "Mini.dat"), "1500,40");
            HostRun second = HostRun.Run("wait 3\nshow\n", ("SLOTS_SAVE", save));
            // 60 Exp ahead: more than a level, left out
            File.WriteAllText(Path.Combine(save, "Mini.dat"), "2000,100");
            HostRun third = HostRun.Run("wait 3\nshow\n", ("SLOTS_SAVE", save));
            Assert.Equal("1,500.00", HostRun.Shown(second.Screens[0], "Lobby/CreditsText"));
            Assert.Equal(40, Resource(second.SavedUser, "Exp"));
            Assert.Equal("1,500.00", HostRun.Shown(third.Screens[0], "Lobby/CreditsText"));
            Assert.Equal(40, Resource(third.SavedUser, "Exp"));
        }
        finally
        {
            Directory.Delete(save, true);
        }
    }
}
