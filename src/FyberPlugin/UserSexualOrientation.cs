/*
 * Orientation choices numbered 0 to 3, where unknown is the last value and not the default.
 */
namespace FyberPlugin
{
	public enum UserSexualOrientation
	{
		straight,

		bisexual,

		gay,

		unknown
	}
}
