/*
 * Connection kinds with wifi at 0 and three_g at 1, and ToString returns these lowercase names
 * unchanged.
 */
namespace FyberPlugin
{
	public enum UserConnection
	{
		wifi,

		three_g
	}
}
