/*
 * Connects the game to the BratazoEngine. Awake registers the share and notify handlers, and Start
 * passes this object to the engine with setDelegate so it receives the SeldeVikDelegate callbacks.
 * While a Bratazo popup is open, the component turns its own camera on and every UICamera it finds
 * off, then turns those same cameras back on when the popup closes. Notification messages from the
 * notify function or a setNotificationMessage event are cached through BratazoHelper and announced
 * with PM_UPDATE_NOTIFICATIONS. BratazoStarted is static, so the startup work in BratazoReady runs
 * once per process, not once per instance.
 */
using UnityEngine;

using Prime31;

using SeldeVik;

using System;
using System.Collections.Generic;

public class BratazoManagerScript : MonoBehaviour, SeldeVikDelegate {

    /// <summary>
    /// Renders the Bratazo popup; it is on only between BratazoPopupOpened and BratazoPopupClosed,
    /// and BratazoReady turns it off on every call.
    /// </summary>
    public Camera bratazoCamera;
    public GameObject bratazoGO;

 	/// <summary>
 	/// Static, so it keeps its value across scene reloads and new instances; BratazoReady sets it
 	/// at the end of its first pass so that block never runs again.
 	/// </summary>
 	public static bool BratazoStarted = false;

    //share and notify
    public Action<Dictionary<string, object>> shareFun = (parameters) =>
    {
        Debug.Log("Bratazo Share Function");
        // Registered with the engine as "share" in Awake; parameters must contain a "shareMsg"
        // dictionary, or the indexer throws KeyNotFoundException. Facebook-linked users pass that
        // dictionary to both BratazoHelper.FacebookShare and the Facebook share dialog. Other
        // users get the Bratazo popup closed, the payload handed to
        // FacebookOrganizer.PreShareToFacebook, and the need-Facebook popup posted.
        if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            Dictionary<string, object> shareItems = (Dictionary<string, object>)parameters["shareMsg"];
            BratazoHelper.FacebookShare(shareItems);
            FacebookCombo.showFacebookShareDialog(shareItems);
        }
        else
        {
            // The Bratazo popup is closed before the game's own need-Facebook popup is posted
            // below.
            SeldeVik.BratazoEngine.instance.performPopupAction(new Dictionary<string, object>() { { "action", "closePopup" } });

            FacebookOrganizer.GetInstance().PreShareToFacebook("Test1", "Test2", "Test3", "Test4", ((Dictionary<string, object>)parameters["shareMsg"]), true);

            PopUpStruct popUpStruct = new PopUpStruct();
            popUpStruct.myScreen = PopUpScreen.PUS_NEED_FACEBOOK;

            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
        }
    };

    /// <summary>
    /// Turns the Bratazo camera off on every call; the block below runs only while BratazoStarted
    /// is still false.
    /// </summary>
    public void BratazoReady()
    {
        bratazoCamera.enabled = false;

        if (!BratazoStarted)
        {
            Debug.Log("Bratazo Ready - sending AppActivated");
            bool firstTime = true;

            // "FirstGame" counts loads, and an unset key reads as 0. For example, a stored 0
            // leaves firstTime true and writes 1; on the next run 1 is read, firstTime becomes
            // false and 2 is written.
            int numLoads = PlayerPrefs.GetInt("FirstGame");
            if (numLoads > 0)
            {
                firstTime = false;
            }

            PlayerPrefs.SetInt("FirstGame", ++numLoads);

            PlayerPrefs.Save();

            // Account data is stored as JSON under a key that is the current account ID itself,
            // which defaults to "0"; the decoded dictionary has its MatchScoreList entry removed.
            String accountKey = PlayerPrefs.GetString("CurrentAccountID", "0");
            string jsonStr = PlayerPrefs.GetString(accountKey);

            Dictionary<string, object> accountData = (Dictionary<string, object>)PelvoViaNew.jsonDecode(jsonStr);
            accountData.Remove("MatchScoreList");

            int totalSessions = NordeRen.UserPrefs.GetInt("Total_Sessions", 0);
            string installDate = NordeRen.UserPrefs.GetString("InstallDateFull", "unknown");
            string language = PlayerPrefs.GetString("PreferredLanguage", "unknown");


            Debug.Log("mode: " + BratazoEngine.instance.bratazoMode);


            BratazoStarted = true;

            Debug.Log("Done with BratazoReady stuff");
        }
    }

    /// <summary>
    /// Always returns the three base keys, with 0 or "unknown" as defaults. The two branch-link
    /// entries are added only when a GameObject tagged branch_object exists and the stored
    /// link-properties JSON is non-null and contains "clicked_branch_link".
    /// </summary>
    public Dictionary<string, object> GetUserSettings()
    {
        int numLoads = NordeRen.UserPrefs.GetInt("NrOfGamesPlayed", 0);
        string playerID = NordeRen.UserPrefs.GetString("PlayerID", "unknown");
        string language = PlayerPrefs.GetString("PreferredLanguage", "unknown");

        Dictionary<string, object> userSettings = new Dictionary<string, object>() { { "nrOfGamesPlayed", numLoads }, { "playerID", playerID }, { "language", language } };

        // FindWithTag gives null when nothing has the tag, and a Unity object converts to false in
        // the test below when null or destroyed.
        GameObject branchGO = GameObject.FindWithTag("branch_object");

        if (branchGO && MyBranchScript.branchLinkPropertiesJSON != null && MyBranchScript.branchLinkPropertiesJSON.Contains("clicked_branch_link"))
        {                 
            userSettings.Add("branchLinkPropertiesJSON", MyBranchScript.branchLinkPropertiesJSON);
            userSettings.Add("branchUniversalObjectJSON", MyBranchScript.branchUniversalObjectJSON);

        }


        return userSettings;
    }

    /// <summary>
    /// Switches rendering to the Bratazo camera. The UICamera components found are kept in camCache
    /// so that BratazoPopupClosed re-enables exactly those.
    /// </summary>
    public void BratazoPopupOpened()
    {

        int totalSessions = NordeRen.UserPrefs.GetInt("Total_Sessions", 0);
        string installDate = NordeRen.UserPrefs.GetString("InstallDateFull", "unknown");
        string language = PlayerPrefs.GetString("PreferredLanguage", "unknown");


    	Debug.Log("mode: " + BratazoEngine.instance.bratazoMode);


        bratazoCamera.enabled = true;

        camCache = FindObjectsOfType<UICamera>();

        foreach (UICamera uiCamera in camCache)
        {
            uiCamera.enabled = false;
        }

        FindObjectOfType<UICamera>().enabled = false;
    }

    /// <summary>
    /// Re-enables only the cameras cached by the latest BratazoPopupOpened; camCache is null until
    /// that has run once, so calling this first throws.
    /// </summary>
    public void BratazoPopupClosed()
    {
        bratazoCamera.enabled = false;

        foreach (UICamera uiCamera in camCache)
        {
            uiCamera.enabled = true;
        }
    }

    /// <summary>
    /// Handles only "setNotificationMessage" and ignores every other kind; ke.dict must contain a
    /// "notifyMsg" dictionary.
    /// </summary>
    public void EventReceived(BratazoEvent ke)
    {
        if (ke.kind == "setNotificationMessage")
        {
            BratazoHelper.CacheNotificationMessages((Dictionary<string, object>)ke.dict["notifyMsg"]);
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_UPDATE_NOTIFICATIONS);
        }
    }

    /// <summary>
    /// Returns false for every message.
    /// </summary>
    public bool MessageReceived(BratazoEvent ke)
    {

        return false;
    }

    //notify
    public Action<Dictionary<string, object>> notifyFun = (parameters) =>
    {
        // Registered with the engine as "notify" in Awake; for users who are not Facebook-linked
        // the call does nothing.
        Debug.Log("Bratazo Notification Function");
        if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            Dictionary<string, object> notifyItems = (Dictionary<string, object>)parameters["notifyMsg"];
            BratazoHelper.CacheNotificationMessages(notifyItems);
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_UPDATE_NOTIFICATIONS);
        }
    };

    /// <summary>
    /// Handlers are registered here, and the delegate is set later in Start; both steps need
    /// BratazoEngine.instance to exist by then.
    /// </summary>
    void Awake()
    {
        BratazoEngine.instance.registerFunction("share", shareFun);
        BratazoEngine.instance.registerFunction("notify", notifyFun);
    }

	// Use this for initialization
	void Start () {
        BratazoEngine.instance.setDelegate(this);
    }

    /// <summary>
    /// Written by BratazoPopupOpened and read by BratazoPopupClosed.
    /// </summary>
    private UICamera[] camCache;


}
