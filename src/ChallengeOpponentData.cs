/*
 * The friend a challenge is set up against: first name, id, and the bet the friend placed (for a
 * received challenge). Held in MatchData.myOpponentChallengeData, whose fields callers assign one
 * by one.
 */
public struct ChallengeOpponentData
{
	public string myName;
	public string myFBID;
	public int myBetAmount;
}
