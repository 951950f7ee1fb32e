/*
 * Tracks the last screen shown and reports each change to Bratazo as a "screenChange" event, with
 * the enum name as screenID. All state is static, and recording only works while a tracker
 * instance is alive: Start creates trackedScreens, OnDestroy sets it to null, and SetLastScreen
 * returns early while it is null. ChallengeSetup is ignored and leaves lastScreen unchanged; every
 * other value is stored and sent.
 */
using UnityEngine;
using SeldeVik;
using System.Collections.Generic;

namespace SeldeVik
{
public class BratazoScreenTracker : MonoBehaviour {
    
    public enum TrackScreen
    {
        FirstStart, Welcome, MiniGame, ChallengeSetup, MapContainer, Map0, Map1, Map2, Map3, MapUnknown, News, Achievements, BallShop, CurrencyShop, Leaderboard, Scratchers, Spinner, ShopSelection, NONE
    }

    /// <summary>
    /// Stays NONE until the first screen is recorded.
    /// </summary>
    private static TrackScreen lastScreen = TrackScreen.NONE;

    public static void SetLastScreen(TrackScreen ts)
    {
        // Calls made before a tracker's Start, or after its OnDestroy, are dropped, so lastScreen
        // keeps its previous value.
        if (trackedScreens == null)
            return;

        switch (ts)
        {
            case TrackScreen.ChallengeSetup:
                break;
            case TrackScreen.FirstStart:
            case TrackScreen.Welcome:
            case TrackScreen.MiniGame:
            case TrackScreen.MapContainer:
            case TrackScreen.Achievements:
            case TrackScreen.BallShop:
            case TrackScreen.Leaderboard:
            case TrackScreen.Scratchers:
            case TrackScreen.Spinner:
            case TrackScreen.ShopSelection:
                lastScreen = ts;
                Debug.Log("Entered Screen: " + lastScreen.ToString());
                BratazoHelper.SendBratazoEvent(new Dictionary<string, object>() { { "kind", "screenChange" }, { "screenID", ts.ToString() } });
                break;
            default:
                lastScreen = ts;
                Debug.Log("Entered Screen: " + lastScreen.ToString());
                BratazoHelper.SendBratazoEvent(new Dictionary<string, object>() { { "kind", "screenChange" }, { "screenID", ts.ToString() } });
                break;
        }
    }

    /// <summary>
    /// Used only as a liveness marker: non-null between Start and OnDestroy.
    /// </summary>
    static List<TrackScreen> trackedScreens;

    public void OnDestroy()
    {
        Debug.Log("Destroying KST");
        trackedScreens = null;
    }

    public void Start()
    {
        trackedScreens = new List<TrackScreen>();
    }

    /// <summary>
    /// Returns NONE if no screen has been recorded yet.
    /// </summary>
    public static TrackScreen GetLastScreen()
    {
        return lastScreen;
    }
}
}
