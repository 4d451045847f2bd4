/*
 * Builds each bonus machine from its workbook under BonusConfigs and draws a round at a bet of 10.
 * Draws are random, so the assertions check counts and ranges against the machine's own Config
 * rather than fixed values. The wheel test also caps its config between draws.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;

/// <summary>
/// The bonus machines on the shipped bonus workbooks, and double or nothing.
/// </summary>
public class BonusTests
{
    [Fact]
    public void PickBonusEndsOnTheSecondEndBonus()
    {
        // The picks shown, in order, plus the unpicked results left in the queue account for every
        // entry of PossibleResults, as the last assertion checks.
        var machine = new PickRandomBonusMachine(new PickRandomConfig(Workbooks.Res("BonusConfigs/JungleBonus")));
        Queue<Resource> rest;
        var picks = machine.BuildWinnings(10, out rest).ToList();
        Assert.Equal("EndBonus", picks.Last().Name);
        // Exactly two EndBonus picks, the last pick being one of them, so the round stops at the
        // second.
        Assert.Equal(2, picks.Count(p => p.Name == "EndBonus"));
        Assert.True(picks.Count(p => p.Name == "Credits") >= machine.Config.MinimumPicks);
        Assert.All(picks.Where(p => p.Name == "Credits"), p => Assert.True(p.Count >= 10));
        Assert.Equal(machine.Config.PossibleResults.Count, picks.Count + rest.Count);
    }

    [Fact]
    public void WheelStopsOnADeadSlotThatPaysNothing()
    {
        var machine = new WheelBonusMachine(new WheelConfig(Workbooks.Res("BonusConfigs/HimalayasBonus")));
        var results = machine.GetResults(10).ToList();
        Assert.Equal(0, results.Last().Winning);
        Assert.All(results.Take(results.Count - 1), r => Assert.True(r.Winning > 0));
        // a move is a number the wheel shows, 1 to 9
        Assert.All(Enumerable.Range(0, 100).SelectMany(i => machine.GetResults(10)), r => Assert.InRange(r.Steps, 1, 9));
        // The count of paying moves before the dead slot must itself be one of the step values the
        // config lists.
        Assert.Contains(results.Count - 1, machine.Config.PossibleSteps.Select(s => s.Steps));
        // moves of at most 2 on 12 slots never reach a used slot, yet the round still ends
        machine.Config.SpinMax = 2;
        results = machine.GetResults(10).ToList();
        Assert.Equal(0, results.Last().Winning);
        Assert.All(results, r => Assert.InRange(r.Steps, 1, 2));
    }

    [Fact]
    public void HiLoCardsFollowTheFilterAndMissesPayTheLadder()
    {
        var machine = new HiLoBonusMachine(new HiLoConfig(Workbooks.Res("BonusConfigs/GreatWallBonus")));
        int next;
        // With the Fail filter a Hi guess on 8 loses: false is returned and the next card falls
        // below 8, in 2 to 7.
        Assert.False(machine.GetNextValue(8, HiLoChoice.Hi, HiLoNextFilter.Fail, out next));
        Assert.InRange(next, 2, 7);
        Assert.True(machine.GetNextValue(8, HiLoChoice.Hi, HiLoNextFilter.LogicalOnlyCentered, out next));
        Assert.InRange(next, 9, 12);
        Assert.Equal(HiLoChoice.Low, machine.GetLogicalChoice(10));
        Assert.InRange(machine.GetTotalPicks(), 2, 7);
        Assert.Equal(machine.GetRewards(10)[3], machine.GetReward(3, 10));
    }

    [Fact]
    public void DealNoDealOffersFallInTheRangesRoundedUpToTens()
    {
        var machine = new DealNoDealBonusMachine(new DealNoDealConfig(Workbooks.Res("BonusConfigs/ChineseGardenBonus")));
        // Offers are rounded up to a multiple of ten, which is why the range allows 10 over
        // MaxOffer: a raw offer of 133 becomes 140.
        double offer = machine.GetNextOffer(25);
        Assert.InRange(offer, machine.MinOffer(25), machine.MaxOffer(25) + 10);
        Assert.Equal(0, offer % 10);
    }

    [Fact]
    public void FindPairRevealsThePrizeTwiceEndingOnIt()
    {
        var machine = new FindPairBonusMachine(new FindPairConfig(Workbooks.Res("BonusConfigs/TreasureRoomBonus")));
        Queue<GraphicAndResource> rest;
        var shown = machine.BuildWinnings(10, out rest).ToList();
        // The last graphic appears twice and every other graphic once, so there is one fewer
        // distinct graphic than graphics shown.
        Assert.Equal(2, shown.Count(g => g.Graphic == shown.Last().Graphic));
        Assert.Equal(shown.Count - 1, shown.Select(g => g.Graphic).Distinct().Count());
        Assert.InRange(shown.Count, machine.Config.MinimumPicks, machine.Config.PossibleResults.Count);
    }

    [Fact]
    public void DoubleOrNothingFirstTriesWinAndQuadPaysFourTimes()
    {
        var data = new DoubleOrNothingData();
        var machine = new DoubleOrNothingMachine();
        double won;
        // The first try is expected to win here: the stake of 100 doubles to 200, the card is red,
        // and data counts one try.
        var card = machine.Double(data, DoubleOrNothingColor.Red, 100, 10, true, 1, out won);
        Assert.Equal(200, won);
        Assert.Contains(card, new[] { DoubleOrNothingCard.Heart, DoubleOrNothingCard.Diamond });
        Assert.Equal(1, data.TotalTries);
        // Quad pays four times the stake, 400, only when the card drawn is the Spade chosen, and 0
        // otherwise.
        card = machine.Quad(data, DoubleOrNothingCard.Spade, 100, 10, false, 0, out won);
        Assert.Equal(card == DoubleOrNothingCard.Spade ? 400 : 0, won);
        Assert.Equal(6, data.History.Count);
    }
}
