/*
 * Logs the player into Facebook as a state-machine step, and on exit either moves on to the
 * friends fetch or shows the no-connection popup. OnEnter starts a reachability check against the
 * backend and a 30-second countdown. If the backend answers, a valid session goes straight to
 * LoginSucceededCallback; otherwise a login asking for user_friends starts, and the sessionOpened
 * event calls back later. The success path requests the user's own profile, and GetMeCallback sets
 * mySuccessFlag and myReturnFlag, which Update returns so the machine calls OnExit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Prime31;
using SeldeVik;

public class FB_LoginState : FacebookState
{
    
	public FB_LoginState()
        : base()
    {
        myName = "FB_LoginState";

        // OnExit removes exactly these three handlers, so any handler added here must also be
        // removed there, or a finished state would still react to later login events.
        Prime31.FacebookManager.sessionOpenedEvent += LoginSucceededCallback;
		Prime31.FacebookManager.loginFailedEvent += LoginFailedCallback;
		Prime31.FacebookManager.graphRequestFailedEvent += GraphRequestFailedCallback;
	}
	
    /// <summary>
    /// Chooses OnExit's branch: true continues to FB_GetFriendsState, false shows the no-connection
    /// popup.
    /// </summary>
    private bool mySuccessFlag = false;

	private bool myTimerActive = false;
	private float myTimeoutTimer = 0;
	/// <summary>
	/// Seconds of waiting before the popup appears; LoginSucceededCallback and GetMeCallback reset
	/// the countdown to this value.
	/// </summary>
	private float myTimeoutTime = 30f;
	/// <summary>
	/// Used only in the log line; it starts at 1, so the first callback logs count 1.
	/// </summary>
	private int myLoginCallbackCount = 1;
	
	/// <summary>
	/// Stays 0 until the first session-opened callback and becomes 1 afterwards, so repeated
	/// session events send the profile request only once.
	/// </summary>
	private int loginState = 0;
	
    public override bool Update()
    {
		if(myTimerActive)
		{
			// Counts down by frame time. At 60 fps each frame subtracts about 0.0167, so the popup
			// appears after roughly 1800 frames without a reset.
			myTimeoutTimer -= Time.deltaTime;
			if(myTimeoutTimer <= 0)
			{
				// On expiry the timer stops and is rearmed and the popup is shown, but
				// myReturnFlag is left unchanged, so the state keeps waiting for a callback.
				myTimerActive = false;
				myTimeoutTimer = myTimeoutTime;
				
				PopUpStruct theStruct = new PopUpStruct();
				theStruct.myScreen = PopUpScreen.PUS_NO_CONNECTION;
				
				NoConnectionData theData;
				theData.myTarget = NoConnectionTargetEnum.LOGIN;
				theData.myInternetDown = myInternetDown;
				
				SerializableData.PopupMessage thePopUpMessage = SerializableData.PopupMessage.Create<NoConnectionData>( theData );
				theStruct.myMessage = thePopUpMessage;
				Postmaster.GetInstance().SendMessage( PMMessageType.PM_GUI_SHOW_POP_UP, theStruct );
			}
		}
        return myReturnFlag;
    }

    public override void OnEnter()
    {
		Debug.Log("OnEnter:" + myName );
        FacebookOrganizer.GetInstance().StartCoR(new CoR(VerifyInternetConnection));
		myTimeoutTimer = myTimeoutTime;
		myTimerActive = true;
    }
    public override void OnExit()
    {
		Debug.Log("OnExit:" + myName );
		// mySuccessFlag becomes true only through ReauthorizationSucceeded or
		// ReauthorizationFailed, so a login that never stores a profile ends in the popup branch.
		if( mySuccessFlag )
		{
			FB_GetFriendsState theState = new FB_GetFriendsState();	
			RootSingleton.instance.myFacebookStateMachine.AddState( theState, false);
	        Postmaster.GetInstance().SendMessage(PMMessageType.PM_FACEBOOK_LOGGED_IN);

            BratazoHelper.ConnectedToFacebook(Facebook.instance.accessToken);
		}
		else
		{
			PopUpStruct theStruct = new PopUpStruct();
			theStruct.myScreen = PopUpScreen.PUS_NO_CONNECTION;
			
			NoConnectionData theData;
			theData.myTarget = NoConnectionTargetEnum.LOGIN;
			theData.myInternetDown = myInternetDown;
			
			SerializableData.PopupMessage thePopUpMessage = SerializableData.PopupMessage.Create<NoConnectionData>( theData );
			theStruct.myMessage = thePopUpMessage;
			Postmaster.GetInstance().SendMessage( PMMessageType.PM_GUI_SHOW_POP_UP, theStruct );
		}
		
		CustomUtility.Log("login state done");

		Prime31.FacebookManager.sessionOpenedEvent -= LoginSucceededCallback;
		Prime31.FacebookManager.loginFailedEvent -= LoginFailedCallback;
		Prime31.FacebookManager.graphRequestFailedEvent -= GraphRequestFailedCallback;
    }
	
	/// <summary>
	/// Requests the backend base address only to test reachability. Any WWW error ends the state
	/// with mySuccessFlag still false, so OnExit shows the no-connection popup.
	/// </summary>
	private System.Collections.IEnumerator VerifyInternetConnection()
	{
		WWW request = new WWW(InitHandler.backendAdress);

		yield return request;
		if (!string.IsNullOrEmpty(request.error))
		{			
			HandleWWWError(request.error);
			CustomUtility.Log("no connection");
			CustomUtility.Log("error:  " + request.error);
			myReturnFlag = true;
			yield break;
		}
		
        // Cleared before the login dialog may open; the success, failure and reauthorization
        // handlers set it back to true.
        FacebookStateMachine.myCheckOnApplicationPause = false;
		
		if(!FacebookCombo.isSessionValid())
		{
			Debug.Log("Trying to login with user_friends permission");
			string[] permissions = new string[] { "user_friends" };
			// The result arrives later through sessionOpenedEvent or loginFailedEvent.
			FacebookCombo.loginWithReadPermissions(permissions);
		}
		else
			LoginSucceededCallback();
	}

	
	#region facebook stuff
	/// <summary>
	/// Stores the reauthorize pref, posts a pending share if one was requested, then ends the state
	/// as a success with the timer stopped.
	/// </summary>
	private void ReauthorizationSucceeded()
	{
		NordeRen.UserPrefs.SetBool("FacebookReauthorize", true);
		NordeRen.UserPrefs.Save();
		CustomUtility.Log("Facebook: ReauthorizationSucceeded");

		if(FacebookOrganizer.GetInstance().IsShowShareAfterFBLogin())
		{
			FacebookOrganizer.GetInstance().PostShareToFacebook();			
		}
		
		FacebookStateMachine.myCheckOnApplicationPause = true;
		mySuccessFlag = true;
		myReturnFlag = true;
		myTimerActive = false;
	}
	
	private void ReauthorizationFailed(P31Error aError)
	{
		CustomUtility.Log("Facebook: ReauthorizationFailed Error: " + aError.ToString());

		if(FacebookOrganizer.GetInstance().IsShowShareAfterFBLogin())
		{
			FacebookOrganizer.GetInstance().PostShareToFacebook();			
		}
		
		FacebookStateMachine.myCheckOnApplicationPause = true;
		mySuccessFlag = true;
		myReturnFlag = true;
		myTimerActive = false;
		
	}

	private void LoginSucceededCallback()
	{
		CustomUtility.Log("Facebook: LoginSucceededCallback");
		// If this callback runs more than once, only the first call sends the profile request;
		// later calls just reset the timeout and bump the count.
		if(loginState == 0)
		{
			loginState = 1;
			if(InitHandler.profilePicWidth == null)
				Debug.Log("profile pic");
			if(Facebook.instance.accessToken == null)
				Debug.Log("accessToken");
			Facebook.instance.graphRequest("me?fields=id,name,picture.width(" + InitHandler.profilePicWidth + ")&access_token=" + Facebook.instance.accessToken, new System.Action<string,object>( GetMeCallback ));
		}
		CustomUtility.Log("LoginSucceededCallback count: " + myLoginCallbackCount + " loginstate: " + loginState);
		myTimeoutTimer = myTimeoutTime;
		myLoginCallbackCount ++;
	}

	
	private System.Collections.IEnumerator GetMe()
	{
		WWW request = new WWW("https://graph.facebook.com/me?fields=id,name,picture.width(" + InitHandler.profilePicWidth +")&access_token=" + Facebook.instance.accessToken);
		yield return request;
		if (!string.IsNullOrEmpty(request.error))
		{
			CustomUtility.Log("failed to get user: loginstate");
			yield break;
		}

		Dictionary<string, object> dictionary = PelvoViaNewExtensions.dictionaryFromJson(request.text);
		GetMeCallback("editor", dictionary);
	}
	private void GetPermissionsCallback( string data, List<string> someData )
	{
		Debug.Log("GetPermissionsCallback:" + data);
		if( someData != null )
		{
			for(int i = 0; i < someData.Count; i++)
			{
				Debug.Log("Permission" + (i+1) + "-" +someData[i]);
			}
		}
    }

	/// <summary>
	/// Only logs; it changes no flags, so the state keeps waiting.
	/// </summary>
	private void GraphRequestFailedCallback(P31Error aError)
	{
		CustomUtility.Log("graphRequestFailedEvent Error: " + aError.ToString());
	}
	
	/// <summary>
	/// Ends the state as a failure and cancels any share queued for after login, so OnExit shows
	/// the popup.
	/// </summary>
	private void LoginFailedCallback(P31Error anError)
	{
		FacebookStateMachine.myCheckOnApplicationPause = true;
		mySuccessFlag = false;
		myReturnFlag = true;
		FacebookOrganizer.GetInstance().CancelShowShareAfterFBLogin();
		CustomUtility.Log("FAIL LOGIN...." + anError.ToString());

    }
	
	private void GetMeCallback( string aString, object anObject)
	{
		// A null result ends the state as failed and stops the timer, so Update does not show a
		// second popup before OnExit shows its own.
		if(anObject == null )
		{
			Debug.Log("GetMeCallback Fail :");
            if (aString != null) Debug.Log("aString: " + aString);
            if (anObject != null) Debug.Log("anObject: " + anObject.ToString());
			mySuccessFlag = false;
			myReturnFlag = true;
			myTimerActive = false;
			return;
		}
		else
		{
			Debug.Log("GetMeCallback " + aString + anObject.ToString() );
			FacebookOrganizer.GetInstance().SetUser(anObject);
			myTimeoutTimer = myTimeoutTime;
			// Stores the profile, then reuses ReauthorizationSucceeded to set the flags that make
			// OnExit continue to the friends fetch.
			ReauthorizationSucceeded();
		}
	}
	
	private System.Collections.IEnumerator GetMeEditor()
	{
		WWW request = new WWW("https://graph.facebook.com/me?fields=id,name,picture.width(" + InitHandler.profilePicWidth +")&access_token=" + FacebookOrganizer.GetInstance().myEditorAccessToken);
		yield return request;
		if (!string.IsNullOrEmpty(request.error))
		{
			CustomUtility.Log("failed to get user: loginstate");
			yield break;
		}
		
		Dictionary<string, object> dictionary = PelvoViaNewExtensions.dictionaryFromJson(request.text);
		GetMeCallback("editor", dictionary);
	}
		
	#endregion
}
