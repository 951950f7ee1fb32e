/// <summary>
/// Pairs a string ID with a PotwPopupState, either ME or FRIEND.
/// </summary>
public struct PotwPopupData
{
	public string myID;

	public PotwPopupState myState;
}
