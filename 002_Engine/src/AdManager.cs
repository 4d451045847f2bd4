using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// The game's ad rules. An ad hook names a placement of the bundle config
/// (User.LastBundleConfig.AdPlacements). The placement is shown only when it is active, when the
/// user is not a payer or the placement is shown to payers, and when no throttle holds it back.
/// Its networks are then tried in order until one has an ad. A sale placement shows a sale ad
/// for its SaleCheck product; a "buy" tap in it raises OnSaleClicked with that product. The ad
/// networks themselves are reached through AdNetworks.
/// </summary>
public class AdManager
{
    private static AdManager instance;

    /// <summary>
    /// Credits an ad network paid out: a watched video (ShowVideo) or offer-wall points
    /// (RedeemPoints). The listener grants them.
    /// </summary>
    public event Action<float> OnCreditsRedeemed;

    /// <summary>
    /// The product of a sale ad the player tapped "buy" in.
    /// </summary>
    public event Action<string> OnSaleClicked;

    private AdManager()
    {
    }

    public static AdManager Instance { get { if (instance == null) { instance = new AdManager(); } return instance; } }

    public bool LoadedLobbyOnce { get; set; }

    /// <summary>
    /// Set when a bonus ends; the award of the bonus win clears it and queues the post-bonus ad.
    /// </summary>
    public bool WaitingForPostBonusAd { get; set; }

    /// <summary>
    /// A rewarded video is ready to be watched.
    /// </summary>
    public bool HasFullScreenAdReady
    {
        get { return AdNetworks.VideoReady; }
    }

    /// <summary>
    /// Watch-to-earn is offered to the users in variant 1 of the "WatchToEarn" experiment
    /// (UserManager.InitExperiments, or the bundle config's override).
    /// </summary>
    public bool EligableForWatchToEarn()
    {
        return UserManager.Instance.GetExperiment("WatchToEarn") == 1;
    }

    /// <summary>
    /// A throttle applies when its Name is the placement's name, the placement's Group or, with
    /// UseNetworkThrottle, the network's name. It holds the ad back for ThrottleTime minutes after
    /// the last ad it counted, kept in the user's Dates under AdThrottle.GetThrottleDateKey().
    /// </summary>
    public void TriggerAdHook(string hook)
    {
        User user = UserManager.Instance.User;
        AdPlacement placement = null;
        if (user.LastBundleConfig.AdPlacements != null)
        {
            placement = user.LastBundleConfig.AdPlacements.Find(p => p.Name == hook);
        }

        if (placement == null || !placement.IsActive)
        {
            Debug.Log("[AdManager] " + hook + ": no active placement");
            return;
        }

        if (user.Stats.PayerStatus && !placement.ShowToPayers)
        {
            Debug.Log("[AdManager] " + hook + ": not shown to payers");
            return;
        }

        if (IsThrottled(placement.Name) || IsThrottled(placement.Group))
        {
            Debug.Log("[AdManager] " + hook + ": throttled");
            return;
        }

        foreach (string network in placement.Networks)
        {
            if (placement.UseNetworkThrottle && IsThrottled(network))
            {
                continue;
            }

            bool shown;
            if (placement.IsSale)
            {
                string product = placement.SaleCheck;
                shown = AdNetworks.ShowSale(network, placement.Name, product, delegate {
                    LogEvent("saleClicked", placement.Name);
                    if (OnSaleClicked != null)
                        OnSaleClicked(product);
                });
            }
            else
            {
                shown = AdNetworks.ShowInterstitial(network, placement.Name);
            }

            if (shown)
            {
                CountAd(placement.Name);
                CountAd(placement.Group);
                if (placement.UseNetworkThrottle)
                {
                    CountAd(network);
                }
                LogEvent(placement.IsSale ? "saleImpression" : "adImpression", placement.Name);
                return;
            }
        }

        Debug.Log("[AdManager] " + hook + ": no network had an ad");
    }

    /// <summary>
    /// For the watch-to-earn dialog: plays a rewarded video for the placement (e.g. "lobby",
    /// "afterBonus"). Returns false when no video is ready. When the video has been watched, on a
    /// later frame, its credits come back through OnCreditsRedeemed.
    /// </summary>
    public bool ShowVideo(string placement)
    {
        bool shown = AdNetworks.ShowVideo(placement, delegate(int credits) {
            LogEvent("watchToEarnComplete", placement);
            if (OnCreditsRedeemed != null)
                OnCreditsRedeemed(credits);
        });

        if (shown)
        {
            LogEvent("watchToEarnStart", placement);
        }
        return shown;
    }

    public void ShowOfferWall()
    {
        AdNetworks.ShowOfferWall();
        LogEvent("offerWallShown", "offerWall");
    }

    /// <summary>
    /// Asks the offer wall for the points earned since the last call; any come back, on a later
    /// frame, through OnCreditsRedeemed.
    /// </summary>
    public void RedeemPoints()
    {
        AdNetworks.GetPoints(delegate(int points) {
            if (points > 0)
            {
                LogEvent("offerWallRedeemed", "offerWall");
                if (OnCreditsRedeemed != null)
                    OnCreditsRedeemed(points);
            }
        });
    }

    public void LogEvent(string eventName, string placement)
    {
        StatsManager.Instance.LogEvent(eventName, new Dictionary<string, object> { { "placement", placement } });
    }

    private AdThrottle FindThrottle(string name)
    {
        List<AdThrottle> throttles = UserManager.Instance.User.LastBundleConfig.AdThrottles;
        if (throttles == null || string.IsNullOrEmpty(name))
        {
            return null;
        }
        return throttles.Find(t => t.Name == name);
    }

    private bool IsThrottled(string name)
    {
        AdThrottle throttle = FindThrottle(name);
        if (throttle == null)
        {
            return false;
        }

        DateTime? last = UserManager.Instance.User.GetDate(throttle.GetThrottleDateKey());
        return last.HasValue && DateTime.UtcNow - last.Value < TimeSpan.FromMinutes(throttle.ThrottleTime);
    }

    private void CountAd(string name)
    {
        AdThrottle throttle = FindThrottle(name);
        if (throttle != null)
        {
            UserManager.Instance.User.SetDate(throttle.GetThrottleDateKey(), DateTime.UtcNow);
        }
    }
}
