/*
 * Fetches the logged-in user's friend list from the Graph API as one step of the Facebook state
 * machine, then queues the server sync step. OnEnter sends the request. Its callback passes the
 * result to FacebookOrganizer, reports login success to the GUI and sets myReturnFlag, which
 * Update returns to tell the machine the state is finished. OnExit then adds an
 * FB_ServerSyncState.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Prime31;

public class FB_GetFriendsState : FacebookState
{
	public FB_GetFriendsState()
        : base()
    {
        myName = "FB_GetFriendsState";
    }
    public override bool Update()
    {
        return myReturnFlag;
    }

    public override void OnEnter()
    {
		Debug.Log("OnEnter:" + myName );
		// The picture width comes from InitHandler.profilePicWidth, and limit=5000 asks for up to
		// 5000 friends in one response.
		Facebook.instance.graphRequest("me/friends?fields=name,id,installed,picture.width(" + InitHandler.profilePicWidth +")&limit=5000&access_token=" + Facebook.instance.accessToken, new System.Action<string,object>( GetFriendsCallback ));
    }
    public override void OnExit()
    {
		Debug.Log("OnExit:" + myName );
		FB_ServerSyncState theState = new FB_ServerSyncState();		
		RootSingleton.instance.myFacebookStateMachine.AddState( theState, false);
		CustomUtility.Log("GetFriends state done");
    }

	private void GetFriendsCallback( string aString, object anObject)
	{
		FacebookOrganizer.GetInstance().SetFriends(anObject);
        
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_LOGGING_IN_POPUP,LoggingInState.SUCCESS);
		myReturnFlag = true;
	}
	
	private System.Collections.IEnumerator GetFriendsEditor()
	{
		WWW request = new WWW("https://graph.facebook.com/me/friends?fields=name,id,installed,picture.width(" + InitHandler.profilePicWidth +").height("+ InitHandler.profilePicWidth +")&limit=5000&access_token=" + FacebookOrganizer.GetInstance().myEditorAccessToken);
        
		yield return request;
		if (!string.IsNullOrEmpty(request.error))
		{
			CustomUtility.Log("GetFriends Failed..");
			myReturnFlag = true;
			yield break;
		}
		
		Dictionary<string,object> dictionary = PelvoViaNewExtensions.dictionaryFromJson(request.text);
		GetFriendsCallback("editor", dictionary);
	}
	
}
