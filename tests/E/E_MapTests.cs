using System.Collections.Generic;
using HutongGames.PlayMaker;
using NordeRen;
using UnityEngine;
using Xunit;

// E10, E11, E18: the court choice popup, the map's court tiles and the debug progress key.
public class E_MapTests : E_Base
{
    // E10: each court tile shows its unlock rank, locked above the player's; a click (once) picks
    // the court's scene and music and closes the popup.
    [Fact]
    public void CourtChoiceLocksByRankAndPicksTheCourt()
    {
        StartGame();
        List<object> hidden = Watch(PMMessageType.PM_GUI_HIDE_POP_UP);
        Send(PMMessageType.PM_GUI_SHOW_POP_UP, new PopUpStruct { myScreen = PopUpScreen.PUS_CHOSE_LEVEL });
        ChoseLevelButton first = Scene.CourtButtons[0], second = Scene.CourtButtons[1];
        Assert.Equal("Level 0", first.myLeveLabel.text);
        Assert.False(first.myLockedObject.activeSelf);
        Assert.True(first.GetComponent<BoxCollider>().enabled);
        Assert.NotNull(first.myLevelImage.material.mainTexture);
        Assert.Equal("Level 3", second.myLeveLabel.text);
        Assert.True(second.myLockedObject.activeSelf);
        Assert.False(second.GetComponent<BoxCollider>().enabled);

        first.SendMessage("OnClick");
        first.SendMessage("OnClick");
        Assert.Equal(new object[] { PopUpScreen.PUS_CHOSE_LEVEL }, hidden);
        Assert.Equal("Court_Street", RootSingleton.instance.CurrentSceneToLoad);
        Assert.Equal("StreetMusic", FsmVariables.GlobalVariables.FindFsmString("CourtMusic").Value);
        Until(() => !Shown(PopUpScreen.PUS_CHOSE_LEVEL), 30);
        Assert.Null(first.myLevelImage.material.mainTexture);
    }

    // E11, E18: each tile reads the lock of its own court; the debug key completes the level types
    // of court 1 in turn, which unlocks court 2's tile.
    [Fact]
    public void TilesFollowTheirCourtsLockAndTheProgressKeyUnlocksTheNext()
    {
        UserPrefs.SetBool("COURT_2_0_locked", true);
        UserPrefs.Save();
        StartGame();
        Assert.True(Scene.GambleTile.myActiveObject.activeSelf);
        Assert.False(Scene.GambleTile.myLockedObject.activeSelf);
        Assert.False(Scene.FriendsTile.myActiveObject.activeSelf);
        Assert.True(Scene.FriendsTile.myLockedObject.activeSelf);

        for (int press = 0; press < 3; press++)
        {
            Input.releasedKeys.Add(KeyCode.D);
            EngineHost.Step();
            Input.releasedKeys.Clear();
        }
        Assert.Equal(1, UserPrefs.GetInt("COURT_1_0_completed"));
        Assert.Equal(1, UserPrefs.GetInt("COURT_1_2_completed"));
        Assert.True(Scene.FriendsTile.myActiveObject.activeSelf);
        Assert.False(Scene.FriendsTile.myLockedObject.activeSelf);
    }

    // E11: during the intro level the tiles take no clicks; play-with-friends asks a guest to log
    // in with Facebook and takes a Facebook player to the player of the week.
    [Fact]
    public void PlayWithFriendsNeedsFacebook()
    {
        StartGame();
        Assert.False(Scene.GambleTile.myActiveBoxCollider.enabled);
        Assert.False(Scene.FriendsTile.myActiveBoxCollider.enabled);
        UserPrefs.SetBool("StartIntroLevel", false);
        Scene.Map.SetActive(false);
        Scene.Map.SetActive(true);
        Assert.True(Scene.FriendsTile.myActiveBoxCollider.enabled);

        Scene.FriendsTile.myChildItem.SendMessage("OnClick");
        Assert.True(Shown(PopUpScreen.PUS_NEED_FACEBOOK));
        RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID = true;
        Scene.FriendsTile.myChildItem.SendMessage("OnClick");
        Assert.Equal("MapToPlayerOfTheWeek", Flow(GUI_FlowFsm.FSM_MAIN).LastEvent);
    }
}
