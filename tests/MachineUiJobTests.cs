using System.IO;
using System.Text.Json;
using Xunit;

/// <summary>
/// Level up, celebrations, paylines, out of credits, the menu, the rating prompt and watch-to-earn
/// on a machine, each played through the host on workbooks that force the outcome.
/// </summary>
public class MachineUiJobTests
{
    const string Enter = "wait 3\npress Jungle/PlayButton\nwait 5\npress HelpCloseButton\n";

    static string Res(params (string, string)[] replaced) => HostRun.Resources(replaced);

    static double Credits(JsonElement user) => user.GetProperty("Resources").GetProperty("Credits").GetProperty("Count").GetDouble();

    static double Inflow(JsonElement user, string source) => user.GetProperty("Stats").GetProperty("CreditInflow").GetProperty(source).GetDouble();

    [Fact]
    public void LevelUpGrantsItsCreditsThenOKPlaysOnOrGoToTheMachineLoadsIt()
    {
        // level 3 (NewMachine, 200 credits, Mayan unlocks at it) needs 5 Exp: one spin at bet 5,
        // which wins three tens on every line (40)
        // (a run removes its resources folder after it)
        System.Func<(string, string)> res = () => ("SLOTS_RESOURCES", Res(("Game", "LevelUpGame"), ("SlotMachineConfigs/Jungle", "ThreeTensJungle")));
        HostRun run = HostRun.Run(Enter + "press SpinButton\nwait 10\nshow\npress GotoMachineButton\nwait 8\nshow\n", res());
        string[] s = run.Screens;
        Assert.Equal("levelup_imageNewmachine", HostRun.Shown(s[0], "UI/Camera/LevelUpDialog/RewardImage"));
        Assert.Equal("text_3", HostRun.Shown(s[0], "UI/Camera/LevelUpDialog/LevelHundreds"));
        Assert.Contains("Mayan(Clone)/HelpDialog/HelpCloseButton = <button>", s[1]);
        Assert.DoesNotContain("Jungle(Clone)", s[1]);
        Assert.Equal(200, Inflow(run.SavedUser, "levelUp"));
        Assert.Equal(1000 - 5 + 40 + 200, Credits(run.SavedUser));

        // OK plays the rest of the spin: its win comes to the win counter
        run = HostRun.Run(Enter + "press SpinButton\nwait 10\nshow\npress OKButton\nwait 5\nshow\n", res());
        Assert.Equal("0", HostRun.Shown(run.Screens[0], "UI/Camera/WinDisplay"));
        Assert.DoesNotContain("LevelUpDialog", run.Screens[1]);
        Assert.Equal("40", HostRun.Shown(run.Screens[1], "UI/Camera/WinDisplay"));
    }

    [Fact]
    public void PaylinesShowThenBigWinsCelebrateTierByTierAndAskForARating()
    {
        // four tigers on every line: 160 times the bet, an epic win (and a quest to collect first)
        HostRun run = HostRun.Run(Enter + "press PaylinesButton\nwait 2\nshow\nwait 2\nshow\npress SpinButton\nwait 4\npress CollectButton\n"
            + "wait 0.5\nshow\nwait 2\nshow\nwait 2.5\nshow\nwait 5\npress SpinButton\nwait 1\nshow\npress RateButton\nwait 1\n",
            ("SLOTS_RESOURCES", Res(("SlotMachineConfigs/Jungle", "EpicWinJungle"))));
        string[] s = run.Screens;
        Assert.Equal("Paylines", HostRun.Shown(s[0], "UI/Camera/BoardWinDisplay"));
        Assert.Contains("Jungle(Clone)/MainSlot/Content/Payline(Clone)#20 = ~", s[0]);
        Assert.DoesNotContain("Payline(Clone)", s[1]);
        string[] words = { "Big", "Mega", "Epic" };
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("bigwin_" + words[i].ToLower(), HostRun.Shown(s[2 + i], "UI/Camera/BigWin/" + words[i]));
            Assert.Equal("bigwin_win", HostRun.Shown(s[2 + i], "UI/Camera/BigWin/Win"));
            Assert.Null(HostRun.Shown(s[2 + i], "UI/Camera/BigWin/" + words[(i + 2) % 3]));
        }
        Assert.Contains("UI/RateAppFlow/Content/RateButton = <button>", s[5]);
        Assert.Contains("OpenURL: market://", run.Log);
        Assert.True(run.SavedUser.GetProperty("Dates").TryGetProperty("RateAppRated", out _));

        // the paylines pressed while the epic win still counts up: their text stays on the board
        run = HostRun.Run(Enter + "press SpinButton\nwait 4\npress CollectButton\nwait 1\npress PaylinesButton\nwait 0.5\nshow\n",
            ("SLOTS_RESOURCES", Res(("SlotMachineConfigs/Jungle", "EpicWinJungle"))));
        Assert.Equal("Paylines", HostRun.Shown(run.Screens[0], "UI/Camera/BoardWinDisplay"));

        // five tens on every line: five of a kind, whatever the amount
        run = HostRun.Run(Enter + "press SpinButton\nwait 4\npress CollectButton\nwait 1\nshow\n", ("SLOTS_RESOURCES", Res(("SlotMachineConfigs/Jungle", "FiveKindJungle"))));
        Assert.Equal("bigwin_five", HostRun.Shown(run.Screens[0], "UI/Camera/BigWin/Five"));
        Assert.Equal("bigwin_ofakind", HostRun.Shown(run.Screens[0], "UI/Camera/BigWin/OfAKind"));
        Assert.Null(HostRun.Shown(run.Screens[0], "UI/Camera/BigWin/Big"));
    }

    [Fact]
    public void OutOfCreditsClosesOrOpensThePurchaseDialog()
    {
        // the machine's only bet, 2000, is more than a new player's 1000 credits
        HostRun run = HostRun.Run(Enter + "press SpinButton\nwait 1\nshow\npress CloseButton\nwait 1\nshow\npress SpinButton\nwait 1\npress BuyButton\nwait 1\nshow\nkey Escape\nwait 3\n",
            ("SLOTS_RESOURCES", Res(("SlotMachineConfigs/Jungle", "BrokeJungle"))));
        string[] s = run.Screens;
        Assert.Contains("UI/Camera/OutOfCreditsDialog/BuyButton = <button>", s[0]);
        Assert.DoesNotContain("OutOfCreditsDialog", s[1]);
        Assert.DoesNotContain("OutOfCreditsDialog", s[2]);
        Assert.Equal("$4.99", HostRun.Shown(s[2], "UI/PurchaseDialog/Content/Row4/Cost"));
        Assert.Contains("purchaseDialogOpen { source=ooCreditsDialog", run.Log);
        Assert.Equal(1000, Credits(run.SavedUser));
    }

    [Fact]
    public void TheMenuHelpsMailsSupportMutesSellsAndGoesToTheMapAsEscapeDoes()
    {
        HostRun run = HostRun.Run(Enter + "press MenuButton\npress HelpButton\nshow\npress HelpCloseButton\npress MenuButton\npress SupportButton\n"
            + "press MenuButton\npress MuteSound\npress MuteMusic\nshow\npress CloseButton\npress MenuButton\npress PurchaseButton\nshow\npress CloseButton\n"
            + "press MenuButton\npress MapButton\nwait 5\nshow\n" + Enter + "key Escape\nwait 5\nshow\n");
        string[] s = run.Screens;
        Assert.Contains("Jungle(Clone)/HelpDialog/HelpCloseButton = <button>", s[0]);
        Assert.DoesNotContain("Jungle(Clone)/MainSlot", s[0]);
        Assert.DoesNotContain("Jungle(Clone)/Background = ", s[0]);
        Assert.Equal("sound_control_effects_off", HostRun.Shown(s[1], "UI/Camera/MenuDialog/MuteSound"));
        Assert.Equal("sound_control_music_off", HostRun.Shown(s[1], "UI/Camera/MenuDialog/MuteMusic"));
        Assert.Contains("UI/PurchaseDialog/Content/BuyButton = <button>", s[2]);
        Assert.StartsWith("Lobby1", s[3]);
        Assert.StartsWith("Lobby1", s[4]);
        Assert.Contains("OpenURL: mailto:" + PlatformConstants.SUPPORT_EMAIL + "?subject=In%20Game%20Support%20Request%20-%20Menu", run.Log);
        Assert.True(run.SavedUser.GetProperty("MuteSound").GetBoolean());
        Assert.True(run.SavedUser.GetProperty("MuteMusic").GetBoolean());
    }

    [Fact]
    public void ADialogTakesTheTouchesBehindIt()
    {
        // the quest dialog over the lobby, then the menu over the machine: what is behind them is
        // neither listed nor pressed until they close
        HostRun run = HostRun.Run("wait 3\npress Lobby/QuestButton\npress Jungle/PlayButton\nwait 5\nshow\npress CloseButton\n" + Enter
            + "press MenuButton\npress SpinButton\nshow\npress CloseButton\npress SpinButton\nwait 10\n");
        string[] s = run.Screens;
        Assert.StartsWith("Lobby1", s[0]);
        Assert.Contains("UI/QuestDialog/Content/CloseButton = <button>", s[0]);
        Assert.DoesNotContain("Lobby/Jungle/PlayButton = <button>", s[0]);
        Assert.Contains("UI/Camera/MenuDialog/CloseButton = <button>", s[1]);
        Assert.DoesNotContain("SpinButton = <button>", s[1]);
        Assert.Equal(1, run.SavedUser.GetProperty("Stats").GetProperty("SpinCount").GetInt32());
    }

    [Fact]
    public void AfterABonusAWatchedVideoPaysItsCredits()
    {
        // every spin starts the pick bonus, whose one prize is twice the bet; the Bundles experiments
        // put the player in watch-to-earn, and the ad networks have a video paying 250
        string ads = Path.GetTempFileName();
        File.WriteAllText(ads, "{ \"videoCredits\": 250 }");
        HostRun run = HostRun.Run(Enter + "press SpinButton\nwait 8\npress TransitionButton\nwait 3\npress Item0\nwait 1.5\npress Item1\nwait 1.5\npress Item2\n"
            + "wait 30\nshow\npress WatchButton\nwait 2\nshow\npress OKButton\nwait 1\n",
            ("SLOTS_RESOURCES", Res(("SlotMachineConfigs/Jungle", "AllBonusJungle"), ("BonusConfigs/JungleBonus", "OnePickBonus"), ("Bundles", "WatchToEarnBundles"))),
            ("SLOTS_ADS", ads));
        File.Delete(ads);
        Assert.Equal("Watch a video to earn free credits!", HostRun.Shown(run.Screens[0], "UI/WatchToEarnDialog/Content/Message"));
        Assert.EndsWith("250 Credits!", HostRun.Shown(run.Screens[1], "UI/RedeemedCreditsDialog/Content/CreditsText"));
        Assert.Equal(250, Inflow(run.SavedUser, "adRedeem"));
        Assert.Equal(1000 - 5 + 10 + 250, Credits(run.SavedUser));
    }
}
