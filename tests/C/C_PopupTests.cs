using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SerializableData;
using UnityEngine;
using Xunit;

// Area C: popups, the shared GUI pieces, the buttons and the FSM helper actions.
public class C_PopupTests : GameTest
{
    static PlayMakerFSM PopupFsm { get { return Scene.PopupManager.GetComponent<PlayMakerFSM>(); } }

    // C2, C3: a shown popup gets its payload; a second one replaces it; hiding the last closes it.
    [Fact]
    public void ShowReplaceAndHidePopups()
    {
        StartGame();
        var noConnection = new NoConnectionData { myTarget = NoConnectionTargetEnum.TOURNAMENT, myInternetDown = false };
        Send(PMMessageType.PM_GUI_SHOW_POP_UP, new PopUpStruct(PopUpScreen.PUS_NO_CONNECTION) { myMessage = PopupMessage.Create(noConnection) });
        EngineHost.Run(3);

        var popup = (AD_NoConnection_Popup)Scene.PopupManager.GetPopup(PopUpScreen.PUS_NO_CONNECTION);
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(NoConnectionTargetEnum.TOURNAMENT, popup.myTarget);
        Assert.False(popup.myInternetDown);
        Assert.Equal(1, Scene.PopupManager.myPopupCounter);

        Send(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_PROFILE);
        EngineHost.Run(30);
        Assert.Equal("Replace", PopupFsm.sentEvents[1]);
        Assert.True(Scene.PopupManager.GetPopup(PopUpScreen.PUS_PROFILE).gameObject.activeSelf);
        Assert.False(popup.gameObject.activeSelf);

        Send(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_PROFILE);
        EngineHost.Run(30);
        Assert.Equal("HideLast", PopupFsm.LastEvent);
        Assert.Equal(0, Scene.PopupManager.myPopupCounter);
        Assert.False(Scene.PopupManager.GetPopup(PopUpScreen.PUS_PROFILE).gameObject.activeSelf);
    }

    // C2: requests made while the FSM is busy are queued and replayed one per PM_POPUPQUEUE;
    // with the manager toggled off, show requests are dropped.
    [Fact]
    public void BusyFsmQueuesAndToggleDrops()
    {
        StartGame();
        PopupFsm.SetState("Busy");
        Send(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_NO_COINS);
        Send(PMMessageType.PM_GUI_SHOW_POP_UP, new PopUpStruct(PopUpScreen.PUS_PROFILE) { myMessage = PopupMessage.Create("42") });
        Assert.Empty(PopupFsm.sentEvents);

        PopupFsm.SetState("Idle");
        Send(PMMessageType.PM_POPUPQUEUE, null);
        Assert.True(Scene.PopupManager.GetPopup(PopUpScreen.PUS_NO_COINS).gameObject.activeSelf);
        EngineHost.Run(30);
        Assert.Equal(new[] { "Show", "Replace" }, PopupFsm.sentEvents);
        Assert.Equal("42", ((AD_ProfilePopup)Scene.PopupManager.GetPopup(PopUpScreen.PUS_PROFILE)).myPlayerID);

        Send(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_PROFILE);
        EngineHost.Run(30);
        Send(PMMessageType.PM_GUI_POPUPMANAGER_TOGGLE, false);
        Send(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_RATE_OUR_GAME);
        EngineHost.Run(30);
        Assert.False(Scene.PopupManager.GetPopup(PopUpScreen.PUS_RATE_OUR_GAME).gameObject.activeSelf);
    }

    // C3: payloads of another type or none leave a popup as it was; the gym/ball popup fills its labels.
    [Fact]
    public void PopupsTakeOnlyTheirPayload()
    {
        GameObject go = Scene.Inactive("Gym", null);
        var popup = go.AddComponent<AD_Popup_Playmaker>();
        popup.myItem = go.AddComponent<UILabel>();
        popup.myLocation = go.AddComponent<UILabel>();
        var profile = go.AddComponent<AD_ProfilePopup>();

        popup.SendADMessage(PopupMessage.Create(new BallPopupMessage { myItem = "Ball", myLocation = "Shop", myPlayMakerPath = "p" }));
        popup.SendADMessage(PopupMessage.Create(5));
        profile.SendADMessage(null);
        profile.SendADMessage(PopupMessage.Create(5));

        Assert.Equal("Ball", popup.myItem.text);
        Assert.Equal("Shop", popup.myLocation.text);
        Assert.Equal(typeof(BallPopupMessage), popup.myPopupMessage.ItemType);
        Assert.Equal(string.Empty, profile.myPlayerID);
    }

    // C4, C5: an animation event activates a shared GUI piece (start clip), a second one closes it
    // once its end clip has played; linked popups are closed hard.
    [Fact]
    public void SharedPiecesOpenAndCloseWithTheirClips()
    {
        StartGame();
        GameObject clip = new GameObject("Clip");
        clip.AddComponent<Animation_PM_SGO_Message>();
        var topBar = (AD_Animation)Scene.SharedGui.myGameObjects[(int)SharedGUIObject.TOP_BAR];
        var linked = (AD_Animation)Scene.SharedGui.myGameObjects[(int)SharedGUIObject.ADD_CURRENCY];
        topBar.myLinkedObjects.Add(linked);
        linked.Activate();

        clip.SendMessage("OnEventActivate", SharedGUIObject.TOP_BAR);
        Assert.True(topBar.gameObject.activeSelf);
        Assert.Equal("Start", topBar.GetComponent<Animation>().playingClip);

        clip.SendMessage("OnEventDeactivate", SharedGUIObject.TOP_BAR);
        topBar.SendMessage("EndAnimationCallback");
        topBar.SendMessage("DeactivateMyLinkedObjects");
        EngineHost.Step();
        Assert.True(topBar.gameObject.activeSelf);
        Assert.False(linked.gameObject.activeSelf);
        EngineHost.Run(10);
        Assert.False(topBar.gameObject.activeSelf);
        Assert.False(topBar.myIsActive);
    }

    // C6, C15: an animation event sends its message; the wait action finishes on it only while
    // its state is active; the collider action keeps the collider on in its state only.
    [Fact]
    public void FsmActionsFollowMessagesAndStates()
    {
        StartGame();
        GameObject go = new GameObject("Flow");
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        var wait = new VDGUI_WaitForMessage { message = PMMessageType.PM_LEADERBOARD_ACTIVATE };
        var collider = new VDGUI_TransitionCollider { myCollider = go.AddComponent<BoxCollider>() };
        fsm.AddAction("Wait", wait);
        fsm.AddAction("Wait", collider);
        go.AddComponent<Animation_PM_Message>();

        fsm.SetState("Wait");
        Assert.True(collider.myCollider.enabled);
        go.SendMessage("OnEvent", PMMessageType.PM_LEADERBOARD_ACTIVATE);
        Assert.True(wait.Finished);

        var late = new VDGUI_WaitForMessage { message = PMMessageType.PM_LEADERBOARD_ACTIVATE };
        fsm.AddAction("Later", late);
        fsm.SetState("Later");
        fsm.SetState("Other");
        Assert.False(collider.myCollider.enabled);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_LEADERBOARD_ACTIVATE);
        Assert.False(late.Finished);
    }

    // C9: the top-bar back button goes back in the main flow when the top bar is idle, else in
    // the top bar's own flow, and follows the activate / set messages.
    [Fact]
    public void BackButtonSendsBackToTheRightFlow()
    {
        StartGame();
        GameObject go = Scene.Inactive("BackButton", null);
        var button = go.AddComponent<GUI_BackButton>();
        button.myRoot = new GameObject("Root");
        go.AddComponent<BoxCollider>();
        go.SetActive(true);
        EngineHost.Step();
        Assert.Same(button, FsmVariables.GlobalVariables.GetFsmObject("BackButton").Value);

        Scene.Flows[GUI_FlowFsm.FSM_TOPBAR].SetState("TopbarIdle");
        go.SendMessage("OnClick");
        Scene.Flows[GUI_FlowFsm.FSM_TOPBAR].SetState("Shop");
        go.SendMessage("OnClick");
        Send(PMMessageType.PM_BACKBUTTON_ACTIVATE, false);
        Send(PMMessageType.PM_TOPBAR_SET, false);

        Assert.Equal("Back", Scene.Flows[GUI_FlowFsm.FSM_MAIN].LastEvent);
        Assert.Equal("Back", Scene.Flows[GUI_FlowFsm.FSM_TOPBAR].LastEvent);
        Assert.False(go.GetComponent<BoxCollider>().enabled);
        Assert.Equal(-140f, button.myRoot.transform.localPosition.x);
    }

    // C10: a flow's back button sends its transition event and hides itself in one state.
    [Fact]
    public void FlowBackButtonSendsItsTransition()
    {
        StartGame();
        GameObject go = Scene.Inactive("Back", null);
        go.AddComponent<BoxCollider>();
        var button = go.AddComponent<BackButtonController>();
        button.myFlow = GUI_FlowFsm.FSM_BETTING;
        button.myStateToNotShow = "Betting";
        button.myChilds = new List<GameObject> { new GameObject("Arrow") };
        button.myFsmTransition = new FsmTransition { EventName = "QuickLeave" };
        go.SetActive(true);

        Scene.Flows[GUI_FlowFsm.FSM_BETTING].SetState("Betting");
        button.Setup();
        Assert.False(go.GetComponent<BoxCollider>().enabled);
        Assert.False(button.myChilds[0].activeSelf);

        go.SendMessage("OnClick");
        Assert.Equal("QuickLeave", Scene.Flows[GUI_FlowFsm.FSM_BETTING].LastEvent);
    }

    // C11, C14: a click plays the click sound; an action button raises its own or another's action.
    [Fact]
    public void ButtonsActOnClick()
    {
        GameObject go = new GameObject("Button");
        go.AddComponent<ButtonClick>();
        var own = go.AddComponent<GUI_Action_Button>();
        var other = new GameObject("Other").AddComponent<GUI_Action_Button>();
        var got = new List<string>();
        own.myMessage = "mine";
        own.myAction += got.Add;
        other.myMessage = "theirs";
        other.myAction += got.Add;

        go.SendMessage("OnClick");
        own.myUseAnotherAction = true;
        own.myAnotherButton = other;
        go.SendMessage("OnClick");

        Assert.Equal(new[] { "mine", "theirs" }, got);
        Assert.Equal("ButtonClick", MasterAudio.LastSoundPlayed);
    }

    // C12, C13: the server-work popup shows loading, then the description; the event panel
    // shows the entry fee.
    [Fact]
    public void PanelsShowServerWorkAndEntryFee()
    {
        GameObject go = Scene.Inactive("Work", null);
        var popup = go.AddComponent<DoingServerWorkPopup>();
        popup.myFailed = new GameObject("Failed");
        popup.myLoading = new GameObject("Loading");
        popup.mySuccess = new GameObject("Success");
        popup.mySuccessLabel = popup.mySuccess.AddComponent<UILabel>();
        var info = go.AddComponent<EventInfo>();
        info.myEntryFee = go.AddComponent<UILabel>();
        MatchData.myEntryFee = 250;
        go.SetActive(true);
        Assert.True(popup.myLoading.activeSelf);

        Send(PMMessageType.PM_DOING_SERVER_WORK_DONE, new Dictionary<string, object> { { "description", "Done" } });

        Assert.False(popup.myLoading.activeSelf);
        Assert.Equal("Done", popup.mySuccessLabel.text);
        Assert.Equal("250", info.myEntryFee.text);
    }

    // C20: the gamble feature is off; its object is made once.
    [Fact]
    public void GumblerIsOff()
    {
        Gumbler.Create();
        Gumbler.Create();
        Assert.False(Gumbler.isGumblerEnabled() || Gumbler.isGumblerGame() || Gumbler.hasOldMatchResult());
        Assert.Single(Object.FindObjectsOfType<Gumbler>());
    }
}
