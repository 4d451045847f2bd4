using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using Xunit;

/// <summary>
/// The sheet rules the loaders rest on, and every shipped workbook.
/// </summary>
public class DataTests
{
    [Fact]
    public void LoadersFollowTheSheetRules()
    {
        var config = new SlotConfig(Workbooks.Test("Rules"));
        // The SymbolBG row is the sheet's widest, so its scan stops at the last column.
        Assert.Equal(new[] { "bg1", "bg2", "bg3" }, config.SymbolBG);
        // A reel stop with weights but no name is dropped; one with a name but no lucky weight is kept.
        Assert.Equal(new[] { "A" }, config.Layout[0].Select(w => w.Symbol.Name));
        Assert.Equal(new[] { "B", "A" }, config.Layout[1].Select(w => w.Symbol.Name));
        // Three PayLines blocks without spacer rows: the row after each block is skipped.
        Assert.Equal(2, config.Paylines.Count);
        // Levels 1, 2, then 0: reading stops there and the level 3 row after it is ignored.
        GameConfig.Instance.LoadConfig(Workbooks.Test("Rules"));
        Assert.Equal(2, GameConfig.Instance.Levels.Count);
    }

    static readonly Dictionary<string, Func<Stream, string>> Bonuses = new Dictionary<string, Func<Stream, string>>
    {
        { "JungleBonus", s => new PickRandomConfig(s).Name },
        { "HimalayasBonus", s => new WheelConfig(s).Name },
        { "GreatWallBonus", s => new HiLoConfig(s).Name },
        { "ChineseGardenBonus", s => new DealNoDealConfig(s).Name },
        { "TreasureRoomBonus", s => new FindPairConfig(s).Name },
    };

    [Fact]
    public void EveryShippedWorkbookLoadsAndPlays()
    {
        var user = Workbooks.NewUser();
        var levels = GameConfig.Instance.Levels;
        Assert.Equal(0, levels[0].RequiredExp);
        Assert.All(levels.Skip(1), l => Assert.True(l.RequiredExp > levels[l.LevelNum - 2].RequiredExp));
        var quests = GameConfig.Instance.Quests.Keys;
        Assert.Equal(60, quests.Count);
        Assert.Equal(20, quests.Select(k => k.Substring(0, k.Length - 2)).Distinct().Count(set => quests.Contains(set + "_1") && quests.Contains(set + "_2") && quests.Contains(set + "_3")));
        var bundles = new BundleConfig(Workbooks.Res("Bundles"));
        Assert.Equal(7, bundles.Bundles.Count);
        Assert.NotNull(bundles.GetGift("Default"));
        Assert.NotEmpty(bundles.AdPlacements.Concat<object>(bundles.AdThrottles).Concat(bundles.CrossPromoIOS).Concat(bundles.ExperimentOverrides.Keys));

        string[] files = Directory.GetFiles(Path.Combine(Workbooks.Root, "002_Engine/Resources/BonusConfigs"));
        Assert.Equal(Bonuses.Count, files.Length);
        foreach (string path in files)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            Assert.Equal(name.Replace("Bonus", ""), Bonuses[name](File.OpenRead(path)));
        }
        foreach (string path in Directory.GetFiles(Path.Combine(Workbooks.Root, "002_Engine/Resources/SlotMachineConfigs")))
        {
            string name = Path.GetFileNameWithoutExtension(path);
            var config = new SlotConfig(File.OpenRead(path));
            bool free = name.EndsWith("FreeSpin");
            Assert.Equal((name.Replace("FreeSpin", ""), free ? "FreeSpin" : "Credits", free, !free), (config.Name, config.BetResource, config.AutoSpin, config.ScalingBet));
            Assert.NotNull(bundles.GetBundle(config.Name));
            Assert.Equal(20, config.Paylines.Count);
            Assert.All(config.Payouts, p => Assert.NotNull(p.Symbol));
            Assert.NotNull(config.Anticipation);
            Assert.NotEmpty(config.WinSounds);
            Assert.Equal(free, config.Payouts.Find(p => p.Symbol.Name == "Exp") == null);
            // A thousand spins show credits, a bonus or free spins on a main machine, and the sticky pattern.
            var machine = new SlotMachine(config);
            user.BuffManager = new BuffManager();
            var paid = new HashSet<string>();
            bool buffs = false;
            user.Credits = user.GetResource("FreeSpin").Count = 1e9;
            for (int i = 0; i < 1000; i++)
            {
                paid.UnionWith(machine.Spin(10, user).AllWinnings().Select(r => r.Name));
                buffs |= user.BuffManager.ActiveBuffs.Count > 0;
            }
            Assert.Contains("Credits", paid);
            Assert.True(free || paid.Contains("Bonus") || paid.Contains("FreeSpin"), name);
            Assert.Equal(config.StickyPattern != null, buffs);
        }
    }
}
