using Xunit;

/// <summary>
/// The host from the first scene to the lobby and into a machine, on the shipped workbooks.
/// </summary>
public class StartTests
{
    [Fact]
    public void TheGameStartsInTheLobbyAndOpensAMachine()
    {
        string[] screens = HostRun.Run("wait 3\nshow\npress Jungle/PlayButton\nwait 5\npress HelpCloseButton\nshow\n").Screens;
        Assert.Equal(2, screens.Length);
        Assert.StartsWith("Lobby1", screens[0]);
        Assert.Equal("1,000.00", HostRun.Shown(screens[0], "Lobby/CreditsText"));
        Assert.StartsWith("Slot", screens[1]);
        Assert.Equal("1,000.00", HostRun.Shown(screens[1], "UI/Camera/CreditDisplay"));
        Assert.Contains("UI/Camera/SlotUI/SpinButton = <button>", screens[1]);
        Assert.Contains("Jungle(Clone)/MainSlot/Content/Reel(Clone)#5/Row2/Symbol = [jungle_", screens[1]);
    }
}
