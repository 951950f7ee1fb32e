/// <summary>
/// Two popup states, with ME at 0 as the default and FRIEND at 1.
/// </summary>
public enum PotwPopupState
{
	ME,

	FRIEND
}
