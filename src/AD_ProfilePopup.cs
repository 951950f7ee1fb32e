/*
 * Takes the player ID from a string message; myPlayerID stays empty until one arrives.
 */
using SerializableData;

public class AD_ProfilePopup : AD_Base
{
    public string myPlayerID = string.Empty;

    public override void SendADMessage(PopupMessage aMessage)
    {
        if (aMessage != null && aMessage.ItemType == typeof(string))
        {
            myPlayerID = aMessage.ValueUntyped as string;
        }
    }
}
