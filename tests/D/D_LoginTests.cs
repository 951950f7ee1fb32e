using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Xunit;

// D1-D5: the sign-in states, the first-start screen, Facebook login and the friend list.
public class D_LoginTests : D_Base
{
    class Step : FacebookState
    {
        readonly List<string> myLog;
        int myUpdates;
        public Step(string name, List<string> log) { myName = name; myLog = log; }
        public override void OnEnter() { myLog.Add(myName + ":enter"); }
        public override bool Update() { myLog.Add(myName + ":update"); return ++myUpdates == 2; }
        public override void OnExit() { myLog.Add(myName + ":exit"); }
    }

    class OtherStep : Step
    {
        public OtherStep(string name, List<string> log) : base(name, log) { }
    }

    // D1: states run one at a time in the order added; a second state of a queued type is
    // skipped unless forced.
    [Fact]
    public void StatesRunInOrderOncePerTypeUnlessForced()
    {
        StartGame();
        List<string> log = new List<string>();
        FacebookStateMachine machine = RootSingleton.instance.myFacebookStateMachine;
        machine.AddState(new Step("a", log));
        machine.AddState(new Step("skipped", log));
        machine.AddState(new OtherStep("b", log));
        machine.AddState(new Step("forced", log), true);

        Run(0.5f);

        Assert.Equal(new[] { "a:enter", "a:update", "a:update", "a:exit", "b:enter", "b:update", "b:update", "b:exit",
            "forced:enter", "forced:update", "forced:update", "forced:exit" }, log);
    }

    // D2, D3, D6: a guest's first launch: the guest button leaves the first-start screen for the
    // welcome screen, and the first sync registers him under the device id as "Guest" + id.
    [Fact]
    public void GuestFirstLaunchRegistersTheDevice()
    {
        StartGame();
        Assert.True(Scene.FirstStart.gameObject.activeSelf);
        List<PMMessageType> got = Record(PMMessageType.PM_FSSCREEN, PMMessageType.PM_LOAD_USERPREFS);

        Tap(Scene.FirstStart.myGuestButtonThree.transform);
        Tap(Scene.FirstStart.myGuestButtonThree.transform);
        Assert.True(Scene.FirstStart.myLoadingThree.activeSelf);
        Assert.False(Scene.FirstStart.myGuestButtonThree.activeSelf);
        RunSyncs();
        Run(1f);

        string id = PlayerPrefs.GetString("DatabaseID");
        Assert.NotEmpty(id);
        Assert.Equal(new[] { PMMessageType.PM_FSSCREEN, PMMessageType.PM_LOAD_USERPREFS }, got);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Me.myUserID);
        Assert.Equal("Guest" + id, NordeRen.UserPrefs.GetString("PlayerName", ""));
        Assert.False(Me.myIsFacebookID);
        Assert.False(NordeRen.UserPrefs.GetBool("FirstTime", true));
        Assert.Contains("FirstStartToWelcome", Scene.Flows[GUI_FlowFsm.FSM_MAIN].sentEvents);
        Assert.False(Scene.FirstStart.gameObject.activeSelf);
    }

    // D2, D5: a Facebook player with a valid session is signed in at launch: his Graph profile,
    // then his friends (sorted by name; those who play as installed), then the sync.
    [Fact]
    public void FacebookPlayerIsSignedInAtLaunch()
    {
        SavedPlayer("fb-1", true);
        FacebookUser("fb-1", "Fay Book");
        FacebookSettings.sessionOpen = true;
        FacebookSettings.friends.Add(new FacebookSettings.Friend("fb-3", "Zed", true));
        FacebookSettings.friends.Add(new FacebookSettings.Friend("fb-4", "Bea", false));
        FacebookSettings.friends.Add(new FacebookSettings.Friend("fb-2", "Al", true));
        List<PMMessageType> got = Record(PMMessageType.PM_FACEBOOK_LOGGED_IN);

        StartGame();
        RunSyncs();

        Assert.Equal(new[] { PMMessageType.PM_FACEBOOK_LOGGED_IN }, got);
        Assert.Equal("Fay Book", Me.UserName);
        Assert.True(Me.myIsFacebookID);
        FacebookOrganizer organizer = FacebookOrganizer.GetInstance();
        Assert.Equal(new[] { "Al", "Bea", "Zed" }, organizer.GetFriendsList().ConvertAll(u => u.UserName));
        Assert.Equal(new[] { "Al", "Zed" }, organizer.GetInstalledFriendsList().ConvertAll(u => u.UserName));
        Assert.Equal("[\"fb-3\",\"fb-2\"]", organizer.GetInstalledFriendsJSON());
        Assert.Equal("Fay Book", NordeRen.UserPrefs.GetString("PlayerName", ""));
    }

    // D2: once the player is signed in, a failing Graph request (his friends) leaves him on
    // Facebook.
    [Fact]
    public void LaterGraphFailureKeepsTheFacebookPlayer()
    {
        SavedPlayer("fb-1", true);
        FacebookUser("fb-1", "Fay Book");
        FacebookSettings.sessionOpen = true;
        StartGame();
        FacebookSettings.graphFails = true;

        RunSyncs();

        Assert.True(Me.myIsFacebookID);
        Assert.Equal("fb-1", Me.myUserID);
    }

    // D2: a Facebook player whose session is gone plays on as a guest on this device.
    [Fact]
    public void ExpiredFacebookSessionFallsBackToGuest()
    {
        SavedPlayer("fb-1", true);

        StartGame();
        RunSyncs();

        Assert.False(Me.myIsFacebookID);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Me.myUserID);
    }

    // D2: no Graph answer at launch: the init state fails, the no-connection popup asks to log in
    // again, and the player is a guest.
    [Fact]
    public void NoGraphAnswerAtLaunchFails()
    {
        SavedPlayer("fb-1", true);
        FacebookUser("fb-1", "Fay Book");
        FacebookSettings.sessionOpen = true;
        FacebookSettings.graphFails = true;
        List<PMMessageType> got = Record(PMMessageType.PM_INITSTATEFAIL);

        StartGame();
        RunUntil(() => got.Count > 0);

        Assert.Equal(new[] { PMMessageType.PM_INITSTATEFAIL }, got);
        Assert.True(Shown(PopUpScreen.PUS_NO_CONNECTION));
        Assert.Equal(NoConnectionTargetEnum.LOGIN, ((AD_NoConnection_Popup)Scene.Popups[PopUpScreen.PUS_NO_CONNECTION]).myTarget);
        Assert.False(Me.myIsFacebookID);
    }

    // D3, D9: signing in with Play Games on the first-start screen while the backend is down:
    // the screen shows the failure popup, drops the Play identity and offers its buttons again.
    [Fact]
    public void FirstStartSignInWithoutBackendFails()
    {
        StartGame();
        InitHandler.backendAdress = "http://127.0.0.1:1/";
        PlayGameServicesSettings.signedIn = true;

        Tap(Scene.FirstStart.myLoginGoogleThree.transform);
        Assert.True(Me.myIsGameCenter);
        Assert.True(Scene.FirstStart.myLoadingThree.activeSelf);
        RunSyncs();

        Assert.True(Shown(PopUpScreen.PUS_FAIL_TO_CONNECT_TO_SERVER));
        Assert.False(Me.myIsGameCenter);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Me.myUserID);
        Assert.True(Scene.FirstStart.myLoginGoogleThree.activeSelf);
        Assert.False(Scene.FirstStart.myLoadingThree.activeSelf);
    }

    // D4, D12, D5, D6: a guest's share waits for Facebook; the login button signs him in, posts
    // the share, loads his friends and registers the Facebook account.
    [Fact]
    public void FacebookLoginPostsTheWaitingShare()
    {
        SavedPlayer("device", false);
        FacebookUser("fb-7", "Lee Login");
        FacebookSettings.friends.Add(new FacebookSettings.Friend("fb-8", "Max", true));
        StartGame();
        RunSyncs();
        GameObject end = new GameObject("EndScreen");
        GUI_EndScreen_Share_Button share = end.AddComponent<GUI_EndScreen_Share_Button>();
        share.PrepareShareButton(new MatchInfo(), "42", "100", "Rival");

        Tap(share);
        Assert.True(Shown(PopUpScreen.PUS_NEED_FACEBOOK));
        Assert.Empty(FacebookSettings.shareDialogs);
        Tap(Scene.Popups[PopUpScreen.PUS_NEED_FACEBOOK].transform.Find("Login"));
        RunSyncs();

        Assert.Equal(new[] { "user_friends" }, FacebookSettings.loginRequests[0]);
        Assert.Equal("fb-7", Me.myUserID);
        Assert.True(Me.myIsFacebookID);
        Assert.True(NordeRen.UserPrefs.GetBool("FacebookReauthorize", false));
        Dictionary<string, object> posted = Assert.Single(FacebookSettings.shareDialogs);
        Assert.Equal("SHARE_REGULAR", posted["description"]);
        Assert.False(FacebookOrganizer.GetInstance().IsShowShareAfterFBLogin());
        Assert.NotNull(FacebookOrganizer.GetInstance().GetInstalledUser("fb-8"));
        Assert.Equal("Lee Login", Me.UserName);
    }

    // D3, D4: a first launch on Facebook leaves the first-start screen for good: the next launch
    // signs the player in.
    [Fact]
    public void FacebookFirstLaunchEndsTheFirstStart()
    {
        FacebookUser("fb-9", "First Face");
        StartGame();

        Tap(Scene.FirstStart.myLoginFBThree.transform);
        RunSyncs();

        Assert.True(Me.myIsFacebookID);
        Assert.False(NordeRen.UserPrefs.GetBool("FirstTime", true));
        Assert.Contains("FirstStartToWelcome", Scene.Flows[GUI_FlowFsm.FSM_MAIN].sentEvents);
    }

    // D4: a login that failed takes no part in the next one: the profile is asked for once.
    [Fact]
    public void FailedLoginLeavesTheNextLoginAlone()
    {
        StartGame();
        Tap(Scene.FirstStart.myLoginFBThree.transform);
        Run(0.5f);
        FacebookUser("fb-34", "Second Try");

        Tap(Scene.FirstStart.myLoginFBThree.transform);
        RunSyncs();

        Assert.Single(FacebookSettings.graphPaths, p => p.StartsWith("me?"));
        Assert.Equal("fb-34", Me.myUserID);
    }

    // D4, D12: a failed Facebook login drops the waiting share and reports it.
    [Fact]
    public void FailedFacebookLoginDropsTheWaitingShare()
    {
        StartGame();
        FacebookOrganizer.GetInstance().PreShareToFacebook("d", "c", "n", "r");

        Tap(Scene.FirstStart.myLoginFBThree.transform);
        Run(0.5f);

        Assert.False(FacebookOrganizer.GetInstance().IsShowShareAfterFBLogin());
        Assert.True(Shown(PopUpScreen.PUS_NO_CONNECTION));
        Assert.False(Me.myIsFacebookID);
        Assert.Empty(FacebookSettings.shareDialogs);
    }
}
