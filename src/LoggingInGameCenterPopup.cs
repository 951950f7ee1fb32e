/*
 * Drives a login popup with failed, loading and success views, and resets to the loading view on
 * each enable and disable. While enabled it listens for PM_GUI_GC_LOGGING_IN_POPUP messages, whose
 * state value picks the visible view. Separately, 1.4 seconds after each enable it adds one
 * server-sync state to the Facebook state machine. Start assigns the localization keys once and
 * refreshes the three labels.
 */
using UnityEngine;

public class LoggingInGameCenterPopup : MonoBehaviour
{
	public GameObject myFailedRoot;
	public GameObject myLoadingRoot;
	public GameObject mySuccessRoot;

	public LocalizeUILabel myLoadingLocalize;
	public LocalizeUILabel mySuccessLocalize;
	public LocalizeUILabel myTitleLocalize;

	/// <summary>
	/// myTimer counts seconds since enable, up to myWaitTime; myIsWaiting turns false once the sync
	/// state is added, so it is added at most once per enable.
	/// </summary>
	private float myTimer = 0;
	private float myWaitTime = 1.4f;
	private bool myIsWaiting = true;

	// Use this for initialization
	void Start () 
	{
		// Keys are set before UpdateLabel, since each label refresh reads its current key.
		myLoadingLocalize.Key = "POPUP_GP_LOGGINGIN_DESC";
		mySuccessLocalize.Key = "POPUP_GP_LOGIN_SUCCESS";
		myTitleLocalize.Key = "POPUP_GP_LOGGINGIN_TITLE";

		myLoadingLocalize.UpdateLabel();
		mySuccessLocalize.UpdateLabel();
		myTitleLocalize.UpdateLabel();
	}
	
	private void OnEnable()
   	{
   		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_GC_LOGGING_IN_POPUP);

		myFailedRoot.SetActive(false);
   		myLoadingRoot.SetActive(true);
   		mySuccessRoot.SetActive(false);

   		myIsWaiting = true;
   		myTimer = 0.0f;
   	}
	// update time is in seconds
	void Update()
	{
		if (myIsWaiting)
		{
			myTimer += Time.deltaTime;

			// E.g. at 60 frames per second, about 84 frames pass before the sync state is added.
			if (myTimer >= myWaitTime)
			{
				myTimer = 0.0f;
				myIsWaiting = false;

				FB_ServerSyncState serverSyncState = new FB_ServerSyncState();
				RootSingleton.instance.myFacebookStateMachine.AddState(serverSyncState, false);
			}
		}
	}
   	private void OnDisable()
   	{
   		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_GC_LOGGING_IN_POPUP);

   		myFailedRoot.SetActive(false);
   		myLoadingRoot.SetActive(true);
   		mySuccessRoot.SetActive(false);
   	}

   	private void ReceiveMessage(EventMessage aMsg)
   	{
   		if(aMsg.PMMessageType == PMMessageType.PM_GUI_GC_LOGGING_IN_POPUP)
   		{
   			// UserData is expected to be a boxed LoggingInState or int; values outside the three
   			// cases change nothing.
   			LoggingInState state = (LoggingInState)(int)aMsg.UserData;

   			switch(state)
   			{
   				case LoggingInState.FAIL:
   				{
   					myFailedRoot.SetActive(true);
			   		myLoadingRoot.SetActive(false);
			   		mySuccessRoot.SetActive(false);

			   		// A failed login also clears the play center manager's stored info.
			   		RootSingleton.instance.myPlayCenterManager.ResetInfo();
   				}break;
   				case LoggingInState.SUCCESS:
   				{
   					myFailedRoot.SetActive(false);
			   		myLoadingRoot.SetActive(false);
			   		mySuccessRoot.SetActive(true);
   				}break;
   				case LoggingInState.LOAD:
   				{
   					myFailedRoot.SetActive(false);
			   		myLoadingRoot.SetActive(true);
			   		mySuccessRoot.SetActive(false);
   				}break;
   			}
   		}
	}
}
