// Stand-in for the Chartboost ads plug-in: interstitials are cached at once (answer on the next frame) and "shown" by being recorded; a setting answers "no fill".
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Chartboost
{
    static bool noFillSetting;
    static readonly HashSet<string> cached = new HashSet<string>();
    static readonly HashSet<string> failed = new HashSet<string>();

    // The locations shown, in order.
    public static readonly List<string> shownInterstitials = new List<string>();

    // Caching answers didFailToCacheInterstitialEvent. While it stays on, a location that has had its
    // no-fill answer is not answered again (the game asks again from its failure handler).
    public static bool noFill
    {
        get { return noFillSetting; }
        set { noFillSetting = value; failed.Clear(); }
    }

    public static event Action<string> didCacheInterstitialEvent;
    public static event Action<string> didFailToCacheInterstitialEvent;
    // A shown interstitial finishes on the next frame with finishReason ("close", or "click").
    public static event Action<string> didFinishInterstitialEvent;
    public static string finishReason = "close";

    public static bool hasCachedInterstitial(string location) { return cached.Contains(location); }

    public static void cacheInterstitial(string location)
    {
        if (noFill)
        {
            if (!failed.Add(location)) return;
            EngineHost.Post(() => { if (didFailToCacheInterstitialEvent != null) didFailToCacheInterstitialEvent(location); });
            return;
        }
        EngineHost.Post(() =>
        {
            cached.Add(location);
            if (didCacheInterstitialEvent != null) didCacheInterstitialEvent(location);
        });
    }

    public static void showInterstitial(string location)
    {
        cached.Remove(location);
        shownInterstitials.Add(location);
        string reason = finishReason;
        EngineHost.Post(() => { if (didFinishInterstitialEvent != null) didFinishInterstitialEvent(reason); });
    }

    public static void Reset()
    {
        noFill = false;
        finishReason = "close";
        cached.Clear();
        shownInterstitials.Clear();
    }
}
