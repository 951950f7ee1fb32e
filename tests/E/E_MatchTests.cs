using System.Collections.Generic;
using System.Linq;
using NordeRen;
using UnityEngine;
using Xunit;

// E1-E3 through the flows: a court loaded by the betting flow, a match played by swipes.
public class E_MatchTests : E_Base
{
    // E1, E2, E9, E16: a whole match from the start: shots score, time runs up, the last chance is
    // played, the match ends with its score recorded and the menu back.
    [Fact]
    public void MatchRunsFromLoadToEndScreen()
    {
        StartMatch();
        Assert.False(Scene.Map.activeSelf);
        Assert.True(Scene.SuspendCheck.myIsIngame);
        Shooter.myAuto = true;
        Until(() => Ingame.ActiveStateName == "Endscreen", 1000, 0.1f);

        Assert.Contains("LastChance", Ingame.sentEvents);
        Assert.Equal("FinishLastChance", Ingame.LastEvent);
        int score = RootSingleton.instance.CurrentMatchInfo.myPlayerScore;
        Assert.True(score > 0);
        Assert.Equal(score, Scene.Score.GetPlayerScore());
        Assert.Equal(score, RootSingleton.instance.CurrentPlayer.myAverage.GetAverage());
        Assert.Single(UserPrefs.GetList("MatchScoreList"));
        Assert.True(UserPrefs.GetInt("NrOfBallsScored") > 0);
        Assert.True(Scene.Map.activeSelf);
        Assert.True(Scene.EndScreen.activeSelf);
        Assert.False(Scene.SuspendCheck.myIsIngame);
    }

    // E1: the clock shows in the first 5 and the last 15 seconds, the countdown sounds once, the
    // opponent's recorded match runs along; with no ball in flight the time-up goes straight to
    // the last chance, which ends when its time is over.
    [Fact]
    public void ClockCountdownOpponentAndLastChanceTimeOut()
    {
        StartGame();
        RootSingleton.instance.CurrentMatchInfo.myOpponentData["MatchScoreList"] =
            new List<object> { new Dictionary<string, object> { { "150", 1.0 }, { "90", 0.5 }, { "400", 55.0 } } };
        List<object> clock = Watch(PMMessageType.PM_SET_CLOCK);
        List<object> timeLeft = Watch(PMMessageType.PM_GUI_TIME_LEFT);
        MasterAudio.Calls.Clear();
        Flow(GUI_FlowFsm.FSM_BETTING).SendEvent("LoadGame");
        Until(() => Ingame.ActiveStateName == "Ingame");
        Assert.Equal(60f, timeLeft[0]);

        Until(() => Scene.Score.myGameTimeElapsed > 2f);
        Assert.Equal(150, RootSingleton.instance.CurrentMatchInfo.myOpponentScore);
        Until(() => Ingame.LastEvent == "LastChance", 600, 0.1f);
        Assert.Equal(new object[] { true, false, true }, clock);
        Assert.Equal(1, MasterAudio.Calls.Count(c => c.Name == "MatchOverCountdown"));
        Assert.Equal(0f, (float)timeLeft.Last(), 3);
        Assert.DoesNotContain("TimeUp", Ingame.sentEvents);
        Assert.True(RootSingleton.instance.CurrentMatchInfo.myLostBeforeLastChance);

        EngineHost.Run(90, 0.1f);
        Assert.Equal("LastChance", Ingame.LastEvent);
        Until(() => Ingame.LastEvent == "FinishLastChance", 60);
        Assert.Equal(0, RootSingleton.instance.CurrentMatchInfo.myPlayerScore);
    }

    // E1, E7: a ball still in flight at the end: time-up once, fever and focus bar ended, and the
    // last chance once the ball is down.
    [Fact]
    public void TimeUpWaitsForTheBallInFlight()
    {
        StartMatch();
        Until(() => Scene.Score.myGameTimeElapsed > 59f, 600, 0.1f);
        Send(PMMessageType.PM_GAME_ADD_TRICK, new List<TrickBase> { new TrickBase(Tricks.CLEAN_SHOT, 100, 100) });
        Assert.True(Scene.FeverMeter.GetIsActive());
        Shoot();
        Until(() => Ingame.LastEvent == "TimeUp", 30);
        Assert.False(Scene.FeverMeter.GetIsActive());
        Assert.Equal(0f, Scene.FocusHud.myProgressBar.sliderValue);
        Until(() => Ingame.LastEvent == "LastChance", 200);
        Assert.Single(Ingame.sentEvents, e => e == "TimeUp");
    }

    // E1: a scored last-chance ball ends the camera effects, then the match 1.5 s later with the
    // last-chance trick in the score; fever may run again.
    [Fact]
    public void LastChanceScoredEndsWithItsPoints()
    {
        List<object> fov = Watch(PMMessageType.PM_CAMERA_FOV);
        StartMatch();
        Ingame.SendEvent("LastChance");
        Assert.False(Scene.FeverMeter.myActive);
        EngineHost.Run(20);
        Assert.True(Scene.Effects.mySpeedParticle.activeSelf);
        Ball ball = Shoot();
        Until(() => ball.myLastChanceScore, 90);
        EngineHost.Step();
        CameraFOVMessage zoom = (CameraFOVMessage)Assert.Single(fov);
        Assert.Equal(50f, zoom.myTargetFOV);
        Assert.Equal(0.3f, zoom.myDuration);
        Assert.False(Scene.Effects.mySpeedParticle.activeSelf);
        Assert.Equal("Ingame_Vignette_End", Scene.Effects.myVignette.GetComponent<Animation>().playingClip);

        EngineHost.Run(40);
        Assert.Equal("LastChance", Ingame.LastEvent);
        Until(() => Ingame.LastEvent == "FinishLastChance", 15);
        Assert.True(RootSingleton.instance.CurrentMatchInfo.myPlayerScore >= 300);
        Assert.Equal(1, UserPrefs.GetInt("NrOfLastShotsScored"));
        Assert.True(Scene.FeverMeter.myActive);
        Assert.Equal(1f, Time.timeScale);
    }

    // E1: while the last-chance camera runs the clock stands still; a shot cancelled by a swipe
    // down ends the match at once, without the shot's camera effects.
    [Fact]
    public void LastChanceCamHoldsTheClockAndACancelEnds()
    {
        List<object> fov = Watch(PMMessageType.PM_CAMERA_FOV);
        StartMatch();
        Ingame.SendEvent("LastChance");
        Send(PMMessageType.PM_LAST_CHANCE_CAM, true);
        EngineHost.Run(120, 0.1f);
        Assert.Equal("LastChance", Ingame.LastEvent);
        Send(PMMessageType.PM_LAST_CHANCE_CAM, false);

        Shooter.Swipe(new Vector3(0f, -200f, 0f));
        Until(() => Ingame.LastEvent == "FinishLastChance", 10);
        Assert.True(Scene.Balls.GetCanceled());
        Assert.Empty(fov);
    }

    // D12: the end screen's share button tells of the match that just ended: a duel won against
    // the opponent's recorded score, a tournament final won, anything else the regular text.
    [Fact]
    public void EndScreenSharesTheMatchThatEnded()
    {
        StartGame();
        RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID = true;
        RootSingleton.instance.CurrentMatchInfo.myOpponentData["MatchScoreList"] =
            new List<object> { new Dictionary<string, object> { { "150", 0.0 } } };
        MatchData.myCurrentLevelType = LevelType.LT_LEADERBOARD_FRIENDLY;
        GUI_EndScreen_Share_Button share = null;
        foreach (bool scores in new[] { false, true })
        {
            Flow(GUI_FlowFsm.FSM_BETTING).SendEvent("LoadGame");
            Until(() => Ingame.ActiveStateName == "Ingame");
            Ingame.SendEvent("LastChance");
            EngineHost.Run(20);
            if (scores) Shoot();
            else Shooter.Swipe(new Vector3(0f, -200f, 0f));
            Until(() => Ingame.ActiveStateName == "Endscreen", 200);
            share = Scene.EndScreen.GetComponentInChildren<GUI_EndScreen_Share_Button>();
            Tap(share);
            Assert.Equal(scores ? "sd_headtoheadwon" : "sd_regular", Prime31.FacebookSettings.shareDialogs.Last()["reference"]);
        }

        MatchInfo match = RootSingleton.instance.CurrentMatchInfo;
        Assert.Equal(150, match.myOpponentScore);
        foreach (var (final, reference) in new[] { (true, "sd_tournamentwon"), (false, "sd_regular") })
        {
            MatchData.myCurrentLevelType = LevelType.LT_TOURNAMENT;
            match.myIsInTournamentFinal = final;
            Ingame.SetState("Endscreen");
            Tap(share);
            Assert.Equal(reference, Prime31.FacebookSettings.shareDialogs.Last()["reference"]);
        }
    }
}
