using System.Globalization;
using System.Text.Json;
using Xunit;

/// <summary>
/// The host from the first scene to the lobby and into a machine (issue 8).
/// </summary>
public class StartTests
{
    static double Number(string shown) => double.Parse(shown, NumberStyles.Number, CultureInfo.InvariantCulture);

    [Fact]
    public void ASpinInJunglePaysTheModelsWinOnScreen()
    {
        HostRun run;
        int tries = 0;
        // a spin that starts a bonus round pays later: such a run is made again
        do
        {
            run = HostRun.Run("wait 3\nshow\npress Jungle/PlayButton\nwait 5\npress HelpCloseButton\nshow\npress SpinButton\nwait 30\nshow\nkey Escape\nwait 3\n");
        }
        while (run.Log.Contains("FTUE_Bonus") && ++tries < 5);
        string[] screens = run.Screens;
        Assert.Equal(3, screens.Length);
        Assert.StartsWith("Lobby1", screens[0]);
        Assert.Equal("1,000.00", HostRun.Shown(screens[0], "Lobby/CreditsText"));
        Assert.StartsWith("Slot", screens[1]);
        Assert.Equal("1,000.00", HostRun.Shown(screens[1], "UI/Camera/CreditDisplay"));
        Assert.Contains("Jungle(Clone)/MainSlot/Content/Reel(Clone)#5/Row2/Symbol = [jungle_", screens[1]);

        JsonElement user = run.SavedUser;
        JsonElement stats = user.GetProperty("Stats");
        double bet = stats.GetProperty("CreditOutflow").GetProperty("Jungle").GetDouble();
        double win = stats.GetProperty("CreditInflow").GetProperty("Jungle").GetDouble();
        double credits = user.GetProperty("Resources").GetProperty("Credits").GetProperty("Count").GetDouble();
        Assert.Equal(1, stats.GetProperty("SpinCount").GetInt32());
        Assert.Equal(1000 - bet + win, credits);
        Assert.Equal(bet, Number(HostRun.Shown(screens[2], "UI/Camera/SlotUI/BetDisplay")));
        Assert.Equal(win, Number(HostRun.Shown(screens[2], "UI/Camera/WinDisplay")));
        Assert.Equal(credits, Number(HostRun.Shown(screens[2], "UI/Camera/CreditDisplay")));
    }
}
