/// <summary>
/// Popup message kinds, where NR_OF_MESSAGES, value 1, counts the single GYM_MESSAGE.
/// </summary>
internal enum PopupMessageType
{
	GYM_MESSAGE,

	NR_OF_MESSAGES
}
