using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Prime31;
using SeldeVik;

public class FB_InitState : FacebookState
{
	public FB_InitState()
	        : base()
    {
        myName = "FB_InitState";

		Prime31.FacebookManager.sessionOpenedEvent += LoginSucceededCallback;
		Prime31.FacebookManager.loginFailedEvent += LoginFailedCallback;
		Prime31.FacebookManager.graphRequestFailedEvent += LoginFailedCallback;
    }
	
	private bool myHasConnection = false;

    public override bool Update()
    {
        return myReturnFlag;
    }

    public override void OnEnter()
    {
        Debug.Log("OnEnter:" + myName);
        FacebookOrganizer.GetInstance().StartCoR(new CoR(VerifyInternetConnection));
    }
    public override void OnExit()
    {
        Debug.Log("OnExit:" + myName);
		if(!myHasConnection)
		{
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_INITSTATEFAIL);
			PopUpStruct theStruct = new PopUpStruct();
			theStruct.myScreen = PopUpScreen.PUS_NO_CONNECTION;
			
			NoConnectionData theData;
			theData = new NoConnectionData();
			theData.myTarget = NoConnectionTargetEnum.LOGIN;
			theData.myInternetDown = myInternetDown;
			
			SerializableData.PopupMessage thePopUpMessage = SerializableData.PopupMessage.Create<NoConnectionData>( theData );
			theStruct.myMessage = thePopUpMessage;
			Postmaster.GetInstance().SendMessage( PMMessageType.PM_GUI_SHOW_POP_UP, theStruct );
		}
		else
		{
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_NO_CONNECTION );
			FacebookStateMachine.myCheckOnApplicationPause = true;
			bool isReauthorized = NordeRen.UserPrefs.GetBool("FacebookReauthorize", false);

			if(!FacebookCombo.isSessionValid())
			{
				FB_ServerSyncState theState = new FB_ServerSyncState();
				RootSingleton.instance.myFacebookStateMachine.AddState( theState, false);
			}
		}

		Prime31.FacebookManager.sessionOpenedEvent -= LoginSucceededCallback;
		Prime31.FacebookManager.loginFailedEvent -= LoginFailedCallback;
		Prime31.FacebookManager.graphRequestFailedEvent -= LoginFailedCallback;
		CustomUtility.Log("init state done");
    }	
	
	private System.Collections.IEnumerator VerifyInternetConnection()
	{
		FacebookCombo.init();
		if( !RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID || !FacebookCombo.isSessionValid() )
			LoginFailedCallback(null);
		else
			LoginSucceededCallback();

		myHasConnection = true;
		yield break;		
	}
	
	#region facebook stuff
	private void LoginSucceededCallback()
	{
		#if UNITY_IPHONE
		if(Prime31.SPlugin.isGameCenterAuthenticated())
		{
			RootSingleton.instance.CurrentPlayer.myUser.myUserID = Prime31.SPlugin.plugin.playerID();
			RootSingleton.instance.CurrentPlayer.myUser.UserName = SPlugin.plugin.playerAlias();
			NordeRen.UserPrefs.Save();
		}
		#endif
		
		CustomUtility.Log("FACEBOOK TOKEN: " + (string.IsNullOrEmpty(Facebook.instance.accessToken) ? "missing" : "received"));
		Facebook.instance.graphRequest("me?fields=id,name,picture.width(" + InitHandler.profilePicWidth + ")&access_token=" + Facebook.instance.accessToken, new System.Action<string,object>( GetMeCallback ));
						
		FB_GetFriendsState theState = new FB_GetFriendsState();		
		RootSingleton.instance.myFacebookStateMachine.AddState( theState, false);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_FACEBOOK_LOGGED_IN);

        BratazoHelper.ConnectedToFacebook(Facebook.instance.accessToken);
	}

	private void GetPermissionsCallback( string data, List<string> someData )
	{
		Debug.Log("GetPermissionsCallback:" + data);
		for( int i = 0; i < someData.Count; i++)
		{
			Debug.Log("Permission" + (i+1) + "-" +someData[i]);
		}
    }

	private void LoginFailedCallback(P31Error anError)
	{
		myReturnFlag = true;

        User theUser = RootSingleton.instance.CurrentPlayer.myUser;
		if(theUser.myIsFacebookID)
		{
			RootSingleton.instance.CurrentPlayer.myUser.Reset(false);			
		}
		else
		{
			if(!theUser.myIsGameCenter)
			{
				theUser.myUserID = SystemInfo.deviceUniqueIdentifier;			
				string theDatabaseID = PlayerPrefs.GetString("DatabaseID");
				if (theUser.UserName == string.Empty)
					theUser.UserName = "Guest" + theDatabaseID;			
			}
			CustomUtility.Log("userID: " + theUser.myUserID + "  userName:  " + theUser.UserName);
		}
		theUser.myIsFacebookID = false;		
		theUser.Save();
	}
	
	private void GetMeCallback( string aString, object anObject)
	{
		if(anObject != null)
		{
			FacebookOrganizer.GetInstance().SetUser(anObject);
		}
		else
		{
			myHasConnection = false;
		}
		myReturnFlag = true;
	}
	
	private System.Collections.IEnumerator GetMeEditor()
	{
		WWW request = new WWW("https://graph.facebook.com/me?fields=id,name,picture.width(" + InitHandler.profilePicWidth +")&access_token=" + FacebookOrganizer.GetInstance().myEditorAccessToken);
		yield return request;
		if (!string.IsNullOrEmpty(request.error))
		{
			yield break;
		}
		
		Dictionary<string, object> dictionary = PelvoViaNewExtensions.dictionaryFromJson(request.text);
		GetMeCallback("editor", dictionary);
	}
		
	#endregion
}
