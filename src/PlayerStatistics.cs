/*
 * Keeps lifetime player counters (games, wins, streaks, winnings, trick kinds, last-chance shots,
 * purchases, videos) and the set of won events, and persists them through NordeRen.UserPrefs. Load
 * reads every counter with a default of zero, and Init loads them and then writes them back. Each
 * public Add or Subtract method changes one counter and immediately calls Save, which rewrites
 * every key and flushes. myEventsWon is created only by Load, so Load or Init must run before any
 * event, Reset or Save call. Start separately compares a stored timestamp with the current time to
 * raise the persisted NextDay flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class PlayerStatistics
{
	/// <summary>
	/// Start both writes and parses the prevDate stamp with this same pattern. If the pattern
	/// changes, older stamps fail to parse, and a failed parse counts as not the next day.
	/// </summary>
	private string myPattern = "yyyy-MM-dd-HH-mm-ss";

	private int myNrOfGamesPlayed;
	private int myNrOfGamesWon;
	private int myNrOfGamesLost;
	private int myNrOfTournamentsWon;
	private int myTotalWinnings;
	private int myLatestWinnings;
	private int myNrOfBallsScored;
	private int myWinStreak;
	private int myHighestWinStreak;
	private int myNrOfLastShotsScored;
	private int myNrOfLastShotsWonWith;
	private int myNrOfBallsBought;
	private int myNrOfVideosWatched;

	/// <summary>
	/// Used as a set: each key and its value are both the event name, and the whole dictionary is
	/// saved under NrOfEventsWon.
	/// </summary>
	private Dictionary<string, object> myEventsWon;

	private int myNrOfInsaneHangTimes;
	private int myNrOfBallBounces;
	private int myNrOfGroundBounces;
	private int myNrOfWallBounces;

	private bool myNextDay;

	/// <summary>
	/// Checks whether an event has been won.
	/// </summary>
	/// <returns><c>true</c>, if the event was won, <c>false</c> otherwise.</returns>
	/// <param name="anEvent">An event.</param>
	public bool CheckEvent(string anEvent)
	{
		return myEventsWon.ContainsKey(anEvent);
	}

	/// <summary>
	/// Used for Adding an Event in the PlayerStats.
	/// </summary>
	/// <param name="anEvent">An event.</param>
	public void AddEventWon(string anEvent)
	{
		// A duplicate event is ignored and causes no save.
		if (!myEventsWon.ContainsKey(anEvent))
		{
			myEventsWon.Add(anEvent, anEvent);
			Save();
		}
	}
	
	public void Start()
	{
		DateTime currentTime = DateTime.Now;
		string prevTimestamp = NordeRen.UserPrefs.GetString("prevDate", null);

		if (prevTimestamp != null)
		{
			DateTime prevTime;
			// If parsing fails, prevTime stays at DateTime.MinValue, so the next-day test is false
			// and the stamp is overwritten with the current time.
			DateTime.TryParseExact(prevTimestamp, myPattern, null, DateTimeStyles.None, out prevTime);

			// prevDate is left unchanged only when the next-day test matches; on the same day, or
			// after a gap of two days or more, it is reset to now.
			if( IsTheNextDay(currentTime, prevTime) == true )
			{
				myNextDay = true;
				NordeRen.UserPrefs.SetBool("NextDay", myNextDay);
				NordeRen.UserPrefs.Save();
			}
			else
			{
				prevTimestamp = currentTime.ToString(myPattern);
				NordeRen.UserPrefs.SetString("prevDate", prevTimestamp);
				NordeRen.UserPrefs.Save();
			}
		}
		else
		{
			prevTimestamp = currentTime.ToString(myPattern);
			NordeRen.UserPrefs.SetString("prevDate", prevTimestamp);
			NordeRen.UserPrefs.Save();
		}
	}

	private bool IsTheNextDay(DateTime toBeVerified, DateTime referenceDate)
	{
		// Compares calendar dates only: a stamp at 23:50 and a current time of 00:10 on the
		// following day match, while a time on the same day or two days later does not.
		return referenceDate.Date.AddDays(1) == toBeVerified.Date;
	}

	public void Load()
	{
		myEventsWon = NordeRen.UserPrefs.GetDictionary("NrOfEventsWon");
		if(myEventsWon == null)
		{
			myEventsWon = new Dictionary<string, object>();
		}
		myNextDay = NordeRen.UserPrefs.GetBool ("NextDay", false);
		myNrOfGamesPlayed = NordeRen.UserPrefs.GetInt("NrOfGamesPlayed", 0);
		myNrOfGamesWon = NordeRen.UserPrefs.GetInt("NrOfGamesWon", 0);
		myNrOfGamesLost = NordeRen.UserPrefs.GetInt("NrOfGamesLost", 0);
		myNrOfTournamentsWon = NordeRen.UserPrefs.GetInt("NrOfTournamentsWon", 0);
		myTotalWinnings = NordeRen.UserPrefs.GetInt("TotalWinnings", 0);
		myNrOfBallsScored = NordeRen.UserPrefs.GetInt("NrOfBallsScored", 0);
		myWinStreak = NordeRen.UserPrefs.GetInt("WinStreak", 0);
		myHighestWinStreak = NordeRen.UserPrefs.GetInt("HighestWinStreak", 0);
		myNrOfVideosWatched = NordeRen.UserPrefs.GetInt("NrOfVideosWatched", 0);
		myNrOfBallsBought = NordeRen.UserPrefs.GetInt("NrOfBallsBought", 0);
		myNrOfLastShotsScored = NordeRen.UserPrefs.GetInt("NrOfLastShotsScored", 0);
		myNrOfLastShotsWonWith = NordeRen.UserPrefs.GetInt("NrOfLastShotsWonWith", 0);
		myNrOfInsaneHangTimes = NordeRen.UserPrefs.GetInt("NrOfInsaneHangTimes", 0);
		myNrOfBallBounces = NordeRen.UserPrefs.GetInt("NrOfBallBounces", 0);
		myNrOfGroundBounces = NordeRen.UserPrefs.GetInt("NrOfGroundBounces", 0);
		myNrOfWallBounces = NordeRen.UserPrefs.GetInt("NrOfWallBounces", 0);
		myLatestWinnings = NordeRen.UserPrefs.GetInt("LatestWinnings", 0);
	}

	public void Init()
	{
		Load();
		Save();
	}
	
	public void Reset()
	{
		myNrOfGamesPlayed = 0;
		myNrOfGamesWon = 0;
		myNrOfGamesLost = 0;
		myNrOfTournamentsWon = 0;
		myTotalWinnings = 0;
		myLatestWinnings = 0;
		myNrOfBallsScored = 0;
		myWinStreak = 0;
		myHighestWinStreak = 0;
		myNrOfLastShotsScored = 0;
		myNrOfBallsBought = 0;
		myNrOfVideosWatched = 0;
		// Clears the dictionary in place, so the same object is then saved with no events in it.
		myEventsWon.Clear();
		myNrOfInsaneHangTimes = 0;
		myNrOfBallBounces = 0;
		myNrOfGroundBounces = 0;
		myNrOfWallBounces = 0;
		myNrOfLastShotsWonWith = 0;
		myNextDay = false;

		Save();
	}
	
	private void Save()
	{
		NordeRen.UserPrefs.SetDictionary("NrOfEventsWon", myEventsWon);
		NordeRen.UserPrefs.SetBool("NextDay", myNextDay);
		NordeRen.UserPrefs.SetInt("NrOfGamesPlayed", myNrOfGamesPlayed);
		NordeRen.UserPrefs.SetInt("NrOfGamesWon", myNrOfGamesWon);
		NordeRen.UserPrefs.SetInt("NrOfGamesLost", myNrOfGamesLost);
		NordeRen.UserPrefs.SetInt("NrOfTournamentsWon", myNrOfTournamentsWon);
		NordeRen.UserPrefs.SetInt("TotalWinnings", myTotalWinnings);
		NordeRen.UserPrefs.SetInt("NrOfBallsScored", myNrOfBallsScored);
		NordeRen.UserPrefs.SetInt("WinStreak", myWinStreak);
		NordeRen.UserPrefs.SetInt("HighestWinStreak", myHighestWinStreak);
		NordeRen.UserPrefs.SetInt("NrOfVideosWatched", myNrOfVideosWatched);
		NordeRen.UserPrefs.SetInt("NrOfBallsBought", myNrOfBallsBought);
		NordeRen.UserPrefs.SetInt("NrOfLastShotsScored", myNrOfLastShotsScored);
		NordeRen.UserPrefs.SetInt("NrOfLastShotsWonWith", myNrOfLastShotsWonWith);
		NordeRen.UserPrefs.SetInt("NrOfInsaneHangTimes", myNrOfInsaneHangTimes);
		NordeRen.UserPrefs.SetInt("NrOfBallBounces", myNrOfBallBounces);
		NordeRen.UserPrefs.SetInt ("NrOfGroundBounces", myNrOfGroundBounces);
		NordeRen.UserPrefs.SetInt("NrOfWallBounces", myNrOfWallBounces);
		NordeRen.UserPrefs.SetInt("LatestWinnings", myLatestWinnings);
		
		NordeRen.UserPrefs.Save();
	}

	public void AddGamePlayed(bool aWonFlag)
	{
		myNrOfGamesPlayed++;
		if(aWonFlag == true)
		{
			myNrOfGamesWon++;
			myWinStreak++;
		}
		else
		{
			myWinStreak = 0;
			myNrOfGamesLost++;
		}

		// Example: a streak of 3 with a highest of 3 becomes 4 and 4 after a win; a loss then sets
		// the streak to 0 and leaves the highest at 4.
		if (myWinStreak > myHighestWinStreak)
		{
			myHighestWinStreak = myWinStreak;
		}

		Save();
	}

	public void AddVideoWatched()
	{
		myNrOfVideosWatched++;
		Save();
	}

	public void AddBallsBought()
	{
		myNrOfBallsBought++;
		Save();
	}

	public void AddTournamentWon()
	{
		myNrOfTournamentsWon++;
		Save();
	}

	public void AddWinnings(int someWinnings)
	{
		// A negative amount is logged and rejected without touching either total.
		if(someWinnings < 0)
		{
			CustomUtility.ErrorLog("NEGATIVE WINNINGS ADDED DAFOQ MAN?");
			return;
		}

		// Latest winnings holds only the most recent amount, while the total accumulates.
		myLatestWinnings = someWinnings;
		myTotalWinnings += someWinnings;
		Save();
	}

	public void SubtractWinnings(int someWinnings)
	{
		// Floored at zero: a total of 50 minus 80 becomes 0. Latest winnings is not changed here.
		myTotalWinnings -= someWinnings;
		if(myTotalWinnings < 0)
		{
			myTotalWinnings = 0;
		}
		Save();
	}

	/// <summary>
	/// Counts one trick by its kind without saving; AddBallScored saves once after all tricks.
	/// Kinds not listed are ignored, and a HANG_TIME trick must be a HangTime instance or the cast
	/// throws.
	/// </summary>
	private void AddTrick(TrickBase aTrick)
	{
		switch (aTrick.myTrick)
		{
		case Tricks.BALL_BOUNCE:
			myNrOfBallBounces++;
			break;
		case Tricks.WALL_BOUNCE:
			myNrOfWallBounces++;
			break;
		case Tricks.HANG_TIME:
			HangTime hangTime = (HangTime)aTrick;
			if (hangTime.GetIsInsane())
				myNrOfInsaneHangTimes++;
			break;
		case Tricks.GROUND_BOUNCE:
			myNrOfGroundBounces++;
			break;
		}
	}

	/// <summary>
	/// Each call stands for one scored ball: every trick in the list is tallied, then the ball
	/// count rises by one.
	/// </summary>
	public void AddBallScored(List<TrickBase> someTricks)
	{
		for (int i = 0; i < someTricks.Count; i++)
		{
			AddTrick(someTricks[i]);
		}

		myNrOfBallsScored++;
		Save();
	}

	public void AddLastChanceBallScored()
	{
		myNrOfLastShotsScored++;
		Save();
	}

	public void  AddLastChanceWon()
	{
		myNrOfLastShotsWonWith++;
		Save();
	}
}
