/*
 * Closes the account setup popup, except on a first-time setup without an entered name, where it
 * shows the popup's warning sign instead.
 */
using UnityEngine;

public class GUI_SetupAccount_Continue : MonoBehaviour 
{
	public SetupAccountPopup myPopup;

	void OnClick()
	{
		if (myPopup.myFirstTime)
		{
			if (myPopup.myNameEntered)
			{
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_SETUP_ACCOUNT);
			}
			else
			{
				myPopup.ActivateWarningSign();
			}
		}
		else
		{
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_SETUP_ACCOUNT);
		}
	}
}
