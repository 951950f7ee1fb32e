using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NordeRen;
using SerializableData;
using UnityEngine;
using Xunit;

// E12-E17: end screen buttons, the tutorial's popups and flow, level-type UI, the suspend check
// and the mini-game screen.
public class E_ButtonTests : E_Base
{
    static GameObject ShowEndScreen()
    {
        StartGame();
        Scene.LoadCourt(null);
        EngineHost.Step();
        Scene.EndScreen.SetActive(true);
        return Scene.EndScreen;
    }

    // E12: a rematch when the entry fee is affordable, else the no-coins popup with the shortfall.
    [Fact]
    public void RematchNeedsTheEntryFee()
    {
        GameObject end = ShowEndScreen();
        List<object> shown = Watch(PMMessageType.PM_GUI_SHOW_POP_UP);
        MatchData.myEntryFee = 300;
        RootSingleton.instance.CurrentPlayer.AddCoins(100, false);
        end.transform.Find("Rematch").SendMessage("OnClick");
        PopUpStruct popup = (PopUpStruct)Assert.Single(shown);
        Assert.Equal(PopUpScreen.PUS_NO_COINS, popup.myScreen);
        Assert.Equal(200, popup.myMessage.ValueUntyped);
        Assert.DoesNotContain("Rematch", Ingame.sentEvents);

        RootSingleton.instance.CurrentPlayer.AddCoins(200, false);
        end.transform.Find("Rematch").SendMessage("OnClick");
        Assert.Equal("Rematch", Ingame.LastEvent);
    }

    // E13, E15: after a friend challenge the end screen offers no rematch; challenge again goes
    // back to the challenge setup.
    [Fact]
    public void ChallengeAgainAndNoRematchInChallenges()
    {
        MatchData.myCurrentLevelType = LevelType.LT_CHALLENGE_FRIEND;
        GameObject end = ShowEndScreen();
        Assert.False(end.transform.Find("Rematch").gameObject.activeSelf);
        MatchData.myCurrentLevelType = LevelType.LT_1_ON_1;
        end.transform.Find("ChallengeAgain").SendMessage("OnClick");
        Assert.Equal(LevelType.LT_CHALLENGE_FRIEND, MatchData.myCurrentLevelType);
        Assert.Equal("ChallengeSetup", Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).LastEvent);
    }

    // E14, E8: the tutorial: start closes its popup and starts the tutorial game, whose HUD runs
    // the bar, fever and finger; its end popup's button pays 1000 coins and goes on to betting.
    [Fact]
    public void TutorialFromStartPopupToBetting()
    {
        StartGame();
        MasterAudio.Calls.Clear();
        List<object> aiming = Watch(PMMessageType.PM_GAME_AIMING_LINE);
        Send(PMMessageType.PM_GUI_SHOW_POP_UP, new PopUpStruct { myScreen = PopUpScreen.PUS_INGAME_TUTORIAL_START });
        Scene.TutorialStart.SendMessage("OnClick");
        Assert.Equal("TutorialGame", Flow(GUI_FlowFsm.FSM_GAMEPLAY_TUTORIAL).ActiveStateName);
        Until(() => !Shown(PopUpScreen.PUS_INGAME_TUTORIAL_START), 30);
        Assert.Equal(1f, Scene.TutorialBar.myProgressBar.sliderValue);
        Assert.True(Scene.TutorialBar.myFocusEffect.activeSelf);
        Assert.Equal(new object[] { true }, aiming);
        Assert.Equal(new[] { "FeverActivated", "InFeverMode" }, MasterAudio.Calls.Select(c => c.Name));
        Assert.Equal(Vector3.one, Scene.TutorialBar.myBackgroundTransform.localScale);

        // The finger fades in after its wait, taps three times, fades out and starts again.
        TutorialFinger finger = Scene.TutorialHud.GetComponentInChildren<TutorialFinger>();
        Until(() => finger.myFingerSprite.alpha == 1f, 60);
        List<float> scales = new List<float>();
        EngineHost.RunUntil(() => { scales.Add(finger.myFinger.localScale.x); return finger.myFingerSprite.alpha == 0f; }, 120);
        Assert.Equal(3, scales.Zip(scales.Skip(1), (a, b) => a > 0.9f && b < 0.9f).Count(down => down));
        Assert.True(finger.myStartTimer);

        Until(() => Shown(PopUpScreen.PUS_INGAME_TUTORIAL_END), 60);
        Assert.Equal(0f, Scene.TutorialBar.myProgressBar.sliderValue);
        int coins = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
        Scene.TutorialEnd.SendMessage("OnClick");
        Assert.Equal(coins + 1000, RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount());
        Assert.False(UserPrefs.GetBool("StartIntroLevel", true));
        Assert.False(MatchData.myIsFromTutorial);
        EngineHost.Run(16);
        Assert.True(MatchData.myIsFromTutorial);
        Assert.Equal("StartBetting", Flow(GUI_FlowFsm.FSM_BETTING).LastEvent);
    }

    // E14: a tutorial replayed from the options ends with the no-coins popup and goes back to the
    // main menu without a reward.
    [Fact]
    public void TutorialFromOptionsReturnsToTheMenu()
    {
        StartGame();
        MatchData.myIsTutorialFromOptions = true;
        List<object> loading = Watch(PMMessageType.PM_LOADING_SCREEN);
        List<object> topbar = Watch(PMMessageType.PM_TOPBAR_SET);
        Flow(GUI_FlowFsm.FSM_GAMEPLAY_TUTORIAL).SendEvent("IngameTutorialStartGame");
        AD_Base popup = Scene.Popups[PopUpScreen.PUS_INGAME_TUTORIAL_END_NO_COINS];
        Until(() => popup.gameObject.activeSelf, 90);
        Assert.False(Shown(PopUpScreen.PUS_INGAME_TUTORIAL_END));
        int coins = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
        MasterAudio.Calls.Clear();
        popup.GetComponentInChildren<GUI_IngameTutorial_End_Button>().SendMessage("OnClick");
        Assert.Equal(new object[] { true }, loading);
        Assert.Equal(coins, RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount());
        EngineHost.Run(16);
        Assert.Contains(MasterAudio.Calls, c => c.Name == "Menu");
        Assert.Equal(new object[] { false }, topbar);
        Assert.False(MatchData.myIsFromTutorial);
    }

    // E16: back from a pause of two minutes or more during a game, the daily spin is checked
    // again after the game; a short pause changes nothing.
    [Fact]
    public void LongSuspendInGameAsksForTheDailySpinCheck()
    {
        StartMatch();
        Scene.SuspendCheck.gameObject.SendMessage("OnApplicationPause", false);
        Assert.False(RootSingleton.instance.myCheckDailySpinAfterIngame);
        // The game was entered two minutes ago.
        FieldInfo stamp = typeof(IngameSuspendCheck).GetField("myTimeStamp", BindingFlags.NonPublic | BindingFlags.Instance);
        stamp.SetValue(Scene.SuspendCheck, (int)stamp.GetValue(Scene.SuspendCheck) - 120);
        Scene.SuspendCheck.gameObject.SendMessage("OnApplicationPause", false);
        Assert.True(RootSingleton.instance.myCheckDailySpinAfterIngame);
        Assert.False(Scene.SuspendCheck.myIsIngame);
    }

    // E17, E9: the mini-game screen is tracked when shown; the map hides for a game and comes back
    // when the game is left.
    [Fact]
    public void MiniGameScreenTrackedAndMapHiddenDuringAGame()
    {
        StartGame();
        EngineHost.Step();
        Scene.MiniGameScreen.SetActive(true);
        Assert.Equal(SeldeVik.BratazoScreenTracker.TrackScreen.MiniGame, SeldeVik.BratazoScreenTracker.GetLastScreen());

        Send(PMMessageType.PM_GAME_START);
        Assert.False(Scene.Map.activeSelf);
        Send(PMMessageType.PM_GAME_EXIT);
        Assert.True(Scene.Map.activeSelf);
        Send(PMMessageType.PM_GAME_START);
        Send(PMMessageType.PM_OVERRIDE_INGAME_DISABLE);
        Assert.True(Scene.Map.activeSelf);
    }
}
