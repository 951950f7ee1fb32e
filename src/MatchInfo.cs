/*
 * The state of the current match and its result (RootSingleton.CurrentMatchInfo): the opponent's
 * save data, both scores, the pot, and the tournament round. A class, so every holder of the
 * current match sees the same object.
 */
using System.Collections.Generic;

public class MatchInfo
{
	public Dictionary<string, object> myOpponentData = new Dictionary<string, object>();
	public bool myIsInTournamentFinal = false;
	public bool myLostBeforeLastChance = false;
	public bool myPlayerWonFlag = false;
	public int myOpponentScore = 0;
	public int myPlayerScore = 0;
	public int myPot = 0;
	public TournamentState myTournamentState = TournamentState.TIER_3;
}
