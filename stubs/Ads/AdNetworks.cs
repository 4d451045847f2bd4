// Stand-in for the ad networks behind AdManager (interstitials, sale ads, rewarded videos, offer wall): answers only
// from a local settings file and invents nothing; an ad "shown" is a line in the log.
//
// The file is named by StandIns.Settings.AdsFile (SLOTS_ADS) and read at first use. None or
// missing: no ad, no video, no points. Its shape:
//   { "interstitials": true,     // the networks have a full-screen ad to show on an ad hook
//     "saleBuy": false,          // the player taps "buy" in a shown sale ad
//     "videoCredits": 250,       // a rewarded video is available and a watched one pays this many credits; 0: none
//     "offerWallPoints": 0 }     // points earned on the offer wall, paid once by the next GetPoints
// Answers (a watched video, a tapped sale, points) reach their callback on a later frame; each call and answer is
// written to the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class AdNetworks
{
    private static bool loaded;
    private static bool interstitials;
    private static bool saleBuy;
    private static int videoCredits;
    private static int offerWallPoints;

    /// <summary>A rewarded (full-screen) video is ready to show.</summary>
    public static bool VideoReady
    {
        get { Load(); return videoCredits > 0; }
    }

    /// <summary>Shows a full-screen ad of the network for the placement; false when the network has none.</summary>
    public static bool ShowInterstitial(string network, string placement)
    {
        Load();
        Debug.Log("[Ads] " + network + " interstitial for " + placement + (interstitials ? ": shown" : ": no ad to show"));
        return interstitials;
    }

    /// <summary>Shows a sale ad for the product; onBuy runs on a later frame if the player taps "buy" in it.</summary>
    public static bool ShowSale(string network, string placement, string product, Action onBuy)
    {
        Load();
        Debug.Log("[Ads] " + network + " sale ad for " + placement + " (" + product + ")" + (interstitials ? ": shown" : ": no ad to show"));
        if (interstitials && saleBuy)
        {
            Later(delegate
            {
                Debug.Log("[Ads] " + network + " sale ad for " + placement + ": buy tapped");
                onBuy();
            });
        }
        return interstitials;
    }

    /// <summary>Plays a rewarded video; onWatched gets the credits it pays on a later frame. False when none is ready.</summary>
    public static bool ShowVideo(string placement, Action<int> onWatched)
    {
        Load();
        if (videoCredits <= 0)
        {
            Debug.Log("[Ads] video for " + placement + ": none ready");
            return false;
        }
        int credits = videoCredits;
        Debug.Log("[Ads] video for " + placement + ": shown");
        Later(delegate
        {
            Debug.Log("[Ads] video for " + placement + ": watched, pays " + credits);
            onWatched(credits);
        });
        return true;
    }

    public static void ShowOfferWall()
    {
        Load();
        Debug.Log("[Ads] offer wall shown (" + offerWallPoints + " points waiting)");
    }

    /// <summary>Hands the offer-wall points earned so far to onPoints on a later frame and spends them.</summary>
    public static void GetPoints(Action<int> onPoints)
    {
        Load();
        int points = offerWallPoints;
        offerWallPoints = 0;
        Later(delegate
        {
            if (points > 0)
                Debug.Log("[Ads] offer wall pays " + points + " points");
            onPoints(points);
        });
    }

    private static void Load()
    {
        if (loaded)
            return;
        loaded = true;
        interstitials = false;
        saleBuy = false;
        videoCredits = 0;
        offerWallPoints = 0;

        string file = StandIns.Settings.AdsFile;
        if (string.IsNullOrEmpty(file) || !File.Exists(file))
        {
            Debug.Log("[Ads] no settings file: no ads, no video, no points");
            return;
        }
        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
        {
            JsonElement root = doc.RootElement;
            JsonElement value;
            if (root.TryGetProperty("interstitials", out value))
                interstitials = value.GetBoolean();
            if (root.TryGetProperty("saleBuy", out value))
                saleBuy = value.GetBoolean();
            if (root.TryGetProperty("videoCredits", out value))
                videoCredits = value.GetInt32();
            if (root.TryGetProperty("offerWallPoints", out value))
                offerWallPoints = value.GetInt32();
        }
        Debug.Log("[Ads] settings " + file + ": interstitials " + interstitials + ", sale buy " + saleBuy + ", video credits " + videoCredits + ", offer-wall points " + offerWallPoints);
    }

    private static void Later(Action callback)
    {
        AdNetworkCallbacks.Later(callback);
    }
}

/// <summary>
/// Runs the ad networks' answers on a later frame, as the SDKs answer asynchronously. A kept GameObject named
/// "AdsStandIn" carries it.
/// </summary>
internal class AdNetworkCallbacks : MonoBehaviour
{
    private static readonly List<Action> pending = new List<Action>();
    private static AdNetworkCallbacks runner;

    internal static void Later(Action callback)
    {
        pending.Add(callback);
        if (runner == null)
        {
            GameObject go = new GameObject("AdsStandIn");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<AdNetworkCallbacks>();
        }
    }

    private void Update()
    {
        List<Action> due = new List<Action>(pending);
        pending.Clear();
        foreach (Action callback in due)
            callback();
    }

    private void OnDestroy()
    {
        if (runner == this)
            runner = null;
    }
}
