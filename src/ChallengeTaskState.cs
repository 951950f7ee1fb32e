/*
 * Challenge task states starting from CTS_NONE at 0, with CTS_COUNT equal to 4.
 */
using System.Runtime.CompilerServices;

internal enum ChallengeTaskState
{
	CTS_NONE,

	CTS_REMOVE,

	CTS_DECLINE,

	CTS_COLLECT,

	CTS_COUNT
}
