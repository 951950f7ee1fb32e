using System.Runtime.CompilerServices;

namespace FyberPlugin
{
	public enum UserGender
	{
		male,

		female,

		other
	}
}
