/*
 * Calls the current player's statistics methods directly and reads back the saved UserPrefs keys,
 * so each assertion checks both the counting rule and the save. Stats goes through RootSingleton
 * on every use, so it reaches whichever player StartGame set up.
 */
using System;
using System.Collections.Generic;
using NordeRen;
using Xunit;

// E4: the player's lifetime statistics, kept by the current player and saved at each change.
public class E_StatisticsTests : E_Base
{
    static PlayerStatistics Stats { get { return RootSingleton.instance.CurrentPlayer.myStatistics; } }

    [Fact]
    public void GamesStreaksWinningsAndEvents()
    {
        StartGame();
        Stats.AddGamePlayed(true);
        Stats.AddGamePlayed(true);
        Stats.AddGamePlayed(false);
        Stats.AddGamePlayed(true);
        Assert.Equal(4, UserPrefs.GetInt("NrOfGamesPlayed"));
        Assert.Equal(3, UserPrefs.GetInt("NrOfGamesWon"));
        Assert.Equal(1, UserPrefs.GetInt("NrOfGamesLost"));
        // Won, won, lost, won: the streak ends at 1, while the highest stays at 2 from the first
        // pair.
        Assert.Equal(1, UserPrefs.GetInt("WinStreak"));
        Assert.Equal(2, UserPrefs.GetInt("HighestWinStreak"));

        Stats.AddWinnings(300);
        Stats.AddWinnings(-50);
        Stats.AddWinnings(100);
        // The -50 leaves the total alone: 300 + 100 gives the 400 asserted. The latest winnings is
        // the last add, 100.
        Assert.Equal(400, UserPrefs.GetInt("TotalWinnings"));
        Assert.Equal(100, UserPrefs.GetInt("LatestWinnings"));
        Stats.SubtractWinnings(1000);
        // Subtracting more than the 400 held stops the total at zero rather than going negative.
        Assert.Equal(0, UserPrefs.GetInt("TotalWinnings"));

        Stats.AddEventWon("COURT_1_0");
        Stats.AddEventWon("COURT_1_0");
        Assert.True(Stats.CheckEvent("COURT_1_0"));
        // The same event won twice is stored as one dictionary entry.
        Assert.Single(UserPrefs.GetDictionary("NrOfEventsWon"));
        Stats.Reset();
        Assert.False(Stats.CheckEvent("COURT_1_0"));
        Assert.Equal(0, UserPrefs.GetInt("NrOfGamesPlayed"));
    }

    // Hang times count only when insane; bounces by kind.
    [Fact]
    public void ScoredBallsCountTheirTricks()
    {
        StartGame();
        Stats.AddBallScored(new List<TrickBase> { new HangTime(2.5f, 2f, 50, 10), new TrickBase(Tricks.GROUND_BOUNCE, 75, 15) });
        Stats.AddBallScored(new List<TrickBase> { new HangTime(1.5f, 2f, 50, 10), new TrickBase(Tricks.WALL_BOUNCE, 75, 15) });
        Assert.Equal(2, UserPrefs.GetInt("NrOfBallsScored"));
        // Only the first HangTime, 2.5 against 2, counts as insane.
        Assert.Equal(1, UserPrefs.GetInt("NrOfInsaneHangTimes"));
        Assert.Equal(1, UserPrefs.GetInt("NrOfGroundBounces"));
        Assert.Equal(1, UserPrefs.GetInt("NrOfWallBounces"));
    }

    // The player's start raises NextDay when the stored day was yesterday, else restamps it.
    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void NextDayOnlyAfterYesterday(int daysAgo, bool nextDay)
    {
        // The stamp uses the yyyy-MM-dd-HH-mm-ss form the start reads. One day back must raise
        // NextDay and keep the stamp; two days back must replace it.
        string stamp = DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd-HH-mm-ss");
        UserPrefs.SetString("prevDate", stamp);
        UserPrefs.Save();
        StartGame();
        Assert.Equal(nextDay, UserPrefs.GetBool("NextDay"));
        Assert.Equal(nextDay, UserPrefs.GetString("prevDate") == stamp);
    }
}
