/*
 * Drives engine types directly, without the host, each test on a fresh user from
 * Workbooks.NewUser, whose 1000 starting credits the credit assertions build on. Level and quest
 * tests repeat the check or the collection to show a reward is paid once. The cross-promotion
 * lookups depend on clicks and view dates recorded on the user by the calls before them.
 */
using System;
using Engine;
using Xunit;

/// <summary>
/// Levels, quests, user mods, the bundle workbook's look-ups and Tango gifts.
/// </summary>
public class PlayerTests
{
    [Fact]
    public void LevelUpGrantsOnceAndExpStopsAtTheTopLevel()
    {
        var user = Workbooks.NewUser();
        var levels = GameConfig.Instance.Levels;
        // Exp exactly at the third level's RequiredExp is enough to reach it, as the
        // HighestGrantedLevel of 3 shows.
        user.UpdateResource(new Resource { Name = "Exp", Count = levels[2].RequiredExp });
        Assert.True(user.CheckLevelUp());
        // The level is already granted, so its credit grant is not paid a second time.
        Assert.False(user.CheckLevelUp());
        Assert.Equal((3, 1000 + levels[2].CreditGrant), (user.HighestGrantedLevel, user.Credits));
        // Halfway between the third and fourth thresholds gives level 3 at 0.5, the fraction of
        // the way to the next level.
        var half = GameConfig.Instance.CalculateLevelForExp((levels[2].RequiredExp + levels[3].RequiredExp) / 2);
        Assert.Equal((3, 0.5f), (half.Level.LevelNum, half.Percent));
        // Far past every threshold, Exp is capped at the top level's RequiredExp.
        user.UpdateResource(new Resource { Name = "Exp", Count = 1e12 });
        Assert.Equal(GameConfig.Instance.HighestLevel().RequiredExp, user.Exp);
    }

    [Fact]
    public void QuestCompletesAtItsTargetAndPaysOnce()
    {
        var user = Workbooks.NewUser();
        var quest = GameConfig.Instance.GetQuest("Concurrent_Win_1");
        bool above50;
        user.GetResource(quest.TrackedResource).Count = 1;
        // Both must be false: below the target, Update reports neither completion nor the above50
        // flag.
        Assert.False(quest.Update(user, out above50) || above50);
        user.GetResource(quest.TrackedResource).Count = quest.ResourceTarget;
        Assert.True(quest.Update(user, out above50));
        // Only the update that reaches the target reports completion.
        Assert.False(quest.Update(user, out above50));
        Assert.Equal(quest.RewardCredits, quest.Collect(user));
        Assert.Equal(0, quest.Collect(user));
        Assert.Equal(1000 + quest.RewardCredits, user.Credits);
        Assert.Equal(user.Level.QuestSmallReward, user.Exp);
        // The streak it tracks is cleared on collection.
        Assert.Equal(0, user.GetResource(quest.TrackedResource).Count);
    }

    [Fact]
    public void UserModRunsOncePerVersion()
    {
        var user = Workbooks.NewUser();
        var mod = new UserMod(Workbooks.Test("UserMod"));
        Assert.Equal("Welcome back", mod.Message);
        Assert.True(mod.TryExecuteMod(user));
        // A second run on the same user is refused, so the changes below are applied once.
        Assert.False(mod.TryExecuteMod(user));
        // Credits set to 500 and Exp raised by 25; a row of another type is dropped.
        Assert.Equal((500.0, 25.0), (user.Credits, user.Exp));
    }

    [Fact]
    public void BundleGiftAndCrossPromotionLookups()
    {
        var user = Workbooks.NewUser();
        var config = new BundleConfig(Workbooks.Res("Bundles"));
        var remote = config.GetBundle("Himalayas");
        Assert.Equal("Remote", remote.LoadType);
        Assert.Equal("https://cdn.example/slots/Bundles/1.11.0/Android/Himalayas.unity3d", remote.GetURL("Android/", "1.11.0/"));
        Assert.Null(config.GetBundle("Lobby"));
        Assert.Equal(200, config.GetGift("TangoGift").Count);
        // An unknown gesture falls back to the very same Default gift object.
        Assert.Same(config.GetGift("Default"), config.GetGift("someGesture"));
        var promo = config.GetCrossPromotion(user, "Lobby", false);
        Assert.Equal("SlotsQuest", promo.ID);
        // Clicking up to ClickLimit makes the next lookup pass over this promotion.
        for (int i = 0; i < promo.ClickLimit; i++)
            config.RegisterCrossPromoClick(user, promo);
        promo = config.GetCrossPromotion(user, "Lobby", false);
        Assert.Equal("PokerNights", promo.ID);
        // A view dated more than TimeLimit minutes back leaves no promotion for the lobby.
        user.SetDate("PromoView_" + promo.ID, DateTime.UtcNow.AddMinutes(-promo.TimeLimit - 1));
        Assert.Null(config.GetCrossPromotion(user, "Lobby", false));
    }

    [Fact]
    public void TangoGiftIsNotCollectedTwice()
    {
        var friend = new TangoFriend();
        var now = DateTime.UtcNow;
        friend.GiftReceived("TangoGift", now.AddHours(-1), now.AddHours(-1));
        TangoGiftStatus status;
        // The gift received at this send time is reported as already collected.
        Assert.False(friend.IsGiftValid("TangoGift", now.AddHours(-1), now, 2, out status));
        Assert.Equal(TangoGiftStatus.AlreadyCollected, status);
    }
}
