/*
 * Holds the player's lottery tickets for the spinner and scratcher mini-games as lists of integer
 * tiers, saved in UserPrefs as base64-encoded JSON arrays. New tickets come from the backend's
 * GetLotteryTickets.php through one coroutine per game. A purchase-success message starts a
 * five-ticket fetch; a failed request adds its ticket count to a "_Server_Fails" counter, which is
 * replayed on Start and whenever the app resumes. Games read the last ticket in a list and remove
 * it once used. PM_RESET and PM_LOAD_USERPREFS reload both lists from storage, and the game
 * objects set through the MiniGame_ properties must be assigned before a fetch finishes or a
 * ticket is removed, since those paths call them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LotteryManager : MonoBehaviour
{
    private bool myCheckCollectedDailySpin = false;
    private bool myHasShownDailySpin = false;
    /// <summary>
    /// True while a fetch that replays stored failures is running; it stops CheckServerFails from
    /// starting a second replay and keeps a failed replay from adding its count to the counter
    /// again.
    /// </summary>
    private bool myIsFromServerFail_Spinner = false;
    private bool myIsFromServerFail_Scratcher = false;
    private MiniGame_Spinner mySpinnerGame;
    private MiniGame_Scratchers myScratcherGame;
    private List<int> mySpins;
    private List<int> myScratchers;
    /// <summary>
    /// Read when a fetch succeeds and then cleared, so a success popup is shown at most once per
    /// request.
    /// </summary>
    private bool myShowPurchaseSuccess = true;
    private InAppData mySpinnerInAppData;
    private InAppData myScratcherInAppData;
    /// <summary>
    /// Kept so that restarting a fetch can dispose the request still in flight.
    /// </summary>
    private WWW myRequestSpin;
    private WWW myRequestScratcher;
    /// <summary>
    /// Tickets asked for by the request in flight; nonzero only between sending it and its
    /// completion.
    /// </summary>
    private int myPendingSpins;
    private int myPendingScratchers;

    // Use this for initialization
    void Awake()
    {
        RootSingleton.instance.myLotteryManager = this;

        mySpinnerInAppData = new InAppData();
        // ReceiveMessage matches purchase-success IDs against these strings with Contains.
        mySpinnerInAppData.myProductIdentifier = "spinner";
        mySpinnerInAppData.myFunction = SpinnerInAppSuccess;
        mySpinnerInAppData.myFunctionToActivateButton = ReactivateSpinner;

        myScratcherInAppData = new InAppData();
        myScratcherInAppData.myProductIdentifier = "scratchers";
        myScratcherInAppData.myFunction = ScratcherInAppSuccess;
        myScratcherInAppData.myFunctionToActivateButton = ReactivateScratcher;

        mySpins = new List<int>(5);
        myScratchers = new List<int>(5);

        // Same format that SaveSpins writes: base64 of a JSON array of numbers.
        string savedSpins = NordeRen.UserPrefs.GetString("Lottery_Spins", string.Empty);

        if (!string.IsNullOrEmpty(savedSpins))
        {
            ConvertToList(savedSpins, ref mySpins);
        }

        string savedScratchers = NordeRen.UserPrefs.GetString("Lottery_Scratchers", string.Empty);

        if (!string.IsNullOrEmpty(savedScratchers))
        {
            ConvertToList(savedScratchers, ref myScratchers);
        }

        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_IN_APP_PURCHASE_SUCCESS);
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_RESET);
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);
    }

    /// <summary>
    /// Clears both lists and rebuilds them from storage, so unsaved in-memory tickets are replaced;
    /// games that are assigned are then reset.
    /// </summary>
    private void Reset()
    {
        mySpins.Clear();
        myScratchers.Clear();

        string savedSpins = NordeRen.UserPrefs.GetString("Lottery_Spins", string.Empty);

        if (!string.IsNullOrEmpty(savedSpins))
        {
            ConvertToList(savedSpins, ref mySpins);
        }

        string savedScratchers = NordeRen.UserPrefs.GetString("Lottery_Scratchers", string.Empty);

        if (!string.IsNullOrEmpty(savedScratchers))
        {
            ConvertToList(savedScratchers, ref myScratchers);
        }

        if (myScratcherGame != null)
        {
            myScratcherGame.Reset();
        }

        if (mySpinnerGame != null)
        {
            mySpinnerGame.Reset();
        }
    }

    // Use this for initialization
    void Start()
    {
        CheckServerFails();
    }

    /// <summary>
    /// Appends to the list rather than replacing it, so server results join the tickets already
    /// held. JSON numbers come back as double and are truncated to int; for example, "[3,16]"
    /// appends 3 and then 16.
    /// </summary>
    private void ConvertToList(string aBase64String, ref List<int> aTicketList)
    {
        string jsonString = CustomUtility.Base64Decode(aBase64String);
        List<System.Object> tiers = PelvoViaNewExtensions.listFromJson(jsonString);

        for (int i = 0; i < tiers.Count; i++)
        {
            aTicketList.Add((int)((double)tiers[i]));
        }
    }

    /// <summary>
    /// Posts PM_IN_APP_PURCHASE_SUCCESS with the spinner product ID; this class's own subscription
    /// in ReceiveMessage turns that into a five-ticket fetch.
    /// </summary>
    private void SpinnerInAppSuccess()
    {
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_SUCCESS, mySpinnerInAppData.myProductIdentifier);
    }

    private void ScratcherInAppSuccess()
    {
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_SUCCESS, myScratcherInAppData.myProductIdentifier);
    }

    private void ReactivateScratcher()
    {
        myScratcherGame.Reset();
    }

    private void ReactivateSpinner()
    {
        mySpinnerGame.Reset();
    }

    /// <summary>
    /// A new fetch cancels the running one. If that one was a normal fetch with tickets still
    /// pending, those tickets are first added to the fail counter so a later replay asks for them
    /// again. StartCoroutine is called with the method name because StopCoroutine(string) only
    /// stops coroutines started that way.
    /// </summary>
    public void GetSpinsFromServerCoroutine(int aNrOfSpins, bool showPurchaseSuccess = false, bool isFromServerFail = false)
    {
        if (myPendingSpins > 0 && !myIsFromServerFail_Spinner)
        {
            NordeRen.UserPrefs.SetInt("Lottery_Spins_Server_Fails", NordeRen.UserPrefs.GetInt("Lottery_Spins_Server_Fails", 0) + myPendingSpins);
        }

        myShowPurchaseSuccess = showPurchaseSuccess;
        myIsFromServerFail_Spinner = isFromServerFail;

        StopCoroutine("GetSpinsFromServer");

        if(myRequestSpin != null)
        {
            myRequestSpin.Dispose();
        }
        
        base.StartCoroutine("GetSpinsFromServer", aNrOfSpins);
    }

    /// <summary>
    /// Posts NrTickets and the wheel lottery type; myPendingSpins holds the count only while the
    /// request is outstanding.
    /// </summary>
    IEnumerator GetSpinsFromServer(int aNrOfSpins)
    {
        WWWForm form = new WWWForm();

        form.AddField("NrTickets", aNrOfSpins);
        form.AddField("LotteryType", (int)LOTTERY_TYPE.WHEEL);
 
        myRequestSpin = new WWW(InitHandler.backendAdress + "GetLotteryTickets.php?dummy=9", form);
        myPendingSpins = aNrOfSpins;
        yield return myRequestSpin;
        myPendingSpins = 0;

        // On error, the in-app FSM gets "MiniGame" and the spinner is reset. The count is added to
        // the fail counter unless this fetch was itself a replay, which is already counted. For
        // example, a failed five-spin purchase raises the counter from 0 to 5, and a later
        // successful replay of 5 lowers it back to 0.
        if (myRequestSpin.error != null)
        {
            CustomUtility.ErrorLog("Spinner Lottery ERROR: " + myRequestSpin.error);
            
            RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("MiniGame");
            
            mySpinnerGame.Reset();

            if (!myIsFromServerFail_Spinner)
            {
                int nrSpinnerFails = NordeRen.UserPrefs.GetInt("Lottery_Spins_Server_Fails", 0);
                nrSpinnerFails += aNrOfSpins;
                NordeRen.UserPrefs.SetInt("Lottery_Spins_Server_Fails", nrSpinnerFails);
            }
        }
        else
        {
            // The response body uses the same base64 JSON format, and the new tiers are appended
            // to mySpins.
            string base64EncodedSpins = myRequestSpin.text;

            ConvertToList(base64EncodedSpins, ref mySpins);

            mySpinnerGame.Reset();

            if (myShowPurchaseSuccess)
            {
                myShowPurchaseSuccess = false;

                ShowInAppSuccessPopup(PopUpScreen.PUS_MINI_GAME_SPINNER_PURCHASE);
            }

            if (myIsFromServerFail_Spinner)
            {
                myIsFromServerFail_Spinner = false;

                int nrSpinnerFails = NordeRen.UserPrefs.GetInt("Lottery_Spins_Server_Fails", 0);
                nrSpinnerFails -= aNrOfSpins;
                // Clamped at zero so the counter never goes negative when a replay returns more
                // tickets than remain recorded.
                if (nrSpinnerFails < 0)
                {
                    nrSpinnerFails = 0;
                }
                NordeRen.UserPrefs.SetInt("Lottery_Spins_Server_Fails", nrSpinnerFails);

                Debug.Log("Saving Spinner Fails: " + nrSpinnerFails);
            }

            SaveSpins();
        }

        // After either outcome, an FB_ServerSyncState is added to the Facebook state machine.
        FB_ServerSyncState state = new FB_ServerSyncState();
        RootSingleton.instance.myFacebookStateMachine.AddState(state, false);
    }

    /// <summary>
    /// Same flow as GetSpinsFromServerCoroutine, using the scratcher coroutine, request, pending
    /// count, replay flag and fail key.
    /// </summary>
    public void GetScratchersFromServerCoroutine(int aNrOfScratchers, bool showPurchaseSuccess = false, bool isFromServerFail = false)
    {
        if (myPendingScratchers > 0 && !myIsFromServerFail_Scratcher)
        {
            NordeRen.UserPrefs.SetInt("Lottery_Scratchers_Server_Fails", NordeRen.UserPrefs.GetInt("Lottery_Scratchers_Server_Fails", 0) + myPendingScratchers);
        }

        myShowPurchaseSuccess = showPurchaseSuccess;
        myIsFromServerFail_Scratcher = isFromServerFail;

        StopCoroutine("GetScratchersFromServer");

        if (myRequestScratcher != null)
        {
            myRequestScratcher.Dispose();
        }

        base.StartCoroutine("GetScratchersFromServer", aNrOfScratchers);
    }

    /// <summary>
    /// Same as GetSpinsFromServer, but with the scratcher lottery type, list, fail key and purchase
    /// popup.
    /// </summary>
    IEnumerator GetScratchersFromServer(int aNrOfScratchers)
    {
        WWWForm form = new WWWForm();

        form.AddField("NrTickets", aNrOfScratchers);
        form.AddField("LotteryType", (int)LOTTERY_TYPE.SCRATCHER);
        
        myRequestScratcher = new WWW(InitHandler.backendAdress + "GetLotteryTickets.php?dummy=9", form);
        myPendingScratchers = aNrOfScratchers;
        yield return myRequestScratcher;
        myPendingScratchers = 0;

        if (myRequestScratcher.error != null)
        {
            CustomUtility.ErrorLog("Scratcher Lottery ERROR: " + myRequestScratcher.error);

            RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("MiniGame");

            myScratcherGame.Reset();

            if (!myIsFromServerFail_Scratcher)
            {
                int nrScratcherFails = NordeRen.UserPrefs.GetInt("Lottery_Scratchers_Server_Fails", 0);
                nrScratcherFails += aNrOfScratchers;
                NordeRen.UserPrefs.SetInt("Lottery_Scratchers_Server_Fails", nrScratcherFails);

                Debug.Log("Saving Scracher Fails: " + nrScratcherFails);
            }
        }
        else
        {
            string base64EncodedScratchers = myRequestScratcher.text;

            ConvertToList(base64EncodedScratchers, ref myScratchers);

            myScratcherGame.Reset();

            if (myShowPurchaseSuccess)
            {
                myShowPurchaseSuccess = false;

                ShowInAppSuccessPopup(PopUpScreen.PUS_MINI_GAME_SCRATCHER_PURCHASE);
            }

            if (myIsFromServerFail_Scratcher)
            {
                myIsFromServerFail_Scratcher = false;

                int nrScratcherFails = NordeRen.UserPrefs.GetInt("Lottery_Scratchers_Server_Fails", 0);
                nrScratcherFails -= aNrOfScratchers;
                if (nrScratcherFails < 0)
                {
                    nrScratcherFails = 0;
                }
                NordeRen.UserPrefs.SetInt("Lottery_Scratchers_Server_Fails", nrScratcherFails);
            }

            SaveScratchers();
        }

        FB_ServerSyncState state = new FB_ServerSyncState();
        RootSingleton.instance.myFacebookStateMachine.AddState(state, false);
    }

    /// <summary>
    /// Fetches the popup registered as PUS_MINI_GAME_SPINNER_PURCHASE, sets up its
    /// PurchasePopupHandler with aScreenID, posts a show request for aScreenID, and sends
    /// "MiniGame" to the in-app FSM.
    /// </summary>
    private void ShowInAppSuccessPopup(PopUpScreen aScreenID)
    {
        AD_Base tempPopup = RootSingleton.instance.myPopupManager.GetPopup(PopUpScreen.PUS_MINI_GAME_SPINNER_PURCHASE);

        tempPopup.GetComponent<PurchasePopupHandler>().Setup(aScreenID);

        PopUpStruct tempPow = new PopUpStruct();
        tempPow.myScreen = aScreenID;

        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, tempPow);

        RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("MiniGame");
    }

    /// <summary>
    /// Writes the whole list and flushes UserPrefs at once, so the stored copy matches memory after
    /// each change.
    /// </summary>
    private void SaveSpins()
    {
        NordeRen.UserPrefs.SetString("Lottery_Spins", CustomUtility.Base64Encode(PelvoViaNewExtensions.toJson(mySpins)));
        NordeRen.UserPrefs.Save();
    }

    private void SaveScratchers()
    {
        NordeRen.UserPrefs.SetString("Lottery_Scratchers", CustomUtility.Base64Encode(PelvoViaNewExtensions.toJson(myScratchers)));
        NordeRen.UserPrefs.Save();
    }

    public int NrSpinsLeft()
    {
        return mySpins.Count;
    }

    public int NrScratchersLeft()
    {
        return myScratchers.Count;
    }

    /// <summary>
    /// The next ticket is the last element; an empty list throws ArgumentOutOfRangeException, so
    /// check NrSpinsLeft first.
    /// </summary>
    public int GetNextSpin()
    {
        return mySpins[mySpins.Count - 1];
    }

    public int GetNextScratcher()
    {
        return myScratchers[myScratchers.Count - 1];
    }

    /// <summary>
    /// List.Remove drops the first element equal to aSpin, which can be an earlier duplicate tier,
    /// and does nothing if the value is absent. The list is then saved and the spinner reset.
    /// </summary>
    public void RemoveUsedSpin(int aSpin)
    {
        mySpins.Remove(aSpin);

        SaveSpins();
        mySpinnerGame.Reset();
    }

    /// <summary>
    /// Same rule as RemoveUsedSpin, but the scratcher game gets UpdateInfo instead of Reset.
    /// </summary>
    public void RemoveUsedScratcher(int aScratcher)
    {
        myScratchers.Remove(aScratcher);

        SaveScratchers();
        myScratcherGame.UpdateInfo();
    }

    /// <summary>
    /// Tiers up to 15, zero and negatives included, are currency; 16 to 18 are scratchers; 19 is a
    /// free spin; 20 is a ball; anything above 20 gives NR_TYPES. For example, 17 gives SCRATCHER.
    /// </summary>
    public LOTTERY_TICKET_TYPE GetTicketType(int aTier)
    {
        if (aTier <= 15)
        {
            return LOTTERY_TICKET_TYPE.VIRTUAL_CURRENCY;
        }

        switch (aTier)
        {
            case 16:
                return LOTTERY_TICKET_TYPE.SCRATCHER;
            case 17:
                return LOTTERY_TICKET_TYPE.SCRATCHER;
            case 18:
                return LOTTERY_TICKET_TYPE.SCRATCHER;
            case 19:
                return LOTTERY_TICKET_TYPE.FREE_SPIN;
            case 20:
                return LOTTERY_TICKET_TYPE.BALL;
            default:
                return LOTTERY_TICKET_TYPE.NR_TYPES;
        }
    }

    /// <summary>
    /// Asks the purchase flow to buy the spinner product; its InAppData carries SpinnerInAppSuccess
    /// and ReactivateSpinner as callbacks.
    /// </summary>
    public void BuySpins()
    {
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_ITEM, mySpinnerInAppData);
    }

    public void BuyScratchers()
    {
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_ITEM, myScratcherInAppData);
    }

    public MiniGame_Spinner MiniGame_Spinner
    {
        get { return mySpinnerGame; }
        set { mySpinnerGame = value; }
    }

    public MiniGame_Scratchers MiniGame_Scratchers
    {
        get { return myScratcherGame; }
        set { myScratcherGame = value; }
    }

    private void ReceiveMessage(EventMessage aMessage)
    {
        if (aMessage.PMMessageType == PMMessageType.PM_IN_APP_PURCHASE_SUCCESS)
        {
            string tempProductID = (string)aMessage.UserData;

            // Matching checks whether the product identifier contains the received ID, and spinner
            // is tested first. For example, "spinner" selects the spinner and "scratchers" selects
            // the scratchers.
            if (mySpinnerInAppData.myProductIdentifier.Contains(tempProductID))
            {
                // A purchase grants five tickets and asks for the success popup; it is not a
                // replay.
                GetSpinsFromServerCoroutine(5, true, false);
            }
            else if (myScratcherInAppData.myProductIdentifier.Contains(tempProductID))
            {
                GetScratchersFromServerCoroutine(5, true, false);
            }
        }
        else if (aMessage.PMMessageType == PMMessageType.PM_RESET)
        {
            Reset();
        }
        else if (aMessage.PMMessageType == PMMessageType.PM_LOAD_USERPREFS)
        {
            Reset();
        }
    }

    public bool HasShownDailySpin
    {
        get { return myHasShownDailySpin; }
        set { myHasShownDailySpin = value; }
    }

    public bool CheckCollectedDailySpin
    {
        get { return myCheckCollectedDailySpin; }
        set { myCheckCollectedDailySpin = value; }
    }

    /// <summary>
    /// Runs only when the app resumes (aPaused false), retrying any failed fetches recorded while
    /// it was away.
    /// </summary>
    void OnApplicationPause(bool aPaused)
    {
        if (!aPaused)
        {
            CheckServerFails();
        }
    }

    void CheckServerFails()
    {
        // Each positive counter whose replay is not already running starts one replay fetch for
        // the full stored count, with no success popup.
        int nrSpinnerFails = NordeRen.UserPrefs.GetInt("Lottery_Spins_Server_Fails", 0);
        int nrScratcherFails = NordeRen.UserPrefs.GetInt("Lottery_Scratchers_Server_Fails", 0);

        if (nrSpinnerFails > 0 && !myIsFromServerFail_Spinner)
        {
            CustomUtility.Log("SpinnerFails: " + nrSpinnerFails);
            
            GetSpinsFromServerCoroutine(nrSpinnerFails, false, true);
        }

        if (nrScratcherFails > 0 && !myIsFromServerFail_Scratcher)
        {
            CustomUtility.Log("ScratcherFails: " + nrScratcherFails);

            GetScratchersFromServerCoroutine(nrScratcherFails, false, true);
        }
    }
}
