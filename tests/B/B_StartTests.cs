using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using SeldeVik;
using SeldeVik.MiniJSON;
using UnityEngine;
using Xunit;

// Area B: the SDK's start, its account, its mirror of the user's rows, and its local server.
public class B_StartTests : B_Base
{
    static Dictionary<string, object> Stored { get { return (Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString("bratazo_dict")); } }

    // B1, B2, B14: the first start creates an anonymous user, loads the rules and the user's
    // rows, tells the game once that the SDK is ready, and the game's start event reaches it.
    [Fact]
    public void FirstStartCreatesAnonymousUserAndGetsReady()
    {
        Ready();

        Assert.NotNull(Sdk.database);
        Assert.NotNull(Sdk.dm);
        Assert.NotNull(Sdk.jsRunner);
        Assert.InRange(Sdk.localServer.port, 8100, 8399);
        Assert.Equal("anonymous", Me.userType);
        Assert.Equal("authenticated", Me.status);
        Assert.Contains(Me.userId, Scene.SdkServer.UserIds);
        Assert.Equal(Me.userId, Stored["userId"]);
        Assert.Equal("0.9.5", PlayerPrefs.GetString("bratazo_version"));
        Assert.Equal("visible", Sdk.bratazoMode);
        Assert.Equal(Me.userId, Sdk.database.userEng.getCurrentUser()["userId"]);
        Assert.True(Me.settings.ContainsKey("playerID")); // the game's settings went up with the new user
        Frames(5);
        Assert.Equal(new[] { "ready" }, Seen.Calls);
        Assert.True(BratazoManagerScript.BratazoStarted);
        Assert.False(Scene.BratazoManager.bratazoCamera.enabled);
        Assert.Contains("appActivated", Seen.Kinds);
    }

    // B2, B15: a later start logs in with the stored credentials and takes the profile from the
    // server; the stored mode holds before the sync (the top bar shows "Offline" until ready).
    [Fact]
    public void LaterStartLogsInAndSyncsProfile()
    {
        Ready();
        string id = Me.userId;
        int users = Scene.SdkServer.UserIds.Count;
        Scene.SdkServer.SetCause("water", "Clean Water", "water.png");
        Scene.SdkServer.SetSupport(id, Scene.BratazoAppId, "water", 40);
        Quit();

        StartGame();
        Sdk.setTestDelegate(Seen);
        Assert.Equal("visible", Sdk.bratazoMode);
        Scene.BratazoTopBar.SetActive(false);
        Scene.BratazoTopBar.SetActive(true);
        EngineHost.Step();
        Assert.Equal("Offline", Scene.BratazoButton.GetComponent<UILabel>().text);
        Assert.False(Scene.BratazoButton.GetComponent<BoxCollider>().enabled);
        Until(() => Sdk.ready && Me.supportedCauses.Count == 1);

        Assert.Equal(id, Me.userId);
        Assert.Equal(users, Scene.SdkServer.UserIds.Count);
        Assert.Contains("autoLoginSucceeded", Seen.Kinds);
        Assert.Equal(40, Me.kps);
        Assert.Equal(40, Me.kpsInGame);
        Assert.Equal("Clean Water", Me.supportedCauses[0]["name"]);
        EngineHost.Step();
        Assert.Equal("40", Scene.BratazoButton.GetComponent<UILabel>().text);
        Assert.True(Scene.BratazoButton.GetComponent<BoxCollider>().enabled);
    }

    // B2 (error paths): a first start that can't create its user, and a later start whose profile
    // can't be fetched once logged in, still end the user's part of the start (the SDK stays not ready).
    [Fact]
    public void UserPartEndsWhenItsRequestsFail()
    {
        Scene.Build();
        Scene.Bratazo.BratazoServer = "http://127.0.0.1:1";
        Until(() => Sdk.userManager != null && Sdk.userManager.ready);
        Assert.Null(Me.userId);
        Quit();

        Ready();
        Scene.SdkServer.SetSupport(Me.userId, Scene.BratazoAppId, "water", 40);
        Quit();
        StartGame();
        Until(() => Sdk.userManager != null && Me.kpsInGame == 40);
        Sdk.BratazoServer = "http://127.0.0.1:1";
        Until(() => Sdk.userManager.ready);
        Assert.False(Sdk.ready);
    }

    // B2 (error path): a stored user id that the server no longer knows (its settings and points
    // fail) is replaced by the account's own once logged in; the start goes on to ready.
    [Fact]
    public void UnknownStoredUserIdIsReplacedAtLogin()
    {
        Ready();
        string id = Me.userId;
        Quit();
        Dictionary<string, object> stored = Stored;
        stored["userId"] = "gone";
        PlayerPrefs.SetString("bratazo_dict", Json.Serialize(stored));
        PlayerPrefs.Save();

        StartGame();
        Until(() => Sdk.ready);
        Assert.Equal(id, Me.userId);
    }

    // B2: a setting saved through the SDK tells its caller when the server has answered.
    [Fact]
    public void SavedSettingAnswersItsCaller()
    {
        Ready();
        bool answered = false;
        Sdk.userManager.setUserSetting("sound", "off", o => { answered = true; return null; });
        Until(() => answered);
    }

    // B2: credentials the server refuses are dropped; a network error keeps them.
    [Fact]
    public void RefusedCredentialsAreDroppedButNotOnNetworkError()
    {
        Ready();
        Quit();
        Scene.Build();
        Scene.Bratazo.BratazoServer = "http://127.0.0.1:1";
        Until(() => Sdk.userManager != null && Sdk.userManager.ready);
        Assert.NotNull(Me.userCredentials);
        Assert.False(Sdk.ready);
        Quit();

        Dictionary<string, object> stored = Stored;
        ((Dictionary<string, object>)stored["userCredentials"])["secret"] = "changed";
        PlayerPrefs.SetString("bratazo_dict", Json.Serialize(stored));
        PlayerPrefs.Save();
        StartGame();
        Sdk.setTestDelegate(Seen);
        Until(() => Seen.Kinds.Contains("loginFailed"));
        Assert.Equal("invalidCredentials", Seen.Events.Find(e => e.kind == "loginFailed").dict["reason"]);
        Assert.Null(Me.userCredentials);
        Assert.Equal("loggedOut", Me.status);
        Assert.False(Sdk.ready);
    }

    // B1 (error path): rules that can't be fetched are asked for again until they come.
    [Fact]
    public void RulesAreFetchedAgainUntilServed()
    {
        Scene.Build();
        Scene.SdkServer.RulesScript = null;
        Frames(300);
        Assert.False(Sdk.ready);

        Scene.SdkServer.RulesScript = Scene.BratazoRules;
        Until(() => Sdk.ready, 1500);
        ClickSdkButton();
        Until(() => Popup != null);
    }

    // B1 (error path): a schedule that can't be fetched is asked for again until it comes.
    [Fact]
    public void ScheduleIsFetchedAgainUntilServed()
    {
        Scene.Build();
        Until(() => (string)typeof(BratazoEngine).GetField("bootstrapNextState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Sdk) == "GetRulesFromServer");
        Sdk.BratazoServer = "http://127.0.0.1:1";
        EngineHost.Step();
        Sdk.BratazoServer = Scene.SdkServer.BaseUrl;
        Until(() => Sdk.ready, 1500);
    }

    // B14: a user in the "disabled" group sends no game events and gets the bar without the SDK.
    [Fact]
    public void DisabledModeSendsNothing()
    {
        Scene.SdkServer.BratazoMode = "disabled";
        Ready();
        Assert.Equal("disabled", Sdk.bratazoMode);

        BratazoHelper.VideoStarted("ballShop");
        Scene.BratazoTopBar.SetActive(false);
        Scene.BratazoTopBar.SetActive(true);
        Frames(60);

        Assert.Empty(Posted("videoStarted"));
        Assert.DoesNotContain("videoStarted", Seen.Kinds);
        Assert.False(Scene.BratazoButton.activeInHierarchy);
    }

    // B18: focus lost then regained restarts the local server and tells the rules its port.
    [Fact]
    public void FocusRegainedRestartsLocalServer()
    {
        Ready();
        Scene.Bratazo.SendMessage("OnApplicationFocus", true);
        Assert.Equal(global::Jurassic.Undefined.Value, Js.GetGlobalValue("localPort"));

        Scene.Bratazo.SendMessage("OnApplicationFocus", false);
        Scene.Bratazo.SendMessage("OnApplicationFocus", true);

        Assert.Equal(Sdk.localServer.port, Js.GetGlobalValue("localPort"));
        Assert.Equal("<html></html>", LocalPage());
    }

    // B18: the worker-based local server restarts on its port, refuses a page of another site and
    // answers a body it can't read.
    [Fact]
    public void WorkerLocalServerRestartsAndAnswersItsOwn()
    {
        Ready();
        LocalServer1 server = new LocalServer1();
        try
        {
            server.restart();
            string own = "http://127.0.0.1:" + server.port;
            string call = "{\"c\":\"user_eng\",\"f\":\"getCurrentUser\"}";
            using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
            {
                Assert.Contains("\"success\"", Send(http, HttpMethod.Post, own, null, call).Content.ReadAsStringAsync().Result);
                Assert.Equal(HttpStatusCode.Forbidden, Send(http, HttpMethod.Options, own, "http://example.test", null).StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, Send(http, HttpMethod.Post, own, "http://example.test", call).StatusCode);
                Assert.Equal(HttpStatusCode.InternalServerError, Send(http, HttpMethod.Post, own, null, "[1]").StatusCode);
            }
        }
        finally { ((IDisposable)typeof(LocalServer1).GetField("httpServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server)).Dispose(); }
    }

    static global::Jurassic.ScriptEngine Js
    {
        get { return (global::Jurassic.ScriptEngine)typeof(JsRunner).GetField("engine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Sdk.jsRunner); }
    }
}
