/*
 * Synchronizes the local save with the backend as a state-machine step. OnEnter starts
 * ConnectToServer, which posts the user ID, the full UserPrefs JSON and a JSON blob of stats and
 * device data to the Syncronize endpoint. RequestCheck then scans the text reply for markers to
 * store IDs, apply server prefs, load or confirm the save, and record bans or device switches.
 * Update returns myReturnFlag to signal completion, and OnExit reports by mySuccessFlag, raises
 * stateCompleteEvent with it and always posts PM_SERVER_SYNC. Callers may call SwitchDevice and
 * set myShowConnectionErrorPopup and myNoConnectionTarget before the state runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class FB_ServerSyncState : FacebookState
{
    private bool mySuccessFlag = false;
	public bool myEditorFBFlag = false;
	
	/// <summary>
	/// Sent as switchDevice in the payload: 0 by default, or 1 if SwitchDevice was called before
	/// ConnectToServer builds the form.
	/// </summary>
	private int mySwitchDevice = 0;
	
	/// <summary>
	/// Read only by OnExit's failure branch; when false, a failed sync posts the fail messages
	/// without the no-connection popup.
	/// </summary>
	public bool myShowConnectionErrorPopup = false;
	public NoConnectionTargetEnum myNoConnectionTarget = NoConnectionTargetEnum.SERVERSYNC;
	
	/// <summary>
	/// TimeoutTryAgain stops this task and replaces it with a fresh ConnectToServer run.
	/// </summary>
	private Task myTask;
	private bool myTimeOutActive = false;
	private float myTimeOutTimer = 0f;
	private int myTryCount = 0;
	/// <summary>
	/// Timeout in seconds for the first try; tries 2 and 3 read TIMEOUT_TRY_2 and TIMEOUT_TRY_3
	/// from server prefs, defaulting to 0.
	/// </summary>
	private float myTimeOutTime = 5f;
	
	//subscribe to the state completing
	#region events
	
	public event System.Action< bool > stateCompleteEvent;
	
	#endregion
	
	public void SwitchDevice()
	{
		mySwitchDevice = 1;
	}
	
    public FB_ServerSyncState()
        : base()
    {
        myName = "FB_ServerSyncState";

    }

    public override bool Update()
    {
        return myReturnFlag;
    }
	
	private void StartTimeOutTimer()
	{
		myTimeOutActive = true;
		myTimeOutTimer = 0f;
	}
	private void StopTimeOutTimer()
	{
		myTimeOutActive = false;
		myTimeOutTimer = 0f;
	}	
	/// <summary>
	/// Each call advances myTryCount: 0 starts try 2, 1 starts try 3, and any later value stops the
	/// task and ends the state as failed. For example, three timeouts in a row give try 2, try 3,
	/// then failure. The old task is stopped before the new one starts, so two requests do not run
	/// at the same time.
	/// </summary>
	private void TimeoutTryAgain()
	{
		if(myTryCount == 0)
		{
			CustomUtility.Log("FB_ServerSyncState: TimeoutTryAgain - New try 2");
			myTask.Stop();
			myTimeOutTime = NordeRen.ServerPrefs.GetFloat("TIMEOUT_TRY_2" , 0f);	
			StartTimeOutTimer();
			myTask = new Task( ConnectToServer(), true );
		}
		else if(myTryCount == 1)
		{
			CustomUtility.Log("FB_ServerSyncState: TimeoutTryAgain - New try 3");
			myTask.Stop();
			myTimeOutTime = NordeRen.ServerPrefs.GetFloat("TIMEOUT_TRY_3" , 0f);	
			StartTimeOutTimer();
			myTask = new Task( ConnectToServer(), true );
		}
		else
		{
			CustomUtility.Log("FB_ServerSyncState: TimeoutTryAgain - Fail");
			myTask.Stop();
			StopTimeOutTimer();
			myReturnFlag = true;
			mySuccessFlag = false;
		}
		
		myTryCount ++;
	}
	
    public override void OnEnter()
    {
        Debug.Log("OnEnter:" + myName);
		
        FacebookOrganizer.GetInstance().StartCoR(new CoR(ConnectToServer));
    }
    public override void OnExit()
    {
        Debug.Log("OnExit:" + myName);
		if( mySuccessFlag )
		{			
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_GC_LOGGING_IN_POPUP, LoggingInState.SUCCESS);
			CustomUtility.Log("serverSync success");

			Postmaster.GetInstance().SendMessage (PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_NO_CONNECTION );
		}
		else
		{
			// On failure, the GC logging-in FAIL message and PM_SERVERSYNCFAIL are always posted;
			// the popup is added only when requested.
			if( myShowConnectionErrorPopup )
			{
				CustomUtility.Log("ServerSync fail");
				PopUpStruct theStruct = new PopUpStruct();
				theStruct.myScreen = PopUpScreen.PUS_NO_CONNECTION;
				
				NoConnectionData theData;
				
                theData = new NoConnectionData();
				theData.myTarget = myNoConnectionTarget;
				theData.myInternetDown = myInternetDown;
				SerializableData.PopupMessage thePopUpMessage = SerializableData.PopupMessage.Create<NoConnectionData>( theData );
				theStruct.myMessage = thePopUpMessage;
				Postmaster.GetInstance().SendMessage( PMMessageType.PM_GUI_SHOW_POP_UP, theStruct );
			}
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_GC_LOGGING_IN_POPUP, LoggingInState.FAIL);
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_SERVERSYNCFAIL);
		}		

		// The null check covers the case where nothing has subscribed to the event.
		if (stateCompleteEvent != null)
		{			
			stateCompleteEvent.Invoke(mySuccessFlag);
		}
		
		Postmaster.GetInstance().SendMessage (PMMessageType.PM_SERVER_SYNC );
		
    }
    #region backend communication 
	
	private System.Collections.IEnumerator ConnectToServer()
	{
		User theUser = RootSingleton.instance.CurrentPlayer.myUser;
		string theDeviceID = SystemInfo.deviceUniqueIdentifier;
		string theJson = NordeRen.UserPrefs.GetJson();
		// Hash of the user ID, the current prefs JSON and a fixed suffix. After a register or save
		// it is rebuilt the same way from the uploaded JSON, and after a load from the loaded
		// prefs, so LatestHash tracks the save last confirmed by the server.
		string theServerHash = CustomUtility.Md5Sum(theUser.myUserID + theJson + "HASH_SALT_PLACEHOLDER");
		
		CustomUtility.Log("serverHash :" + theServerHash);
			
        // Without a stored LatestHash, the current hash is sent, so on a first run latestHash
        // equals the fresh hash.
        string theLatestHash = PlayerPrefs.GetString("LatestHash", theServerHash );
		
		string theDeviceToken = PlayerPrefs.GetString("DeviceToken", "notoken" );
		
		string requestHash = "notimplemented";

		
		WWWForm form = new WWWForm();
		form.AddField("FBID", theUser.myUserID );
		form.AddField("JSON", theJson );

        // Capacity 8 is only an initial size; the dictionary grows to hold all 15 entries.
        Dictionary<string, object> dic = new Dictionary<string, object>(8);
		
		dic["DEVICEID"] = theDeviceID;		
		dic["DEVICETOKEN"] = theDeviceToken;
		dic["USERLEVEL"] = RootSingleton.instance.CurrentPlayer.GetRank();
		dic["USERAVG"] = RootSingleton.instance.CurrentPlayer.myAverage.GetAverage();
		dic["USERHIGHSCORE"] = RootSingleton.instance.CurrentPlayer.myAverage.GetHighScore();
		dic["USERWINNINGS"] = NordeRen.UserPrefs.GetInt("TotalWinnings", 0 );
		dic["LATESTWINNINGS"] = NordeRen.UserPrefs.GetInt("LatestWinnings", 0 );
        dic["LATESTSCORE"] = RootSingleton.instance.CurrentPlayer.myAverage.GetLatestScore();
		dic["latestHash"] = theLatestHash;
		dic["switchDevice"] = mySwitchDevice;
		dic["requestHash"] = requestHash;
		// Converts the bool to 0 or 1 for the JSON.
		dic["hasPlayed"] = System.Convert.ToInt32(RootSingleton.instance.CurrentPlayer.myAverage.HasPlayed());
		dic["storeID"] = (int)InitHandler.storeID;
		dic["gameVersion"] = CurrentBundleVersion.version;
		// RequestCheck stores this key per store ID from a prefs reply; until then GetInt returns
		// 0.
		dic["versionCode"] = PlayerPrefs.GetInt("VersionCode:"+InitHandler.storeID);
		
		string theUserData = PelvoViaNewExtensions.toJson(dic);
		form.AddField("userData", theUserData );

		string theURL = InitHandler.backendAdress + "Syncronize"+".php?dummy=9";
			
		// The using block disposes the WWW when the coroutine leaves it, including on yield break.
		using (WWW myRequest = new WWW(theURL, form))
		{
			yield return myRequest;

			// On a transport error, if an update is available the coroutine sends the top-bar
			// update event and ends without setting myReturnFlag; otherwise the state ends as
			// failed.
			if (!string.IsNullOrEmpty(myRequest.error))
			{
				if (CustomUtility.CheckIfThereIsAUpdate())
				{
					RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_TOPBAR).SendEvent("GlobalUpdateAvailable");
					yield break;
				}
				else
				{
					HandleWWWError( myRequest.error );
					CustomUtility.Log("error:  " + myRequest.error);
					myReturnFlag = true;	
					mySuccessFlag = false;
					yield break;
				}
            }
			else
			{
				CustomUtility.Log(myRequest.text);
				// theJson is exactly the JSON that was uploaded, so hashes built from it in
				// RequestCheck describe the uploaded data.
				RequestCheck( myRequest, ref theJson );
			}		
		}
	}
	
	private void RequestCheck( WWW aRequest, ref string aJson)
	{
		User theUser = RootSingleton.instance.CurrentPlayer.myUser;

		if( aRequest.text.Contains( "<IpAdress>" ))
		{
			// With RemoveEmptyEntries, "a<IpAdress>X<IpAdress>b" splits to a, X, b and index 1 is
			// X. If the reply begins with the marker, the empty leading piece is dropped and index
			// 1 moves to the following piece.
			string[] theSplit = aRequest.text.Split( new string[] {"<IpAdress>"}, System.StringSplitOptions.RemoveEmptyEntries );
			PlayerPrefs.SetString("IpAdress", theSplit[1]);				
		}
		if( aRequest.text.Contains( "GETTING_SERVER_PREFS_INFO" ) )
		{
			// Expected layout: text, <JSON>, version JSON, <JSON>, prefs JSON. Index 1 is the
			// version info and index 2 the server-prefs list.
			string[] theSplit = aRequest.text.Split( new string[] { "<JSON>" }, System.StringSplitOptions.RemoveEmptyEntries );
			Dictionary<string, object> versionInfo = PelvoViaNewExtensions.dictionaryFromJson(theSplit[1]);

			PlayerPrefs.SetString("StoreVersion", (string)versionInfo["storeVersion"]);
			// JSON numbers are parsed as double, so they are cast through double before int.
			int needsUpdate = (int)(double)(versionInfo["needsUpdate"]);

			// A nonzero needsUpdate sends the update event and returns before the save branches
			// and before myReturnFlag is set at the end, leaving the state unfinished.
			if( needsUpdate == 0 )
			{
				PlayerPrefs.SetInt("VersionCode:"+InitHandler.storeID, (int)((double)versionInfo["versionCode"]));
				SaveServerPrefs( theSplit[2] );
				myReturnFlag = true;
				
				Postmaster.GetInstance().SendMessage( PMMessageType.PM_SERVER_PREFS_UPDATED );
				PlayerPrefs.Save();
			}
			else
			{
				RootSingleton.instance.GetPlayMakerFsm( GUI_FlowFsm.FSM_TOPBAR ).SendEvent("GlobalUpdateAvailable");
				PlayerPrefs.Save();
				return;
			}
		}
		
		if( aRequest.text.Contains("REGISTERED_NEW_USER:" ))
		{
			// Registration reply: the uploaded JSON's hash becomes LatestHash.
			string theServerHash = CustomUtility.Md5Sum(theUser.myUserID + aJson + "HASH_SALT_PLACEHOLDER");
			// Without RemoveEmptyEntries a leading empty piece is kept, so index 1 is always the
			// text between the first and second <DatabaseID> markers.
			string[] theSplit = aRequest.text.Split( new string[] {"<DatabaseID>"}, System.StringSplitOptions.None );
			PlayerPrefs.SetString("DatabaseID", theSplit[1]);
			
			CustomUtility.Log(theServerHash);
			PlayerPrefs.SetString("LatestHash", theServerHash );
			
			
			NordeRen.UserPrefs.Save();

			if( aRequest.text.Contains("FACEBOOK_ACCOUNT_CREATED" ) )
			{
				MixPanelHelper.LogNewUser();
			}
			else
			{
				// Non-Facebook accounts are named Guest plus the new database ID.
				theUser.UserName = "Guest" + theSplit[1];
			}
			
			theUser.Save();
			
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOAD_USERPREFS);
		}
		
		else if( aRequest.text.Contains("LOAD_SUCCESS:" ) )
		{
			// Index 2 is everything after the second <DatabaseID> marker, and the save JSON is the
			// text after LOAD_SUCCESS: within it.
			string[] theDataID = aRequest.text.Split( new string[] {"<DatabaseID>"}, System.StringSplitOptions.None );
			PlayerPrefs.SetString("DatabaseID", theDataID[1]);
			string[] theData = theDataID[2].Split( new string[] {"LOAD_SUCCESS:"}, System.StringSplitOptions.None );		
			string theDatajson = theData[1];
			CustomUtility.Log( theDatajson );
			
			NordeRen.UserPrefs.LoadServerData(theDatajson);
			// The hash is taken after LoadServerData, from the prefs as now stored, not from the
			// uploaded JSON.
			string theServerHash = CustomUtility.Md5Sum(theUser.myUserID + NordeRen.UserPrefs.GetJson() + "HASH_SALT_PLACEHOLDER");

			PlayerPrefs.SetString("LatestHash", theServerHash );
			PlayerPrefs.Save();
		}

		else if( aRequest.text.Contains("SAVED_SUCCESS:") )
		{			
			// The server kept the upload, so its hash becomes LatestHash and the next sync reports
			// this save as current.
			string theServerHash = CustomUtility.Md5Sum(theUser.myUserID + aJson + "HASH_SALT_PLACEHOLDER");
			CustomUtility.Log(theServerHash);
			PlayerPrefs.SetString("LatestHash", theServerHash );
			
			NordeRen.UserPrefs.Save();
			PlayerPrefs.Save();
		}
		else if( aRequest.text.Contains("SESSION_ALREADY_ACTIVE" ) )
		{
			// Another session holds the account: only the account-in-use popup is shown, no prefs
			// change, and the final flags still count this as success.
			PopUpStruct theStruct = new PopUpStruct();
			theStruct.myScreen = PopUpScreen.PUS_ACCOUNT_IN_USE;
			Postmaster.GetInstance().SendMessage( PMMessageType.PM_GUI_SHOW_POP_UP, theStruct );
		}
		
		if( aRequest.text.Contains("<Banned>"))
		{
			
			// The piece at index 1 after splitting on <Banned> replaces the local Banned pref
			// before PM_BANNED is posted.
			string[] theSplit = aRequest.text.Split(new string[] { "<Banned>" }, System.StringSplitOptions.RemoveEmptyEntries);
			
			string theBannedAppeal = NordeRen.UserPrefs.GetString("Banned", "false");
			string theBannedServer = theSplit[1];

			NordeRen.UserPrefs.SetString("Banned", theBannedServer);
			NordeRen.UserPrefs.Save();
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_BANNED);
		}
		if( aRequest.text.Contains("SWITCHED_DEVICE" ) )
		{
			MixPanelHelper.LogSwitchedDevice();
		}

		//Reset state once the server has taken or sent the save; an account in use elsewhere keeps
		//the player for the account-in-use popup's switch, any other reply is a failure
		bool theSynced = aRequest.text.Contains("REGISTERED_NEW_USER:") || aRequest.text.Contains("LOAD_SUCCESS:") || aRequest.text.Contains("SAVED_SUCCESS:");
		if( theSynced )
		{
			// Only a confirmed sync clears LatestWinnings, so winnings sent as LATESTWINNINGS are
			// sent again on the next sync if this one did not go through.
			NordeRen.UserPrefs.SetInt("LatestWinnings", 0);
			NordeRen.UserPrefs.Save();
		}
		PlayerPrefs.Save();
		myReturnFlag = true;
		mySuccessFlag = theSynced || aRequest.text.Contains("SESSION_ALREADY_ACTIVE");
	}
	
	/// <summary>
	/// Expects a JSON list of groups, each holding a "list" of prefs with Key and PopupIndex.
	/// PopupIndex 0 reads Int, 1 reads String, and any other value reads Float. For example, Key A
	/// with PopupIndex 2 and Float 1.5 sets float A to 1.5.
	/// </summary>
	private void SaveServerPrefs( string aJson )
	{
		List<object> thePrefGroups = PelvoViaNewExtensions.listFromJson(aJson);
		for(int i = 0; i < thePrefGroups.Count; i++)
		{	
			Dictionary<string, object> theGroup = (Dictionary<string, object>)thePrefGroups[i];
			List<object> thePrefList = (List<object>)theGroup["list"];
			for(int j = 0; j < thePrefList.Count; j++)
			{
				Dictionary<string, object> thePref = (Dictionary<string, object>)thePrefList[j];
				string theKey = (string)thePref["Key"];
				int theType = (int)(double)(thePref["PopupIndex"]);
				if( theType == 0 )
				{
					NordeRen.ServerPrefs.SetInt(theKey, ((int)((double)(thePref["Int"]))) );
				}
				else if( theType == 1 )
				{
					NordeRen.ServerPrefs.SetString(theKey, (string)thePref["String"] );
				}
				else
				{
					NordeRen.ServerPrefs.SetFloat(theKey, ((float)((double)(thePref["Float"]))) );
				}
			}
		}
		// Saved once, after every group has been written.
		NordeRen.ServerPrefs.Save();
	}
	#endregion
}
