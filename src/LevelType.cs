/*
 * The kind of match being played, kept in MatchData.myCurrentLevelType. The first three members
 * are the per-court progression types (a debug tool casts 0..2 to this enum). Names go into level
 * keys and analytics events through ToString, so they are spelled as the callers spell them.
 */
public enum LevelType
{
	LT_1_ON_1,
	LT_TOURNAMENT,
	LT_LEADERBOARD_FRIENDLY,
	LT_CHALLENGE_FRIEND,
	LT_RECIVED_CHALLENGE
}
