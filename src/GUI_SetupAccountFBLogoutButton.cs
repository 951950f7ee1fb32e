/*
 * Logs out of Facebook and, when a popup is linked, resets it to logged out, first time, no name
 * entered.
 */
using UnityEngine;

public class GUI_SetupAccountFBLogoutButton : MonoBehaviour
{
	public SetupAccountPopup mySetupAccountPopup;

	void OnClick()
	{
		FacebookOrganizer.GetInstance().Logout(true);
		
		if (mySetupAccountPopup != null)
		{
			mySetupAccountPopup.SetFacebookLoggedIn(false);
			mySetupAccountPopup.myFirstTime = true;
			mySetupAccountPopup.myNameEntered = false;
		}
	}
}
