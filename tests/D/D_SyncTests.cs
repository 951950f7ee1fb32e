using System.Collections.Generic;
using System.Text.RegularExpressions;
using Prime31;
using UnityEngine;
using Xunit;

// D6, D7, D21, D22: the cloud-save sync, taking an account over, the ban and the ban statistics.
public class D_SyncTests : D_Base
{
    const string Salt = "HASH_SALT_PLACEHOLDER";

    // Queues a sync as the other areas do; its result arrives through stateCompleteEvent.
    static List<bool> Sync(bool showErrors = false)
    {
        List<bool> results = new List<bool>();
        FB_ServerSyncState sync = new FB_ServerSyncState { myShowConnectionErrorPopup = showErrors };
        sync.stateCompleteEvent += results.Add;
        RootSingleton.instance.myFacebookStateMachine.AddState(sync);
        RunUntil(() => results.Count > 0);
        return results;
    }

    // D6: a known player's upload is saved (the hash of the sent save kept, the latest winnings
    // reset) and the server-tuned settings come with the reply.
    [Fact]
    public void SyncSavesTheUploadAndTakesServerPrefs()
    {
        SavedPlayer("device", false);
        StartGame();
        RunSyncs();
        NordeRen.UserPrefs.SetInt("LatestWinnings", 50);
        string expected = CustomUtility.Md5Sum(Me.myUserID + NordeRen.UserPrefs.GetJson() + Salt);
        List<PMMessageType> got = Record(PMMessageType.PM_SERVER_PREFS_UPDATED, PMMessageType.PM_GUI_GC_LOGGING_IN_POPUP);
        Scene.Backend.Prefs["D_GREETING"] = "hello";
        try
        {
            Assert.Equal(new[] { true }, Sync());
        }
        finally { Scene.Backend.Prefs.Remove("D_GREETING"); }

        Assert.Equal(expected, PlayerPrefs.GetString("LatestHash"));
        Assert.Equal(0, NordeRen.UserPrefs.GetInt("LatestWinnings", -1));
        Assert.Equal("hello", NordeRen.ServerPrefs.GetString("D_GREETING", ""));
        Assert.Equal(new[] { PMMessageType.PM_SERVER_PREFS_UPDATED, PMMessageType.PM_GUI_GC_LOGGING_IN_POPUP }, got);
    }

    // D6: with the backend out of reach the sync fails: the no-connection popup (when asked for),
    // the failure message and result.
    [Fact]
    public void SyncWithoutBackendFails()
    {
        SavedPlayer("device", false);
        StartGame();
        RunSyncs();
        InitHandler.backendAdress = "http://127.0.0.1:1/";
        List<PMMessageType> got = Record(PMMessageType.PM_SERVERSYNCFAIL);

        Assert.Equal(new[] { false }, Sync(true));

        Assert.Equal(new[] { PMMessageType.PM_SERVERSYNCFAIL }, got);
        Assert.True(Shown(PopUpScreen.PUS_NO_CONNECTION));
        Assert.Equal(NoConnectionTargetEnum.SERVERSYNC, ((AD_NoConnection_Popup)Scene.Popups[PopUpScreen.PUS_NO_CONNECTION]).myTarget);
    }

    // D6: a reply that is none of the sync's answers (here a picture from another host) fails the
    // sync and keeps the latest winnings for the next one.
    [Fact]
    public void UnknownReplyFailsTheSync()
    {
        SavedPlayer("device", false);
        StartGame();
        RunSyncs();
        NordeRen.UserPrefs.SetInt("LatestWinnings", 50);
        InitHandler.backendAdress = Scene.Pictures.BaseUrl;

        Assert.Equal(new[] { false }, Sync());

        Assert.Equal(50, NordeRen.UserPrefs.GetInt("LatestWinnings", 0));
    }

    // D6: a newer store version stops the game at the sync: the top bar shows the update and the
    // sync never ends, so nothing queued after it runs.
    [Fact]
    public void NewStoreVersionHoldsTheSync()
    {
        StartGame();
        Scene.Backend.NeedsUpdate = true;
        try
        {
            RootSingleton.instance.myFacebookStateMachine.AddState(new FB_ServerSyncState());
            RootSingleton.instance.myFacebookStateMachine.AddState(new FB_GetFriendsState());
            RunUntil(() => Scene.Flows[GUI_FlowFsm.FSM_TOPBAR].LastEvent != null);
            Run(0.5f);
        }
        finally { Scene.Backend.NeedsUpdate = false; }

        Assert.Equal("GlobalUpdateAvailable", Scene.Flows[GUI_FlowFsm.FSM_TOPBAR].LastEvent);
        Assert.DoesNotContain("me/friends", string.Join(",", FacebookSettings.graphPaths));
    }

    // D7, D6: the Facebook account is in use on another device; "switch now" takes it over and
    // loads the save kept for it.
    [Fact]
    public void AccountInUseIsTakenOverWithItsSave()
    {
        Scene.StartServers();
        G_Base.SeedPlayer("fb-d7", "Other Device", true, 60, 800, 70);
        NordeRen.UserPrefs.SetInt("LatestWinnings", 30);
        SavedPlayer("fb-d7", true);
        FacebookUser("fb-d7", "Dee Seven");
        FacebookSettings.sessionOpen = true;
        StartGame();
        RunSyncs();
        Assert.True(Shown(PopUpScreen.PUS_ACCOUNT_IN_USE));
        Assert.Equal(0, NordeRen.UserPrefs.GetInt("TotalWinnings", 0));
        Assert.Equal(30, NordeRen.UserPrefs.GetInt("LatestWinnings", 0));

        Tap(Scene.Popups[PopUpScreen.PUS_ACCOUNT_IN_USE].transform.Find("SwitchNow"));
        RunSyncs();
        Run(0.5f);

        Assert.False(Shown(PopUpScreen.PUS_ACCOUNT_IN_USE));
        Assert.Equal(70, NordeRen.UserPrefs.GetInt("TotalWinnings", 0));
    }

    // D21, D6: a ban from the backend shows the overlay; its reset button uploads a fresh save,
    // the backend lifts the ban and the overlay goes.
    [Fact]
    public void BannedPlayerResetsHisSave()
    {
        SavedPlayer("device", false);
        NordeRen.UserPrefs.SetInt("PlayerCoins", 900);
        StartGame();
        RunSyncs();
        Assert.False(Scene.BanOverlay.gameObject.activeSelf);
        Scene.Backend.Ban(Me.myUserID);

        Sync();
        Assert.True(Scene.BanOverlay.gameObject.activeSelf);
        Tap(Scene.BanOverlay.transform.Find("Reset/ResetButton"));
        Assert.True(Scene.BanOverlay.transform.Find("Reset/Loading").gameObject.activeSelf);
        RunUntil(() => !Scene.BanOverlay.gameObject.activeSelf);
        Sync();

        Assert.False(Scene.BanOverlay.gameObject.activeSelf);
        Assert.Equal("false", NordeRen.UserPrefs.GetString("Banned", "false"));
        Assert.Equal(0, RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount());
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Me.myUserID);
    }

    // D21: without an answer from the backend the reset button comes back.
    [Fact]
    public void CheaterResetWithoutBackendOffersTheButtonAgain()
    {
        NordeRen.UserPrefs.SetString("Banned", "true");
        NordeRen.UserPrefs.Save();
        StartGame();
        Assert.True(Scene.BanOverlay.gameObject.activeSelf);
        InitHandler.backendAdress = "http://127.0.0.1:1/";
        GameObject button = Scene.BanOverlay.transform.Find("Reset/ResetButton").gameObject;

        Tap(button.transform);
        Assert.False(button.activeSelf);
        RunUntil(() => button.activeSelf);

        Assert.True(button.activeSelf);
        Assert.True(Scene.BanOverlay.gameObject.activeSelf);
    }

    // D22: the ban statistics walk the accounts batch by batch and total the banned ones.
    [Fact]
    public void BanStatisticsTotalTheBatches()
    {
        StartGame();
        int[] before = BanTotals();
        G_Base.SeedPlayer("d22-a", "A", false, 10, 10, 0);
        G_Base.SeedPlayer("d22-b", "B", false, 10, 10, 0);
        Scene.Backend.Ban("d22-a");

        int[] after = BanTotals();

        Assert.Equal(new[] { before[0] + 1, before[1] + 1 }, after);
    }

    // Banned and unbanned totals of a run over every account, in two batches.
    static int[] BanTotals()
    {
        GameObject admin = Scene.Inactive("BanBla", null);
        BanBla stats = admin.AddComponent<BanBla>();
        stats.batchCount = 500;
        stats.maxCount = 1000;
        string log = Logged(() => { admin.SetActive(true); RunUntil(() => false, 60); });
        Object.Destroy(admin);
        Assert.Contains("NullJsons: []", log);
        MatchCollection banned = Regex.Matches(log, @" BanCount: (\d+)");
        MatchCollection unbanned = Regex.Matches(log, @"UnBanCount: (\d+)");
        return new[] { int.Parse(banned[banned.Count - 1].Groups[1].Value), int.Parse(unbanned[unbanned.Count - 1].Groups[1].Value) };
    }
}
