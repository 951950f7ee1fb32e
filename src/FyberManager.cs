/*
 * Starts the Fyber SDK, requests ads through two static methods, and plays each ad as soon as the
 * SDK reports it available. OnAdAvailable stores the ad in a field for its format and starts it at
 * once. OnAdStarted mutes the music playlist, and OnAdFinished restores it from the
 * PlayerMusicVolume preference. Handlers are attached to the static FyberCallback events in
 * OnEnable and detached in OnDisable. Nearly every callback also stops the spinner on the object
 * tagged AdLoadingSpinner, which the rewarded request starts.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;
using FyberPlugin;
using SeldeVik;

public class FyberManager : MonoBehaviour
{
	//get the App ID and security token from your app in the fyber marketplace, then paste them here:
	public string AppID_IOS;
	public string AppID_Android;
	public string SecurityToken;
	public string SecurityToken_Android;
	public bool EnableLogging = false;
	private static string _credentialsToken;

	private Settings mySettings;

	/// <summary>
	/// Holds an ad from its availability callback until it is started; null means nothing is
	/// pending for that format.
	/// </summary>
	private Ad myRewardedVideoAd = null;
	private Ad myInterstitialAd = null;

	/// <summary>
	/// Unity calls OnEnable before Start, so the callback handlers are already attached when the
	/// SDK is started here.
	/// </summary>
	void Start ()
	{
		FyberLogger.EnableLogging (this.EnableLogging);
		UnityEngine.Debug.Log ("Initializing Fyber with AppID" + AppID_Android);
		this.mySettings = Fyber.With (AppID_Android).WithSecurityToken (SecurityToken_Android).Start ();
	}

	void OnEnable ()
	{
		// Each += has a matching -= in OnDisable; the events are static, so a handler left
		// attached would keep calling into a destroyed component.
		FyberCallback.NativeError += OnNativeExceptionReceived;
		FyberCallback.AdAvailable += OnAdAvailable;
		FyberCallback.AdNotAvailable += OnAdNotAvailable;
		FyberCallback.RequestFail += OnRequestFail;
		FyberCallback.AdStarted += OnAdStarted;
		FyberCallback.AdFinished += OnAdFinished;
		FyberCallback.VirtualCurrencySuccess += OnCurrencyResponse;
		FyberCallback.VirtualCurrencyError += this.OnCurrencyErrorResponse;

		// If no object has the tag, or it lacks the component, the null dereference throws and is
		// caught here, so the only effect is a log line.
		try {
			GameObject.FindGameObjectWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().StopSpinner();
		}
		catch(Exception)
		{
			UnityEngine.Debug.Log("Couldn't find AdLoadingSpinner");
		}
		
	}

	void OnDisable ()
	{
		FyberCallback.NativeError -= OnNativeExceptionReceived;
		FyberCallback.AdAvailable -= OnAdAvailable;
		FyberCallback.AdNotAvailable -= OnAdNotAvailable;
		FyberCallback.RequestFail -= OnRequestFail;
		FyberCallback.AdStarted -= OnAdStarted;
		FyberCallback.AdFinished -= OnAdFinished;
		FyberCallback.VirtualCurrencySuccess -= this.OnCurrencyResponse;
		FyberCallback.VirtualCurrencyError -= this.OnCurrencyErrorResponse;

		try {
			GameObject.FindGameObjectWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().StopSpinner();
		}
		catch(Exception)
		{
			UnityEngine.Debug.Log("Couldn't find AdLoadingSpinner");
		}
	}

	/// <summary>
	/// Only logs the reward outcome; no currency is credited anywhere in this class.
	/// </summary>
	public void OnCurrencyResponse (VirtualCurrencyResponse response)
	{
		UnityEngine.Debug.Log ("Delta of coins: " + response.DeltaOfCoins + ". Transaction ID: " + response.LatestTransactionId + ".\nCurrency ID: " + response.CurrencyId + ". Currency Name: " + response.CurrencyName);

	}

	public void OnCurrencyErrorResponse (VirtualCurrencyErrorResponse vcsError)
	{
		UnityEngine.Debug.Log (string.Format ("Delta of coins request failed.\nError Type: {0}" + "\nError Code: {1}" + "\nError Message: {2}", vcsError.Type, vcsError.Code, vcsError.Message));


	}


	/// <summary>
	/// Stores the ad in the field for its format and immediately starts it through the matching
	/// Show method, which clears the field again; formats other than rewarded video and
	/// interstitial are only logged.
	/// </summary>
	void OnAdAvailable (Ad ad)
	{

		UnityEngine.Debug.Log ("Ad available: " + ad.AdFormat);
		switch (ad.AdFormat) {
		case (AdFormat.REWARDED_VIDEO):
			myRewardedVideoAd = ad;
			ShowRewardedVideo ();
			break;

		case (AdFormat.INTERSTITIAL):
			myInterstitialAd = ad;
			ShowInterstitialVideo ();
			break;
		}
	}

	void ShowRewardedVideo ()
	{
		if (myRewardedVideoAd != null) {
			myRewardedVideoAd.Start ();
			myRewardedVideoAd = null;
		}
	}

	void ShowInterstitialVideo ()
	{
		if (myInterstitialAd != null) {
			myInterstitialAd.Start ();
			myInterstitialAd = null;
		}
	}

	void OnAdStarted (Ad ad)
	{
		// Zeroing the playlist volume silences music during the ad; BratazoHelper is told rewarded
		// for rewarded videos and interstitial for every other format.
		MasterAudio.PlaylistMasterVolume = 0f;
		BratazoHelper.VideoStarted (ad.AdFormat == AdFormat.REWARDED_VIDEO ? "rewarded" : "interstitial");
		switch (ad.AdFormat) {
		case (AdFormat.REWARDED_VIDEO):
			myRewardedVideoAd = null;
			break;

		case (AdFormat.INTERSTITIAL):
			myInterstitialAd = null;
			break;
		}
		try {
			GameObject.FindGameObjectWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().StopSpinner();
		}
		catch(Exception)
		{
			UnityEngine.Debug.Log("Couldn't find AdLoadingSpinner");
		}
	}

	void OnAdFinished (AdResult result)
	{
		// Music returns to the saved PlayerMusicVolume, not to its level before the ad; if that
		// key was never saved, GetFloat yields 0.
		MasterAudio.PlaylistMasterVolume = PlayerPrefs.GetFloat ("PlayerMusicVolume");
		switch (result.AdFormat) {
		case (AdFormat.REWARDED_VIDEO):
			UnityEngine.Debug.Log ("rewarded video closed with result: " + result.Status + "and message: " + result.Message);
			BratazoHelper.VideoFinished ("rewarded", result.Status, result.Message, "unknown");
			break;

		case (AdFormat.INTERSTITIAL):
			UnityEngine.Debug.Log ("interstitial video closed with result: " + result.Status + "and message: " + result.Message);
			BratazoHelper.VideoFinished ("interstitial", result.Status, result.Message, "unknown");
			break;
		}
		try {
			GameObject.FindGameObjectWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().StopSpinner();
		}
		catch(Exception)
		{
			UnityEngine.Debug.Log("Couldn't find AdLoadingSpinner");
		}
	}

	/// <summary>
	/// Stopping the spinner here means a rewarded request that finds no ad does not leave the
	/// spinner running.
	/// </summary>
	void OnAdNotAvailable (AdFormat adFormat)
	{
		switch (adFormat) {
		case (AdFormat.REWARDED_VIDEO):
			myRewardedVideoAd = null;
			break;

		case (AdFormat.INTERSTITIAL):
			myInterstitialAd = null;
			break;
		}
		try {
			GameObject.FindGameObjectWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().StopSpinner();
		}
		catch(Exception)
		{
			UnityEngine.Debug.Log("Couldn't find AdLoadingSpinner");
		}
	}

	void OnRequestFail (RequestError error)
	{
		UnityEngine.Debug.Log ("FyberManager - OnRequestError: " + error.Description);
		try {
			GameObject.FindGameObjectWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().StopSpinner();
		}
		catch(Exception)
		{
			UnityEngine.Debug.Log("Couldn't find AdLoadingSpinner");
		}
	}

	void OnNativeExceptionReceived (string message)
	{
		UnityEngine.Debug.Log ("OnNativeExceptionReceived: " + message);
		try {
			GameObject.FindGameObjectWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().StopSpinner();
		}
		catch(Exception)
		{
			UnityEngine.Debug.Log("Couldn't find AdLoadingSpinner");
		}
	}

	/// <summary>
	/// Requests an interstitial on every second call using the saved ShowAdThisMatch flag: it
	/// defaults to false, so call one sets it true and requests nothing, and call two sets it false
	/// and requests. When ShowAds is false, nothing is requested and the flag is left unchanged.
	/// </summary>
	public static void ShowInterstitialAD ()
	{
		UnityEngine.Debug.Log ("FyberManager::ShowInterstitialAD: ");

		bool adsEnabled = NordeRen.UserPrefs.GetBool ("ShowAds", true);
		bool showAdThisMatch = NordeRen.UserPrefs.GetBool ("ShowAdThisMatch", false);

		// The else binds to the inner if, so the flag toggles only while ads are enabled.
		if (adsEnabled)
			if (showAdThisMatch) {
				NordeRen.UserPrefs.SetBool ("ShowAdThisMatch", false);
				InterstitialRequester interstitialRequester = InterstitialRequester.Create ();
				interstitialRequester.Request ();
			} else
				NordeRen.UserPrefs.SetBool ("ShowAdThisMatch", true);
	}

	public static void ShowRewardedVideoAD (string currencyName)
	{
		UnityEngine.Debug.Log ("FyberManager::ShowRewardedVideoAD: " + currencyName);

		// Attaches a currency request for currencyName to the rewarded video request, with the
		// SDK's own reward and completion notices turned off; the result reaches
		// OnCurrencyResponse or OnCurrencyErrorResponse.
		VirtualCurrencyRequester vcsReq = VirtualCurrencyRequester.Create ().NotifyUserOnReward (false).ForCurrencyId (currencyName);
		RewardedVideoRequester rewardVideoReq = RewardedVideoRequester.Create ().NotifyUserOnCompletion (false).WithVirtualCurrencyRequester (vcsReq);

		rewardVideoReq.Request ();

		try {
			// The spinner runs until the next ad callback, such as OnAdStarted, OnAdNotAvailable
			// or OnRequestFail, stops it.
			GameObject.FindGameObjectWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().StartSpinner();
		}
		catch(Exception)
		{
			UnityEngine.Debug.Log("Couldn't find AdLoadingSpinner");
		}

	}

}
