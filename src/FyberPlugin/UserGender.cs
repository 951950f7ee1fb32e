/*
 * Gender choices numbered 0 to 2, with male as the default value.
 */
namespace FyberPlugin
{
	public enum UserGender
	{
		male,

		female,

		other
	}
}
