/*
 * The game's achievements and the ids of those the player has earned
 * (RootSingleton.myAchievementManager). The achievement list is game data set up by the start.
 */
using System.Collections.Generic;

public class AchievementManager
{
	public List<Achievement> myAchievements = new List<Achievement>();
	public List<string> myEarnedAchievements = new List<string>();

	public int GetAchievementCount()
	{
		return myAchievements.Count;
	}
}
