// Area D: login, account and cloud save. The sign-in state machine, the Facebook organizer with its
// picture cache and Play Games sign-in (managers); the first-start and welcome screens, shown by
// the main flow (first launch: the first-start screen, which stays up for the second that the
// change to the welcome screen takes); the top and bottom bars; the ban overlay with its reset;
// the popups for account setup, sign-in progress, account in use, Game Center sign-in and
// "needs Facebook". Facebook and Play Games answer from local settings, profile pictures come from
// the picture stand-in on this machine.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Prime31;
using Servers;
using UnityEngine;

public static partial class Scene
{
    public static PictureHost Pictures;
    public static FacebookStateMachine StateMachine;
    public static FacebookOrganizer Organizer;
    public static FirstStartScreen FirstStart;
    public static WelcomeScreen Welcome;
    public static Topbar_Info Topbar;
    public static CheatDetected BanOverlay;
    public static SetupAccountPopup SetupAccount;
    public static LoggingInGameCenterPopup LoggingIn;

    static partial void AreaD()
    {
        // Starts the picture host only when none is running, so building this area again reuses
        // the same host and base URL instead of starting a second one; Program stops it on exit.
        if (Pictures == null) Pictures = PictureHost.Start();
        // Profile picture URLs are built from the picture host's base URL plus "picture/", and the
        // entry below maps the graph.facebook.com host name to the same base URL in WWW's redirect
        // table, so both kinds of picture request reach this host.
        FacebookSettings.pictureBaseUrl = Pictures.BaseUrl + "picture/";
        WWW.hostRedirects["graph.facebook.com"] = Pictures.BaseUrl;

        StateMachine = Manager<FacebookStateMachine>("FacebookStateMachine");
        // The organizer is built inactive and its picture manager is assigned before SetActive, so
        // by the time Unity wakes the organizer its myPictureManager field is already filled in.
        GameObject organizer = Inactive("FacebookOrganizer", null);
        Organizer = organizer.AddComponent<FacebookOrganizer>();
        Organizer.myPictureManager = organizer.AddComponent<FacebookPictureManager>();
        organizer.SetActive(true);
        Manager<PlayCenterManager>("PlayCenterManager");

        // SetupAccount must exist before DWelcome runs, because the welcome screen's logout button
        // takes it as myOptions; building the welcome screen first would hand that button null.
        SetupAccount = DSetupAccount();
        LoggingIn = DLoggingIn();
        // Each DPopup call registers its popup in Popups under its screen, replacing any earlier
        // entry for that screen.
        DPopup(PopUpScreen.PUS_ACCOUNT_IN_USE, "SwitchNow", typeof(GUI_Switch_Now));
        DPopup(PopUpScreen.PUS_LOGIN_GAMECENTER, "OpenGameCenter", typeof(GUI_OpenGameCenter_Button));
        // The need-Facebook popup reuses the setup-account login handler for its button and gets a
        // second child, Cancel, with its own handler.
        GameObject needFacebook = DPopup(PopUpScreen.PUS_NEED_FACEBOOK, "Login", typeof(GUI_SetupAccountLoginButton));
        Child("Cancel", needFacebook, typeof(CancelPrepareShareFacebook));

        FirstStart = DFirstStart();
        Welcome = DWelcome();
        Topbar = DTopbar();
        GameObject bottombar = Inactive("Bottombar", null);
        // The bottom bar's button list is in the order Shop, then Play, and holds the colliders,
        // not the child objects.
        bottombar.AddComponent<BottombarRoot>().myButtons = new List<BoxCollider> { DCollider("Shop", bottombar), DCollider("Play", bottombar) };
        bottombar.SetActive(true);
        BanOverlay = DBanOverlay();

        // The main flow: the first-start screen on a first launch, else the welcome screen (its
        // state is entered at the next frame, once every area has added its actions), which
        // checks for a new player of the week.
        PlayMakerFSM main = Flows[GUI_FlowFsm.FSM_MAIN];
        // The FirstStart state only shows the screen. In FirstStartToWelcome the leaving step
        // counts one second, then finishes, and the FINISHED transition moves the flow to
        // WelcomeScreen.
        main.AddAction("FirstStart", new DFirstStartStep(FirstStart.gameObject, false));
        main.AddTransition("FirstStart", "FirstStartToWelcome", "FirstStartToWelcome");
        main.AddAction("FirstStartToWelcome", new DFirstStartStep(FirstStart.gameObject, true));
        main.AddTransition("FirstStartToWelcome", "FINISHED", "WelcomeScreen");
        main.AddAction("WelcomeScreen", new GShowScreen(Welcome.gameObject, PMMessageType.NR_OF_MESSAGE_TYPES));
        main.AddAction("WelcomeScreen", new SendMessageStep(organizer, "CheckForPotw"));
        // The preference is read now, during the build, and defaults to true, so an install with
        // no stored FirstTime value starts at FirstStart; the posted lambda uses this captured
        // value.
        bool firstLaunch = NordeRen.UserPrefs.GetBool("FirstTime", true);
        EngineHost.Post(() => main.SetState(firstLaunch ? "FirstStart" : "WelcomeScreen"));
        // Also posted, so it runs after every area's build; any share button it adds only appears
        // if the player-of-the-week screen or popup exists by then.
        EngineHost.Post(DPotwShareButtons);
    }

    /// <summary>
    /// Adds an empty child with a BoxCollider and returns the collider itself, which is what the
    /// button lists below hold.
    /// </summary>
    static BoxCollider DCollider(string name, GameObject parent) { return Child(name, parent).AddComponent<BoxCollider>(); }

    static IngamePicture DPicture(string name, GameObject parent)
    {
        IngamePicture picture = Picture(name, parent);
        GameObject go = picture.gameObject;
        // Guest pictures get an unlit textured material of their own.
        picture.myGuestProfileMaterial = new Material(Shader.Find("Unlit/Texture"));
        picture.myLoadingRoot = Child("Loading", go);
        picture.myLoadingAnimation = picture.myLoadingRoot.AddComponent<Animation>();
        // myLoadingAnimationName has to match the clip name added here ("Spin"), or the loading
        // animation is looked up under a name that has no clip.
        picture.myLoadingAnimation.AddClip("Spin", 1f);
        picture.myLoadingAnimationName = "Spin";
        return picture;
    }

    // A popup (inactive until shown) for the screen, with one button.
    static GameObject DPopup(PopUpScreen screen, string button, System.Type handler)
    {
        // The popup object takes the enum value's name; the handler type passed to Child is added
        // as a component on the button child.
        AD_Animation popup = AnimatedPopup<AD_Animation>(screen.ToString(), null);
        Popups[screen] = popup;
        Child(button, popup.gameObject, handler);
        return popup.gameObject;
    }

    static SetupAccountPopup DSetupAccount()
    {
        AD_Animation popup = AnimatedPopup<AD_Animation>(PopUpScreen.PUS_SETUP_ACCOUNT.ToString(), null);
        Popups[PopUpScreen.PUS_SETUP_ACCOUNT] = popup;
        GameObject go = popup.gameObject;
        SetupAccountPopup setup = go.AddComponent<SetupAccountPopup>();
        setup.myMaleRoot = Child("Male", go);
        setup.myFemaleRoot = Child("Female", go);
        setup.myFacebookRoot = Child("Facebook", go);
        setup.myGameCenterRoot = Child("GameCenter", go);
        setup.myGooglePlayRoot = Child("GooglePlay", go);
        setup.myGuestRoot = Child("Guest", go);
        setup.myGuestProfilePictureRoot = Child("Avatars", go);
        // The three pictures are all called "Picture", but each sits under its own root, so the
        // names do not clash.
        setup.myFacebookPicture = DPicture("Picture", setup.myFacebookRoot);
        setup.myGameCenterPicture = DPicture("Picture", setup.myGameCenterRoot);
        setup.myGooglePlayPicture = DPicture("Picture", setup.myGooglePlayRoot);
        setup.myLabel = Child("Title", go).AddComponent<UILabel>();
        setup.myWarningSign = Child("Warning", go).AddComponent<UISprite>();

        Child("Login", setup.myGuestRoot, typeof(GUI_SetupAccountLoginButton)).GetComponent<GUI_SetupAccountLoginButton>().mySetup = setup;
        GUI_GameCenterLoginButton playLogin = Child("PlayLogin", setup.myGuestRoot, typeof(GUI_GameCenterLoginButton)).GetComponent<GUI_GameCenterLoginButton>();
        // myIsIOS is false, so this button takes the Play Games path and not the Game Center one.
        playLogin.myIsIOS = false;
        playLogin.myOptions = setup;
        Child("Logout", setup.myFacebookRoot, typeof(GUI_SetupAccountFBLogoutButton)).GetComponent<GUI_SetupAccountFBLogoutButton>().mySetupAccountPopup = setup;
        Child("Logout", setup.myGooglePlayRoot, typeof(GUI_GameCenterLogOutButton)).GetComponent<GUI_GameCenterLogOutButton>().mySetupAccount = setup;
        Child("Continue", go, typeof(GUI_SetupAccount_Continue)).GetComponent<GUI_SetupAccount_Continue>().myPopup = setup;
        var avatars = new List<GuestProfilePictureButton>();
        foreach (string path in new[] { "Avatars/Guest_1", "Avatars/Guest_2" })
        {
            // Substring(8) drops the 8-character "Avatars/" prefix, so "Avatars/Guest_1" yields
            // the child name "Guest_1", while myPicturePath keeps the full path.
            GuestProfilePictureButton avatar = Child(path.Substring(8), setup.myGuestProfilePictureRoot, typeof(GuestProfilePictureButton)).GetComponent<GuestProfilePictureButton>();
            avatar.myPicturePath = path;
            avatar.mySelectedProfile = Child("Selected", avatar.gameObject);
            avatar.mySetupAccountPopup = setup;
            avatars.Add(avatar);
        }
        // A second pass is needed because each avatar's list holds the other avatars' Selected
        // markers, and those exist only once every avatar is made. With two avatars, each ends up
        // with a one-item list holding the other's marker.
        foreach (GuestProfilePictureButton avatar in avatars)
            avatar.myOtherSelectedProfiles = avatars.FindAll(a => a != avatar).ConvertAll(a => a.mySelectedProfile);
        return setup;
    }

    static LoggingInGameCenterPopup DLoggingIn()
    {
        AD_Animation popup = AnimatedPopup<AD_Animation>(PopUpScreen.PUS_LOGGING_IN_GAMECENTER.ToString(), null);
        Popups[PopUpScreen.PUS_LOGGING_IN_GAMECENTER] = popup;
        GameObject go = popup.gameObject;
        LoggingInGameCenterPopup loggingIn = go.AddComponent<LoggingInGameCenterPopup>();
        loggingIn.myFailedRoot = Child("Failed", go);
        loggingIn.myLoadingRoot = Child("Loading", go);
        loggingIn.mySuccessRoot = Child("Success", go);
        // Each text child gets both a UILabel and a LocalizeUILabel; the popup keeps only the
        // localizer.
        loggingIn.myLoadingLocalize = Child("LoadingText", loggingIn.myLoadingRoot, typeof(UILabel), typeof(LocalizeUILabel)).GetComponent<LocalizeUILabel>();
        loggingIn.mySuccessLocalize = Child("SuccessText", loggingIn.mySuccessRoot, typeof(UILabel), typeof(LocalizeUILabel)).GetComponent<LocalizeUILabel>();
        loggingIn.myTitleLocalize = Child("Title", go, typeof(UILabel), typeof(LocalizeUILabel)).GetComponent<LocalizeUILabel>();
        return loggingIn;
    }

    // The three-button layout of the store build: Google Play, Facebook, guest.
    static FirstStartScreen DFirstStart()
    {
        GameObject go = Inactive("FirstStartScreen", null);
        FirstStartScreen screen = go.AddComponent<FirstStartScreen>();
        // The Google Play button is flagged as the first-start variant, and like the setup popup's
        // Play button it is set to non-iOS.
        screen.myLoginGoogleThree = Child("GooglePlay", go, typeof(GUI_GameCenterLoginButton));
        GUI_GameCenterLoginButton play = screen.myLoginGoogleThree.GetComponent<GUI_GameCenterLoginButton>();
        play.myIsFirstStart = true;
        play.myIsIOS = false;
        screen.myLoginFBThree = Child("Facebook", go, typeof(GUI_SetupAccountLoginButton));
        screen.myLoginGameCenterThree = Child("GameCenter", go);
        screen.myGuestButtonThree = Child("Guest", go, typeof(FirstTimeGuest));
        screen.myFBInfoThree = Child("FacebookInfo", go);
        screen.myLoadingThree = Child("Loading", go);
        // The loading child starts hidden. The screen object itself stays inactive until the
        // FirstStart step activates it.
        screen.myLoadingThree.SetActive(false);
        return screen;
    }

    static WelcomeScreen DWelcome()
    {
        GameObject go = Inactive("WelcomeScreen", null);
        WelcomeScreen screen = go.AddComponent<WelcomeScreen>();
        screen.myBottomButton = new List<BoxCollider> { DCollider("Map", go), DCollider("News", go) };
        screen.myTutorialFingerRoot = Child("TutorialFinger", go);
        screen.myLoggedInFB = Child("LoggedIn", go);
        screen.myNotLoggedInFB = Child("NotLoggedIn", go);
        // LoggedIn starts hidden and NotLoggedIn stays visible, so a fresh build shows the
        // signed-out state.
        screen.myLoggedInFB.SetActive(false);
        Child("Logout", screen.myLoggedInFB, typeof(GUI_FBLogoutButton)).GetComponent<GUI_FBLogoutButton>().myOptions = SetupAccount;
        GameObject friends = Child("Friends", go);
        // The blocker is a child of Friends, and GUI_FB_Blocker keeps the reference to it.
        friends.AddComponent<GUI_FB_Blocker>().myBlocker = Child("Blocker", friends);
        return screen;
    }

    static Topbar_Info DTopbar()
    {
        GameObject go = Inactive("Topbar", null);
        go.AddComponent<TopbarRoot>();
        Topbar_Info info = go.AddComponent<Topbar_Info>();
        info.myCoinLabel = Child("Coins", go).AddComponent<UILabel>();
        info.myRankLabel = Child("Rank", go).AddComponent<UILabel>();
        info.myRankName = Child("RankName", go).AddComponent<UILabel>();
        info.myPlayerName = Child("Name", go).AddComponent<UILabel>();
        info.myProgressbar = Child("Exp", go).AddComponent<UISprite>();
        info.myLowCoinsSprite = Child("LowCoins", go);
        info.myFreeCoinsButton = DCollider("FreeCoins", go);
        info.myAddCurrency = DCollider("AddCurrency", go);
        info.myBackButton = DCollider("Back", go);
        info.myProfileButton = DCollider("Profile", go);
        info.myPicture = DPicture("Picture", go);
        GUI_Profile_Button profile = info.myProfileButton.gameObject.AddComponent<GUI_Profile_Button>();
        profile.myClickedPicture = info.myPicture;
        // The profile button and the picture point at each other, so either one can reach the
        // other.
        info.myPicture.myProfileButton = profile;
        go.AddComponent<TopbarTutorial>().myButtons = new List<BoxCollider> { info.myFreeCoinsButton, info.myAddCurrency, info.myBackButton, info.myProfileButton };

        GameObject bar = Child("Bar", go);
        Topbar_Stretch stretch = bar.AddComponent<Topbar_Stretch>();
        // The four anchors are children of the top bar, not of Bar, so Topbar_Stretch reads them
        // in the top bar's local space.
        stretch.myLeftPos = Child("LeftPos", go).transform;
        stretch.myRightPos = Child("RightPos", go).transform;
        stretch.myLeft = Child("LeftEnd", go).transform;
        stretch.myRight = Child("RightEnd", go).transform;
        // The anchors sit 1200 units apart (-600 to 600), and each end piece is scaled 40 wide on
        // x.
        stretch.myLeftPos.localPosition = new Vector3(-600f, 0f, 0f);
        stretch.myRightPos.localPosition = new Vector3(600f, 0f, 0f);
        stretch.myLeft.localScale = new Vector3(40f, 1f, 1f);
        stretch.myRight.localScale = new Vector3(40f, 1f, 1f);
        go.SetActive(true);
        return info;
    }

    static CheatDetected DBanOverlay()
    {
        GameObject go = Inactive("CheatDetected", null);
        CheatDetected overlay = go.AddComponent<CheatDetected>();
        // The reset part hangs under the overlay; its button holds myRoot so a click can reach
        // PlayerResetRoot and its Loading child.
        PlayerResetRoot reset = Child("Reset", go).AddComponent<PlayerResetRoot>();
        reset.myLoading = Child("Loading", reset.gameObject);
        reset.myResetButton = Child("ResetButton", reset.gameObject, typeof(GUI_Reset_Cheater_Button));
        reset.myResetButton.GetComponent<GUI_Reset_Cheater_Button>().myRoot = reset;
        go.SetActive(true);
        return overlay;
    }

    // This area's share buttons on the player-of-the-week screen and popup, which area G builds.
    static void DPotwShareButtons()
    {
        // News is null when area G built no news screen; that share button is then left out.
        if (News != null)
            Child("Share", News.myPlayerOfTheWeekScreen.gameObject, typeof(GUI_FB_POTW_Share_Button))
                .GetComponent<GUI_FB_POTW_Share_Button>().myPOTWScreen = News.myPlayerOfTheWeekScreen;
        AD_Base popup;
        // TryGetValue skips the popup share button when no player-of-the-week popup was
        // registered. GetComponentInChildren(true) also searches inactive children, which matters
        // because popups stay inactive until shown.
        if (Popups.TryGetValue(PopUpScreen.PUS_PLAYER_OF_THE_WEEK, out popup))
            Child("Share", popup.gameObject, typeof(GUI_FB_POTW_Popup_Share_Button))
                .GetComponent<GUI_FB_POTW_Popup_Share_Button>().myPOTWPopup = popup.GetComponentInChildren<PlayerOfTheWeekPopup>(true);
    }
}

// A step of the main flow's first-start states: the first-start screen is shown in its state, and
// the change to the welcome screen hides it after a second (or when the flow is sent elsewhere).
public class DFirstStartStep : FsmStateAction
{
    readonly GameObject myScreen;
    readonly bool myLeaving;
    /// <summary>
    /// Seconds since this state was entered; each instance keeps its own count.
    /// </summary>
    float myTime;

    public DFirstStartStep(GameObject screen, bool leaving)
    {
        myScreen = screen;
        myLeaving = leaving;
    }

    public override void OnEnter()
    {
        // The count resets on each entry, so coming back into the state waits the full second
        // again.
        myTime = 0f;
        // Only the showing step turns the screen on. Its OnExit does nothing, so the screen stays
        // up while the leaving step counts.
        if (!myLeaving) myScreen.SetActive(true);
    }

    public override void OnUpdate()
    {
        myTime += Time.deltaTime;
        // Time.deltaTime adds up until it reaches one second. At a steady 60 frames per second,
        // for example, about 0.0167 is added each frame, so it finishes at or near the 60th
        // update.
        if (myLeaving && myTime >= 1f) Finish();
    }

    public override void OnExit()
    {
        if (myLeaving) myScreen.SetActive(false);
    }
}
