/*
 * Two enabling choices, with DoNothing at 0 as the default and EnableThenPlay at 1.
 */
using System.Runtime.CompilerServices;

namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing,

		EnableThenPlay
	}
}
