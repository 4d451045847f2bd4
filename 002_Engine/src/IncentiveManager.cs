/*
 * Keeps a user's pending incentives: timed rewards that each schedule a local notification and pay
 * out if the player returns within their window. IncentiveManager is a lazily created singleton,
 * and Init must give it the User before the list methods run, since they read
 * User.PendingIncentives. The Flush and Build methods append NotifIncentive subclasses whose Init
 * sets target and expiry times, builds a reward list and fires a Notif. CollectRewards later pays
 * and removes due ones and discards expired ones unpaid, and AdminShift pulls every schedule
 * earlier.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Engine;


class IncentiveManager
{
    private User User;
    private static IncentiveManager instance;
    private IncentiveManager()
    {
    }

    public static IncentiveManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IncentiveManager();
            }
            return instance;
        }
    }

    public void Init(User user)
    {
        User = user;
    }

    /// <summary>
    /// Pays each incentive whose window is open and returns the paid ones; incentives not yet due
    /// stay pending.
    /// </summary>
    public List<Engine.Incentive> CollectRewards()
    {
        List<Engine.Incentive> collected = new List<Engine.Incentive>();

        foreach (Engine.Incentive incen in User.PendingIncentives)
        {
            // The window is open when TargetTime has passed and ExpireTime is still ahead.
            // Example: target today 10:00, expiry tomorrow 10:00; a call at 12:00 pays it, and a
            // call tomorrow at 11:00 takes the expired branch below.
            if (!incen.Collected && incen.TargetTime < DateTime.UtcNow && incen.ExpireTime > DateTime.UtcNow)
            {
                // Flagged before paying so the RemoveAll below drops it; an incentive with a null
                // Reward is still flagged and returned.
                incen.Collected = true;
                if (incen.Reward != null)
                {
                    User.UpdateResources(incen.Reward);
                    foreach (Resource res in incen.Reward)
                    {
                        // Only the Credits entry counts as tracked inflow; collect counters are
                        // applied to the user but not tracked.
                        if (res.Name == "Credits")
                        {
                            User.Stats.TrackInflow("Incentive", res.Count);
                        }
                    }
                }
                collected.Add(incen);
            }
            else if (incen.ExpireTime < DateTime.UtcNow)
            {
                // Expired and never collected: the flag lets the same RemoveAll discard it with no
                // reward.
                incen.Collected = true;
            }
        }

        // Removal waits until after the loop because changing the list inside its foreach would
        // break the enumeration.
        User.PendingIncentives.RemoveAll(new Predicate<Engine.Incentive>(
            delegate(Engine.Incentive i)
            {
                return i.Collected == true;
            }));

        if (collected.Count > 0)
            StatsManager.Instance.LogEvent("Incentives_CollectedRewards", new Dictionary<string, object>(){{"Count", collected.Count.ToString()}}, false, 0, true);

        return collected;
    }

    public void RefreshIncentives()
    {
        // Runs only when the RefreshNotifs experiment value is 1; otherwise nothing is cleared or
        // rescheduled.
        if (UserManager.Instance.GetExperiment("RefreshNotifs") == 1)
        {
            StatsManager.Instance.LogEvent("Incentives_Refreshing", new Dictionary<string, object>(){{"Count", User.PendingIncentives.Count.ToString()}}, false, 0, false);

            // Fired notifications are cleared first; Refresh then calls Notif.Fire on each
            // incentive, which reschedules only targets still in the future.
            Notif.ClearAllNotifs();
            foreach (Engine.Incentive incen in User.PendingIncentives)
            {
                incen.Refresh();
            }
        }
    }

    public void FlushDailyBonusIncentives()
    {
        // Matches go into a separate list so PendingIncentives can be changed inside the loop;
        // Clear cancels each one's notification before it is dropped.
        List<Engine.Incentive> daily = User.PendingIncentives.FindAll(new Predicate<Engine.Incentive>(
            delegate(Engine.Incentive i)
            {
                return i is DailyBonusCollectIncentive;
            }));

        foreach (Engine.Incentive i in daily)
        {
            i.Clear();
            User.PendingIncentives.Remove(i);
        }
    }

    public void FlushAndCreateDailyBonusIncentive()
    {
        // Afterwards exactly one daily bonus incentive is pending, timed from now.
        FlushDailyBonusIncentives();
        DailyBonusCollectIncentive dailyIncen = new DailyBonusCollectIncentive();
        dailyIncen.Init();
        User.PendingIncentives.Add(dailyIncen);
    }

    public void FlushAndCreateNoonIncentive()
    {
        List<Engine.Incentive> noons = User.PendingIncentives.FindAll(new Predicate<Engine.Incentive>(
            delegate(Engine.Incentive i)
            {
                return i is NoonIncentive;
            }));

        foreach (Engine.Incentive i in noons)
        {
            i.Clear();
            User.PendingIncentives.Remove(i);
        }

        User.PendingIncentives.Add(new NoonIncentive().Init());
    }

    public void BuildInstallIncentives()
    {
        // Day offsets 1, 2, 3, 5 and 7 with 500, 500, 500, 1000 and 2000 credits; each has its own
        // forced notification ID, so refiring one replaces only its own notification. Existing
        // entries are not removed first.
        User.PendingIncentives.Add(new RetentionIncentive().Init(1d, 500, 11000));
        User.PendingIncentives.Add(new RetentionIncentive().Init(2d, 500, 12000));
        User.PendingIncentives.Add(new RetentionIncentive().Init(3d, 500, 13000));
        User.PendingIncentives.Add(new RetentionIncentive().Init(5d, 1000, 14000));
        User.PendingIncentives.Add(new RetentionIncentive().Init(7d, 2000, 15000));
    }

    public void StompInstallIncentives(DateTime time)
    {
    }

    public void AdminShift(TimeSpan time)
    {
        foreach (Engine.Incentive incen in User.PendingIncentives)
        {
            NotifIncentive nIncen = incen as NotifIncentive;
            if (nIncen != null)
            {
                // Moves the target earlier by the span, but not into the past: a result before now
                // becomes 60 seconds from now.
                DateTime newTime = nIncen.TargetTime - time;
                if (newTime < DateTime.UtcNow)
                    newTime = DateTime.UtcNow + TimeSpan.FromSeconds(60);
                // The delta actually applied, after clamping, also moves expiry and the cancel
                // range, so their distance from the target is kept. Example: a target 2 days away
                // shifted by 3 days lands at now+60 s, and expiry moves by that same smaller
                // amount.
                TimeSpan roundedDelta = newTime - nIncen.TargetTime;

                nIncen.ExpireTime += roundedDelta;
                nIncen.TargetTime = newTime;
                nIncen.Notif.TargetTime = newTime;
                if (nIncen is RetentionIncentive)
                {
                    ((RetentionIncentive)nIncen).CancelRangeMin += roundedDelta;
                    ((RetentionIncentive)nIncen).CancelRangeMax += roundedDelta;
                }
                nIncen.Refresh();
            }
        }
    }

    public string BuildStateText()
    {
        StringBuilder builder = new StringBuilder();

        foreach (Incentive i in User.PendingIncentives)
        {
            // One line per incentive: runtime type name, target and expiry, separated by CRLF.
            builder.Append(i.GetType() + " Target: " + i.TargetTime +  " Expire: " + i.ExpireTime + "\r\n");
        }

        return builder.ToString();
    }
}

/// <summary>
/// Incentive tied to one scheduled notification; Refresh refires it and Clear cancels it before the
/// base behaviour runs.
/// </summary>
public class NotifIncentive : Incentive
{
    public Notif Notif;
    public int ForcedNotifID;

    public NotifIncentive()
    {
    }


    //for potential overrides
    public override void Refresh()
    {
        if (Notif != null)
            Notif.Fire();
        base.Refresh();
    }

    public override void Clear()
    {
        if (Notif != null)
            Notif.Cancel();
        base.Clear();
    }

    /// <summary>
    /// Moves a time out of the local night. Local times before 10:00 move to 10:00 the same day,
    /// and times after 22:00 move to 10:00 the next day; 10:00 to 22:00 is kept. The offset is
    /// measured on the local copy but added to the passed value. Example: local 07:30 gains 2.5 h,
    /// and local 23:00 gains 10 + 1 = 11 h.
    /// </summary>
    public DateTime EnsureGoodTiming(DateTime time)
    {
        DateTime defaultTimeTest = Util.ConvertToLocal(time);

        if (defaultTimeTest.TimeOfDay.TotalHours < 10)
        {
            time += TimeSpan.FromHours(10 - (defaultTimeTest.TimeOfDay.TotalHours));
        }
        else if (defaultTimeTest.TimeOfDay.TotalHours > 22)
        {
            time += TimeSpan.FromHours(10 + (24 - defaultTimeTest.TimeOfDay.TotalHours));
        }
        return time;
    }
}

public class DailyBonusCollectIncentive : NotifIncentive
{
    public DailyBonusCollectIncentive()
    {
        
    }

    public Incentive Init()
    {
        ForcedNotifID = 2000;

        CreationTime = DateTime.UtcNow;
        TargetTime = DateTime.UtcNow + TimeSpan.FromHours(4);

        TargetTime = EnsureGoodTiming(TargetTime);

        // Never expires, so it stays pending until collected or flushed.
        ExpireTime = DateTime.MaxValue;

        Notif = new Notif() { 
            CreationTime = CreationTime, 
            TargetTime = TargetTime, 
            Title = "Your coin bonus is ready to collect!", 
            Subtitle = "Log in to get your free coins now!", 
            TitleAndSub = "Your coin bonus is ready to collect! Log in to get your free coins now!",
            ForcedID = ForcedNotifID
        };
        List<Resource> rewards = new List<Resource>();
        // A single counter resource and no credits, so CollectRewards tracks no inflow for it.
        rewards.Add(new Resource() { Name = "DailyBonusNotifCollect", Count = 1 });
        Reward = rewards;
        Notif.Fire();
        return this;
    }
}

public class RetentionIncentive : NotifIncentive
{
    public DateTime CancelRangeMin;
    public DateTime CancelRangeMax;
    
    public RetentionIncentive()
    {
    }

    public Incentive Init(double daysFromNow, int rewardAmount, int forcedID)
    {
        ForcedNotifID = forcedID;
        CreationTime = DateTime.UtcNow;
        TargetTime = DateTime.UtcNow + TimeSpan.FromDays(daysFromNow);

        TargetTime = EnsureGoodTiming(TargetTime);

        DateTime targetTime = Util.ConvertToLocal(TargetTime);
        // The cancel range spans the target's whole local day: Min subtracts the local time of day
        // to reach local midnight, and Max adds the rest of that day. Example: a local target at
        // 15:00 gives Min 15 h earlier and Max 9 h later.
        CancelRangeMin = TargetTime - TimeSpan.FromHours(targetTime.TimeOfDay.TotalHours);
        CancelRangeMax = TargetTime + TimeSpan.FromHours(24 - targetTime.TimeOfDay.TotalHours);

        // Collectable for one day after the target.
        ExpireTime = TargetTime + TimeSpan.FromDays(1);

        Notif = new Notif()
        {
            CreationTime = CreationTime,
            TargetTime = TargetTime,
            Title = "You won " + rewardAmount + " FREE bonus credits!",
            Subtitle = "Log in now to receive your free gift!",
            TitleAndSub = "You won " + rewardAmount + " FREE bonus credits! Log in now to receive your free gift!",
            ForcedID = ForcedNotifID
        };
        List<Resource> rewards = new List<Resource>();
        rewards.Add(new Resource() { Name = "Credits", Count = rewardAmount });
        // The counter name embeds the day offset; 1d gives RetentionD1Collect and 5d gives
        // RetentionD5Collect.
        rewards.Add(new Resource() { Name = "RetentionD" + daysFromNow + "Collect", Count = 1 });
        Reward = rewards;
        Notif.Fire();
        return this;
    }
}

public class NoonIncentive : NotifIncentive
{
    public NoonIncentive()
    {
        
    }

    public Incentive Init()
    {
        ForcedNotifID = 1000;

        CreationTime = DateTime.UtcNow;
        double hoursFromNow;

        // Both branches yield 42 minus the local hour, which is 18:00 local tomorrow: at 09:00
        // that is 33 h, and at 20:00 it is 24 - 2 = 22 h. The hours are added to UTC now.
        if (DateTime.Now.TimeOfDay.TotalHours < 18)
        {
            hoursFromNow = 42 - DateTime.Now.TimeOfDay.TotalHours;
        }
        else 
        {
            hoursFromNow = 24 - (DateTime.Now.TimeOfDay.TotalHours - 18);
        }

        TargetTime = DateTime.UtcNow + TimeSpan.FromHours(hoursFromNow);

        // 18:00 lies inside the 10:00–22:00 window, so this leaves the target unchanged.
        TargetTime = EnsureGoodTiming(TargetTime);

        // Collectable for six hours, up to local midnight.
        ExpireTime = TargetTime + TimeSpan.FromHours(6);

        Notif = new Notif() { 
            CreationTime = CreationTime, 
            TargetTime = TargetTime, 
            Title = "Thanks for playing King's Fortune!", 
            Subtitle = "Play now and receive 250 free credits!", 
            TitleAndSub = "Thanks for playing King's Fortune! Play now and receive 250 free credits!", 
            ForcedID = ForcedNotifID
        };
        List<Resource> rewards = new List<Resource>();
        rewards.Add(new Resource() { Name = "Credits", Count = 250 });
        rewards.Add(new Resource() { Name = "DailyNotifCollect", Count = 1 });
        Reward = rewards;
        Notif.Fire();
        return this;
    }
}
/// <summary>
/// Wraps one local notification: ForcedID is the fixed ID given by the incentive, and NotifID is
/// the ID returned when it was last sent, or -1 before that.
/// </summary>
public class Notif
{
    public Notif()
    {
        NotifID = -1;
    }
    public DateTime CreationTime { get; set; }
    public DateTime TargetTime { get; set; }
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string TitleAndSub { get; set; }
    public int ForcedID { get; set; }
    private int NotifID { get; set; }

    public void Fire()
    {
        // A target that has already passed sends nothing, so a refresh does not schedule a
        // reminder for the past.
        if (TargetTime > DateTime.UtcNow)
        {
            // Delay in whole seconds; Convert.ToInt32 rounds away the fraction.
            int delay = Convert.ToInt32((TargetTime - DateTime.UtcNow).TotalSeconds);
            // Cancels the earlier notification first, by returned ID or else by ForcedID, so
            // refiring replaces it rather than adding a second one.
            if (NotifID != -1)
                ELANManager.CancelLocalNotification(NotifID);
            else
                ELANManager.CancelLocalNotification(this.ForcedID);

            NotifID = ELANManager.SendNotification(Title, Subtitle, delay, ForcedID);
        }
    }

    public void Cancel()
    {
        if (NotifID != -1)
        {
            ELANManager.CancelLocalNotification(NotifID);
            // Reset so a later Fire or Cancel falls back to ForcedID.
            NotifID = -1;
        }
        else
        {
            ELANManager.CancelLocalNotification(ForcedID);
        }
    }

    public static void ClearAllNotifs()
    {
        ELANManager.CancelAllFiredNotifs();
    }
}
