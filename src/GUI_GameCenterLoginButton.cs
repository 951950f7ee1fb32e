/*
 * Login button that hides itself in Awake when myIsIOS is set, which it is by default. After a
 * successful login it advances the first-start flow, or shows the logging-in popup when an options
 * popup is linked.
 */
using UnityEngine;

public class GUI_GameCenterLoginButton : MonoBehaviour
{
	private void Awake()
	{
		if (this.myIsIOS)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void OnClick()
	{
		bool isLoggedIn = RootSingleton.instance.myPlayCenterManager.TryLogin(this.myIsFirstStart);
		if (isLoggedIn)
		{
			if (this.myIsFirstStart)
			{
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_FSSCREEN);
			}
			else if (this.myOptions != null)
			{
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_LOGGING_IN_GAMECENTER);
			}
		}
	}

	public bool myIsFirstStart;

	public bool myIsIOS = true;

	public SetupAccountPopup myOptions;
}
