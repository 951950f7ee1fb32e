using System.Runtime.CompilerServices;

namespace Obi
{
	public enum EvaluationOrder
	{
		SEQUENTIAL,

		PARALLEL
	}
}
