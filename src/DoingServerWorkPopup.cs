/*
 * Shows a loading view whenever enabled and switches to the success view with a server-supplied
 * description when a PM_DOING_SERVER_WORK_DONE message arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoingServerWorkPopup : MonoBehaviour
{
	public GameObject myFailed;
	public GameObject myLoading;
	public GameObject mySuccess;
	public UILabel myFailLabel;
	public UILabel mySuccessLabel;
	
	private void OnEnable()
   	{
      	myFailed.SetActive(false);
   		myLoading.SetActive(true);
   		mySuccess.SetActive(false);
   		
		// The subscription lasts only while enabled; OnDisable removes it, so a message sent while
		// hidden is not seen.
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_DOING_SERVER_WORK_DONE);           
   	}

   	private void OnDisable()
   	{
    	Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_DOING_SERVER_WORK_DONE);
   	}
   
   	private void ReceiveMessage(EventMessage aMessage)
   	{
   		if(aMessage.PMMessageType == PMMessageType.PM_DOING_SERVER_WORK_DONE)
		{
			
			// UserData must be a Dictionary<string, object> whose "description" entry is a string,
			// or the cast or lookup throws.
			Dictionary<string, object> dict = (Dictionary<string, object>)aMessage.UserData;
			myFailed.SetActive(false);
			myLoading.SetActive(false);
			mySuccess.SetActive(true);
			mySuccessLabel.text =  (string)dict["description"];
		}
   	}

}
