/*
 * Stores the target and the internet-down flag from a NoConnectionData message; a null message or
 * another payload type leaves the previous values in place.
 */
using SerializableData;
using UnityEngine;

public class AD_NoConnection_Popup : AD_Base
{
    public NoConnectionTargetEnum myTarget;
    public bool myInternetDown = true;

	public override void SendADMessage (PopupMessage aMessage)
	{
        if (aMessage != null && aMessage.ItemType == typeof(NoConnectionData))
        {
            NoConnectionData aNoConnectionData = (NoConnectionData)aMessage.ValueUntyped;
            myTarget = aNoConnectionData.myTarget;
            myInternetDown = aNoConnectionData.myInternetDown;
        }
	}
}
