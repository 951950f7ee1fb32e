/*
 * Logs the user out of the play-center manager and Facebook, then resets the account setup popup
 * to its first-time guest state.
 */
using UnityEngine;

public class GUI_GameCenterLogOutButton : MonoBehaviour
{
	private void OnClick()
	{
		RootSingleton.instance.myPlayCenterManager.Logout();
		FacebookOrganizer.GetInstance().Logout(true);
		this.mySetupAccount.myFirstTime = true;
		this.mySetupAccount.myNameEntered = false;
		this.mySetupAccount.SetGuestState();
	}

	public SetupAccountPopup mySetupAccount;
}
