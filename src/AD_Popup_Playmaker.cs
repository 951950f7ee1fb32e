/*
 * A popup that accepts either a gym or a ball message. It copies the PlayMaker path, shows the
 * item and location in the labels, and stores the whole message. myPopupMessage changes only for
 * these two payload types, and both branches do the same work.
 */
using SerializableData;
using UnityEngine;

public class AD_Popup_Playmaker : AD_Base
{
	public string myPlayMakerPath;
	public UILabel myLocation;
	public UILabel myItem;
    public PopupMessage myPopupMessage;
	public override void SendADMessage (PopupMessage aMessage)
	{
		if(aMessage != null && aMessage.ItemType == typeof(GymPopupMessage))
        {
            GymPopupMessage aGymPopupMessage = (GymPopupMessage)aMessage.ValueUntyped;
            myPlayMakerPath = aGymPopupMessage.myPlayMakerPath;
            myItem.text = aGymPopupMessage.myItem;
            myLocation.text = aGymPopupMessage.myLocation;
            myPopupMessage = aMessage;
        }
        else if(aMessage != null && aMessage.ItemType == typeof(BallPopupMessage))
        {
            BallPopupMessage aBallPopupMessage = (BallPopupMessage)aMessage.ValueUntyped;
            myPlayMakerPath = aBallPopupMessage.myPlayMakerPath;
            myItem.text = aBallPopupMessage.myItem;
            myLocation.text = aBallPopupMessage.myLocation;
            myPopupMessage = aMessage;
        }
	}
}
