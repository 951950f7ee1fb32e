/*
 * Direction with Reverse fixed at -1, so Toggle is 0 and Forward is 1.
 */
using System.Runtime.CompilerServices;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,

		Toggle,

		Forward
	}
}
