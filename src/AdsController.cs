/*
 * Drives Chartboost interstitials for two ad points, startup and back-to-map, and does nothing on
 * the Samsung store build. Awake hooks the Chartboost callbacks and caches each point once the
 * stored rank meets its server threshold. ShowAd repeats that rank check, then shows a cached ad
 * at once or after a delay, or else asks for caching. Showing an ad clears
 * FacebookStateMachine.myCheckOnApplicationPause and the finish handlers set it again, so a resume
 * that comes back from an ad neither syncs nor shows another ad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdsController : MonoBehaviour {
    /// <summary>
    /// Last ad point shown. The Android finish handler reads it because its callback carries only a
    /// reason. AD_END means nothing has been shown yet.
    /// </summary>
    private static AdPoints myCurrentAdPoint = AdPoints.AD_END;

    /// <summary>
    /// Set when an ad finishes with reason "click", so the next resume only schedules ResetClicked.
    /// </summary>
    private bool myIsClicked;

    public static event Action onApplicationPauseEvent;

    void Awake() {
        if (InitHandler.storeID == STORE_ID.SAMSUNG_APPSTORE) {
            return;
        }

        Chartboost.didCacheInterstitialEvent += didCacheInterstitialEvent;
        Chartboost.didFailToCacheInterstitialEvent += didFailToCacheInterstitialEvent;
        Chartboost.didFinishInterstitialEvent += didFinishInterstitialEventAndroid;

        CheckCachePoints();
    }

    static void CheckCachePoints() {
        if (InitHandler.storeID == STORE_ID.SAMSUNG_APPSTORE) {
            return;
        }

        if (!myShowAds) {
            return;
        }

        // A point is cached when the rank meets its threshold and it isn't cached yet; the
        // tutorial flag forces a request either way. Example: rank 4 with an AD_START_UP threshold
        // of 5 and no flag requests nothing.
        if ((PlayerRank >= AdPointStartupLevel && !Chartboost.hasCachedInterstitial(AdPoints.AD_START_UP.ToString())) || NordeRen.UserPrefs.GetBool("mixpanel_start_tutorial", false)) {
            Chartboost.cacheInterstitial(AdPoints.AD_START_UP.ToString());
        }
        if ((PlayerRank >= AdPointBackToMapLevel && !Chartboost.hasCachedInterstitial(AdPoints.AD_BACK_TO_MAP.ToString())) || NordeRen.UserPrefs.GetBool("mixpanel_start_tutorial", false)) {
            Chartboost.cacheInterstitial(AdPoints.AD_BACK_TO_MAP.ToString());
        }
    }

    public static void ShowAd(AdPoints anAdPoint, float aDelay = 0f) {
        if (InitHandler.storeID == STORE_ID.SAMSUNG_APPSTORE) {
            return;
        }

        // The key is the enum name, so AD_START_UP reads the same value as AdPointStartupLevel; a
        // missing key gives 0 and lets every rank through.
        if (PlayerRank < NordeRen.ServerPrefs.GetInt(anAdPoint.ToString(), 0) && !NordeRen.UserPrefs.GetBool("mixpanel_start_tutorial", false)) {
            return;
        }

        // If nothing is cached, no ad shows on this call; CheckCachePoints asks for one so a later
        // call can succeed.
        if (myShowAds && Chartboost.hasCachedInterstitial(anAdPoint.ToString())) {
            if (aDelay > 0f) {
                Mixpanel.StartCoroutine(DelayedAdShow(anAdPoint, aDelay));
            }
            else {
                // Recorded so the finish handler knows which point to re-cache and count; the flag
                // is cleared so returning from the ad is not treated as a fresh resume.
                myCurrentAdPoint = anAdPoint;
                FacebookStateMachine.myCheckOnApplicationPause = false;
                Chartboost.showInterstitial(anAdPoint.ToString());
            }
        }
        else {
            CheckCachePoints();
        }
    }

    /// <summary>
    /// After the wait it shows without checking the ads flag or the cache again; ShowAd checked
    /// both before the delay.
    /// </summary>
    static IEnumerator DelayedAdShow(AdPoints anAdPoint, float aDelay) {
        yield return new WaitForSeconds(aDelay);

        myCurrentAdPoint = anAdPoint;
        FacebookStateMachine.myCheckOnApplicationPause = false;
        Chartboost.showInterstitial(anAdPoint.ToString());
    }

    void didCacheInterstitialEvent(string aPoint) {
    }

    void didFailToCacheInterstitialEvent(string aPoint) {
    }

    void didFinishInterstitialEvent(string aPoint, string aReason) {
        // Re-caching the finished point keeps an ad ready for the next ShowAd.
        Chartboost.cacheInterstitial(aPoint);
        if (AdPoints.AD_BACK_TO_MAP.ToString() == aPoint && aReason == "close") {
            int currentAdvertPopupCount = NordeRen.UserPrefs.GetInt("CurrentAdvertPopupCount", 0);
            currentAdvertPopupCount++;
            NordeRen.UserPrefs.SetInt("CurrentAdvertPopupCount", currentAdvertPopupCount);
            NordeRen.UserPrefs.Save();
        }
        if (aReason != "click") {
            FacebookStateMachine.myCheckOnApplicationPause = true;

            int currentAdvertPopupCount = NordeRen.UserPrefs.GetInt("CurrentAdvertPopupCount", 0);
            int advertPopupFrequency = NordeRen.ServerPrefs.GetInt("AdvertPopupFrequency", 0);
            int advertPopupRankLimit = NordeRen.ServerPrefs.GetInt("AdvertPopupRankLimit", 0);

            int rank = RootSingleton.instance.CurrentPlayer.GetRank();
            // Example: with a frequency of 3, back-to-map closes count 1, 2, 3, and on the third
            // close 3 ≥ 3 resets the count and sends the popup. With a frequency of 0, every
            // qualifying close shows it. If the rank or open-popup test fails, the count keeps
            // growing.
            if (AdPoints.AD_BACK_TO_MAP.ToString() == aPoint && rank >= advertPopupRankLimit && currentAdvertPopupCount >= advertPopupFrequency &&
                RootSingleton.instance.myPopupManager.myPopupCounter == 0) {
                NordeRen.UserPrefs.SetInt("CurrentAdvertPopupCount", 0);
                NordeRen.UserPrefs.Save();

                MixPanelHelper.LogRemoveAdsPopup();
                Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_TIRED_OF_ADDS);
            }
        }
        else {
            myIsClicked = true;
        }
    }

    /// <summary>
    /// Same steps as didFinishInterstitialEvent, but the point comes from myCurrentAdPoint.
    /// </summary>
    void didFinishInterstitialEventAndroid(string aReason) {
        Chartboost.cacheInterstitial(myCurrentAdPoint.ToString());
        if (myCurrentAdPoint == AdPoints.AD_BACK_TO_MAP && aReason == "close") {
            int currentAdvertPopupCount = NordeRen.UserPrefs.GetInt("CurrentAdvertPopupCount", 0);
            currentAdvertPopupCount++;
            NordeRen.UserPrefs.SetInt("CurrentAdvertPopupCount", currentAdvertPopupCount);
            NordeRen.UserPrefs.Save();
        }

        if (aReason != "click") {
            FacebookStateMachine.myCheckOnApplicationPause = true;

            int currentAdvertPopupCount = NordeRen.UserPrefs.GetInt("CurrentAdvertPopupCount", 0);
            int advertPopupFrequency = NordeRen.ServerPrefs.GetInt("AdvertPopupFrequency", 0);
            int advertPopupRankLimit = NordeRen.ServerPrefs.GetInt("AdvertPopupRankLimit", 0);

            int rank = RootSingleton.instance.CurrentPlayer.GetRank();
            if (myCurrentAdPoint == AdPoints.AD_BACK_TO_MAP && rank >= advertPopupRankLimit && 
                currentAdvertPopupCount >= advertPopupFrequency && RootSingleton.instance.myPopupManager.myPopupCounter == 0) {
                NordeRen.UserPrefs.SetInt("CurrentAdvertPopupCount", 0);
                NordeRen.UserPrefs.Save();

                MixPanelHelper.LogRemoveAdsPopup();
                Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_TIRED_OF_ADDS);
            }
        }
        else {
            myIsClicked = true;
        }
    }

    /// <summary>
    /// Runs 0.2 s after a resume that followed a click, so the resume after that syncs and shows
    /// ads again.
    /// </summary>
    void ResetClicked() {
        CustomUtility.Log("ResetClicked DONE");
        myIsClicked = false;
        FacebookStateMachine.myCheckOnApplicationPause = true;
    }

    void OnApplicationPause(bool isPause) {
        if (!isPause) {
            if (myIsClicked) {
                CustomUtility.Log("ResetClicked");
                Invoke("ResetClicked", 0.2f);
            }
            else {
                if (onApplicationPauseEvent != null) {
                    onApplicationPauseEvent();
                }

                // Needs the flag restored by a finish handler or ResetClicked, and no in-game
                // request to skip resume handling.
                if (FacebookStateMachine.myCheckOnApplicationPause && !RootSingleton.instance.myIsIngameStopOnApplicationPause) {
                    FB_ServerSyncState syncState = new FB_ServerSyncState();
                    RootSingleton.instance.myFacebookStateMachine.AddState(syncState, false);
                    CustomUtility.Log("FacebookStateMachine FB_ServerSyncState in  OnApplicationPause");

                    // ShowAd still applies its rank and cache checks here.
                    ShowAd(AdPoints.AD_START_UP);
                }
            }
        }
    }

    /// <summary>
    /// Defaults to true; false stops both caching and showing.
    /// </summary>
    public static bool myShowAds {
        get { return NordeRen.UserPrefs.GetBool("ShowAds", true); }
        set { NordeRen.UserPrefs.SetBool("ShowAds", value); }
    }

    /// <summary>
    /// Reads 0 until a rank is stored, so it fails any positive threshold.
    /// </summary>
    static int PlayerRank {
        get { return NordeRen.UserPrefs.GetInt("PlayerRank", 0); }
    }

    static int AdPointStartupLevel {
        get { return NordeRen.ServerPrefs.GetInt("AD_START_UP", 0); }
    }

    static int AdPointBackToMapLevel {
        get { return NordeRen.ServerPrefs.GetInt("AD_BACK_TO_MAP", 0); }
    }
}
