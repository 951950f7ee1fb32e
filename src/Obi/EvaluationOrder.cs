/*
 * Two evaluation orders, with SEQUENTIAL at 0 as the default and PARALLEL at 1.
 */
namespace Obi
{
	public enum EvaluationOrder
	{
		SEQUENTIAL,

		PARALLEL
	}
}
