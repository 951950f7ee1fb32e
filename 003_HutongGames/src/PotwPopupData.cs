using System.Runtime.CompilerServices;

public struct PotwPopupData
{
	public string myID;

	public PotwPopupState myState;
}
