/*
 * Shares the caption and description set on this button to Facebook with the sd_generic tag. Users
 * without a Facebook ID get the share prepared and the need-Facebook popup instead.
 */
using UnityEngine;

public class GUI_FB_Share_Button : MonoBehaviour
{
	private void OnClick()
	{
		if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
		{
			FacebookOrganizer.GetInstance().ShareToFacebook(this.myDescription, this.myCaption, "sd_generic");
			return;
		}
		FacebookOrganizer.GetInstance().PreShareToFacebook(this.myDescription, this.myCaption, this.myCaption, "sd_generic", null, false);
		PopUpStruct popUpStruct = new PopUpStruct();
		popUpStruct.myScreen = PopUpScreen.PUS_NEED_FACEBOOK;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
	}

	public string myCaption;

	public string myDescription;
}
