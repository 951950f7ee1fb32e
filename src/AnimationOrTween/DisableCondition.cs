/*
 * Disabling choices numbered -1, 0 and 1, matching Direction's Reverse, Toggle and Forward values.
 */
using System.Runtime.CompilerServices;

namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,

		DoNotDisable,

		DisableAfterForward
	}
}
