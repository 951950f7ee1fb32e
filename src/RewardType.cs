/*
 * The kind of a rank-up reward (BonusReward.myRewardType).
 */
public enum RewardType
{
	RT_BALL
}
