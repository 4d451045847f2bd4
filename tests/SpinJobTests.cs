using System.Linq;
using System.Text.Json;
using Xunit;

/// <summary>
/// Spinning a machine as a player does (spin, stop, flick, bet, autospin), through the host, on forced
/// machines: SpinAlwaysWins (reels Tiger, Tiger, Tiger, Ten, Jack; two lines of 3 x Tiger = 2 x bet each)
/// in place of Jungle, SpinNeverWins (Ten, Jack, Queen, King, Ace on one line) in place of Mayan, which
/// SpinBundlesMayan1 opens at level 1.
/// </summary>
public class SpinJobTests
{
    const string Jungle = "wait 3\npress Jungle/PlayButton\nwait 5\npress HelpCloseButton\n";

    static string Resources() => HostRun.Resources(("SlotMachineConfigs/Jungle", "SpinAlwaysWins"), ("SlotMachineConfigs/Mayan", "SpinNeverWins"), ("Bundles", "SpinBundlesMayan1"));

    static string Row(string screen, int reel, int row) =>
        HostRun.Shown(screen, "Jungle(Clone)/MainSlot/Content/Reel(Clone)" + (reel > 0 ? "#" + (reel + 1) : "") + "/Row" + row + "/Symbol");

    /// <summary>Every reel at rest (three rows, none between) on the forced machine's symbols.</summary>
    static void AtRestOnTheStrip(string screen)
    {
        string[] strip = { "tiger", "tiger", "tiger", "ten", "jack" };
        for (int reel = 0; reel < 5; reel++)
        {
            Assert.All(Enumerable.Range(0, 3), row => Assert.Equal("jungle_" + strip[reel], Row(screen, reel, row)));
            Assert.Null(Row(screen, reel, 3));
        }
    }

    static double Resource(JsonElement user, string name) =>
        user.GetProperty("Resources").TryGetProperty(name, out JsonElement r) ? r.GetProperty("Count").GetDouble() : 0;

    [Fact]
    public void ASpinChargesTheBetStopsOnTheDrawAndPaysItLineByLineWithExp()
    {
        HostRun run = HostRun.Run(Jungle + "show\npress SpinButton\nwait 0.1\nshow\nwait 6\nshow\nkey Escape\nwait 3\n", ("SLOTS_RESOURCES", Resources()));
        string[] s = run.Screens;
        Assert.Equal("0", HostRun.Shown(s[0], "UI/Camera/LevelUI/LevelDisplay"));
        Assert.Equal("<clip 0.17>", HostRun.Shown(s[0], "UI/Camera/LevelUI/LevelBar"));
        Assert.Equal("995.00", HostRun.Shown(s[1], "UI/Camera/CreditDisplay"));
        Assert.Equal("Playing 2 lines - Good Luck!", HostRun.Shown(s[1], "UI/Camera/SlotUI/NotifDisplay"));
        AtRestOnTheStrip(s[2]);
        Assert.Equal("3 x Tiger pays 10!", HostRun.Shown(s[2], "UI/Camera/SlotUI/NotifDisplay"));
        Assert.Equal("10", HostRun.Shown(s[2], "Jungle(Clone)/MainSlot/PaylineWinDisplay"));
        Assert.Equal("20", HostRun.Shown(s[2], "UI/Camera/WinDisplay"));
        Assert.Equal("1,015.00", HostRun.Shown(s[2], "UI/Camera/CreditDisplay"));
        Assert.Equal("7.50", HostRun.Shown(s[2], "UI/Camera/LevelUI/LevelDisplay"));
        Assert.Equal("<clip 0.29>", HostRun.Shown(s[2], "UI/Camera/LevelUI/LevelBar"));
        Assert.Equal(1015, Resource(run.SavedUser, "Credits"));
        Assert.Equal(7.5, Resource(run.SavedUser, "Exp"));
        Assert.Equal(1, Resource(run.SavedUser, "Concurrent_Win"));
        Assert.Equal(20, Resource(run.SavedUser, "Jungle_Credits_Earned"));
    }

    [Fact]
    public void AFlickDownTheReelsSpinsThemAndASecondPressStopsThemEarly()
    {
        // a slow drag and a fast one up spring back, and the flick after them spins; after its win the second press
        // ends its display, the third spins, and at 0.8 s the first reel would only start to stop
        HostRun run = HostRun.Run(Jungle + "drag 512 400 512 350 1\nwait 2\nshow\ndrag 512 150 512 500 0.2\nwait 2\ndrag 512 500 512 150 0.2\nwait 8\nshow\n" +
            "press SpinButton\npress SpinButton\nwait 0.3\npress SpinButton\nwait 0.4\nshow\n", ("SLOTS_RESOURCES", Resources()));
        Assert.Equal("1,000.00", HostRun.Shown(run.Screens[0], "UI/Camera/CreditDisplay"));
        Assert.Equal("20", HostRun.Shown(run.Screens[1], "UI/Camera/WinDisplay"));
        Assert.Equal("1,015.00", HostRun.Shown(run.Screens[1], "UI/Camera/CreditDisplay"));
        AtRestOnTheStrip(run.Screens[2]);
    }

    [Fact]
    public void TouchingAReelStopsItAtOnce()
    {
        // 0.3 s into a spin the fifth reel is pressed and the fourth tapped: both rest while the third, due to
        // stop 0.5 s after the press, still spins
        HostRun run = HostRun.Run(Jungle + "press SpinButton\nwait 0.3\npress MainSlot/Content/Reel(Clone)#5\ndrag 672 384 672 384 0.05\nwait 0.35\nshow\n",
            ("SLOTS_RESOURCES", Resources()));
        Assert.Equal(new[] { "jungle_tiger", null, null }, new[] { 2, 3, 4 }.Select(reel => Row(run.Screens[0], reel, 3)));
    }

    [Fact]
    public void TheBetStepsWithinTheLevelsBetsShowsTheReminderAndIsWhatASpinCosts()
    {
        HostRun run = HostRun.Run(Jungle + "press BetUpButton\nshow\npress BetUpButton\npress BetUpButton\nshow\nwait 4\nshow\npress SpinButton\nwait 0.1\nshow\n" +
            "wait 6\npress SpinButton\npress BetDownButton\npress BetDownButton\npress BetDownButton\nshow\n", ("SLOTS_RESOURCES", Resources()));
        string[] s = run.Screens;
        string[] bets = { "10", "25", "25", "25", "5" }, reminders = { "7.50", "18.75", null, null, "3.75" };
        for (int i = 0; i < bets.Length; i++)
        {
            Assert.Equal(bets[i], HostRun.Shown(s[i], "UI/Camera/SlotUI/BetDisplay"));
            Assert.Equal(reminders[i], HostRun.Shown(s[i], "UI/Camera/BetReminderDialog/BetReminderAmount"));
        }
        Assert.Equal("975.00", HostRun.Shown(s[3], "UI/Camera/CreditDisplay"));
        Assert.Equal("1,075.00", HostRun.Shown(s[4], "UI/Camera/CreditDisplay"));
    }

    [Fact]
    public void HoldingSpinAutospinsUntilAPressOrABlockingDialogStopsIt()
    {
        // every spin loses 5; the fifth loss in a row completes a quest, whose dialog stops the second autospin
        HostRun run = HostRun.Run("wait 3\npress Mayan/PlayButton\nwait 5\npress HelpCloseButton\npress SpinButton 2\nwait 3\nshow\npress SpinButton\nwait 5\nshow\nwait 5\nshow\n" +
            "press SpinButton 2\nwait 10\nshow\nwait 5\nshow\n", ("SLOTS_RESOURCES", Resources()));
        string[] s = run.Screens;
        string[] art = { "_auto", "", "", "", "" }, credits = { "990.00", "990.00", "990.00", "975.00", "975.00" };
        for (int i = 0; i < art.Length; i++)
        {
            Assert.Equal("slotmachine_button_spin" + art[i], HostRun.Shown(s[i], "UI/Camera/SlotUI/SpinButton"));
            Assert.Equal(credits[i], HostRun.Shown(s[i], "UI/Camera/CreditDisplay"));
        }
        Assert.Equal("Never Give Up I", HostRun.Shown(s[3], "UI/QuestCompleteDialog/Content/Title"));
    }
}
