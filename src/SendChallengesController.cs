/*
 * Keeps an outbox of sent and received challenges saved in PlayerPrefs, posts both lists in one
 * request, and removes only what was sent once the request succeeds. Sending starts on Awake, when
 * Send is called, and on application pause if no send is running. A timeout coroutine driven by
 * FixedUpdate runs the request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SeldeVik;

public class SendChallengesController : MonoBehaviour 
{
	private List<object> myChallenges;
	private List<object> myReceivedChallenges;
	private Task myTask;

	private TimeoutCoroutine myTimeoutCoroutine;
	private WWW myRequest;
	private bool myHidePopUp;
	private bool myIsActive;
	/// <summary>
	/// Queue lengths taken when the request is built; a success removes only that many items from
	/// the front.
	/// </summary>
	private int mySentChallenges;
	private int mySentReceivedChallenges;

	private void Awake()
	{
		myTimeoutCoroutine = new TimeoutCoroutine();
		// Uses the coroutine's send timeout.
		myTimeoutCoroutine.ChangeToSendTimeout();
		myTimeoutCoroutine.OnCurrentFunction = SendChallengeData;
		myTimeoutCoroutine.onTimeoutRetry += delegate() 
		{
			bool requestDone = false;
			if(myRequest != null)
			{
				if(myRequest.isDone)
				{
					requestDone = true;
					WWWDone();
					myTimeoutCoroutine.StopTimeOutTimer();
				}

				myRequest.Dispose();
			}

			return requestDone;
		};
		// Clearing myIsActive lets the next application pause try again.
		myTimeoutCoroutine.onTimeoutFail += delegate() 
		{
			bool requestDone = false;
			if(myRequest != null)
			{
				if(myRequest.isDone)
				{
					requestDone = true;
					WWWDone();
				}
				
				myRequest.Dispose();
			}


			myIsActive = false;
			return;
		};  


		// Reloads what earlier sessions left unsent; a missing key gives an empty list.
		myChallenges = PlayerPrefs.GetString("ChallegeFriends", "[]").listFromJson();
		myReceivedChallenges = PlayerPrefs.GetString("RecivedChalleges", "[]").listFromJson();

		// Registers itself on the root singleton and listens for application pause.
		RootSingleton.instance.mySendChallengesController = this;
		AdsController.onApplicationPauseEvent += ApplicationPause;

		Send();
	}

	public void Send()
	{
		// Does nothing when both queues are empty.
		if(myReceivedChallenges.Count > 0 || myChallenges.Count > 0)
		{
			myIsActive = true;
			myTimeoutCoroutine.Start();
		}
	}

	private void FixedUpdate()
	{
		myTimeoutCoroutine.Update();
	}

	/// <summary>
	/// Each addition is saved at once, so an item survives a restart before it is sent.
	/// </summary>
	public  void AddChallengeFriend(Dictionary<string,object> aChallenge)
	{
		myChallenges.Add(aChallenge);
		PlayerPrefs.SetString("ChallegeFriends", myChallenges.toJson());
		PlayerPrefs.Save();

	}

	public void AddRecivedChallenge(Dictionary<string,object> aChallenge)
	{
		myReceivedChallenges.Add(aChallenge);
		PlayerPrefs.SetString("RecivedChalleges", myReceivedChallenges.toJson());
		PlayerPrefs.Save();
	}

	private IEnumerator SendChallengeData()
	{
		
		WWWForm form = new WWWForm();
		mySentChallenges = myChallenges.Count;
		mySentReceivedChallenges = myReceivedChallenges.Count;
		form.AddField( "ChallengeData", myChallenges.toJson() );	
		form.AddField( "RecivedData", myReceivedChallenges.toJson() );	
		myRequest = new WWW( InitHandler.backendAdress + "Challenge/SendChallengeData.php", form);
		yield return myRequest;
		WWWDone();
	}

	private void WWWDone()
	{
		myIsActive = false;
		myTimeoutCoroutine.StopTimeOutTimer();
		if(string.IsNullOrEmpty(myRequest.error))
		{
			CustomUtility.Log(myRequest.text);
			CustomUtility.Log("SendChallengeData IS DONE!!!" );
			// Example: three items were sent and one was added while the request ran; removing
			// three leaves the new one queued.
			myChallenges.RemoveRange(0, mySentChallenges);
			myReceivedChallenges.RemoveRange(0, mySentReceivedChallenges);
			PlayerPrefs.SetString("ChallegeFriends", myChallenges.toJson());
			PlayerPrefs.SetString("RecivedChalleges", myReceivedChallenges.toJson());
			PlayerPrefs.Save();
			
		}
		else
		{
			// On error both queues stay as they are for a later send.
			CustomUtility.Log( "ERROR, ChallengeFriend " );
			return;
		}
	}

	private void ApplicationPause()
	{
		// Skips a send while one is already in progress.
		if(!myIsActive)
		{
			Send();
		}
	}
}
