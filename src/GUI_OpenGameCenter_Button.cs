/*
 * Sets the play-center manager to authenticate, opens the Game Center URL and hides the Game
 * Center login popup.
 */
using UnityEngine;

public class GUI_OpenGameCenter_Button : MonoBehaviour
{
	private void OnClick()
	{
		RootSingleton.instance.myPlayCenterManager.myShouldAuthenticate = true;
		Application.OpenURL("gamecenter:");
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_LOGIN_GAMECENTER);
	}
}
