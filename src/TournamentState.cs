/// <summary>
/// Tournament tiers numbered 0 to 2, where NUM_OF_STATES, value 3, counts them.
/// </summary>
public enum TournamentState
{
	TIER_1,

	TIER_2,

	TIER_3,

	NUM_OF_STATES
}
