using System.Runtime.CompilerServices;

namespace FyberPlugin
{
	public enum UserConnection
	{
		wifi,

		three_g
	}
}
