using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;

/// <summary>
/// Spins on the tests' own machines, whose reel strips force the outcome at luck 1 (the second
/// stop of every strip has lucky weight 0, so the first stop is always drawn).
/// </summary>
public class SpinTests
{
    static SlotMachine Machine(string name)
    {
        return new SlotMachine(new SlotConfig(Workbooks.Test(name)));
    }

    /// <summary>
    /// Puts these symbols on the strips' drawn stops, so later spins show them in the top row.
    /// </summary>
    static void Redraw(SlotConfig config, params string[] top)
    {
        for (int x = 0; x < top.Length; x++)
            config.Layout[x][0].Symbol = config.Symbols.Find(s => s.Name == top[x]);
    }

    [Fact]
    public void SpinPaysLineWildMultiplierScatterAndDiamond()
    {
        // Top row A W A on one payline, bottom row S E S; W is a wild with multiplier 2.
        var user = Workbooks.NewUser();
        var spin = Machine("Spin").Spin(10, user, 1, 0, 2);
        var wins = spin.Result.Winnings;
        Assert.Equal(2, wins.OfType<WinningLine>().Single().Multiplier);
        var scatter = wins.OfType<WinningScatter>().First(w => w.Payout.RewardType == "Credits");
        Assert.Equal(new[] { (0f, 1f), (2f, 1f) }, scatter.Matches.Select(v => (v.x, v.y)));
        var diamond = wins.OfType<WinningIndependantScatter>().Single();
        Assert.Equal((1f, 1f), (diamond.Pos.x, diamond.Pos.y));
        Assert.Equal(200, spin.AllWinnings().SumResource("Credits"));
        Assert.Equal(1190, user.Credits);
        Assert.Equal(5, user.GetResource("FreeSpin").Count);
        // 10 x 2 for the spin and 10 x 2 for the diamond: the Exp multiplier applies to both.
        Assert.Equal(40, user.Exp);
    }

    [Fact]
    public void StickyWildStaysOnLaterSpins()
    {
        var user = Workbooks.NewUser();
        var config = new SlotConfig(Workbooks.Test("Sticky"));
        var machine = new SlotMachine(config);
        Assert.Empty(machine.Spin(10, user, 1).Result.Winnings);
        var buff = Assert.IsType<StickySymbolBuff>(Assert.Single(user.BuffManager.ActiveBuffs));
        Assert.Equal((1, 0), (buff.X, buff.Y));
        Redraw(config, "A", "B", "A");
        Assert.Single(machine.Spin(10, user, 1).Result.Winnings.OfType<WinningLine>());
    }

    [Fact]
    public void MeltingWildFillsItsReelForTwoSpins()
    {
        var user = Workbooks.NewUser();
        var config = new SlotConfig(Workbooks.Test("Melting"));
        var machine = new SlotMachine(config);
        machine.Spin(10, user, 1);
        var buffs = user.BuffManager.ActiveBuffs.Cast<MeltingStickySymbolBuff>();
        Assert.Equal(new[] { (1, 0, 1), (1, 1, 1) }, buffs.Select(b => (b.X, b.Y, b.TurnsRemaining)));
        Redraw(config, "A", "B", "A");
        Assert.Single(machine.Spin(10, user, 1).Result.Winnings);
        Assert.Empty(machine.Spin(10, user, 1).Result.Winnings);
        Assert.Empty(user.BuffManager.ActiveBuffs);
    }

    [Fact]
    public void SyncHiddenCellsAllTurnIntoOneWeightedSymbol()
    {
        var user = Workbooks.NewUser();
        var machine = Machine("Hidden");
        for (int i = 0; i < 2; i++)
        {
            var line = Assert.Single(machine.Spin(10, user, 1).Result.Winnings.OfType<WinningLine>());
            Assert.All(line.Symbols, s => Assert.Equal("A", s.Symbol.Name));
            // The previous spin's hidden symbols are dropped before each draw.
            Assert.Equal(3, user.BuffManager.ActiveBuffs.OfType<SyncHiddenSymbolBuff>().Count());
        }
    }

    [Theory]
    [InlineData("Sticky", 1)]
    [InlineData("Melting", 2)]
    public void RetryUndoesEveryStickyWildOfARejectedDraw(string name, int perDraw)
    {
        var user = Workbooks.NewUser();
        var added = new List<Buff>();
        user.BuffManager.OnBuffAdded += added.Add;
        // The draw wins no credits, so it is redrawn once; only the accepted draw is charged.
        Machine(name).Spin(10, user, 1, retryCount: 1);
        Assert.Equal(2 * perDraw, added.Count);
        Assert.Equal(added.Skip(perDraw), user.BuffManager.ActiveBuffs);
        Assert.Equal(990, user.Credits);
    }

    [Fact]
    public void FreeSpinMachineCostsOneFreeSpinAndTempleGatesMultipliesItsLines()
    {
        var user = Workbooks.NewUser();
        user.GetResource("FreeSpin").Count = 1;
        string picked;
        List<string> others;
        user.BuffManager.BuildBuffForTempleGatesFreespin(out picked, out others);
        var machine = Machine("FreeSpin");
        Assert.True(machine.CanSpin(10, user));
        var line = Assert.Single(machine.Spin(10, user, 1).Result.Winnings);
        Assert.Equal(picked, line.Multiplier + "x");
        Assert.Equal(1000 + 50 * line.Multiplier, user.Credits);
        Assert.False(machine.CanSpin(10, user));
    }
}
