/*
 * Sends Countly analytics events for purchases, daily spins, matches, tournaments, tutorial
 * completion and friend challenges. Every event is tagged with one shared segmentation dictionary
 * of device and player facts. Init fills that dictionary once. Each Log method then bumps a
 * counter saved in NordeRen.UserPrefs, builds a CountlyEvent pointing at the dictionary, refreshes
 * the changing player values through UpdateSegmentation and posts it. Event-specific keys are
 * added just before posting and removed right after, so between calls the dictionary holds only
 * the shared keys.
 */
using Prime31;
using System.Collections.Generic;
using UnityEngine;
using SeldeVik;

public static class MixPanelHelper
{
	/// <summary>
	/// Shared by all events: each CountlyEvent is given this same instance rather than a dictionary
	/// of its own.
	/// </summary>
	private static Dictionary<string, string> mySegmentation = new Dictionary<string, string>(10);

    /// <summary>
    /// Stamps the Countly app version and fills the base segmentation; aToken and enableLogging are
    /// not read. Call it once, because SetSegmentation uses Add, which throws when a key already
    /// exists.
    /// </summary>
    public static void Init(string aToken, bool enableLogging)
    {
        Countly.Instance.AppVersion = CurrentBundleVersion.version;

        SetSegmentation();
    }

    public static void ReceiveMessage(EventMessage aMessage)
    {
    }

	/// <summary>
	/// Fills the dictionary with device, store, play-time, purchase-count, Bratazo and sign-in
	/// facts using Add, so it relies on the dictionary starting empty.
	/// </summary>
	private static void SetSegmentation(){
		mySegmentation.Add("DeviceModel", SystemInfo.deviceModel);
        mySegmentation.Add("Os", SystemInfo.operatingSystem);
        mySegmentation.Add("GameVersion", CurrentBundleVersion.version);
        mySegmentation.Add("AppStore", InitHandler.storeID.ToString());
        mySegmentation.Add("TotalGameplayTime", RootSingleton.instance.GetTotalGamePlayTime(false).ToString());
        mySegmentation.Add("TotalTransactions", NordeRen.UserPrefs.GetInt("Total_Transactions", 0).ToString());
        mySegmentation.Add("BratazoMode", BratazoEngine.instance.bratazoMode);
		CustomUtility.Log("SetSegmentation - BratazoMode: " + BratazoEngine.instance.bratazoMode);
        mySegmentation.Add("FacebookConnected", FacebookCombo.isSessionValid().ToString());

	    // Play Game Services sign-in is queried only off the Amazon store; on Amazon the value
	    // goes to SetSuperproperty instead of the dictionary.
	    if (InitHandler.storeID != STORE_ID.AMAZON_APPSTORE)
	    {
	        mySegmentation.Add("PlayGameServicesConnected", PlayGameServices.isSignedIn().ToString());
	    }
		else
		{
	        SetSuperproperty("PlayGameServicesConnected", "False");
		}
	}

	/// <summary>
	/// The indexer adds a missing key and replaces an existing one, so RankReached and
	/// CurrencyBalance appear on the first call and later calls never throw.
	/// </summary>
	public static void UpdateSegmentation(){
		CustomUtility.Log("UpdateSegmentation - BratazoMode: " + BratazoEngine.instance.bratazoMode);
		mySegmentation["BratazoMode"] = BratazoEngine.instance.bratazoMode;
        mySegmentation["RankReached"] = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
        mySegmentation["TotalGameplayTime"] = RootSingleton.instance.GetTotalGamePlayTime(false).ToString();
        mySegmentation["CurrencyBalance"] = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount().ToString();
        mySegmentation["TotalTransactions"] = NordeRen.UserPrefs.GetInt("Total_Transactions", 0).ToString();
	}

    public static void Updatesuperproperties()
    {
    }

    public static void SetSuperproperty(string aKey, object aValue)
    {
    }

    public static void LogNewUser()
    {
    }

    public static void LogLaunchApp()
    {
    }

    public static void SetDailyFirstConnection()
    {
    }

    /// <summary>
    /// Records the purchase with Bratazo, then counts it and posts a Transaction event whose Sum is
    /// the US price from server prefs. The counter is saved before UpdateSegmentation reads it, so
    /// a player with 4 earlier purchases sends TotalTransactions 5.
    /// </summary>
    public static void LogTransaction(PurchasableItem item, bool validityChecked)
    {
        BratazoHelper.PurchaseMonetary(item, validityChecked);

		string myEvent = "Transaction";

		int totalPurchases = NordeRen.UserPrefs.GetInt("Total_Transactions", 0);
		totalPurchases ++;
		NordeRen.UserPrefs.SetInt ("Total_Transactions", totalPurchases);
		NordeRen.UserPrefs.Save ();

		// Event-only keys must be removed after posting, or the next Add of the same key throws.
		mySegmentation.Add ("ProductID", item.Id);

		mySegmentation.Add ("ReceiptChecked", validityChecked.ToString());

		CountlyEvent c = new CountlyEvent ();
		c.Count = 1;
		c.Key = myEvent;
		c.Segmentation = mySegmentation;
		c.Sum = (double)GetUsPriceFromTier (item.Id);
		// c.Segmentation refers to the same dictionary, so refreshing it after the assignment
		// still reaches this event.
		UpdateSegmentation ();
		Countly.Instance.PostEvent (c);

		mySegmentation.Remove ("ProductID");
		mySegmentation.Remove ("ReceiptChecked");
    }

    /// <summary>
    /// Follows LogTransaction's pattern without the Bratazo call or a Sum; the
    /// CancelledTransactions counter is saved but not added to the segmentation.
    /// </summary>
    public static void LogTransactionCancelled(PurchasableItem item)
    {
		string myEvent = "TransactionCancelled";

		int totalCancelled = NordeRen.UserPrefs.GetInt ("CancelledTransactions", 0);
		totalCancelled ++;
		CountlyEvent c = new CountlyEvent ();
		c.Count = 1;
		NordeRen.UserPrefs.SetInt ("CancelledTransactions", totalCancelled);
		NordeRen.UserPrefs.Save ();

		mySegmentation.Add ("ProductID", item.Id);
		c.Key = myEvent;
		c.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (c);

		mySegmentation.Remove ("ProductID");
    }

    public static void LogTransactionFailed(PurchasableItem item)
    {
		string myEvent = "TransactionFailed";

		int totalFailed = NordeRen.UserPrefs.GetInt ("FailedTransactions", 0);
		totalFailed ++;
		CountlyEvent c = new CountlyEvent ();
		c.Count = 1;
		NordeRen.UserPrefs.SetInt ("FailedTransactions", totalFailed);
		NordeRen.UserPrefs.Save ();

		mySegmentation.Add ("ProductID", item.Id);
		c.Key = myEvent;
		c.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (c);

		mySegmentation.Remove ("ProductID");
    }

    /// <summary>
    /// Counts into InvalidTransactions; ProductID is removed after posting, like in the other
    /// purchase events.
    /// </summary>
    public static void LogInvalidReceipt(PurchasableItem item)
    {
		string myEvent = "TransactionInvalidReceipt";

		int totalinvalid = NordeRen.UserPrefs.GetInt ("InvalidTransactions", 0);
		totalinvalid ++;
		CountlyEvent c = new CountlyEvent ();
		c.Count = 1;
		NordeRen.UserPrefs.SetInt ("InvalidTransactions", totalinvalid);
		NordeRen.UserPrefs.Save ();

		mySegmentation.Add ("ProductID", item.Id);
		c.Key = myEvent;
		c.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (c);

		mySegmentation.Remove ("ProductID");
    }

    public static void LogSearchingForPlayerFail(LevelType aType)
    {
    }

    public static void LogSwitchedDevice()
    {
    }

    /// <summary>
    /// Adds no event-specific keys, so the event carries only the shared segmentation.
    /// </summary>
    public static void LogCollectedDailySpin()
    {
		string eventKey = "CollectedDailySpin";

		int totalDailySpins = NordeRen.UserPrefs.GetInt ("NrCollectedDailySpins", 0);
		totalDailySpins ++;
		NordeRen.UserPrefs.SetInt ("NrCollectedDailySpins", totalDailySpins);
		NordeRen.UserPrefs.Save ();

		CountlyEvent countlyEvent = new CountlyEvent ();
		countlyEvent.Count = 1;
		countlyEvent.Key = eventKey;
		countlyEvent.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (countlyEvent);
    }

    public static void LogLotteryPrize(LotteryPrize aPrize)
    {
    }

    /// <summary>
    /// Won is the bool as text ("True" or "False") and Level is the match name. Both keys are
    /// removed after posting so that LogTournamentPlayed can add them again.
    /// </summary>
    public static void LogMatchedPlayed(bool won, string matchName)
    {
		int totalMatches = NordeRen.UserPrefs.GetInt ("Nr1on1Played", 0);
		totalMatches ++;
		NordeRen.UserPrefs.SetInt ("Nr1on1Played", totalMatches);
		NordeRen.UserPrefs.Save ();

		CountlyEvent countlyEvent = new CountlyEvent ();
		countlyEvent.Count = 1;
		countlyEvent.Key = "1on1";
		mySegmentation.Add("Won", won.ToString ());
		mySegmentation.Add("Level", matchName);
		countlyEvent.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (countlyEvent);

		mySegmentation.Remove ("Won");
		mySegmentation.Remove("Level");
    }

    /// <summary>
    /// Same as LogMatchedPlayed, but counted in NrTournamentsPlayed and posted under the Tournament
    /// key.
    /// </summary>
    public static void LogTournamentPlayed(bool won, string matchName)
    {
		int totalMatches = NordeRen.UserPrefs.GetInt ("NrTournamentsPlayed", 0);
		totalMatches ++;
		NordeRen.UserPrefs.SetInt ("NrTournamentsPlayed", totalMatches);
		NordeRen.UserPrefs.Save ();

		CountlyEvent countlyEvent = new CountlyEvent ();
		countlyEvent.Count = 1;
		countlyEvent.Key = "Tournament";
		mySegmentation.Add("Won", won.ToString ());
		mySegmentation.Add("Level", matchName);
		countlyEvent.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (countlyEvent);

		mySegmentation.Remove ("Won");
		mySegmentation.Remove("Level");
    }

    public static void LogClearedTutorial()
    {
		CountlyEvent countlyEvent = new CountlyEvent ();
		countlyEvent.Count = 1;
		countlyEvent.Key = "ClearedTutorial";
		countlyEvent.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (countlyEvent);
    }

	public static void LogNotEnoughConinsPopup(int amountSuggested)
	{
	}

    public static void LogiOSPushDeviceToken(string aDeviceToken)
    {
    }

    public static void LogAndroidGCMToken(string aDeviceToken)
    {
    }

    public static void LogRemoveAdsPopup()
    {
    }

    /// <summary>
    /// Counts sent challenges; LogChallengeReceived keeps its own NrFriendChallengesAccepted
    /// counter.
    /// </summary>
    public static void LogChallengeFriend()
    {
		int totalChallenges = NordeRen.UserPrefs.GetInt ("NrFriendChallenges", 0);
		totalChallenges ++;
		NordeRen.UserPrefs.SetInt ("NrFriendChallenges", totalChallenges);
		NordeRen.UserPrefs.Save ();
		CountlyEvent countlyEvent = new CountlyEvent ();
		countlyEvent.Count = 1;
		countlyEvent.Key = "SendFriendChallenge";
		countlyEvent.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (countlyEvent);
    }

    public static void LogChallengeReceived()
    {
		int totalChallenges = NordeRen.UserPrefs.GetInt ("NrFriendChallengesAccepted", 0);
		totalChallenges ++;
		NordeRen.UserPrefs.SetInt ("NrFriendChallengesAccepted", totalChallenges);
		NordeRen.UserPrefs.Save ();
		CountlyEvent countlyEvent = new CountlyEvent ();
		countlyEvent.Count = 1;
		countlyEvent.Key = "AcceptedFriendChallenge";
		countlyEvent.Segmentation = mySegmentation;
		UpdateSegmentation ();
		Countly.Instance.PostEvent (countlyEvent);
    }

    public static void LogGumblerMatchPlayed(string aPot, long aMaxNrPlayers, bool publicGame)
    {
    }

    public static void LogGumblerInfoScreenOpened()
    {
    }

    public static void LogGumblerOpenButtonPressed(bool installed)
    {
    }

    private static int GetBirthYear(string mmddyyyy)
    {
        return 0;
    }

    private static string GetGender(string gender)
    {
        return "Unknown";
    }
	/// <summary>
	/// Cuts off the prefix by its length alone, without comparing characters, and looks the rest up
	/// in server prefs. For example, "com.calrevios.sdb2.coins_1" becomes "coins_1". An id shorter
	/// than the prefix makes Substring throw.
	/// </summary>
	public static float GetUsPriceFromTier(string aProductIdentifier)
	{
		string key = "com.calrevios.sdb2.";

		string realProductID = aProductIdentifier.Substring (key.Length);

		string priceString = NordeRen.ServerPrefs.GetString (realProductID, string.Empty);

		float priceInFloat = 0;
		// A missing entry comes back as an empty string, which fails to parse, so unknown products
		// report a price of 0.
		if (float.TryParse (priceString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out priceInFloat))
		{
			return priceInFloat;
		}

		return 0;
	}

	public static string GetMixpanelDate()
	{
		return string.Empty;
	}
}
