/*
 * Challenge button states, where CBS_COUNT, value 6, counts the six states before it.
 */
using System.Runtime.CompilerServices;

public enum ChallengeButtonState
{
	CBS_CHALLENGE,

	CBS_INVITE,

	CBS_INVITED,

	CBS_COLLECT,

	CBS_RECIVED,

	CBS_IN_PROGRESS,

	CBS_COUNT
}
