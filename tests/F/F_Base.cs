using System;
using System.Collections.Generic;
using System.Reflection;
using com.dummy.unity;
using FyberPlugin;
using Unibill;
using UnityEngine;
using Xunit;

// Base of area F's tests: the ads and billing stand-ins put back (their static events cleared:
// the ad and billing managers of earlier scenes stay hooked to them, as managers that live for
// the whole run do), and helpers for the shop, the bus and the popups.
public abstract class F_Base : GameTest
{
    protected F_Base()
    {
        foreach (Type t in new[] { typeof(Chartboost), typeof(Unibiller), typeof(FyberCallback) })
            foreach (System.Reflection.EventInfo e in t.GetEvents(BindingFlags.Public | BindingFlags.Static))
                t.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Chartboost.Reset();
        FyberSettings.Reset();
        DummyStore.paid = false;
        DummyStore.owned.Clear();
        MasterAudio.PlaylistMasterVolume = 1f;
    }

    public override void Dispose()
    {
        DummyStore.paid = false;
        Input.mouseButtonPressed = Input.mouseButtonHeld = false;
        base.Dispose();
    }

    // Starts the game; the next frame runs the first Start of every component.
    protected static void Start()
    {
        StartGame();
        EngineHost.Step();
    }

    protected static BallShopManager Shop { get { return Scene.BallShop; } }
    protected static LotteryManager Lottery { get { return RootSingleton.instance.myLotteryManager; } }
    protected static CenterOnObject Item(int index) { return Shop.myActiveBalls.myObjects[index]; }
    // Opens a brand's tab and taps one of its balls (a tap without a drag centres it).
    protected static void Pick(SerializableData.BallBrands brand, int index)
    {
        Tap(Shop.myGymButtons[(int)brand]);
        Item(index).SendMessage("OnPress", false);
    }

    // The screens of every popup requested from now on.
    protected static List<PopUpScreen> Requests()
    {
        List<PopUpScreen> seen = new List<PopUpScreen>();
        Postmaster.GetInstance().AddSubsriber(m => seen.Add(m.UserData is PopUpStruct p ? p.myScreen : (PopUpScreen)(int)m.UserData), PMMessageType.PM_GUI_SHOW_POP_UP);
        return seen;
    }

    protected static Dictionary<string, object> BallStates { get { return NordeRen.UserPrefs.GetDictionary("PlayerBallStates"); } }

    protected static List<int> Tickets(string key)
    {
        List<int> tiers = new List<int>();
        foreach (object o in PelvoViaNewExtensions.listFromJson(CustomUtility.Base64Decode(NordeRen.UserPrefs.GetString(key, ""))))
            tiers.Add(Convert.ToInt32(o));
        return tiers;
    }

    protected static void SaveTickets(string key, params int[] tiers)
    {
        NordeRen.UserPrefs.SetString(key, CustomUtility.Base64Encode("[" + string.Join(",", tiers) + "]"));
    }
}
