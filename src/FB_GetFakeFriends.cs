/*
 * Requests public profiles from the Graph API one id at a time, from myID toward myLimit, and adds
 * each parsed response as a fake friend. A coroutine run through FacebookOrganizer fetches one id
 * and advances myID. On success it calls the callback. On error below the limit, or when the
 * callback wants more, it sets myStartNewCoRoutine, so the next Update starts the next fetch. Once
 * the limit is reached, after a success or an error, the collected friends are written to the
 * database and Update returns true to end the state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FB_GetFakeFriends : FacebookState
{
	private bool myStartNewCoRoutine = false;
	public int myID = 301;
	public int myLimit = 350;
	
	public override void OnEnter()
	{
		CustomUtility.Log("FAKE FRIENDS STARTED");
		FacebookOrganizer.GetInstance().StartCoR(new CoR (GetFriendsEditor));
	}
	
	public override bool Update()
	{
		if (myStartNewCoRoutine)
		{
			FacebookOrganizer.GetInstance().StartCoR(new CoR (GetFriendsEditor));
			myStartNewCoRoutine = false;
		}
		return myReturnFlag;
	}
	
	public override void OnExit()
	{
		CustomUtility.Log("GetFriends state done");
	}
	
	private void GetFriendsCallback(string aString, System.Object anObject)
	{
		FacebookOrganizer.GetInstance().AddFakeFriend(anObject);
		// myID has already been incremented before this check, so with the defaults the ids 301
		// through 349 are requested.
		if(myID >= myLimit)
		{
			myReturnFlag = true;
			FacebookOrganizer.GetInstance().TempAddFriendsToDatabase();
			CustomUtility.Log("FAKE FRIENDS DONE");
		}
		else
		{
			myStartNewCoRoutine = true;
		}
	}
	
	private System.Collections.IEnumerator GetFriendsEditor()
	{
		var request = new WWW("https://graph.facebook.com/" + myID.ToString() +"?fields=id,name,picture.width(200).height(200)");
		yield return request;
		
		if (!string.IsNullOrEmpty (request.error)) {
			CustomUtility.Log("GetFriends Failed..");
			myID++;
			if(myID >= myLimit)
			{
				myReturnFlag = true;
				FacebookOrganizer.GetInstance().TempAddFriendsToDatabase();
			}
			else
			{
				this.myStartNewCoRoutine = true;
			}
		} else {
			myID++;
			Dictionary<string, object> responseDictionary = request.text.dictionaryFromJson();
		    GetFriendsCallback("editor", responseDictionary);
		}
	}
}
