/*
 * A reward unlocked on reaching a rank (Player.myBonusRewards): for a ball, its brand (the shop
 * tab it is listed in), the ball, its display name and text, and the rank that unlocks it.
 */
using SerializableData;

[System.Serializable]
public class BonusReward
{
	public RewardType myRewardType;
	public BallBrands myBallBrand;
	public Balls myBall;
	public int myLevel;
	public string myBallName;
	public string myBallString;
}
