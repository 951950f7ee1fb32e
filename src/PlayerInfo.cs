/*
 * Payload of PM_PLAYER_INFO: a snapshot of what the top bar shows about the player (coins, rank
 * and rank name, identity, experience within the rank and the experience the rank needs). Filled
 * and sent by Player.SendOutNewInfo.
 */
public class PlayerInfo
{
	public int myCoins;
	public int myRank;
	public string myRankName;
	public User myUser;
	public int myExp;
	public int myMaxExp;
}
