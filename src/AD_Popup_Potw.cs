/*
 * Stores the ID and state from a PotwPopupData message; a null message or any other payload type
 * leaves both fields as they were.
 */
using SerializableData;

public class AD_Popup_Potw : AD_Base
{
	public string myID;
	public PotwPopupState myState;
	public override void SendADMessage(PopupMessage aMessage)
	{
        if (aMessage != null && aMessage.ItemType == typeof(PotwPopupData))
        {
            PotwPopupData aData = (PotwPopupData)aMessage.ValueUntyped;
            myID = aData.myID;
            myState = aData.myState;
        }
	}
}
