using System.Runtime.CompilerServices;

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
