/*
 * Marital status choices numbered 0 to 4, with single as the default value.
 */
namespace FyberPlugin
{
	public enum UserMaritalStatus
	{
		single,

		relationship,

		married,

		divorced,

		engaged
	}
}
