using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Bonus rounds, free spins, double or nothing and the themes' backgrounds through the host,
/// on forced workbooks: every machine opens at level 1 (FeatureBundles); reels 1-3 of
/// each main machine hold only its trigger symbol, so every spin starts its bonus round or 3 free
/// spins; the free-spin machines pay 3 x Ten on all 20 lines with a wild always in view on reel 3.
/// </summary>
public class FeatureJobTests
{
    static double Number(string shown) => double.Parse(shown, NumberStyles.Number, CultureInfo.InvariantCulture);

    static string Steps(string step, int times) => string.Concat(Enumerable.Range(0, times).Select(i => string.Format(step, i)));

    /// <summary>Opens the machine (on the second lobby page if it is there), spins once, shows, runs
    /// the script, shows each second while it collects the quests that open, shows the end and goes
    /// back to the lobby (which saves).</summary>
    static HostRun Play(string machine, string script, params (string, string)[] data)
    {
        string page = new[] { "ChineseGarden", "GreatWall", "Himalayas" }.Contains(machine) ? "press NextLobbyButton\nwait 3\n" : "";
        string resources = HostRun.Resources(data.Append(("Bundles", "FeatureBundles")).ToArray());
        return HostRun.Run("wait 3\n" + page + "press " + machine + "/PlayButton\nwait 5\npress HelpCloseButton\npress SpinButton\nwait 10\nshow\n"
            + script + Steps("wait 1\npress CollectButton\npress OKButton\nshow\n", 30) + "wait 10\nshow\nkey Escape\nwait 3\n", ("SLOTS_RESOURCES", resources));
    }

    /// <summary>What the round paid: the summary's "You won N credits!", which is then the main
    /// machine's win, what the machine paid in (saved) and all the player got since the bet of 5.</summary>
    static double Paid(HostRun run, string machine)
    {
        double won = Number(Regex.Matches(run.Out, "You won ([0-9.,]+) credits!").Last().Groups[1].Value);
        string last = run.Screens.Last();
        JsonElement inflow = run.SavedUser.GetProperty("Stats").GetProperty("CreditInflow");
        double credits = run.SavedUser.GetProperty("Resources").GetProperty("Credits").GetProperty("Count").GetDouble();
        Assert.Equal(won, Number(HostRun.Shown(last, "UI/Camera/WinDisplay")));
        Assert.Equal(won, inflow.GetProperty(machine).GetDouble());
        Assert.Equal(995 + inflow.EnumerateObject().Sum(p => p.Value.GetDouble()), credits);
        Assert.Equal(credits, Number(HostRun.Shown(last, "UI/Camera/CreditDisplay")));
        return won;
    }

    [Theory]
    [InlineData("Jungle", "press Item{0}\nwait 1\nshow\npress CollectButton\n", 12, @"Bonus/WinningText = ""Winnings: {0}""", "Background = [M1_bonus]", "Background = [M1_background]")]
    [InlineData("GreatWall", "press HiButton\npress LoButton\nwait 1\nshow\n", 45, @"Bonus/Reward\d/Text = ""{0}""", "BackgroundParts/BonusMusic = (AdventureSlots_FarEast_TranquilMusic_Loop)", "BackgroundParts/SlotMusic = (AdventureSlots_FarEast_Ambience_Loop)")]
    [InlineData("Himalayas", "wait 12\nshow\ndrag 512 600 512 200 0.2\n", 3, @"Bonus/WinningText = ""Winnings: {0}""", "Bonus/Step(Clone) = [Step]", "BackgroundParts/SlotMusic = (AdventureSlots_FarEast_Ambience_Loop)")]
    [InlineData("ChineseGarden", "press BeginButton\nshow\npress NoDealButton\nshow\npress DealButton\nwait 1\nshow\n", 1, @"Bonus/OfferText = ""Deal! {0}""", "BackgroundParts/BonusMusic = (AdventureSlots_FarEast_TranquilMusic_Loop)", "BackgroundParts/SlotMusic = (AdventureSlots_FarEast_Ambience_Loop)")]
    [InlineData("TreasureRoom", "press Card{0}\nwait 0.5\nshow\n", 12, @"Bonus/WinningText = ""Winnings: {0}""", "BonusBG = [BonusBG]", "RoomBG = [RoomBG]")]
    public void BonusRoundPaysWhatItsMachineComputedOnTheMainMachine(string machine, string step, int steps, string winnings, string bonusLook, string normalLook)
    {
        // the wheel (3 spins: its steps are forced to 2) is spun by a fast drag down over it
        HostRun run = Play(machine, "press TransitionButton\nwait 3\nshow\n" + Steps(step, steps), ("SlotMachineConfigs/" + machine, "Feature" + machine), ("BonusConfigs/HimalayasBonus", "FeatureHimalayasBonus"));
        string[] screens = run.Screens;
        string m = machine + "(Clone)/";
        Assert.Contains("TransitionButton = <button>", screens[0]);
        Assert.Contains(m + "BackgroundParts/BonusTransition = [BonusTransition]", screens[0]);
        Assert.DoesNotContain("BonusTransition", screens[1]);
        Assert.Contains(m + bonusLook, screens[1]);
        Assert.Contains(m + "BackgroundParts/BonusMusic = (", screens[1]);
        // the win dialog ducks the music
        Assert.Matches(@"BonusMusic = \(\w+ 30%\)", run.Out);

        double won = Paid(run, machine);
        Assert.True(won > 0);
        Assert.Matches(Regex.Escape(m) + string.Format(winnings, won), run.Out);
        Assert.Contains(m + normalLook, screens.Last());
        Assert.DoesNotContain("BonusMusic", screens.Last());
    }

    [Theory]
    [InlineData("Mayan", "TransitionButton", 20, "mayan_wild", "mayan_wild", "BackgroundParts/NightSparkles = [NightSparkles]")]
    [InlineData("TreasureRoom", "TransitionButton", 20, "treasureroom_wild0", "treasureroom_wild2", "RoomBG = [RoomBG]")]
    [InlineData("TempleGates", "Option1", 40, null, null, "FreeSpinSlot/Content/Reel(Clone)#5/Row2/Symbol = [templegates_")]
    public void FreeSpinsSpinByThemselvesAndPayTheirTotalBack(string machine, string confirm, double perSpin, string firstWild, string lastWild, string freeSpinLook)
    {
        // Mayan's wilds stick; TreasureRoom's fill their reel and melt over 3 spins; TempleGates first picks a multiplier
        string main = machine == "TreasureRoom" ? "FeatureTreasureRoomMap" : "Feature" + machine;
        HostRun run = Play(machine, "press " + confirm + "\nshow\nwait 5\nshow\n" + Steps("wait 1\npress CollectButton\nshow\n", 110),
            ("SlotMachineConfigs/" + machine, main), ("SlotMachineConfigs/" + machine + "FreeSpin", "Feature" + machine + "FreeSpin"));
        string[] screens = run.Screens;
        string m = machine + "(Clone)/";
        Assert.Equal("3 Free Power Spins!", HostRun.Shown(screens[0], "UI/Camera/LargeNotifDisplay"));
        Assert.Contains("FreeSpinTransition", screens[0]);
        Match pick = Regex.Match(screens[1], @"Option1/Label = ""(\d)x""");
        Assert.Equal(machine == "TempleGates", pick.Success);
        Assert.DoesNotContain("FreeSpinTransition", screens[2]);
        Assert.Equal("slotmachine_button_freespin", HostRun.Shown(screens[2], "UI/Camera/SlotUI/SpinButton"));
        Assert.Contains(m + "BackgroundParts/FreeSpinMusic = (AdventureSlots_FreeSpinMusic_Loop)", screens[2]);
        Assert.Contains(m + freeSpinLook, screens[2]);
        if (firstWild != null)
        {
            string[] spinning = screens.Where(s => s.Contains(m + "FreeSpinSlot/Content/Reel(Clone)#3/Sticky")).ToArray();
            Assert.Matches(@"Reel\(Clone\)#3/Sticky\d/Symbol = \[" + firstWild + @"\]", spinning.First());
            Assert.Matches(@"Reel\(Clone\)#3/Sticky\d/Symbol = \[" + lastWild + @"\]", spinning.Last());
        }

        double won = Paid(run, machine);
        Assert.Equal(3 * perSpin * (pick.Success ? int.Parse(pick.Groups[1].Value) : 1), won);
        Assert.Equal(won, run.SavedUser.GetProperty("Resources").GetProperty(machine + "_Freespin_Result").GetProperty("Count").GetDouble());
        Assert.Equal("slotmachine_button_spin", HostRun.Shown(screens.Last(), "UI/Camera/SlotUI/SpinButton"));
        Assert.DoesNotContain("FreeSpinMusic", screens.Last());
    }

    [Fact]
    public void DoubleOrNothingDoublesTakesAndLoses()
    {
        // every spin pays 40 (3 x Ten on 20 lines); a new player's first red/black bet wins (DON experiment 1);
        // a bet pressed while the screen fades in is not taken
        string gamble = "press CollectButton\npress DoubleOrNothingButton\nwait 1.5\npress RedButton\nwait 1.5\nshow\n";
        HostRun run = Play("Jungle", "wait 20\n" + gamble + "press RedButton\nwait 4\nshow\npress TakeButton\nwait 1\nshow\nwait 10\npress LaterButton\n"
            + "press SpinButton\nwait 30\n" + gamble + Steps("press HeartButton\nwait 4\nshow\n", 5) + "wait 10\npress MenuButton\nshow\npress MuteMusic\nshow\n",
            ("SlotMachineConfigs/Jungle", "FeatureJungleWin"));
        string[] screens = run.Screens;
        string don = "DoubleOrNothing(Clone)/";
        Assert.Equal(new[] { "40", "80", "160" }, new[] { "WinningsText", "DoubleText", "QuadText" }.Select(t => HostRun.Shown(screens[1], don + t)));
        Assert.DoesNotContain("Music", screens[1]);
        Assert.Equal("WIN", HostRun.Shown(screens[2], don + "ResultText"));
        Assert.Equal("80", HostRun.Shown(screens[2], don + "WinningsText"));
        Assert.Equal("You won 80", HostRun.Shown(screens[3], don + "ResultText"));
        Assert.Equal("40", HostRun.Shown(screens[4], don + "WinningsText"));
        // a suit bet pays 4 to 1 and wins one time in four: five of them all win one time in 1024
        Assert.Contains(don + "ResultText = \"You lost\"", string.Concat(screens.Skip(5).Take(5)));

        // the music comes back on the machine, until the player mutes it
        Assert.Equal("1,070.00", HostRun.Shown(screens[10], "UI/Camera/CreditDisplay"));
        Assert.Contains("Jungle(Clone)/BackgroundParts/SlotMusic = (AdventureSlots_JungleAmbience_Loop)", screens[10]);
        Assert.DoesNotContain("SlotMusic", screens[11]);
        JsonElement stats = run.SavedUser.GetProperty("Stats");
        Assert.Equal(40, stats.GetProperty("CreditInflow").GetProperty("DoubleOrNothing").GetDouble());
        Assert.Equal(40, stats.GetProperty("CreditOutflow").GetProperty("DoubleOrNothing").GetDouble());
        Assert.Equal(1070, run.SavedUser.GetProperty("Resources").GetProperty("Credits").GetProperty("Count").GetDouble());
    }
    [Fact]
    public void HiLoAllowsAsManyRightGuessesAsItsStepAndPaysThatRung()
    {
        // only Step 3 has weight; the likelier side is guessed each time: three right, then the miss, paid rung 3 (10 x the bet of 5)
        HostRun run = HostRun.Start(("SLOTS_RESOURCES", HostRun.Resources(("Bundles", "FeatureBundles"), ("SlotMachineConfigs/GreatWall", "FeatureGreatWall"), ("BonusConfigs/GreatWallBonus", "HiLoStep3"))));
        string screen = run.Screen("wait 3\npress NextLobbyButton\nwait 3\npress GreatWall/PlayButton\nwait 5\npress HelpCloseButton\npress SpinButton\nwait 10\npress TransitionButton\nwait 6\n");
        for (int guess = 0; guess < 4; guess++)
        {
            Assert.Matches("Bonus/(Hi|Lo)Button = <button>", screen);
            int card = new List<string> { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" }.IndexOf(HostRun.Shown(screen, "Card(Clone)/ValueText")) + 2;
            screen = run.Screen("press " + (card > 8 ? "LoButton" : "HiButton") + "\nwait 8\n");
        }
        Assert.DoesNotMatch("Bonus/(Hi|Lo)Button = <button>", screen);
        run.Screen(Steps("wait 1\npress CollectButton\npress OKButton\n", 10) + "key Escape\nwait 3\n");
        run.Stop();
        Assert.Equal(50, run.SavedUser.GetProperty("Stats").GetProperty("CreditInflow").GetProperty("GreatWall").GetDouble());
    }
}
