/*
 * Covers the global and friends leaderboards and the eight-player tournament through the shared
 * G_Base helpers. Leaderboard tests seed players, open the board through the main flow and read
 * its rows by index. Tournament tests seed seven rivals, then drive the betting flow with
 * FindTournament and ContinueTournament, setting the match's won flag before each continue. They
 * read the bracket state from SearchTournament and the flow's last event. BackendDown is switched
 * on before the no-server cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The leaderboards and the eight-player tournament.
public class G_CompetitionTests : G_Base
{
    // G8: the global board in server order with the player's row marked; a tab switch while
    // loading is ignored; hiding clears the rows; an error shows the fail root.
    [Fact]
    public void GlobalLeaderboardShowsTopScores()
    {
        Start();
        // The player's seeded database id is saved as DatabaseID so the board can mark his row.
        PlayerPrefs.SetString("DatabaseID", SeedPlayer(NewId("me"), "Me M", false, 50, 300, 70));
        SeedPlayer(NewId("top"), "Top T", false, 50, 300, 90);
        LeaderboardScreen board = Scene.Leaderboard;

        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToLeaderboard");
        // Pressing the friends tab while the global board is still loading is ignored, so the
        // board stays global.
        board.transform.Find("FriendsTab").SendMessage("OnClick");
        Until(() => !board.myLoading.activeSelf);

        Assert.True(board.myIsGlobal);
        Assert.False(board.myButtonBlocker.activeSelf);
        List<LeaderboardEntry> rows = Rows<LeaderboardEntry>(board.myGridParent);
        Assert.Equal("1", rows[0].myPosition.text);
        // Scores are shown with spaces in them. Removing the spaces lets the test check that the
        // server order is descending.
        List<int> scores = rows.ConvertAll(r => int.Parse(r.myScore.text.Replace(" ", "")));
        Assert.Equal(scores.OrderByDescending(s => s), scores);
        Assert.Single(rows, r => r.myPlayerHighlight.activeSelf);
        Assert.Equal("Me M", rows.Single(r => r.myPlayerHighlight.activeSelf).myName.text);
        // Global rows have their profile button inactive; on the friends board it is active.
        Assert.False(rows[0].myPicture.myProfileButton.myIsActive);

        // Leaving the board clears its rows.
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToAchievements");
        Assert.Empty(Rows<LeaderboardEntry>(board.myGridParent));

        // With the server failing, reopening ends on the fail root with the spinner off.
        BackendDown(true);
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToLeaderboard");
        Until(() => board.myFailRoot.activeSelf);
        Assert.False(board.myLoading.activeSelf);
    }

    // G8: friends by high score with the player put before the first lower score, info buttons
    // on, their data loaded; back to the global board.
    [Fact]
    public void FriendsLeaderboardPutsThePlayerAmongHisFriends()
    {
        Start();
        string me = NewId("me"), jo = NewId("jo"), kim = NewId("kim");
        FacebookPlayer(me, "Me M", (jo, "Jo J", true), (kim, "Kim K", true));
        SeedPlayer(jo, "Jo J", true, 50, 500, 0);
        SeedPlayer(kim, "Kim K", true, 50, 300, 0);
        // Jo is seeded at 500 and Kim at 300, and the player adds 400. He goes before Kim, the
        // first lower score, giving Jo, Me, Kim.
        ThePlayer.myAverage.AddScore(400);
        LeaderboardScreen board = Scene.Leaderboard;
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToLeaderboard");
        Until(() => !board.myLoading.activeSelf);

        board.transform.Find("FriendsTab").SendMessage("OnClick");
        Until(() => !board.myLoading.activeSelf);

        Assert.True(board.myFBSelected.activeSelf);
        List<LeaderboardEntry> rows = Rows<LeaderboardEntry>(board.myGridParent);
        Assert.Equal(new[] { "Jo J", "Me M", "Kim K" }, rows.ConvertAll(r => r.myName.text));
        Assert.Equal(new[] { "1", "2", "3" }, rows.ConvertAll(r => r.myPosition.text));
        Assert.True(rows[1].myPlayerHighlight.activeSelf);
        Assert.True(rows[0].myPicture.myProfileButton.myIsActive);
        // Opening the friends board loads each friend's data, so Kim's PlayerID can be read.
        Assert.Equal(kim, FacebookOrganizer.GetInstance().GetUserData(kim)["PlayerID"]);

        // The global tab switches back at once.
        board.transform.Find("GlobalTab").SendMessage("OnClick");
        Assert.True(board.myIsGlobal);
        Assert.True(board.myGlobalTitle.activeSelf);
    }

    // G9: seven opponents, the countdown, then the match; each win moves the player a tier up
    // against the winner of the other pair; the won final ends the tournament.
    [Fact]
    public void TournamentIsWonRoundByRound()
    {
        Start();
        // Seven rivals fill the eight-player bracket together with the player, and every second
        // one is a Facebook player.
        for (int i = 0; i < 7; i++) SeedPlayer(NewId("rival"), "Rival " + i, i % 2 == 0, 10 * i, 300, 0);
        PlayMakerFSM betting = Flow(GUI_FlowFsm.FSM_BETTING);
        SearchTournament tournament = Scene.Tournament;
        MatchInfo match = RootSingleton.instance.CurrentMatchInfo;

        betting.SendEvent("FindTournament");
        // Once the countdown reads 3, all base slots show the starting-match text and the first
        // particle effect is playing.
        Until(() => tournament.myCountdown.myLabel.text == "3");
        Assert.Equal("FindTournament", betting.LastEvent);
        Assert.All(tournament.myBaseSlots, slot => Assert.Equal("TOURNAMENT_STARTINGMATCH", slot.myMatchStatus.text));
        Assert.True(tournament.myParticles.myParticles[0].GetComponent<ParticleSystem>().isPlaying);
        Until(() => betting.LastEvent == "LoadGame");
        // The first match is played at TIER_3.
        Assert.Equal(TournamentState.TIER_3, match.myTournamentState);
        Dictionary<string, object> first = match.myOpponentData;

        // Each won match moves one tier up, to TIER_2 and then TIER_1, with a different opponent
        // dictionary.
        foreach (TournamentState tier in new[] { TournamentState.TIER_2, TournamentState.TIER_1 })
        {
            match.myPlayerWonFlag = true;
            betting.SendEvent("ContinueTournament");
            Until(() => betting.LastEvent == "LoadGame");
            Assert.Equal(tier, match.myTournamentState);
            Assert.NotSame(first, match.myOpponentData);
        }
        Assert.True(match.myIsInTournamentFinal);
        // In the final, slot 5 shows the opponent's name as split by CustomUtility.SplitName.
        Assert.Equal(CustomUtility.SplitName((string)match.myOpponentData["PlayerName"]), tournament.myNormalSlots[5].myName.text);

        // Winning the final ends the tournament: the back button is shown, the leave button
        // hidden, and slot 4 gets the medal.
        betting.SendEvent("ContinueTournament");
        Assert.True(tournament.myTournamentDoneFlag);
        Assert.True(tournament.myBackButton.activeSelf);
        Assert.False(tournament.myLeaveButton.activeSelf);
        Assert.True(tournament.myNormalSlots[4].myMedal.activeSelf);
    }

    // G9: after a loss the rest is played every 60 s and the winner gets the prize; leaving a
    // finished tournament empties the bracket. G10: leaving before the start is quick.
    [Fact]
    public void TournamentIsSimulatedAfterALoss()
    {
        Start();
        for (int i = 0; i < 7; i++) SeedPlayer(NewId("rival"), "Rival " + i, false, 10 * i, 300, 0);
        // The prize the simulated winner must receive.
        MatchData.myPrice = 1000;
        PlayMakerFSM betting = Flow(GUI_FlowFsm.FSM_BETTING);
        SearchTournament tournament = Scene.Tournament;

        betting.SendEvent("FindTournament");
        // Leaving before the start sends QuickLeave without asking.
        tournament.myLeaveButton.SendMessage("OnClick");
        Assert.Equal("QuickLeave", betting.LastEvent);

        betting.SendEvent("FindTournament");
        Until(() => betting.LastEvent == "LoadGame");
        // Losing the first match ends the player's run, and the remaining matches are simulated
        // starting at TIER_2.
        RootSingleton.instance.CurrentMatchInfo.myPlayerWonFlag = false;
        betting.SendEvent("ContinueTournament");
        Assert.True(tournament.myTournamentDoneFlag);
        Assert.Equal(TournamentState.TIER_2, tournament.myTournamentState);
        // 62 one-second steps pass the 60 s interval once, moving on to TIER_1. Another 62 play
        // the final.
        EngineHost.Run(62, 1f);
        Assert.Equal(TournamentState.TIER_1, tournament.myTournamentState);
        EngineHost.Run(62, 1f);
        // One loaded player's LatestWinnings equals the 1000 prize, and one of the two final slots
        // carries the medal.
        Assert.Contains(FacebookOrganizer.GetInstance().myLoadedUserData.Values, data => Convert.ToInt32(data["LatestWinnings"]) == 1000);
        Assert.Contains(tournament.myNormalSlots.GetRange(4, 2), slot => slot.myMedal.activeSelf);

        // Leaving a finished tournament sends LeaveTournament, empties every slot name and resets
        // the done flag.
        tournament.myLeaveButton.SendMessage("OnClick");
        Assert.Equal("LeaveTournament", betting.LastEvent);
        Assert.All(tournament.myNormalSlots, slot => Assert.Equal(string.Empty, slot.myName.text));
        Assert.False(tournament.myTournamentDoneFlag);
    }

    // G10: leaving a running tournament asks first; confirming leaves. G9: no server → the
    // tournament is left with the no-connection popup.
    [Fact]
    public void LeavingARunningTournamentAsksFirst()
    {
        Start();
        for (int i = 0; i < 7; i++) SeedPlayer(NewId("rival"), "Rival " + i, false, 10 * i, 300, 0);
        PlayMakerFSM betting = Flow(GUI_FlowFsm.FSM_BETTING);
        betting.SendEvent("FindTournament");
        Until(() => betting.LastEvent == "LoadGame");
        RootSingleton.instance.CurrentMatchInfo.myPlayerWonFlag = true;
        // After one win the tournament is running.
        betting.SendEvent("ContinueTournament");

        // Leave now only opens the confirm popup, so the last event stays ContinueTournament.
        Scene.Tournament.myLeaveButton.SendMessage("OnClick");
        EngineHost.Step();
        Assert.True(Shown(PopUpScreen.PUS_LEAVE_TOURNAMENT));
        Assert.Equal("ContinueTournament", betting.LastEvent);
        Scene.Popups[PopUpScreen.PUS_LEAVE_TOURNAMENT].transform.Find("Confirm").SendMessage("OnClick");
        Assert.Equal("LeaveTournament", betting.LastEvent);
        // No other event follows during 240 more steps.
        EngineHost.Run(30 * 8);
        Assert.Equal("LeaveTournament", betting.LastEvent);

        // With no server, finding a tournament shows the no-connection popup and sends no new flow
        // event.
        BackendDown(true);
        betting.SendEvent("FindTournament");
        Until(() => Shown(PopUpScreen.PUS_NO_CONNECTION));
        Assert.Equal("LeaveTournament", betting.LastEvent);
    }
}
