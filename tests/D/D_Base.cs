using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Prime31;
using UnityEngine;

// Area D: login, account and cloud save. Facebook and Play Games answer from their local settings,
// which each test starts from empty (no Facebook user, not signed in to Play Games).
public abstract class D_Base : GameTest
{
    protected D_Base()
    {
        FacebookSettings.Reset();
        PlayGameServicesSettings.signedIn = false;
        PlayGameServicesSettings.playerId = "play-1";
        PlayGameServicesSettings.playerName = "Play One";
    }

    protected static User Me { get { return RootSingleton.instance.CurrentPlayer.myUser; } }

    // Frames of game time; each also lets a little real time pass, for the replies of the
    // stand-in servers.
    protected static void Run(float seconds) { RunUntil(() => false, (int)(seconds * 30f)); }

    protected static void RunUntil(Func<bool> condition, int frames = 300)
    {
        EngineHost.RunUntil(() => { Thread.Sleep(2); return condition(); }, frames);
    }

    // The messages of these types sent from now on.
    protected static List<PMMessageType> Record(params PMMessageType[] types)
    {
        List<PMMessageType> got = new List<PMMessageType>();
        foreach (PMMessageType t in types) Postmaster.GetInstance().AddSubsriber(m => got.Add(m.PMMessageType), t);
        return got;
    }

    // Runs frames until this many more syncs with the backend have ended.
    protected static void RunSyncs(int count = 1)
    {
        List<PMMessageType> done = Record(PMMessageType.PM_SERVER_SYNC);
        RunUntil(() => done.Count >= count);
    }

    // A player who played before: not a first launch, with this identity in the save.
    protected static void SavedPlayer(string id, bool facebook)
    {
        NordeRen.UserPrefs.SetBool("FirstTime", false);
        NordeRen.UserPrefs.SetString("PlayerID", id);
        NordeRen.UserPrefs.SetString("PlayerName", "Saved Name");
        NordeRen.UserPrefs.SetBool("PlayerIsFacebook", facebook);
        NordeRen.UserPrefs.SetBool("StartIntroLevel", false);
        NordeRen.UserPrefs.Save();
    }

    protected static void FacebookUser(string id, string name)
    {
        FacebookSettings.userId = id;
        FacebookSettings.userName = name;
    }

}
