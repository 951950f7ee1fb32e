using System.Runtime.CompilerServices;

public enum PotwPopupState
{
	ME,

	FRIEND
}
