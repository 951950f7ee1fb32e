/*
 * Clears the saved FirstTime flag, saves prefs, then queues a Facebook login state.
 */
using UnityEngine;

public class GUI_SetupAccountLoginButton : MonoBehaviour
{
	public SetupAccountPopup mySetup;

	void OnClick()
	{
		NordeRen.UserPrefs.SetBool("FirstTime", false);
		NordeRen.UserPrefs.Save();
		RootSingleton.instance.myFacebookStateMachine.AddState(new FB_LoginState());
	}
}
