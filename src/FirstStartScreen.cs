/*
 * Drives the first-start login screen: it swaps the login buttons for a loading indicator while a
 * login is under way, sends the main PlayMaker flow the "FirstStartToWelcome" event, and restores
 * the buttons after a server failure or reset message. myIsTwoButton picks whether the two-button
 * or the three-button set of objects is toggled. Subscriptions exist only between OnEnable and
 * OnDisable, so messages posted while the screen is hidden are not handled here.
 */
using UnityEngine;

public class FirstStartScreen : MonoBehaviour
{
    /// <summary>
    /// Chooses which object group Reset and ReceiveMessage toggle; the other group is left as it
    /// is.
    /// </summary>
    public bool myIsTwoButton = false;
    public GameObject myLoginFB;
    public GameObject myGuestButton;
	public GameObject myLoading;
	public GameObject myFBInfo;
	
	// Three button info
	public GameObject myLoginGoogleThree;
	public GameObject myLoginFBThree;
	public GameObject myLoginGameCenterThree;
	public GameObject myGuestButtonThree;
	public GameObject myFBInfoThree;	
	public GameObject myLoadingThree;
	

	void OnEnable()
	{
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_FACEBOOK_LOGGED_IN);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_FSSCREEN);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_SERVERSYNCFAIL);//in case no connection to server after fb login. So that the player doesnt stay stuck on the button pressed screen
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_INITSTATEFAIL); //- " -
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_RESET_FSSCREEN); // Reset the FSScreen buttons when logout fbplayer
		
		// Records this screen with the tracker each time it becomes enabled, not only the first
		// time.
		SeldeVik.BratazoScreenTracker.SetLastScreen(SeldeVik.BratazoScreenTracker.TrackScreen.FirstStart);
	}
	
	void OnDisable()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_FACEBOOK_LOGGED_IN);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_FSSCREEN);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_SERVERSYNCFAIL);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_INITSTATEFAIL);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_RESET_FSSCREEN); // Reset the FSScreen buttons when logout fbplayer
	}
	
	/// <summary>
	/// Shows the buttons and info and hides the loading indicator for the active group, undoing the
	/// loading state set on a login or PM_FSSCREEN message.
	/// </summary>
	public void Reset()
	{
	    if (myIsTwoButton){
		myLoginFB.SetActive(true);
		myFBInfo.SetActive(true);
		myGuestButton.SetActive(true);
		myLoading.SetActive(false);
	    }else{
        myLoginFBThree.SetActive(true);
		myLoginGoogleThree.SetActive(true);
		myGuestButtonThree.SetActive(true);
		myFBInfoThree.SetActive(true);
		myLoadingThree.SetActive(false);		
		}
	}
	
	void ReceiveMessage(EventMessage msg)
	{
		if(msg.PMMessageType == PMMessageType.PM_LOAD_USERPREFS
		)
		{
			// A Gumbler game with no old match result posts PM_MAIN_MENU_LOADED instead of sending
			// the flow event.
			if (Gumbler.isGumblerGame () && !Gumbler.hasOldMatchResult())
			{
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_MAIN_MENU_LOADED);
			}
			else
			{
				RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN).SendEvent("FirstStartToWelcome");

			}
		}
		else if(		msg.PMMessageType == PMMessageType.PM_FACEBOOK_LOGGED_IN 
		        ||	msg.PMMessageType == PMMessageType.PM_FSSCREEN)
		{
			// Hides the buttons while loading so the player cannot start a second login on top of
			// the first.
			if(myIsTwoButton){
			myLoginFB.SetActive(false);
			myFBInfo.SetActive(false);
			myGuestButton.SetActive(false);
			myLoading.SetActive(true);
		}
		else
		{
			myLoginFBThree.SetActive(false);
			myLoginGoogleThree.SetActive(false);
			myGuestButtonThree.SetActive(false);
			myFBInfoThree.SetActive(false);
			myLoadingThree.SetActive(true);
		
		}
		   
	    RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN).SendEvent("FirstStartToWelcome");
		
			
		}
		else if(		msg.PMMessageType == PMMessageType.PM_SERVERSYNCFAIL 
		        ||	msg.PMMessageType == PMMessageType.PM_INITSTATEFAIL )
		{
			// The flow still advances on failure; the user's login state is then cleared, a
			// connection popup is posted and the buttons come back.
			RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN).SendEvent("FirstStartToWelcome");

			// if facebook, set back to facebook guest.
			User theUser = RootSingleton.instance.CurrentPlayer.myUser;
			
			// Game Center is checked first, so a user flagged as both only gets the Game Center
			// reset, and a user with neither flag gets no reset.
			if(theUser.myIsGameCenter)
				RootSingleton.instance.myPlayCenterManager.ResetInfo();
			else if (theUser.myIsFacebookID)
				theUser.FirstStartFBReset();
			
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_FAIL_TO_CONNECT_TO_SERVER);
			
			Reset();
		}
		else if (msg.PMMessageType == PMMessageType.PM_RESET_FSSCREEN)
		{
			Reset();
		}
	}
}
