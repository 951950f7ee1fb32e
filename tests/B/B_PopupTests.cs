using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker.Actions;
using Prime31;
using SeldeVik;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Area B: the SDK's popups, their buttons, the game's gates on them, the Facebook link and the
// remote test client.
public class B_PopupTests : B_Base
{
    const string Rules = @"
rules.low = function(evt) {
  return {kind: 'info', msg: {title: 'Low', priority: 10, content: [], actions: [{label: 'OK', action: 'closePopup'}]}};
};
rules.offer = function(evt) {
  return {kind: 'info', msg: {title: 'Offer', priority: 50, content: [{type: 'TextElement', text: 'Tell your friends'}],
    actions: [{label: 'Share', action: 'function', options: ['dontDestroyPopup'],
               param: {function: 'share', shareMsg: {reference: 'offer1', title: 'Join me'}}},
              {label: 'Remind me', action: 'function', param: {function: 'notify', notifyMsg: {DAILY_SPIN_1: 'Come back!'}}}]}};
};
rules.form = function(evt) {
  return {kind: 'info', msg: {title: 'Join', priority: 50, actions: [], content: [
    {type: 'InputElement', id: 'nick', description: 'Nickname', placeholder: 'Your name', value: 'Ann'},
    {type: 'HboxElement', children: [{type: 'ButtonElement', label: 'Send', width: 'fill', onClick: {action: 'sendEvent', evt: {kind: 'joined'}}}]}]}};
};
";

    static bool UiCamerasOn { get { return Object.FindObjectsOfType<UICamera>().All(c => c.enabled); } }

    // B3, B7, B8: the SDK button's event comes back from the rules as a popup of the project's
    // window; "Settings" asks the rules again and shows their answer, the close button ends it.
    [Fact]
    public void MenuButtonShowsRulePopupAndItsButtonsAct()
    {
        Ready();
        ClickSdkButton();
        Until(() => Popup != null);

        Assert.Equal("Bratazo | Play, earn points and support a good cause. | Settings | OK", Popup);
        Assert.IsType<BratazoWindow2>(Scene.BratazoPopups.getCurrentPopup());
        Assert.True(Scene.BratazoManager.bratazoCamera.enabled);
        Assert.DoesNotContain(Object.FindObjectsOfType<UICamera>(), c => c.enabled);

        Click("Settings");
        Until(() => Popup != null);
        Assert.Equal("Settings | Your points: 0", Popup);
        Click("CloseButton");

        Assert.Null(Popup);
        Assert.Equal(new[] { "ready", "opened", "message Bratazo", "message Settings", "closed" }, Seen.Calls);
        Assert.False(Scene.BratazoManager.bratazoCamera.enabled);
        Assert.True(UiCamerasOn);
        Assert.Empty(Posted("bratazoMenu"));
    }

    // B8: the game's "share" and "notify" functions: a Facebook player shares at once and gets
    // the texts cached; any other player is asked to log in to Facebook first.
    [Fact]
    public void ShareAndNotifyFunctions()
    {
        FacebookSettings.Reset();
        Ready(Rules);
        RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID = true;
        Event("offer");
        Until(() => Popup != null);
        Click("Share");
        Until(() => Popup != null);
        Assert.Equal("offer1", (string)FacebookSettings.shareDialogs.Single()["reference"]);
        Click("Remind me");
        Assert.Equal("Come back!", BratazoHelper.GetNotificationMessage("DAILY_SPIN_1"));
        Assert.Null(Popup);
        Until(() => Posted("shareClicked").Count == 1);

        RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID = false;
        Event("offer");
        Until(() => Popup != null);
        Click("Share");
        Assert.Null(Popup);
        Frames(30);
        Assert.True(Shown(PopUpScreen.PUS_NEED_FACEBOOK));
        Assert.Single(FacebookSettings.shareDialogs);
    }

    // B8: a form's input shows its description and starting value and is sent under its id; a
    // button of "fill" width takes the row's free width.
    [Fact]
    public void FormInputIsSentWithItsButton()
    {
        Ready(Rules);
        Event("form");
        Until(() => Popup != null);
        Assert.Equal("Join | Nickname | Ann | Your name | Send", Popup);
        Button send = Scene.BratazoPopups.modalBackground.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<Text>().text == "Send");
        Assert.True(((RectTransform)send.transform).sizeDelta.x > 0);
        Click("Send");
        Until(() => Posted("joined").Count == 1);
        Assert.Equal("Ann", (string)Posted("joined")[0]["nick"]);
    }

    // B9: while the game's state allows only higher priorities, lower messages wait; leaving the
    // state lets them show.
    [Fact]
    public void LowPriorityMessagesWaitWhileBlocked()
    {
        Ready(Rules);
        PlayMakerFSM flow = Scene.Flows[GUI_FlowFsm.FSM_INGAME];
        flow.AddAction("SdkGated", new BratazoBookendPriority { priority_in = 50, priority_out = 0 });
        flow.AddTransition("SdkGated", "Leave", "SdkFree");
        flow.SetState("SdkGated");

        Event("low");
        Frames(60);
        Assert.Null(Popup);
        ClickSdkButton();
        Until(() => Popup != null);
        Assert.StartsWith("Bratazo", Popup);
        Click("OK");
        Frames(30);
        Assert.Null(Popup);

        flow.SendEvent("Leave");
        Until(() => Popup != null);
        Assert.StartsWith("Low", Popup);
    }

    // B11: a Facebook login is added to the SDK user; its own credentials stay in use.
    [Fact]
    public void FacebookLoginIsLinkedToSdkUser()
    {
        Ready();
        string id = Me.userId;
        BratazoHelper.ConnectedToFacebook("fb-token-1");
        Until(() => Seen.Kinds.Contains("addOauthIdentitySucceeded"));

        Assert.Equal(id, Me.userId);
        Assert.Equal("bratazo", Me.userCredentials.authority);
        Assert.Contains(Me.successfulCredentials, c => (string)c["authority"] == "facebook" && (string)c["secret"] == "fb-token-1");
    }

    // B17: the remote test client finds the referee, reports to it and takes its commands.
    [Fact]
    public void AutoTestReportsAndTakesCommands()
    {
        AutoTestReferee referee = AutoTestReferee.Start();
        try
        {
            Scene.Build();
            Scene.Bratazo.EnableAutoTest = true;
            AutoTest.discoveryPort = referee.UdpPort;
            Until(() => Sdk.ready && referee.Statuses.Any(s => (string)s["status"] == "bratazoReady"));
            Assert.Equal(Sdk.localServer.port, (int)referee.Announcements.Single()["port"]);

            CallLocal("{\"c\":\"system_eng\",\"f\":\"executeAutotestCommand\",\"command\":{\"action\":\"sendEvent\",\"event\":{\"kind\":\"bratazoMenu\"}}}");
            Until(() => Popup != null && referee.Statuses.Any(s => (string)s["status"] == "popupOpened"));
            CallLocal("{\"c\":\"system_eng\",\"f\":\"executeAutotestCommand\",\"command\":{\"action\":\"performAction\",\"label\":\"OK\"}}");
            Until(() => referee.Statuses.Any(s => (string)s["status"] == "popupClosed"));
            Assert.Null(Popup);
        }
        finally { referee.Stop(); }
    }
}
