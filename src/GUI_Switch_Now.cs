/*
 * Closes the account-in-use popup and queues, on the Facebook state machine, a server sync state
 * configured by SwitchDevice.
 */
using UnityEngine;

public class GUI_Switch_Now : MonoBehaviour 
{
	void OnClick()
	{
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_ACCOUNT_IN_USE);
		
		FB_ServerSyncState switchState = new FB_ServerSyncState();
		switchState.SwitchDevice();
		RootSingleton.instance.myFacebookStateMachine.AddState(switchState, false);
	}
}
