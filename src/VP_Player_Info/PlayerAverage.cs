/*
 * The player's match scores: how many matches were recorded, their total, the latest and the best
 * score, and the mean that matchmaking compares players on. Everything lives in the save and is
 * read from it on each call, so a save loaded from the server is seen at once. The mean and the
 * best score are stored under the keys other players read from the server copy ("PlayerAverage",
 * "PlayerHighscore").
 */
using UnityEngine;

namespace VP_Player_Info
{
	public class PlayerAverage
	{
		private const string myCountKey = "PlayerNrOfScores";
		private const string myTotalKey = "PlayerTotalScore";
		private const string myLatestKey = "PlayerLatestScore";
		private const string myHighScoreKey = "PlayerHighscore";
		private const string myAverageKey = "PlayerAverage";

		/// <summary>
		/// Records the score of a finished match and saves.
		/// </summary>
		public void AddScore(int aScore)
		{
			int count = NordeRen.UserPrefs.GetInt(myCountKey, 0) + 1;
			int total = NordeRen.UserPrefs.GetInt(myTotalKey, 0) + aScore;
			int highScore = Mathf.Max(GetHighScore(), aScore);
			Store(count, total, aScore, highScore);
		}

		/// <summary>
		/// The mean of the recorded match scores, rounded down; 0 before the first match.
		/// </summary>
		public int GetAverage()
		{
			int count = NordeRen.UserPrefs.GetInt(myCountKey, 0);
			if (count <= 0)
			{
				return 0;
			}
			return NordeRen.UserPrefs.GetInt(myTotalKey, 0) / count;
		}

		public int GetHighScore()
		{
			return NordeRen.UserPrefs.GetInt(myHighScoreKey, 0);
		}

		public int GetLatestScore()
		{
			return NordeRen.UserPrefs.GetInt(myLatestKey, 0);
		}

		/// <summary>
		/// True once a match score has been recorded.
		/// </summary>
		public bool HasPlayed()
		{
			return NordeRen.UserPrefs.GetInt(myCountKey, 0) > 0;
		}

		/// <summary>
		/// Replaces the record with a random one (1 to 20 matches of 100 to 2000 points), for
		/// seeding test players on the backend. Saved.
		/// </summary>
		public void RandomScore()
		{
			int count = Random.Range(1, 21);
			int total = 0;
			int latest = 0;
			int highScore = 0;
			for (int i = 0; i < count; i++)
			{
				latest = Random.Range(100, 2001);
				total += latest;
				highScore = Mathf.Max(highScore, latest);
			}
			Store(count, total, latest, highScore);
		}

		private void Store(int aCount, int aTotal, int aLatest, int aHighScore)
		{
			NordeRen.UserPrefs.SetInt(myCountKey, aCount);
			NordeRen.UserPrefs.SetInt(myTotalKey, aTotal);
			NordeRen.UserPrefs.SetInt(myLatestKey, aLatest);
			NordeRen.UserPrefs.SetInt(myHighScoreKey, aHighScore);
			NordeRen.UserPrefs.SetInt(myAverageKey, aCount > 0 ? aTotal / aCount : 0);
			NordeRen.UserPrefs.Save();
		}
	}
}
