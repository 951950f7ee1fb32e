/*
 * Builds a Facebook share for the player-of-the-week screen. The caption, description and
 * reference tag depend on whether the local player or a friend holds the title. Users with a
 * Facebook ID share at once. Others get the share prepared and see the need-Facebook popup.
 */
using System;
using UnityEngine;

public class GUI_FB_POTW_Share_Button : MonoBehaviour
{
	private void OnClick()
	{
		// When neither flag is set, the three fields keep what an earlier click left, or null
		// before any click.
		if (myPOTWScreen.myIsPlayerOfTheWeek)
		{
			myCaption = Language.Get("PLAYEROFTHEWEEK_TITLE");
			myDescr = Language.Get("SHARE_PLAYEROFTHEWEEK_PLAYER");
			myReference = "sd_potw";
		}
		else if (myPOTWScreen.myFriendIsPlayerOfTheWeek)
		{
			myCaption = Language.Get("PLAYEROFTHEWEEK_TITLE");
			myDescr = Language.Get("SHARE_PLAYEROFTHEWEEK_FRIEND");
			// The friend's name is read from the screen's name label and put in place of the
			// _NAME_ token.
			myDescr = myDescr.Replace("_NAME_", myPOTWScreen.myNameLabel.text);
			myReference = "sd_potwfriend";
		}
		if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
		{
			FacebookOrganizer.GetInstance().ShareToFacebook(myDescr, myCaption, myReference);
			return;
		}
		FacebookOrganizer.GetInstance().PreShareToFacebook(myDescr, myCaption, myCaption, myReference, null, false);
		PopUpStruct popUpStruct = new PopUpStruct();
		popUpStruct.myScreen = PopUpScreen.PUS_NEED_FACEBOOK;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
	}

	private string myCaption;

	private string myDescr;

	private string myReference;

	public PlayerOfTheWeekScreen myPOTWScreen;
}
