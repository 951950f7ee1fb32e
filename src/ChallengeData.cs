/*
 * One friend challenge as a Challenge Center row keeps it: who sent it to whom, the row id, both
 * players' data (Score, BetAmount, Court) and, for active rows, the server time stamp.
 */
using System.Collections.Generic;

public class ChallengeData
{
	public Dictionary<string, object> mySenderData;
	public Dictionary<string, object> myReciverData;
	public string mySenderID;
	public string myReciverID;
	public string myID;
	public bool myIsSender;
	public bool myIsWinner;
	public int myTimestamp;
}
