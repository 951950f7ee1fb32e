/*
 * Checks the news hub: the challenge-count badges, the player-of-the-week tab with its retry and
 * popup, and the switch to the challenge centre. The friend test seeds a friend and runs its
 * checks in a helper, with cleanup of that friend in finally.
 */
using UnityEngine;
using Xunit;

// The news hub: the challenge badge, the player-of-the-week tab with its retry, the player-of-the-week popup.
public class G_NewsTests : G_Base
{
    // G13, POTW screen, G14.
    [Fact]
    public void NewsShowsTheFriendWhoIsPlayerOfTheWeek()
    {
        Start();
        string me = NewId("me"), star = NewId("star");
        FacebookPlayer(me, "Me M", (star, "Star S", true));
        SeedPlayer(star, "Star S", true, 50, 500, 2000000000);
        // Forget runs in finally, so it happens even when an assertion in the helper fails.
        try { ShowsTheFriend(star); }
        finally { Forget(star); }
    }

    void ShowsTheFriend(string star)
    {
        // Two pending challenges must appear as the badge on the challenge-centre tab.
        RootSingleton.instance.myChallengeNotificationCount = 2;
        NewsRoot news = Scene.News;
        PlayerOfTheWeekScreen potw = news.myPlayerOfTheWeekScreen;

        // Selecting news screen 1 before opening makes the player-of-the-week tab the one shown.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_SELECT_NEWS_SCREEN, 1);
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToPlayerOfTheWeek");

        Assert.True(news.myChallengeCenterNotisObject.activeSelf);
        Assert.Equal("2", news.myChallengeCenterNotisLabel.text);
        Assert.True(potw.gameObject.activeSelf);
        Assert.False(news.myChallengeCenterScreen.gameObject.activeSelf);
        Assert.False(news.myLoginFBObject.activeSelf);
        Assert.Equal("BUTTON_Bar_Selected", news.myPOTWBG.spriteName);
        Until(() => !potw.myLoading.activeSelf);
        // The friend holds the title, not the player.
        Assert.True(potw.myFriendIsPlayerOfTheWeek);
        Assert.False(potw.myIsPlayerOfTheWeek);
        Assert.Equal("Star S", potw.myNameLabel.text);
        Until(() => !potw.myPicture.GetIsLoading());
        Assert.Equal("ProfilePicture", potw.myPicture.myMeshRenderer.material.name);
        Assert.True(potw.myFriendRoot.activeSelf);

        // A retry with the server failing ends on the fail root. A retry once it is back shows the
        // friend again.
        BackendDown(true);
        news.myPlayerOfTheWeekRetryButton.SendMessage("OnClick");
        Until(() => potw.myFailRoot.activeSelf);
        BackendDown(false);
        news.myPlayerOfTheWeekRetryButton.SendMessage("OnClick");
        Until(() => potw.myFriendRoot.activeSelf);
        Assert.False(potw.myFailRoot.activeSelf);

        // The weekly check shows the popup with the friend's name.
        FacebookOrganizer.GetInstance().CheckForPotw();
        Until(() => Shown(PopUpScreen.PUS_PLAYER_OF_THE_WEEK));
        AD_Popup_Potw popup = (AD_Popup_Potw)Scene.Popups[PopUpScreen.PUS_PLAYER_OF_THE_WEEK];
        Assert.Equal(star, popup.myID);
        Assert.Equal(PotwPopupState.FRIEND, popup.myState);
        Assert.Equal("Star S", popup.GetComponentInChildren<PlayerOfTheWeekPopup>().myNameLabel.text);
        popup.SendADMessage(null);
        Assert.Equal(star, popup.myID);

        // The centre button switches tabs and hides the player-of-the-week screen.
        news.myChallengeCenterButton.SendMessage("OnClick");
        Assert.True(news.myChallengeCenterScreen.gameObject.activeSelf);
        Assert.False(potw.gameObject.activeSelf);

        // Leaving the news screen hides the centre as well.
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToAchievements");
        Assert.False(news.myChallengeCenterScreen.gameObject.activeSelf);
    }

    // G2: the map badge shows the count and hides at zero.
    [Fact]
    public void ChallengeBadgeFollowsTheCount()
    {
        Start();
        GameObject badge = Scene.ChallengeBadge.gameObject;
        Assert.False(badge.activeSelf);

        // The badge changes only on the count notification: 3 shows it with "3", and 0 hides it.
        RootSingleton.instance.myChallengeNotificationCount = 3;
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_CHALLENGE_COUNT_NOTIFICATION);
        Assert.True(badge.activeSelf);
        Assert.Equal("3", badge.GetComponentInChildren<UILabel>().text);

        RootSingleton.instance.myChallengeNotificationCount = 0;
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_CHALLENGE_COUNT_NOTIFICATION);
        Assert.False(badge.activeSelf);
    }
}
