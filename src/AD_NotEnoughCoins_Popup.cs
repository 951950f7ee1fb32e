/*
 * Keeps the missing coin amount from an int message; any other message leaves the old amount.
 */
using SerializableData;
using UnityEngine;

public class AD_NotEnoughCoins_Popup : AD_Base
{
	public int myMissingAmount;
	public override void SendADMessage (PopupMessage aMessage)
	{
        if (aMessage != null && aMessage.ItemType == typeof(int))
        {
            myMissingAmount = (int)aMessage.ValueUntyped;
        }
	}
}
