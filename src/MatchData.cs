/*
 * Settings of the match being set up, shared by the menus and the match: the kind of match, its
 * level key, entry fee, challenge bet and tournament prize, the tutorial flags, and the friend of
 * a challenge. Static fields, so callers can assign the members of the opponent data in place.
 */
public static class MatchData
{
	public static LevelType myCurrentLevelType = LevelType.LT_1_ON_1;
	public static string myCurrentLevelKey = string.Empty;
	public static int myChallengeFee = 0;
	public static int myEntryFee = 0;
	public static int myPrice = 0;
	public static bool myIsTutorialFromOptions = false;
	public static bool myIsFromTutorial = false;
	public static ChallengeOpponentData myOpponentChallengeData = new ChallengeOpponentData
	{
		myName = string.Empty,
		myFBID = string.Empty,
		myBetAmount = 0
	};

	/// <summary>
	/// The prizes of the current event by place. Only the winner is paid: the prize
	/// (myPrice) goes to first place, the others get nothing.
	/// </summary>
	public static void GetWinnings(out int aFirst, out int aSecond, out int aThird)
	{
		aFirst = myPrice;
		aSecond = 0;
		aThird = 0;
	}
}
