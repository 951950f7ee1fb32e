using UnityEngine;

public class GUI_SetupAccountLoginButton : MonoBehaviour
{
	public SetupAccountPopup mySetup;

	void OnClick()
	{
		RootSingleton.instance.myFacebookStateMachine.AddState(new FB_LoginState());
	}
}
