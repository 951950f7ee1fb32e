using Prime31;
using UnityEngine;
using Xunit;

// D8-D11: Play Games sign-in and its progress popup, signing out, and the account-setup popup.
public class D_AccountTests : D_Base
{
    static void ShowSetup()
    {
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_SETUP_ACCOUNT);
        Run(0.1f);
    }

    // D9, D8, D6: Play Games sign-in from the setup popup: the progress popup loads, syncs the
    // new identity after 1.4 s and shows success.
    [Fact]
    public void PlaySignInShowsProgressThenSuccess()
    {
        SavedPlayer("device", false);
        StartGame();
        RunSyncs();
        ShowSetup();
        PlayGameServicesSettings.signedIn = true;

        Tap(Scene.SetupAccount.myGuestRoot.transform.Find("PlayLogin"));
        Assert.True(Shown(PopUpScreen.PUS_LOGGING_IN_GAMECENTER));
        Assert.True(Scene.LoggingIn.myLoadingRoot.activeSelf);
        Run(1f);
        Assert.True(Scene.LoggingIn.myLoadingRoot.activeSelf);
        RunSyncs();

        Assert.True(Scene.LoggingIn.mySuccessRoot.activeSelf);
        Assert.False(Scene.LoggingIn.myLoadingRoot.activeSelf);
        Assert.Equal("play-1", Me.myUserID);
        Assert.True(Me.myIsGameCenter);
        Assert.Equal("play-1", NordeRen.UserPrefs.GetString("PlayerID", ""));
    }

    // D8: a failed sync after sign-in shows the failure and drops the Play identity.
    [Fact]
    public void PlaySignInWithoutBackendFails()
    {
        SavedPlayer("device", false);
        StartGame();
        RunSyncs();
        ShowSetup();
        PlayGameServicesSettings.signedIn = true;
        InitHandler.backendAdress = "http://127.0.0.1:1/";

        Tap(Scene.SetupAccount.myGuestRoot.transform.Find("PlayLogin"));
        RunSyncs();

        Assert.True(Scene.LoggingIn.myFailedRoot.activeSelf);
        Assert.False(Me.myIsGameCenter);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Me.myUserID);
    }

    // D9: signing out of Play Games also signs out of Facebook and makes the popup ask for a
    // guest's name again; the games-app button asks to sign in when the player comes back.
    [Fact]
    public void PlaySignOutAndGamesApp()
    {
        SavedPlayer("device", false);
        StartGame();
        PlayGameServicesSettings.signedIn = true;
        RootSingleton.instance.myPlayCenterManager.TryLogin(false);
        ShowSetup();
        Assert.True(Scene.SetupAccount.myGooglePlayRoot.activeSelf);

        Tap(Scene.SetupAccount.myGooglePlayRoot.transform.Find("Logout"));

        Assert.False(Me.myIsGameCenter);
        Assert.Equal("", Me.UserName);
        Assert.True(Scene.SetupAccount.myFirstTime);
        Assert.False(Scene.SetupAccount.myNameEntered);
        Assert.True(Scene.SetupAccount.myGuestRoot.activeSelf);

        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_LOGIN_GAMECENTER);
        Run(0.5f);
        Tap(Scene.Popups[PopUpScreen.PUS_LOGIN_GAMECENTER].transform.Find("OpenGameCenter"));
        Run(0.5f);
        Assert.Equal("gamecenter:", Application.lastOpenedURL);
        Assert.True(RootSingleton.instance.myPlayCenterManager.myShouldAuthenticate);
        Assert.False(Shown(PopUpScreen.PUS_LOGIN_GAMECENTER));
    }

    // D10, D11: logging out of Facebook in the setup popup empties the friends, closes the
    // session and leaves a nameless guest who must enter a name before going on.
    [Fact]
    public void FacebookLogoutLeavesANamelessGuest()
    {
        SavedPlayer("fb-10", true);
        FacebookUser("fb-10", "Ten");
        FacebookSettings.sessionOpen = true;
        FacebookSettings.friends.Add(new FacebookSettings.Friend("fb-11", "Eleven", true));
        StartGame();
        RunSyncs();
        ShowSetup();
        Assert.True(Scene.SetupAccount.myFacebookRoot.activeSelf);

        Tap(Scene.SetupAccount.myFacebookRoot.transform.Find("Logout"));
        Tap(Scene.SetupAccount.transform.Find("Continue"));
        Run(0.5f);

        Assert.False(FacebookSettings.sessionOpen);
        Assert.Empty(FacebookOrganizer.GetInstance().GetFriends());
        Assert.Empty(FacebookOrganizer.GetInstance().GetInstalledFriendsList());
        Assert.False(Me.myIsFacebookID);
        Assert.Equal("", Me.UserName);
        Assert.True(Scene.SetupAccount.myGuestRoot.activeSelf);
        Assert.True(Shown(PopUpScreen.PUS_SETUP_ACCOUNT));
        Assert.True(Scene.SetupAccount.myAlpha > 0f);
    }

    // D11, D17: an empty name fades the warning in and out; a name is saved; an avatar is saved,
    // marked and sent to the top bar; "continue" then closes the popup.
    [Fact]
    public void SetupAccountTakesNameAndAvatar()
    {
        SavedPlayer("device", false);
        StartGame();
        RunSyncs();
        ShowSetup();
        Transform avatars = Scene.SetupAccount.myGuestProfilePictureRoot.transform;

        Scene.SetupAccount.gameObject.SendMessage("OnSubmit", "");
        Run(0.3f);
        Assert.True(Scene.SetupAccount.myWarningSign.alpha > 0.5f);
        Run(1.5f);
        Assert.Equal(0f, Scene.SetupAccount.myWarningSign.alpha);
        Scene.SetupAccount.gameObject.SendMessage("OnSubmit", "Rookie");
        Tap(avatars.GetChild(1));
        Tap(Scene.SetupAccount.transform.Find("Continue"));
        Run(0.5f);

        Assert.Equal("Rookie", NordeRen.UserPrefs.GetString("PlayerName", ""));
        Assert.Equal("Avatars/Guest_2", NordeRen.UserPrefs.GetString("GuestProfilePicturePath", ""));
        Assert.True(avatars.GetChild(1).Find("Selected").gameObject.activeSelf);
        Assert.False(avatars.GetChild(0).Find("Selected").gameObject.activeSelf);
        Assert.Equal("Rookie", Scene.Topbar.myPlayerName.text);
        Assert.False(Shown(PopUpScreen.PUS_SETUP_ACCOUNT));
    }
}
