/*
 * Plays ads and purchases through the SDK settings classes and counts what they report, together
 * with popup requests, FSM events and saved prefs. Each test starts the game, flips one switch
 * such as noFill, the store ID, a server pref or myShowAds, and steps the engine until the flow
 * settles. Managers is the lottery manager's GameObject, which the resume tests send
 * OnApplicationPause to.
 */
using System.Collections.Generic;
using com.dummy.unity;
using FyberPlugin;
using UnityEngine;
using Xunit;

// Video ads, interstitials and in-app purchases.
public class F_AdsAndBillingTests : F_Base
{
    static GameObject Managers { get { return RootSingleton.instance.myLotteryManager.gameObject; } }

    static void OpenCurrencyShop()
    {
        Scene.CurrencyShop.SetActive(true);
    }

    [Fact]
    public void A_watched_coin_video_pays_fifteen_and_no_video_says_so()
    {
        Start();
        OpenCurrencyShop();
        List<PopUpScreen> popups = Requests();
        // One watched rewarded video pays 15 coins and raises a single PUS_FREE_COINS_VIDEO
        // request.
        Tap(Scene.CurrencyShop.transform.Find("FreeCoinsVideo"));
        Until(() => ThePlayer.GetCurrentCoinAmount() == 15);
        Assert.Equal(new[] { PopUpScreen.PUS_FREE_COINS_VIDEO }, popups);

        // With noFill, the second tap raises PUS_NO_VIDEO and pays nothing, so the coins stay at
        // 15.
        FyberSettings.noFill = true;
        Tap(Scene.CurrencyShop.transform.Find("FreeCoinsVideo"));
        Until(() => popups.Count == 2);
        Assert.Equal(PopUpScreen.PUS_NO_VIDEO, popups[1]);
        Assert.Equal(15, ThePlayer.GetCurrentCoinAmount());
    }

    [Fact]
    public void On_the_samsung_store_the_coin_video_button_has_no_video()
    {
        Start();
        OpenCurrencyShop();
        // The store is switched after the shop opens. The tap still answers with PUS_NO_VIDEO at
        // once, and no ad starts within 5 steps.
        InitHandler.storeID = STORE_ID.SAMSUNG_APPSTORE;
        List<PopUpScreen> popups = Requests();
        Tap(Scene.CurrencyShop.transform.Find("FreeCoinsVideo"));
        Assert.Equal(new[] { PopUpScreen.PUS_NO_VIDEO }, popups);
        EngineHost.Run(5);
        Assert.Equal(0, FyberSettings.adsStarted);
    }

    [Fact]
    public void The_video_sdk_starts_and_mutes_music_and_spinner_while_an_ad_plays()
    {
        Start();
        Assert.Equal("local-app", FyberSettings.appId);
        // The music volume is saved before the ad so its return can be checked. The step after the
        // ad starts mutes the playlist and hides the spinner; the next step restores 0.7.
        PlayerPrefs.SetFloat("PlayerMusicVolume", 0.7f);
        GameObject spinner = GameObject.FindWithTag("AdLoadingSpinner").GetComponent<AdLoadingSpinnerScript>().mySpinner;
        FyberManager.ShowRewardedVideoAD("coins");
        Assert.True(spinner.activeSelf);
        Until(() => FyberSettings.adsStarted == 1);
        EngineHost.Step();
        Assert.Equal(0f, MasterAudio.PlaylistMasterVolume);
        Assert.False(spinner.activeSelf);
        EngineHost.Step();
        Assert.Equal(0.7f, MasterAudio.PlaylistMasterVolume);
    }

    [Fact]
    public void An_interstitial_video_is_asked_for_every_second_time_while_ads_are_on()
    {
        Start();
        // The first request starts nothing and the second one does. With myShowAds off, two more
        // requests start none.
        FyberManager.ShowInterstitialAD();
        EngineHost.Run(4);
        Assert.Equal(0, FyberSettings.adsStarted);
        FyberManager.ShowInterstitialAD();
        EngineHost.Run(4);
        Assert.Equal(1, FyberSettings.adsStarted);
        AdsController.myShowAds = false;
        for (int i = 0; i < 2; i++) FyberManager.ShowInterstitialAD();
        EngineHost.Run(4);
        Assert.Equal(1, FyberSettings.adsStarted);
    }

    [Fact]
    public void A_resume_syncs_and_shows_the_start_up_ad_which_rearms_the_resume_check_when_closed()
    {
        Start();
        FacebookStateMachine.myCheckOnApplicationPause = true;
        // With the resume check armed, a resume shows the start-up interstitial and disarms the
        // check. One step rearms it, and the next finds the interstitial cached again.
        Managers.SendMessage("OnApplicationPause", false);
        Assert.Equal(new[] { "AD_START_UP" }, Chartboost.shownInterstitials);
        Assert.False(FacebookStateMachine.myCheckOnApplicationPause);
        EngineHost.Step();
        Assert.True(FacebookStateMachine.myCheckOnApplicationPause);
        EngineHost.Step();
        Assert.True(Chartboost.hasCachedInterstitial("AD_START_UP"));

        // After a click the next resume only re-arms, a fifth of a second later.
        Chartboost.finishReason = "click";
        AdsController.ShowAd(AdPoints.AD_START_UP);
        EngineHost.Run(2);
        Managers.SendMessage("OnApplicationPause", false);
        // The count of two is the first resume's ad plus the direct ShowAd, so this resume showed
        // nothing.
        Assert.Equal(2, Chartboost.shownInterstitials.Count);
        Assert.False(FacebookStateMachine.myCheckOnApplicationPause);
        EngineHost.Step(0.25f);
        Assert.True(FacebookStateMachine.myCheckOnApplicationPause);
    }

    [Fact]
    public void Closing_back_to_map_ads_counts_and_the_frequency_brings_the_tired_of_ads_popup()
    {
        Start();
        // With a frequency of 2, the first back-to-map ad only counts to 1. The second raises
        // PUS_TIRED_OF_ADDS and resets the count to 0.
        NordeRen.ServerPrefs.SetInt("AdvertPopupFrequency", 2);
        List<PopUpScreen> popups = Requests();
        AdsController.ShowAd(AdPoints.AD_BACK_TO_MAP);
        EngineHost.Run(2);
        Assert.Equal(1, NordeRen.UserPrefs.GetInt("CurrentAdvertPopupCount"));
        Assert.Empty(popups);
        AdsController.ShowAd(AdPoints.AD_BACK_TO_MAP);
        EngineHost.Run(2);
        Assert.Equal(new[] { PopUpScreen.PUS_TIRED_OF_ADDS }, popups);
        Assert.Equal(0, NordeRen.UserPrefs.GetInt("CurrentAdvertPopupCount"));
    }

    [Fact]
    public void No_interstitial_below_the_rank_of_its_point_without_the_ads_flag_or_on_samsung()
    {
        Start();
        // Each of the first three calls is blocked by one condition in turn: a required rank of 5,
        // myShowAds off, then the Samsung store. Only the Google Play call shows.
        NordeRen.ServerPrefs.SetInt("AD_START_UP", 5);
        AdsController.ShowAd(AdPoints.AD_START_UP);
        NordeRen.ServerPrefs.SetInt("AD_START_UP", 0);
        AdsController.myShowAds = false;
        AdsController.ShowAd(AdPoints.AD_START_UP);
        AdsController.myShowAds = true;
        InitHandler.storeID = STORE_ID.SAMSUNG_APPSTORE;
        AdsController.ShowAd(AdPoints.AD_START_UP);
        Assert.Empty(Chartboost.shownInterstitials);
        InitHandler.storeID = STORE_ID.GOOGLE_PLAY;
        AdsController.ShowAd(AdPoints.AD_START_UP);
        Assert.Single(Chartboost.shownInterstitials);
    }

    [Fact]
    public void A_failed_cache_is_not_taken_for_a_finished_ad()
    {
        // noFill is set before Start so the first cache fails. Three steps later, neither the
        // advert count nor the resume check has moved the way a finished ad moves them.
        Chartboost.noFill = true;
        Start();
        EngineHost.Run(3);
        Assert.Equal(0, NordeRen.UserPrefs.GetInt("CurrentAdvertPopupCount"));
        Assert.False(FacebookStateMachine.myCheckOnApplicationPause);
    }

    [Fact]
    public void The_store_prices_are_kept_and_an_unpaid_purchase_fails_and_reactivates_its_button()
    {
        Start();
        // The store's price is kept in PlayerPrefs under the product ID.
        Assert.Equal("$0.99", PlayerPrefs.GetString("ball_usa"));
        List<object> failed = Watch(PMMessageType.PM_IN_APP_PURCHASE_FAILED);
        // The label is blanked first, so the "0" asserted later shows the failure path rewrote it.
        Scene.Spinner.myNrSpinsLabel.text = "";
        Lottery.BuySpins();
        Assert.Equal("Process", Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent);
        Until(() => failed.Count == 1);
        Assert.Equal("Failed", Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent);
        Assert.Equal("0", Scene.Spinner.myNrSpinsLabel.text);
        Assert.True(FacebookStateMachine.myCheckOnApplicationPause);
        // The failed purchase grants no spins and leaves the resume check armed.
        Assert.Equal(0, Lottery.NrSpinsLeft());
    }

    [Fact]
    public void A_paid_purchase_with_a_receipt_the_backend_calls_invalid_is_not_granted()
    {
        Start();
        DummyStore.paid = true;
        Lottery.BuyScratchers();
        // The dummy store reports payment, but the receipt is refused. The flow fails, and no
        // scratcher is added even 10 steps later.
        Until(() => Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent == "Failed");
        Assert.True(NordeRen.UserPrefs.GetBool("mixpanel_start_tutorial"));
        EngineHost.Run(10);
        Assert.Equal(0, Lottery.NrScratchersLeft());
    }

    [Fact]
    public void Without_a_product_list_a_purchase_fails_at_once()
    {
        // Only the scene is built, without Start, so there is no product list. The purchase fails
        // within the same call, and no spinner product reaches the store.
        Scene.Build();
        Lottery.BuySpins();
        Assert.Equal("Failed", Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent);
        Assert.Empty(DummyStore.purchaseRequests.FindAll(p => p.EndsWith(".spinner")));
    }

    [Fact]
    public void Restoring_purchases_reports_restored()
    {
        Start();
        // A restore goes to Process at once and to Restored once the store answers.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_RESTORE_ITEMS);
        Assert.Equal("Process", Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent);
        Until(() => Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent == "Restored");
    }
}
