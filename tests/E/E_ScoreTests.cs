using System.Collections.Generic;
using NordeRen;
using UnityEngine;
using Xunit;

// E2, E3, E7: tricks as the ball sends them (PM_GAME_ADD_TRICK) during a running match.
public class E_ScoreTests : E_Base
{
    // E2: from the second trick of a combo the multiplier rises; the combo is banked once no
    // trick came within the window, which narrows as the combo grows.
    [Fact]
    public void CombosMultiplyAndBankWhenTheWindowCloses()
    {
        StartMatch();
        List<object> combo = Watch(PMMessageType.PM_GAME_ADD_COMBO_POINTS);
        List<object> shown = Watch(PMMessageType.PM_GUI_SCORE);
        AddTricks(100);
        AddTricks(30, 20);
        AddTricks(50);
        Assert.Equal(new object[] { "100", "150 x 2", "200 x 3" }, combo);
        Assert.Equal(new object[] { 100, 300, 600 }, shown);

        EngineHost.Run(75);
        Assert.Equal(0, Scene.Score.GetPlayerScore());
        EngineHost.Run(6);
        Assert.Equal(600, Scene.Score.GetPlayerScore());
        Assert.Equal("", combo[3]);
        Assert.Equal(600, shown[3]);

        AddTricks(10);
        EngineHost.Run(92);
        Assert.Equal(610, Scene.Score.GetPlayerScore());
    }

    // E2, E7: the tricks' fever points fill the meter; full, fever runs, the combo timer stands
    // still and restarts when fever ends. Fever may not start while it is held off.
    [Fact]
    public void FeverHoldsTheComboUntilItEnds()
    {
        StartMatch();
        List<object> toggle = Watch(PMMessageType.PM_GUI_FOCUS_TOGGLE);
        Send(PMMessageType.PM_GAME_ADD_TRICK, new List<TrickBase> { new TrickBase(Tricks.CLEAN_SHOT, 100, 60) });
        Assert.Equal(0.6f, Scene.FocusHud.myProgressBar.sliderValue, 3);
        Send(PMMessageType.PM_GAME_ADD_TRICK, new List<TrickBase> { new TrickBase(Tricks.WALL_BOUNCE, 100, 60) });
        Assert.True(Scene.FeverMeter.GetIsActive());
        Assert.Equal(new object[] { true }, toggle);
        Assert.True(Scene.FocusHud.myFocusEffect.activeSelf);
        Assert.Equal("Focus_Start", Scene.FocusHud.myFocusAnimation.playingClip);

        Until(() => !Scene.FeverMeter.GetIsActive(), 300);
        Assert.Equal(0, Scene.Score.GetPlayerScore());
        Assert.Equal(new object[] { true, false }, toggle);
        Assert.Equal("Focus_End", Scene.FocusHud.myFocusAnimation.playingClip);
        EngineHost.Run(70);
        Assert.Equal(0, Scene.Score.GetPlayerScore());
        Until(() => Scene.Score.GetPlayerScore() == 400, 30);

        Scene.FocusHud.gameObject.SetActive(false);
        Scene.FocusHud.gameObject.SetActive(true);
        Assert.Null(Scene.FocusHud.myFocusAnimation.playingClip);

        Scene.FeverMeter.myActive = false;
        Send(PMMessageType.PM_GAME_ADD_TRICK, new List<TrickBase> { new TrickBase(Tricks.CLEAN_SHOT, 100, 200) });
        Assert.False(Scene.FeverMeter.GetIsActive());
    }

    // E3: the match's score timeline joins the saved history, which keeps the last ten and is
    // read back when the court loads.
    [Fact]
    public void MatchHistoryKeepsTheLastTen()
    {
        StartGame();
        List<Dictionary<string, object>> saved = new List<Dictionary<string, object>>();
        for (int i = 0; i < 10; i++) saved.Add(new Dictionary<string, object> { { "old" + i, 1.0 } });
        UserPrefs.SetListDictionary("MatchScoreList", saved);
        Flow(GUI_FlowFsm.FSM_BETTING).SendEvent("LoadGame");
        Until(() => Ingame.ActiveStateName == "Ingame");
        Until(() => Scene.Score.myGameTimeElapsed >= 2f);
        AddTricks(100);
        float at = Scene.Score.myGameTimeElapsed;
        AddTricks(100);

        Scene.Score.CompleteMatchRecording();
        List<object> history = UserPrefs.GetList("MatchScoreList");
        Assert.Equal(10, history.Count);
        Assert.Equal("old1", Assert.Single((Dictionary<string, object>)history[0]).Key);
        Dictionary<string, object> last = (Dictionary<string, object>)history[9];
        Assert.Equal(new[] { "100", "400" }, last.Keys);
        Assert.Equal(at, (float)last["100"]);
    }
}
