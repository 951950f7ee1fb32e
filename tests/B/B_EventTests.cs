using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using SeldeVik;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Area B: game events, the rules that answer them, the server they go on to, and the data the
// rules read.
public class B_EventTests : B_Base
{
    const string Rules = @"
rules.cmds = function(evt) {
  return [{kind: 'setVar', key: 'debug', value: '1'}, {kind: 'openUrl', url: 'http://127.0.0.1/offer'}, {kind: 'kpEarned', kp: 5},
          {kind: 'setStylesheet', version: '2', stylesheet: {TextElement: {generic: {fontSize: 40}}}}];
};
rules.signUp = function(evt) {
  return {kind: 'register', userName: 'Ann', email: 'ann@example.test', password1: evt.pw, password2: 'secret'};
};
rules.signOut = function(evt) { return {kind: 'logout'}; };
rules.signIn = function(evt) { return {kind: 'login', email: 'ann@example.test', password: 'secret'}; };
rules.texts = function(evt) { return {kind: 'setNotificationMessage', notifyMsg: {DAILY_SPIN_1: 'Spin again!'}}; };
rules.whoAmI = function(evt) {
  var me = user_eng.getCurrentUser();
  user_eng.setUserSetting(me.userId, 'basketball', 'seen', 'yes');
  return {kind: 'setVar', key: 'me', value: me.userId + '/' + user_eng.getUserSetting(me.userId, 'basketball', 'seen')};
};
rules.lookUp = function(evt) {
  var id = user_eng.getCurrentUser().userId;
  return {kind: 'setVar', key: 'found', value: exp_eng.searchUserExpGroup({}).length + '/' + (user_eng.getUserCredentials(id) != null)};
};
rules.networkError = function(evt) {
  return {kind: 'info', msg: {title: 'Offline', priority: 50, content: [], actions: [{label: 'OK', action: 'closePopup'}]}};
};
";

    // B3, B5: a game event with no rule goes to the server stamped with game, user and time.
    [Fact]
    public void GameEventWithoutRuleGoesToServer()
    {
        Ready();
        BratazoHelper.VideoStarted("ballShop");
        Until(() => Posted("videoStarted").Count == 1);

        JsonObject e = Posted("videoStarted")[0];
        Assert.Equal("ballShop", (string)e["reason"]);
        Assert.Equal(Scene.BratazoAppId, (string)e["game"]);
        Assert.Equal(Me.userId, (string)e["user"]);
        Assert.Equal("client", (string)e["origin"]);
        Assert.True((long)e["timeCreated"] > 0);
        Assert.NotNull((string)e["requestId"]);
    }

    // B4: screens are reported once the tracker has started; the challenge setup screen never.
    [Fact]
    public void ScreensAreTrackedOnceTheTrackerRuns()
    {
        BratazoScreenTracker.SetLastScreen(BratazoScreenTracker.TrackScreen.Spinner);
        Ready();
        BratazoScreenTracker.SetLastScreen(BratazoScreenTracker.TrackScreen.ChallengeSetup);
        BratazoScreenTracker.SetLastScreen(BratazoScreenTracker.TrackScreen.BallShop);
        Until(() => Posted("screenChange").Any(e => (string)e["screenID"] == "BallShop"));

        Assert.DoesNotContain(Posted("screenChange"), e => (string)e["screenID"] == "Spinner" || (string)e["screenID"] == "ChallengeSetup");
        Assert.Equal(BratazoScreenTracker.TrackScreen.BallShop, BratazoScreenTracker.GetLastScreen());
    }

    // B5: events in the server's reply are handled: a message shows, an unknown kind is not sent back.
    [Fact]
    public void ServerReplyEventsAreHandled()
    {
        Scene.SdkServer.EventReplies = e => (string)e["kind"] != "videoFinished" ? null : new JsonArray(
            new JsonObject { ["kind"] = "fromServer" },
            new JsonObject { ["kind"] = "info", ["msg"] = new JsonObject { ["title"] = "Thanks", ["priority"] = 50, ["content"] = new JsonArray(), ["actions"] = new JsonArray() } });
        Ready();
        BratazoHelper.VideoFinished("ballShop", FyberPlugin.AdStatus.OK, "done");
        Until(() => Popup != null);

        Assert.StartsWith("Thanks", Popup);
        Frames(30);
        Assert.Empty(Posted("fromServer"));
        Assert.Equal("server", Seen.Events.Find(e => e.kind == "fromServer").dict["origin"]);
    }

    // B6, B16: the built-in commands a rule may answer with (a v2 stylesheet styles the next
    // popups' elements); with the user's "debug" setting on, remote log lines go to the server.
    [Fact]
    public void BuiltInCommandsFromRules()
    {
        Ready(Rules);
        int kps = Me.kps;
        Event("cmds");
        Until(() => Application.lastOpenedURL == "http://127.0.0.1/offer");

        Assert.Equal("1", Me.settings["debug"]);
        Assert.Equal(kps + 5, Me.kps);
        ClickSdkButton();
        Until(() => Popup != null);
        Text[] texts = Scene.BratazoPopups.modalBackground.GetComponentsInChildren<Text>();
        Assert.Equal(30, texts.Single(t => t.text == "Bratazo").fontSize);
        Assert.Equal(40, texts.Single(t => t.text.StartsWith("Play")).fontSize);
        SeldeVik.Logger.debug("remote line", SeldeVik.Logger.Priority.REMOTE);
        Until(() => Scene.SdkServer.Logs.Any(l => (string)l["message"] == "remote line"));
    }

    // B6: account commands: mismatching passwords, register, log out, log in.
    [Fact]
    public void AccountCommandsFromRules()
    {
        Ready(Rules);
        Event("signUp", ("pw", "other"));
        Until(() => Seen.Kinds.Contains("registrationMismatchingPasswords"));
        Event("signUp", ("pw", "secret"));
        Until(() => Seen.Kinds.Contains("registrationSucceeded"));
        Assert.Equal("identified", Me.userType);
        Assert.Equal("Ann", Me.userName);

        Event("signOut");
        Until(() => Seen.Kinds.Contains("loggedOut"));
        Assert.Equal("loggedOut", Me.status);
        Event("signIn");
        Until(() => Seen.Kinds.Contains("loggedIn"));
        Assert.Equal("authenticated", Me.status);
        Assert.Equal("ann@example.test", Me.userCredentials.identity);
    }

    // B12: push texts sent by the rules are cached for the notifications; unknown keys give "".
    [Fact]
    public void NotificationTextsComeFromRules()
    {
        Ready(Rules);
        Assert.Equal("", BratazoHelper.GetNotificationMessage("DAILY_SPIN_1"));
        Event("texts");
        Until(() => BratazoHelper.GetNotificationMessage("DAILY_SPIN_1") == "Spin again!");
        Assert.Equal("", BratazoHelper.GetNotificationMessage("DAILY_SPIN_7"));
    }

    // B3: an event whose handler fails (kpEarned without its kp) is dropped, not retried ahead of
    // the rest; an event given by its kind alone is queued like any other.
    [Fact]
    public void QueuedEventsGoOnPastAFailedOne()
    {
        Ready(Rules);
        Event("kpEarned");
        Sdk.sendEvent(new BratazoEvent { kind = "texts" });
        Until(() => BratazoHelper.GetNotificationMessage("DAILY_SPIN_1") == "Spin again!", 300);
    }

    // B13: the rules read and write the local rows; a web page reaches the same API over HTTP.
    [Fact]
    public void RulesAndLocalServerReadTheLocalRows()
    {
        Ready(Rules);
        Event("whoAmI");
        Until(() => Me.settings.ContainsKey("me"));
        Assert.Equal(Me.userId + "/yes", Me.settings["me"]);

        JsonObject user = CallLocal("{\"c\":\"user_eng\",\"f\":\"getCurrentUser\"}");
        Assert.Equal("success", (string)user["status"]);
        Assert.Equal(Me.userId, (string)user["data"]["userId"]);
        JsonObject wrong = CallLocal("{\"c\":\"shop_eng\",\"f\":\"buy\"}");
        Assert.Equal("fail", (string)wrong["status"]);

        // a search with no conditions gives the rows of its kind only; every wrapper has its native call
        Event("lookUp");
        Until(() => Me.settings.ContainsKey("found"));
        Assert.Equal("1/true", Me.settings["found"]);
    }

    // B13: the local server answers its own pages and callers that are no page, refuses a page of
    // another site, and answers a body it can't read.
    [Fact]
    public void LocalServerAnswersOnlyItsOwnPages()
    {
        Ready();
        string own = "http://127.0.0.1:" + Sdk.localServer.port;
        string call = "{\"c\":\"user_eng\",\"f\":\"getCurrentUser\"}";
        using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
        {
            Assert.Equal(HttpStatusCode.OK, Send(http, HttpMethod.Post, own, own, call).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, Send(http, HttpMethod.Options, own, "http://example.test", null).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, Send(http, HttpMethod.Post, own, "http://example.test", call).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, Send(http, HttpMethod.Post, own, null, "[1]").StatusCode);
        }
        Assert.Equal("success", (string)CallLocal(call)["status"]);
    }

    // B5 (error paths): a failed send follows the event's onError: "ignore" drops it, "report"
    // hands a networkError to the rules, "retry" (or none) keeps it and sends it again later.
    [Fact]
    public void FailedSendsFollowOnError()
    {
        Ready(Rules);
        string server = Sdk.BratazoServer;
        Sdk.BratazoServer = "http://127.0.0.1:1";
        Event("dropMe", ("onError", "ignore"));
        Event("tellMe", ("onError", "report"));
        Event("keepMe", ("onError", "retry"));
        Until(() => Popup != null);
        Assert.StartsWith("Offline", Popup);
        Click("OK");
        Until(() => Directory.GetFiles(Application.persistentDataPath, "EVT*").Any(f => File.ReadAllText(f).Contains("keepMe")));

        Sdk.BratazoServer = server;
        Until(() => Posted("keepMe").Count == 1, 1200);
        Assert.DoesNotContain(Directory.GetFiles(Application.persistentDataPath, "EVT*"), f => File.ReadAllText(f).Contains("keepMe"));
        Assert.Empty(Posted("dropMe"));
        Assert.Empty(Posted("tellMe"));
    }
}
