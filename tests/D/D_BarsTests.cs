using UnityEngine;
using Xunit;

// D17-D20: the top and bottom bars, the intro lock, the welcome screen and the Facebook blocker.
public class D_BarsTests : D_Base
{
    static bool Enabled(Topbar_Info bar) { return bar.myFreeCoinsButton.enabled && bar.myProfileButton.enabled; }

    // D17: the top bar shows the player's info as it is sent: spaced coins, the low-coin sign
    // below 100, rank, name and the experience bar.
    [Fact]
    public void TopBarShowsThePlayersInfo()
    {
        SavedPlayer("device", false);
        StartGame();
        Player player = RootSingleton.instance.CurrentPlayer;
        Topbar_Info bar = Scene.Topbar;

        player.AddCoins(50, false);
        Assert.Equal("50 Coins", bar.myCoinLabel.text);
        Assert.True(bar.myLowCoinsSprite.activeSelf);
        player.AddCoins(1000, false);

        Assert.Equal("1 050 Coins", bar.myCoinLabel.text);
        Assert.False(bar.myLowCoinsSprite.activeSelf);
        Assert.Equal(player.GetRank().ToString(), bar.myRankLabel.text);
        Assert.Equal(player.GetRankName(), bar.myRankName.text);
        Assert.Equal("Saved Name", bar.myPlayerName.text);
        Assert.Equal((float)player.GetExp() / player.GetMaxExpFromRank(), bar.myProgressbar.fillAmount);
    }

    // D17, D18: during the intro the bars' buttons are locked; once it is over they open (the top
    // bar on the reloaded save, the tutorial lock removing itself); the bar spans its end pieces.
    [Fact]
    public void IntroLocksTheBars()
    {
        StartGame();
        Topbar_Info bar = Scene.Topbar;
        BottombarRoot bottom = Object.FindObjectOfType<BottombarRoot>();
        Assert.False(Enabled(bar));
        Assert.False(bottom.myButtons[0].enabled);
        Assert.Equal(1120f, bar.transform.Find("Bar").localScale.x);

        NordeRen.UserPrefs.SetBool("StartIntroLevel", false);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOAD_USERPREFS);
        Assert.True(Enabled(bar));
        bar.myFreeCoinsButton.enabled = false;
        bar.gameObject.SetActive(false);
        bar.gameObject.SetActive(true);
        bottom.gameObject.SetActive(false);
        bottom.gameObject.SetActive(true);
        Run(0.1f);

        Assert.True(Enabled(bar));
        Assert.True(bottom.myButtons[0].enabled);
        Assert.Null(bar.GetComponent<TopbarTutorial>());
    }

    // D18: a top bar in a scene that was not started from the startup scene hides itself.
    [Fact]
    public void TopBarHidesOutsideTheStartupScene()
    {
        StartGame();
        RootSingleton.instance.StartedFromStartupScene = false;
        GameObject bar = new GameObject("OtherTopbar");
        bar.AddComponent<TopbarRoot>();

        Run(0.1f);

        Assert.False(bar.activeSelf);
        Assert.True(Scene.Topbar.gameObject.activeSelf);
    }

    // D17: a top bar enabled before there is a player still sets up its buttons.
    [Fact]
    public void TopBarWithoutAPlayerStillSetsItsButtons()
    {
        GameObject go = Scene.Inactive("OtherTopbar", null);
        Topbar_Info bar = go.AddComponent<Topbar_Info>();
        bar.myFreeCoinsButton = new GameObject("FreeCoins").AddComponent<BoxCollider>();
        bar.myAddCurrency = new GameObject("AddCurrency").AddComponent<BoxCollider>();
        bar.myBackButton = new GameObject("Back").AddComponent<BoxCollider>();
        bar.myProfileButton = new GameObject("Profile").AddComponent<BoxCollider>();
        bar.myFreeCoinsButton.enabled = false;

        go.SetActive(true);

        Assert.True(Enabled(bar));
    }

    // D19, D20: the welcome screen during the intro (tutorial finger, bottom buttons locked),
    // then for a guest (not-logged-in root, friends blocked), then on Facebook login.
    [Fact]
    public void WelcomeScreenFollowsIntroAndLogin()
    {
        StartGame();
        WelcomeScreen welcome = Scene.Welcome;
        GameObject blocker = welcome.transform.Find("Friends/Blocker").gameObject;
        welcome.gameObject.SetActive(true);
        Run(0.1f);
        Assert.True(welcome.myTutorialFingerRoot.activeSelf);
        Assert.False(welcome.myBottomButton[0].enabled);
        Assert.True(welcome.myLoggedInFB.activeSelf);
        Assert.True(blocker.activeSelf);

        NordeRen.UserPrefs.SetBool("StartIntroLevel", false);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOAD_USERPREFS);
        Run(0.1f);
        Assert.False(welcome.myLoggedInFB.activeSelf);
        Assert.True(welcome.myNotLoggedInFB.activeSelf);

        Postmaster.GetInstance().SendMessage(PMMessageType.PM_FACEBOOK_LOGGED_IN);
        Assert.True(welcome.myLoggedInFB.activeSelf);
        Assert.False(welcome.myNotLoggedInFB.activeSelf);
        Assert.False(blocker.activeSelf);
    }
}
