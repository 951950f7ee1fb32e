/*
 * Holds the signed-in player's Facebook friends and a cache of other players' data. It loads
 * profile pictures into unlit materials and drives sharing, invites and the player-of-the-week
 * check. FacebookOrganizer is a scene singleton assigned in Awake. FacebookPicture objects ask it
 * to run their download coroutines and get the result through a callback that sets their loading
 * and ready flags. FacebookPictureManager caches those pictures per user ID in a full-size map and
 * a low-resolution map, and starts a load the first time an ID is requested. Lookups by friend ID
 * only see users added by SetFriends, AddFakeFriend or the test users.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using SeldeVik;

public class FacebookOrganizer : MonoBehaviour
{
	/// <summary>
	/// Set by Awake, so GetInstance returns null (and logs) until this component has woken; a later
	/// instance's Awake replaces it.
	/// </summary>
	private static FacebookOrganizer myInstance = null;
    /// <summary>
    /// The share methods pick between these two content links: the second only when BratazoEngine
    /// is ready and its mode is "visible", the first otherwise.
    /// </summary>
    private string contentURL = "http://www.gamestudio.example/projects/slam-dunk-basketball-2/";
    private string bratazoURL = "https://user4.bratazo.com/slam-dunk-basketball-2";

	public string myEditorAccessToken;
	/// <summary>
	/// Friend maps keyed by user ID; installed friends are a subset of myFriends, and the two lists
	/// hold the same User objects sorted by name.
	/// </summary>
	private Dictionary<string, User> myFriends;
	private Dictionary<string, User> myInstalledFriends;
	private List<User> myInstalledFriendsList;
	private List<User> myFriendsList;
	public FacebookPictureManager myPictureManager;
	/// <summary>
	/// Share parameters stored by PreShareToFacebook and read back by PostShareToFacebook once the
	/// player is logged in.
	/// </summary>
	private FB_Share_Data myPreShare;
	private bool myShowShareAfterFBLogin;
    /// <summary>
    /// Other players' data keyed by each dictionary's "PlayerID" entry, filled by LoadUserData and
    /// read by GetUserData.
    /// </summary>
    public Dictionary<string, Dictionary<string, object>> myLoadedUserData;

    public bool IsShowShareAfterFBLogin() { return myShowShareAfterFBLogin; }
    public void CancelShowShareAfterFBLogin() { myShowShareAfterFBLogin = false;  }

    /// <summary>
    /// Read from the Prime31 Facebook instance on each access, not stored here.
    /// </summary>
    public string myAccessToken { get { return Facebook.instance.accessToken; } }

	public static FacebookOrganizer GetInstance()
	{
		if (myInstance == null)
		{
			CustomUtility.Log("FacebookOrganizer is null");
		}
		
		return myInstance;
	}

	private void Awake()
	{
		myInstance = this;
		myFriends = new Dictionary<string, User>();
        myInstalledFriends = new Dictionary<string, User>();
        myInstalledFriendsList = new List<User>();
        myFriendsList = new List<User>();
        myLoadedUserData = new Dictionary<string, Dictionary<string, object>>();
	}

	private void OnEnable()
	{

	}

    /// <summary>
    /// The current player's data always comes from local prefs, never from the cache; any other ID
    /// returns its cached dictionary, or null if it was not loaded.
    /// </summary>
    public Dictionary<string, object> GetUserData(string anID)
    {
        if (RootSingleton.instance.CurrentPlayer.myUser.myUserID.Equals(anID))
        {
            return NordeRen.UserPrefs.GetUserData();
        }
    
        if (myLoadedUserData.ContainsKey(anID))
        {
            return myLoadedUserData[anID];
        }
    
        return null;
    }

    /// <summary>
    /// Replaces the whole cache with this single entry; the earlier clear means only this one
    /// player remains afterwards.
    /// </summary>
    public void LoadUserData(Dictionary<string, object> someUserData)
    {
        myLoadedUserData.Clear();

        string id = someUserData["PlayerID"] as string;
        if (myLoadedUserData.ContainsKey(id))
        {
            myLoadedUserData[id] = someUserData;
        }
        else
        {
            myLoadedUserData.Add(id, someUserData);
        }
    }

    /// <summary>
    /// Replaces the cache with the given list; a repeated PlayerID makes Add throw, leaving the
    /// cache holding only the entries before it.
    /// </summary>
    public void LoadUserData(List<Dictionary<string, object>> aUserDataList)
    {
        myLoadedUserData.Clear();

        for (int i = 0; i < aUserDataList.Count; ++i)
        {
            string id = aUserDataList[i]["PlayerID"] as string;
            myLoadedUserData.Add(id, aUserDataList[i]);
        }
    }

    /// <summary>
    /// Lets code without its own MonoBehaviour run a coroutine on this component; the CoR delegate
    /// is called to produce the enumerator.
    /// </summary>
    public void StartCoR(CoR aCoroutine)
    {
        StartCoroutine(aCoroutine());
    }



    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown ID, unlike GetInstalledUser, which
    /// returns null.
    /// </summary>
    public User GetUser(string aUserID)
    {
        return myFriends[aUserID];
    }

    /// <summary>
    /// These getters return the live collections, so callers see later rebuilds and clears made by
    /// SetFriends and Logout.
    /// </summary>
    public Dictionary<string, User> GetFriends()
    {
        return myFriends;
    }

    public Dictionary<string, User> GetInstalledFriends()
    {
        return myInstalledFriends;
    }

    public User GetInstalledUser(string aUserID)
    {
        CustomUtility.Log("GetInstalledUser ID: " + aUserID);
        if (myInstalledFriends.ContainsKey(aUserID))
        {
            CustomUtility.Log("Found user....returning: " + aUserID);
            return myInstalledFriends[aUserID];
        }
        CustomUtility.Log("Didn't find user: " + aUserID);
        return null;
    }

    /// <summary>
    /// Serializes only the IDs of installed friends, e.g. two friends "1" and "2" give a JSON array
    /// of those two strings.
    /// </summary>
    public string GetInstalledFriendsJSON()
    {
        List<string> elements = new List<string>();

        foreach(KeyValuePair<string, User> kvp in myInstalledFriends)
        {
            elements.Add(kvp.Key);
        }

        return elements.toJson();
    }

    public List<User> GetInstalledFriendsList()
    {
        return myInstalledFriendsList;
    }

    public List<User> GetFriendsList()
    {
        return myFriendsList;
    }

    /// <summary>
    /// Fills myFriends with nine non-Facebook users with IDs "1" to "9"; Add throws if any of those
    /// IDs is already present.
    /// </summary>
    private void SetupTempFriends()
    {
        AddTempUser("TestUser1", "1");
        AddTempUser("TestUser2", "2");
        AddTempUser("TestUser3", "3");
        AddTempUser("TestUser4", "4");
        AddTempUser("TestUser5", "5");
        AddTempUser("TestUser6", "6");
        AddTempUser("TestUser7", "7");
        AddTempUser("TestUser8", "8");
        AddTempUser("TestUser9", "9");
    }

    private void AddTempUser(string aName, string aUserID)
    {
        User user = new User();
        user.UserName = aName;
        user.myIsFacebookID = false;
        user.myUserID = aUserID;
        myFriends.Add(aUserID, user);
    }

	/// <summary>
	/// Fills the current player's User from a profile response: name, id, picture.data.url and
	/// is_silhouette. It marks the user as Facebook and not game-center, starts the picture load in
	/// the manager, then saves; a missing key throws before Save is reached.
	/// </summary>
	public void SetUser(System.Object anObject)
	{
        User user = RootSingleton.instance.CurrentPlayer.myUser;

		Dictionary<string, object> data = anObject as Dictionary<string, object>;

        if (data != null)
        {
            user.UserName = data["name"] as string;
            user.myUserID = data["id"] as string;
            user.myIsFacebookID = true;
            user.myIsGameCenter = false;

            Dictionary<string, object> pictureContainer = data["picture"] as Dictionary<string, object>;
            Dictionary<string, object> pictureData = pictureContainer["data"] as Dictionary<string, object>;
            user.myURL = pictureData["url"] as string;
            // A true silhouette flag marks a default picture; for friends, TryLoadPictureWithID
            // then skips the download.
            user.myUserDefaultPicture = System.Convert.ToBoolean(pictureData["is_silhouette"]);
            myPictureManager.LoadPicture(user.myUserID, user.myURL);
            user.Save();
        }
        else
        {
            CustomUtility.Log("FacebookOrganizer: woot NULL!?!?!");
        }
	}

    /// <summary>
    /// Parses one friend the same way SetFriends does, but adds it only when its ID is new, and
    /// only to myFriends, not to the installed collections or the sorted lists.
    /// </summary>
    public void AddFakeFriend(System.Object anObject)
    {
        User friend = new User();
        Dictionary<string, object> facebookFriend = anObject as Dictionary<string, object>;

        friend.UserName = facebookFriend["name"] as string;
        friend.myUserID = facebookFriend["id"] as string;
        friend.myIsFacebookID = true;

        Dictionary<string, object> pictureContainer = facebookFriend["picture"] as Dictionary<string, object>;
        Dictionary<string, object> pictureData = pictureContainer["data"] as Dictionary<string, object>;
        friend.myURL = pictureData["url"] as string;
        friend.myUserDefaultPicture = System.Convert.ToBoolean(pictureData["is_silhouette"]);

        if (!myFriends.ContainsKey(friend.myUserID))
        {
            myFriends.Add(friend.myUserID, friend);
            Debug.Log("FAKE FRIEND ADDED");
        }
    }

	/// <summary>
	/// Rebuilds all four collections from a friends response; clearing comes first, so a null
	/// response leaves every collection empty.
	/// </summary>
	public void SetFriends(System.Object anObject)
	{
		myFriends.Clear();
		myInstalledFriends.Clear();
        myInstalledFriendsList.Clear();
        myFriendsList.Clear();

        Dictionary<string, object> response = anObject as Dictionary<string, object>;
        if (response == null)
            return;

        List<object> FBFriends = response["data"] as List<object>;

        for (int i = 0; i < FBFriends.Count; ++i)
        {
            Dictionary<string, object> facebookFriend = (Dictionary<string,object>)FBFriends[i];

            User friend = new User();

            friend.UserName = facebookFriend["name"] as string;
            friend.myUserID = facebookFriend["id"] as string;
            friend.myIsFacebookID = true;

            Dictionary<string, object> pictureContainer = facebookFriend["picture"] as Dictionary<string, object>;
            Dictionary<string, object> pictureData = pictureContainer["data"] as Dictionary<string, object>;
            friend.myURL = pictureData["url"] as string;
            friend.myUserDefaultPicture = System.Convert.ToBoolean(pictureData["is_silhouette"]);

            // The presence of the key, not its value, decides membership: a friend with
            // "installed": false still lands in the installed collections, with myFBGameInstalled
            // false.
            if (facebookFriend.ContainsKey("installed"))
            {
                friend.myFBGameInstalled = (bool)facebookFriend["installed"];
                myInstalledFriends.Add(friend.myUserID, friend);
                myInstalledFriendsList.Add(friend);
            }

            myFriendsList.Add(friend);
            // A duplicate ID makes this Add throw after the friend was already appended to
            // myFriendsList, and the sorts below are then skipped.
            myFriends.Add(friend.myUserID, friend);
        }

        // Sorting runs once after the loop; SortUserName uses string.CompareTo, which is
        // culture-sensitive, and a null UserName throws.
        myInstalledFriendsList.Sort(SortUserName);
        myFriendsList.Sort(SortUserName);
	}

    private int SortUserName(User a, User b)
    {
        return a.UserName.CompareTo(b.UserName);
    }

	/// <summary>
	/// For each friend it saves, rerolls the current player's score, then starts a sync coroutine.
	/// StartCoroutine runs that coroutine up to its first yield at once, so each request carries
	/// the score rolled just for it and the prefs JSON read in that iteration.
	/// </summary>
	public void TempAddFriendsToDatabase()
	{
		foreach (KeyValuePair<string, User> kvp in myFriends)
		{
			kvp.Value.Save();
            RootSingleton.instance.CurrentPlayer.myAverage.RandomScore();

            StartCoroutine(TempAddFBFriends(kvp.Value, NordeRen.UserPrefs.GetJson()));
		}
	}



	public void TempDeleteFriendsFromDatabase()
	{
		// Sends a delete request for every friend except the one whose ID matches the literal
		// below.
		foreach (KeyValuePair<string, User> kvp in myFriends)
		{
			if (kvp.Value.myUserID.Equals("100000001"))
			{
				continue;
			}

			StartCoroutine(TempDeleteFBFriends(kvp.Value));
		}
	}

	public bool CheckIfFriend(string anID)
	{
		return myFriends.ContainsKey(anID);
	}

    /// <summary>
    /// Posts the friend's ID to the delete endpoint and logs either the error or the response text.
    /// </summary>
    private IEnumerator TempDeleteFBFriends(User aUser)
    {
        WWWForm form = new WWWForm();
        form.AddField("FBID", aUser.myUserID);

		WWW request = new WWW(InitHandler.backendAdress + "TempDeleteUser.php?dummy=9", form);
		
		yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            CustomUtility.Log("error:  " + request.error);
            yield break;
        }

        CustomUtility.Log("DELETE FB USER: " + request.text);
    }

    
    /// <summary>
    /// Posts the friend's ID, the prefs JSON and a userData JSON built from the current player's
    /// stats. All values are read before the yield, so they are the stats at the moment the
    /// coroutine starts.
    /// </summary>
    private IEnumerator TempAddFBFriends(User aUser, string aJson)
	{
        int level = NordeRen.UserPrefs.GetInt("PlayerRank", 0);

        string serverHash = CustomUtility.Md5Sum(aUser.myUserID + aJson + "YOUR_SERVER_SALT");

        // The hash computed above is used only as the fallback when no "LatestHash" is stored.
        string latestHash = PlayerPrefs.GetString("LatestHash", serverHash);
        string deviceToken = PlayerPrefs.GetString("DeviceToken", "notoken");
        string requestHash = "notimplemented";
        // The int overload of Random.Range excludes its upper bound, so IDs run from "fb0" to
        // "fb89999".
        string deviceID = "fb" + Random.Range(0, 90000).ToString();

        WWWForm form = new WWWForm();
        form.AddField("FBID", aUser.myUserID);
        form.AddField("JSON", aJson);

        Dictionary<string, object> dic = new Dictionary<string, object>(8);
        dic["DEVICEID"] = deviceID;
        dic["DEVICETOKEN"] = deviceToken;
        dic["USERLEVEL"] = level;
        dic["USERAVG"] = RootSingleton.instance.CurrentPlayer.myAverage.GetAverage();
        dic["USERHIGHSCORE"] = RootSingleton.instance.CurrentPlayer.myAverage.GetHighScore();
        dic["USERWINNINGS"] = NordeRen.UserPrefs.GetInt("TotalWinnings", 0);
        dic["LATESTWINNINGS"] = NordeRen.UserPrefs.GetInt("LatestWinnings", 0);
        dic["LATESTSCORE"] = RootSingleton.instance.CurrentPlayer.myAverage.GetLatestScore();
        dic["latestHash"] = latestHash;
        dic["switchDevice"] = 0;
        dic["requestHash"] = requestHash;
        // HasPlayed's bool is sent as 1 or 0.
        dic["hasPlayed"] = System.Convert.ToInt32(RootSingleton.instance.CurrentPlayer.myAverage.HasPlayed());
        dic["storeID"] = (int)InitHandler.storeID;
        dic["gameVersion"] = CurrentBundleVersion.version;
        dic["versionCode"] = PlayerPrefs.GetInt("VersionCode:" + InitHandler.storeID.ToString());

        form.AddField("userData", dic.toJson());
        WWW request = new WWW(InitHandler.backendAdress + "Syncronize.php?dummy=9", form);

        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            CustomUtility.Log("error:  " + request.error);
            yield break;
        }
    }

	/// <summary>
	/// Delegates to the manager's one-argument GetPicture, which creates an entry and starts its
	/// load for an unknown ID.
	/// </summary>
	public FacebookPicture GetPicture(string anID)
	{
		return myPictureManager.GetPicture(anID);
	}

    /// <summary>
    /// Runs the download as a coroutine on this component; the callback gets a material and true,
    /// or null and false.
    /// </summary>
    public void TryLoadPicture(string anURL, FacebookPictureCallback aCallback)
    {
        StartCoroutine(LoadPicture(anURL, aCallback));
    }

    /// <summary>
    /// The same download wrapped in a Task instead of StartCoroutine, so the caller holds a handle
    /// to it.
    /// </summary>
    public Task TryLoadPictureWithTask(string anURL, FacebookPictureCallback aCallback)
    {
        return new Task(LoadPicture(anURL, aCallback), true);
    }

	/// <summary>
	/// Downloads only for a known friend without a default picture; in every other case the
	/// callback runs synchronously with (null, false) before this method returns.
	/// </summary>
	public void TryLoadPictureWithID(string anID, FacebookPictureCallback aCallback)
	{
		if (myFriends.ContainsKey(anID))
		{
			if (myFriends[anID].myUserDefaultPicture)
			{
				aCallback.Invoke(null, false);
			}
			else
			{
				StartCoroutine(LoadPictureWithID(anID, aCallback));
			}
		}
		else
		{
			aCallback.Invoke(null, false);
		}
	}

    /// <summary>
    /// Logs out through Prime31 and empties the friend collections; loaded user data and cached
    /// pictures stay, and aClearName is passed on to the user's Reset.
    /// </summary>
    public void Logout(bool aClearName = false)
    {
        FacebookCombo.logout();
        myFriends.Clear();
        myInstalledFriends.Clear();
        myInstalledFriendsList.Clear();
        myFriendsList.Clear();
        RootSingleton.instance.CurrentPlayer.myUser.Reset(aClearName);
    }



	/// <summary>
	/// Waits on the request and treats an error or a missing texture as failure; on success it
	/// wraps the texture in a new Unlit/Texture material that the callback receiver then holds.
	/// </summary>
	private IEnumerator LoadPicture(string anURL, FacebookPictureCallback aCallback)
	{
		WWW request = new WWW(anURL);
		
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error) || request.texture == null)
		{
			CustomUtility.Log("PICTURE LOAD URL FAILED  :  " + request.error);
			aCallback.Invoke(null, false);
			yield break;
		}
		
		UnityEngine.Shader shader = UnityEngine.Shader.Find("Unlit/Texture");
		
		UnityEngine.Material mat = new UnityEngine.Material(shader);
		
		mat.mainTexture = request.texture;
		mat.name = "ProfilePicture";

        aCallback.Invoke(mat, true);
	}

	private IEnumerator LoadPictureWithID(string anID, FacebookPictureCallback aCallback)
	{
		// The friend's URL is read when the coroutine starts, before the first yield, so a later
		// SetFriends does not change which picture is fetched.
		WWW request = new WWW(myFriends[anID].myURL);
		
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error) || request.texture == null)
		{
			CustomUtility.Log("PICTURE LOAD LONG FAILED   :  " + request.error);
			aCallback.Invoke(null, false);
			yield break;
		}
		
		UnityEngine.Shader shader = UnityEngine.Shader.Find("Unlit/Texture");
		
		UnityEngine.Material mat = new UnityEngine.Material(shader);
		
		mat.mainTexture = request.texture;
		mat.name = "ProfilePicture";



        aCallback.Invoke(mat, true);
	}


	public void CheckForPotw()
	{
		StartCoroutine(GetPotw());
	}

	/// <summary>
	/// Shows the popup in ME state when the ID is the current player's and in FRIEND state when it
	/// is a friend's; any other ID shows nothing.
	/// </summary>
	private void PotwPopupCheck(string aPotwid)
	{
		if (aPotwid.Equals(RootSingleton.instance.CurrentPlayer.myUser.myUserID))
		{
            PopUpStruct popup = new PopUpStruct();
            popup.myScreen = PopUpScreen.PUS_PLAYER_OF_THE_WEEK;

            PotwPopupData data;
            data.myID = aPotwid;
            data.myState = PotwPopupState.ME;

            SerializableData.PopupMessage message = SerializableData.PopupMessage.Create(data);
            popup.myMessage = message;

            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popup);

		}
		else if (CheckIfFriend(aPotwid))
		{
            PopUpStruct popup = new PopUpStruct();
            popup.myScreen = PopUpScreen.PUS_PLAYER_OF_THE_WEEK;

            PotwPopupData data;
            data.myID = aPotwid;
            data.myState = PotwPopupState.FRIEND;

            SerializableData.PopupMessage message = SerializableData.PopupMessage.Create(data);
            popup.myMessage = message;

            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popup);
		}
	}


    /// <summary>
    /// Only stores the parameters and sets the pending flag; nothing is shown until
    /// PostShareToFacebook runs.
    /// </summary>
    public void PreShareToFacebook(string aDescription, string aCaption, string aName, string aReference, Dictionary<string, object> dic = null, bool isBratazo = false)
    {
        myPreShare.myDescription = aDescription;
        myPreShare.myCaption = aCaption;
        myPreShare.myName = aName;
        myPreShare.myReference = aReference;
        myShowShareAfterFBLogin = true;
        myPreShare.myDic = dic;
        myPreShare.isBratazo = isBratazo;

    }

    /// <summary>
    /// Does nothing unless the current player is logged in with Facebook, leaving the pending flag
    /// and data in place for a later call.
    /// </summary>
    public void PostShareToFacebook()
    {
        if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            myShowShareAfterFBLogin = false;
            if (myPreShare.isBratazo) // from the bratazo button
            {
                // Clearing this flag makes the next post take the event path unless
                // PreShareToFacebook sets it again; the stored dictionary is passed through
                // unchanged.
                myPreShare.isBratazo = false;

                SeldeVik.BratazoHelper.FacebookShare(myPreShare.myDic);
                Prime31.FacebookCombo.showFacebookShareDialog(myPreShare.myDic);
            }
            else // from a special event
            {
                // The event path rebuilds the share parameters from the stored strings and picks
                // the content link as described at the URL fields.
                Dictionary<string, object> someParams = new Dictionary<string, object>();
                someParams.Add("description", myPreShare.myDescription);
                someParams.Add("title", myPreShare.myCaption);
                someParams.Add("imageURL", "https://images.gamestudio.example/SDB2FB/Icon_512.png");
                someParams.Add("contentURL", BratazoEngine.instance.ready && BratazoEngine.instance.bratazoMode == "visible" ? bratazoURL : contentURL);
                someParams.Add("reference", myPreShare.myReference);

                SeldeVik.BratazoHelper.FacebookShare(someParams);
                Prime31.FacebookCombo.showFacebookShareDialog(someParams);
            }
        }
    }

    /// <summary>
    /// Shares at once without the pending step, only for a Facebook-logged player; the same
    /// dictionary goes to BratazoHelper and to the share dialog.
    /// </summary>
    public void ShareToFacebook(string aDescription, string aCaption, string aReference)
    {
        if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            Dictionary<string, object> someParams = new Dictionary<string, object>();
            someParams.Add("description", aDescription);
            someParams.Add("title", aCaption);
            someParams.Add("imageURL", "http://images.gamestudio.example/SDB2FB/Icon_512.png");
            someParams.Add("contentURL", BratazoEngine.instance.ready && BratazoEngine.instance.bratazoMode == "visible" ? bratazoURL : contentURL);
            someParams.Add("reference", aReference);

            SeldeVik.BratazoHelper.FacebookShare(someParams);
            Prime31.FacebookCombo.showFacebookShareDialog(someParams);
        }
    }

    /// <summary>
    /// Builds the same parameters as the three-argument overload; aName does not appear in them.
    /// </summary>
    public void ShareToFacebook(string aDescription, string aCaption, string aName, string reference)
    {
        if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            Dictionary<string, object> someParams = new Dictionary<string, object>();
            someParams.Add("description", aDescription);
            someParams.Add("title", aCaption);
            someParams.Add("imageURL", "http://images.gamestudio.example/SDB2FB/Icon_512.png");
            someParams.Add("contentURL", BratazoEngine.instance.ready && BratazoEngine.instance.bratazoMode == "visible" ? bratazoURL : contentURL);
            someParams.Add("reference", reference);

            SeldeVik.BratazoHelper.FacebookShare(someParams);
            Prime31.FacebookCombo.showFacebookShareDialog(someParams);
        }
    }

	/// <summary>
	/// After notifying BratazoHelper, the invite is shown through the app-invite dialog with a
	/// fixed store link.
	/// </summary>
	public void InviteFriend(string aDescription, string aCaption, string aFriendID)
	{
		if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
		{
            Dictionary<string, string> someParams = new Dictionary<string, string>();
			someParams.Add("frictionless", "1");
			someParams.Add("title", aCaption);
			someParams.Add("message", aDescription);

			someParams.Add("to", aFriendID);

            SeldeVik.BratazoHelper.FacebookInvite();
			Prime31.FacebookCombo.showAppInviteDialog("https://play.google.com/store/apps/details?id=com.gamestudio.sdb2", null);
		}
    
	}

	/// <summary>
	/// Asks the backend for the current player-of-the-week ID; a failed request ends quietly
	/// without saving prefs.
	/// </summary>
	private IEnumerator GetPotw()
	{
		WWW request = new WWW(InitHandler.backendAdress + "GetPotwID.php?dummy=9");
		
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error))
		{
			yield break;
		}
		
		CustomUtility.Log(request.text);
		
		if (request.text.Contains("POTWIDSTART"))
		{
			string[] startAndEnd = { "POTWIDSTART:", "POTWIDEND" };
			
			// For example "ok POTWIDSTART:123POTWIDEND" splits into "ok ", "123" and an empty
			// string, so potw[1] is "123".
			string[] potw = request.text.Split(startAndEnd, System.StringSplitOptions.None);
			
			string potwid = potw[1];
			
			string prevpotwid = NordeRen.UserPrefs.GetString("potwid", string.Empty);
			
			// Only a changed ID sends the notification and is stored, so the same winner is
			// announced once; it is stored before the popup check.
			if (prevpotwid != potwid)
			{
				Postmaster.GetInstance ().SendMessage (PMMessageType.PM_POTW_NOTIFICATION, true);
				NordeRen.UserPrefs.SetString("potwid", potwid);

				PotwPopupCheck(potwid);

			}
			
			// Reset whenever the response carried the marker, whether or not the ID changed.
			PlayerPrefs.SetInt ("CheckPotwID", 0);
		}

		// Prefs are saved after every successful response, with or without the marker.
		NordeRen.UserPrefs.Save();
	}
}

/// <summary>
/// One profile picture: a material plus loading and ready flags. Loads run through the organizer's
/// coroutines or through this object's own Task, and every path finishes in SetPicture.
/// </summary>
public class FacebookPicture : Object
{
    public Material myPicture;
    private bool myPictureIsReady;
    private bool myPictureIsLoading;
    private FacebookPictureCallback myCallback;
    public string myURL;
    private Task myTask;
    /// <summary>
    /// Kept next to myTask so an in-flight download can be disposed when the task is stopped.
    /// </summary>
    private WWW myRequest;

    public FacebookPicture()
    {
        // Bound once so every load path reports back to this same instance.
        myCallback = SetPicture;
    }

    /// <summary>
    /// Only drops the reference; the material and its texture are not destroyed, unlike
    /// UnloadAsset.
    /// </summary>
    public void Unload()
    {
        myPicture = null;
    }

    /// <summary>
    /// Destroys the downloaded texture, drops the material and stops any Task-based download; when
    /// no material is set, nothing is released.
    /// </summary>
    public void UnloadAsset()
    {
        if (myPicture != null)
        {
            Destroy(myPicture.mainTexture);
            myPicture.mainTexture = null;
            Unload();

            if (myTask != null)
            {
                myRequest.Dispose();
                myRequest = null;
                myTask.Stop();
                myTask = null;
            }
        }
    }

    /// <summary>
    /// Wraps a texture already in hand and records the path in myURL so URL comparisons in the
    /// manager match; the loading and ready flags are left unchanged.
    /// </summary>
    public void SetGameCenterPicture(Texture aProfilePhoto, string aProfilePath)
    {
        myURL = aProfilePath;

		UnityEngine.Shader shader = UnityEngine.Shader.Find("Unlit/Texture");

        if (!shader)
            Debug.Log("FacebookPicture::SetGameCenterPicture FAILED TO FIND SHADER");
        else
            Debug.Log("FacebookPicture::SetGameCenterPicture() FOUND SHADER");

		UnityEngine.Material mat = new UnityEngine.Material(shader);
		
		mat.mainTexture = aProfilePhoto;
		mat.name = "GCProfilePicture";

		myPicture = mat;
    }

    public void LoadGameCenterPicture(string aGameCenterID)
    {
        string[] players = { aGameCenterID };

        if (PlayGameServices.isSignedIn())
        {
        }
    }

    /// <summary>
    /// Loads from anURL through the organizer in the same way as LoadPicture.
    /// </summary>
    public void LoadGameCenterPicture(string aGameCenterID, string anURL)
    {

        if (!myPictureIsLoading)
        {
            myPictureIsLoading = true;
            myPictureIsReady = false;
            myURL = anURL;
            FacebookOrganizer.GetInstance().TryLoadPicture(anURL, myCallback);
        }

    }

    /// <summary>
    /// Ignored while a load is running; otherwise it clears ready and records the URL before
    /// starting, so a manager request with the same URL returns this instance without reloading.
    /// </summary>
    public void LoadPicture(string anURL)
	{
		if (!myPictureIsLoading)
		{
			myPictureIsLoading = true;
			myPictureIsReady = false;
			myURL = anURL;
			FacebookOrganizer.GetInstance().TryLoadPicture(anURL, myCallback);
		}
	}

    /// <summary>
    /// Stops any earlier Task and its request before starting, and runs this object's own coroutine
    /// under a new Task instead of the organizer.
    /// </summary>
    public void LoadPictureWithTask(string anURL)
	{
		if (!myPictureIsLoading)
		{
			myPictureIsLoading = true;
            myPictureIsReady = false;
            myURL = anURL;

            if (myTask != null)
            {
                myRequest.Dispose();
                myRequest = null;
                myTask.Stop();
                myTask = null;
            }

            myTask = new Task(LoadPicture(anURL, myCallback), true);
		}
	}

    private IEnumerator LoadPicture(string anURL, FacebookPictureCallback aCallback)
    {
        // Stored in the field so UnloadAsset or the next task-based load can dispose it.
        myRequest = new WWW(anURL);
        
        yield return myRequest;
        
        if (!string.IsNullOrEmpty(myRequest.error) || myRequest.texture == null)
        {
            CustomUtility.Log("PICTURE LOAD URL FAILED  :  " + myRequest.error);
            aCallback.Invoke(null, false);
            yield break;
        }
        
        UnityEngine.Shader shader = UnityEngine.Shader.Find("Unlit/Texture");

        if (!shader)
            Debug.Log("FacebookPicture::LoadPicture() FAILED TO FIND SHADER");
        else
            Debug.Log("FacebookPicture::LoadPicture() FOUND SHADER");

        UnityEngine.Material mat = new UnityEngine.Material(shader);

        mat.mainTexture = myRequest.texture;
        mat.name = "ProfilePicture";

        aCallback.Invoke(mat, true);
    }

	/// <summary>
	/// Unlike LoadPicture, ready is not cleared and myURL is not set; for an unknown friend or a
	/// default picture the callback runs synchronously, so loading is already false when this
	/// returns.
	/// </summary>
	public void LoadPictureWithID(string aUserID)
	{
		if (!myPictureIsLoading)
		{
			myPictureIsLoading = true;
			FacebookOrganizer.GetInstance().TryLoadPictureWithID(aUserID, myCallback);
		}

	}
	
	public bool IsLoading()
	{
		return myPictureIsLoading;
	}
	
	/// <summary>
	/// True only after a successful load; a failed load leaves both this and IsLoading false, which
	/// tells it apart from a pending one.
	/// </summary>
	public bool IsDone()
	{
		return myPictureIsReady;
	}
	
	/// <summary>
	/// On failure the previous material is kept, but ready becomes false; loading is cleared in
	/// both cases so a new load can start.
	/// </summary>
	private void SetPicture(Material aMaterial, bool aSuccessFlag)
	{
		CustomUtility.Log("PICTURE RECIEVED: " + aSuccessFlag);
		
		if (aSuccessFlag)
		{
			Debug.Log(aMaterial.name);
			myPicture = aMaterial;
			myPictureIsReady = true;
		}
		else
		{
			myPictureIsReady = false;
		}
		
		myPictureIsLoading = false;

	}
}

public class FacebookPictureManager : MonoBehaviour
{
	/// <summary>
	/// Counts removals made by ClearPictureByID so unused assets are unloaded in batches.
	/// </summary>
	private int myClearedCount;

	private Dictionary<string, FacebookPicture> myPictures = new Dictionary<string, FacebookPicture>();
    private Dictionary<string, FacebookPicture> myLowResPictures = new Dictionary<string, FacebookPicture>();
    /// <summary>
    /// Scratch list for the keys to remove, because removing from a Dictionary while iterating it
    /// with foreach throws InvalidOperationException.
    /// </summary>
    private List<string> myEntriesToDelete = new List<string>();

	/// <summary>
	/// Removes every full-size and low-resolution entry except the current player's; Unload only
	/// drops material references and destroys no textures.
	/// </summary>
	public void ClearPictures()
	{
        myEntriesToDelete.Clear();
        string id = RootSingleton.instance.CurrentPlayer.myUser.myUserID;

        foreach (KeyValuePair<string, FacebookPicture> kvp in myPictures)
        {
            if (!kvp.Key.Equals(id))
            {
                myEntriesToDelete.Add(kvp.Key);
            }
        }

        for (int i = 0; i < myEntriesToDelete.Count; ++i)
        {
            if (myPictures.ContainsKey(myEntriesToDelete[i]))
            {
                myPictures[myEntriesToDelete[i]].Unload();
                myPictures.Remove(myEntriesToDelete[i]);
            }
        }

        myEntriesToDelete.Clear();
        ClearLowResPictures();
	}

    private void ClearLowResPictures()
    {
        myEntriesToDelete.Clear();
        string id = RootSingleton.instance.CurrentPlayer.myUser.myUserID;

        foreach (KeyValuePair<string, FacebookPicture> kvp in myLowResPictures)
        {
            if (!kvp.Key.Equals(id))
            {
                myEntriesToDelete.Add(kvp.Key);
            }
        }

        for (int i = 0; i < myEntriesToDelete.Count; ++i)
        {
            if (myLowResPictures.ContainsKey(myEntriesToDelete[i]))
            {
                myLowResPictures[myEntriesToDelete[i]].Unload();
                myLowResPictures.Remove(myEntriesToDelete[i]);
            }
        }

        myEntriesToDelete.Clear();
    }

    /// <summary>
    /// Low-resolution entries only; the texture is destroyed, and every twelfth removal (the 12th,
    /// 24th, and so on) triggers Resources.UnloadUnusedAssets. An ID that is not cached does not
    /// count.
    /// </summary>
    public void ClearPictureByID(string aUserID)
    {
        if (myLowResPictures.ContainsKey(aUserID))
        {
            myLowResPictures[aUserID].UnloadAsset();
            myLowResPictures.Remove(aUserID);

            ++myClearedCount;
            if (myClearedCount == 12)
            {
                myClearedCount = 0;
                Resources.UnloadUnusedAssets();
            }
        }
    }

	public bool PictureExists(string aUserID)
	{
		if (myPictures.ContainsKey(aUserID))
		{
			return true;
		}

		return false;
	}

    public bool LowResPictureExists(string aUserID)
    {
        if (myLowResPictures.ContainsKey(aUserID))
        {
            return true;
        }

        return false;
    }

	/// <summary>
	/// Creates and starts a picture only for a new ID; an existing entry is left as it is even if
	/// anURL differs.
	/// </summary>
	public void LoadPicture(string aUserID, string anURL)
	{
		if (!myPictures.ContainsKey(aUserID))
		{
			FacebookPicture picture = new FacebookPicture();
			picture.LoadPicture(anURL);
			myPictures.Add(aUserID, picture);
		}
	}

    /// <summary>
    /// A cached entry with the same URL is returned as is; a different URL reloads it in place,
    /// which is ignored while a load is running. A new entry loads through the friend cache by ID
    /// rather than from anURL.
    /// </summary>
    public FacebookPicture GetPicture(string aUserID, string anURL, bool isTask = false)
    {
        if (myPictures.ContainsKey(aUserID))
        {
            if (myPictures[aUserID].myURL == anURL)
            {
                return myPictures[aUserID];
            }
            else
            {
                myPictures[aUserID].LoadPicture(anURL);
                return myPictures[aUserID];
            }
        }
        else
        {
            FacebookPicture picture = new FacebookPicture();
            picture.LoadPictureWithID(aUserID);
            myPictures.Add(aUserID, picture);
            return picture;
        }
    }

    /// <summary>
    /// Same caching rules on the low-resolution map, but a new entry loads from anURL, and isTask
    /// picks the Task-based load over the organizer's coroutine.
    /// </summary>
    public FacebookPicture GetLowResPicture(string aUserID, string anURL, bool isTask = false)
    {
        if (myLowResPictures.ContainsKey(aUserID))
        {
            if (myLowResPictures[aUserID].myURL == anURL)
            {
                return myLowResPictures[aUserID];
            }
            else
            {
                myLowResPictures[aUserID].LoadPicture(anURL);
                return myLowResPictures[aUserID];
            }
        }
        else
        {
            FacebookPicture picture = new FacebookPicture();
            if (!isTask)
                picture.LoadPicture(anURL);
            else
                picture.LoadPictureWithTask(anURL);
            
            myLowResPictures.Add(aUserID, picture);
            return picture;
        }
    }

	/// <summary>
	/// A new ID gets a picture requested from the Graph API in its large size.
	/// </summary>
	public FacebookPicture GetPicture(string aUserID)
	{
		if (myPictures.ContainsKey(aUserID))
		{
			return myPictures[aUserID];
		}
		else
		{
			FacebookPicture picture = new FacebookPicture();
			picture.LoadPicture("https://graph.facebook.com/" + aUserID + "/picture?type=large");
			myPictures.Add(aUserID, picture);
			return picture;
		}
	}

    /// <summary>
    /// A new ID gets the Graph API picture at its default size.
    /// </summary>
    public FacebookPicture GetLowResPicture(string aUserID)
    {
        if (myLowResPictures.ContainsKey(aUserID))
        {
            return myLowResPictures[aUserID];
        }
        else
        {
            FacebookPicture picture = new FacebookPicture();
            picture.LoadPicture("https://graph.facebook.com/" + aUserID + "/picture");
            myLowResPictures.Add(aUserID, picture);
            return picture;
        }
    }
}

/// <summary>
/// Once entered, every Update returns true, because OnEnter sets the flag and nothing clears it.
/// </summary>
public class FB_ErrorState : FacebookState
{
	public FB_ErrorState()
	{
        myName = "FB_ErrorState";
	}

	public override bool Update()
	{
		return myReturnFlag;
	}

	public override void OnEnter()
	{
		Debug.Log("OnEnter:" + myName);
        myReturnFlag = true;
	}

	public override void OnExit()
	{
	}
}
