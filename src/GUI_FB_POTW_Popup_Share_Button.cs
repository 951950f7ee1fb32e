/*
 * On click, shares player-of-the-week to Facebook, with text chosen by the popup's state. The ME
 * state uses the player message, and the FRIEND state inserts the friend's name; any other state
 * shares nothing.
 */
using UnityEngine;

public class GUI_FB_POTW_Popup_Share_Button : MonoBehaviour
{
    private string myCaption;
    private string myDescr;

    public PlayerOfTheWeekPopup myPOTWPopup;
	
	private void OnClick()
	{
		if (myPOTWPopup.myPopup.myState == PotwPopupState.ME)
        {
            myCaption = Language.Get("PLAYEROFTHEWEEK_TITLE");
            myDescr = Language.Get("SHARE_PLAYEROFTHEWEEK_PLAYER");
            FacebookOrganizer.GetInstance().ShareToFacebook(myDescr,myCaption,"sd_potw");
        }
        else if (myPOTWPopup.myPopup.myState == PotwPopupState.FRIEND)
        {
            myCaption = Language.Get("PLAYEROFTHEWEEK_TITLE");
            myDescr = Language.Get("SHARE_PLAYEROFTHEWEEK_FRIEND");
            // Takes the friend's name from the popup's visible label text and puts it in place of
            // "_NAME_".
            myDescr = myDescr.Replace("_NAME_",myPOTWPopup.myNameLabel.text);
            FacebookOrganizer.GetInstance().ShareToFacebook(myDescr,myCaption, "sd_potw_friend");
        }
	}
}
