/*
 * Drives the ball shop screen with widget messages (OnPress, OnDrag, OnTriggerEnter, Upgrade) and
 * Postmaster messages, then reads back its labels, roots and per-ball states. Balls are addressed
 * by index within the active brand. Ball states read back as numbers: 6.0 marks the equipped ball
 * and 5.0 an owned one. Prefs the shop reads are set before its object is activated.
 */
using System.Collections.Generic;
using System.Linq;
using SerializableData;
using UnityEngine;
using Xunit;

// The ball shop: browsing by brand, the carousel, buying and equipping, videos, unlocks.
public class F_BallShopTests : F_Base
{
    // Starts the game and shows the ball shop (a screen, hidden after the first frame).
    static void OpenShop()
    {
        Start();
        Shop.gameObject.SetActive(true);
    }

    [Fact]
    public void Shop_opens_on_classica_and_a_tab_fills_the_carousel_with_bars_by_state()
    {
        // The coin price set here before opening is the 777 shown for APEX_LASER below.
        NordeRen.ServerPrefs.SetInt("APEX_LASER", 777);
        NordeRen.ServerPrefs.Save();
        OpenShop();
        // CLASSICA opens with ten balls. THUNDER is first and equipped, and the fourth is locked
        // with a rank-5 label.
        Assert.Equal(10, Shop.myActiveBalls.myObjects.Count);
        Assert.Equal("CLASSICA_THUNDER", Shop.myTitleLabel.text);
        Assert.True(Shop.myEquippedRoot.activeSelf && Item(0).myEquippedRoot.activeSelf);
        Assert.True(Item(3).myLockedRoot.activeSelf);
        Assert.Equal(Language.Get("MAP_LEVEL").Replace("_TAG_", "5"), Item(3).myLockLabel.text);

        Pick(BallBrands.APEX, 0);
        Assert.Equal(2, Shop.myActiveBalls.myObjects.Count);
        Assert.Equal("APEX_LASER", Shop.myTitleLabel.text);
        // The first APEX ball is sold for coins or for videos, with three videos to watch.
        Assert.True(Shop.myPurchaseRoot.activeSelf && Shop.myVideoRoot.activeSelf && !Shop.myInAppPurchaseRoot.activeSelf);
        Assert.Equal("777 " + CustomUtility.Coin, Shop.myCoinCostLabel.text);
        Assert.Equal("Watch 3", Shop.myNrVideodLabel.text);

        // The second APEX ball is a real-money ball, priced by the store at $0.99.
        Item(1).SendMessage("OnPress", false);
        Assert.True(Shop.myInAppPurchaseRoot.activeSelf && Item(1).myRealMoneyRoot.activeSelf && !Shop.myPurchaseRoot.activeSelf);
        Assert.Equal("$0.99", Shop.myPriceLabel.text);

        Pick(BallBrands.AVIAN, 1);
        // The second AVIAN ball shows the spinner root and the BALLSHOP_LOCKED text instead of a
        // rank.
        Assert.True(Shop.mySpinnerRoot.activeSelf && Item(1).myLockedRoot.activeSelf);
        Assert.Equal(Language.Get("BALLSHOP_LOCKED"), Item(1).myLockLabel.text);
    }

    [Fact]
    public void A_gym_message_switches_brand_and_centres_its_ball()
    {
        OpenShop();
        Pick(BallBrands.APEX, 0);
        // The gym popup switches back to CLASSICA and selects ball 4, BRAZIL.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_GYM, PopupMessage.Create(new BallPopupMessage { myBallBrand = BallBrands.CLASSICA, myBallIndex = 4 }));
        Assert.Equal(10, Shop.myActiveBalls.myObjects.Count);
        Assert.Equal("CLASSICA_BRAZIL", Shop.myTitleLabel.text);
    }

    [Fact]
    public void A_tap_centres_the_ball_and_keeps_only_nearby_textures()
    {
        OpenShop();
        List<object> active = Watch(PMMessageType.PM_BALLSHOP_ACTIVEBALL);
        // Ball 3 is placed 300 units right, so centring it springs the panel to -300 at strength
        // 8.
        Item(3).transform.localPosition = new Vector3(300f, 0f, 0f);
        Item(3).SendMessage("OnPress", false);
        SpringPanel spring = Shop.myDraggablePanel.GetComponent<SpringPanel>();
        Assert.Equal(-300f, spring.target.x);
        Assert.Equal(8f, spring.strength);
        Assert.Equal(new object[] { 3 }, active);
        Assert.Equal("CLASSICA_GERMANY", Shop.myTitleLabel.text);
        bool[] loaded = Shop.myActiveBalls.myObjects.Select(o => o.myRenderer.material.mainTexture != null).ToArray();
        // Textures stay loaded for balls 1 to 5, two on each side of the selected ball 3. The rest
        // are unloaded.
        Assert.Equal(new[] { false, true, true, true, true, true, false, false, false, false }, loaded);

        BoxCollider trigger = new GameObject("BallshopTrigger").AddComponent<BoxCollider>();
        // A collider named BallshopTrigger entering ball 8 loads that ball's texture as well.
        Item(8).SendMessage("OnTriggerEnter", trigger);
        Assert.NotNull(Item(8).myRenderer.material.mainTexture);
    }

    [Fact]
    public void A_drag_release_snaps_to_the_nearest_ball_after_a_fifth_of_a_second_unless_dragged_again()
    {
        OpenShop();
        Transform area = Shop.transform.Find("DragArea");
        area.SendMessage("OnDrag", new Vector2(-40f, 0f));
        // Ball i sits at 100·(i − 6) + 20, so ball 6, at 20, is nearest the centre, ahead of ball
        // 5 at −80.
        for (int i = 0; i < 10; i++) Item(i).transform.position = new Vector3(100f * (i - 6) + 20f, 0f, 0f);
        area.SendMessage("OnPress", false);
        EngineHost.Step(0.1f);
        // The snap waits: 0.1 s after release the title is unchanged, and by 0.25 s it shows ball
        // 6, CHINA.
        Assert.Equal("CLASSICA_THUNDER", Shop.myTitleLabel.text);
        EngineHost.Step(0.15f);
        Assert.Equal("CLASSICA_CHINA", Shop.myTitleLabel.text);

        area.SendMessage("OnDrag", new Vector2(-40f, 0f));
        // A new drag switches the spring off.
        Assert.False(Shop.myDraggablePanel.GetComponent<SpringPanel>().enabled);
        area.SendMessage("OnPress", false);
        // A drag on ball 2 within the delay cancels the pending snap, so CHINA is still shown
        // after 0.3 s.
        Item(2).SendMessage("OnDrag", new Vector2(5f, 0f));
        EngineHost.Step(0.3f);
        Assert.Equal("CLASSICA_CHINA", Shop.myTitleLabel.text);
    }

    [Fact]
    public void Buying_for_coins_equips_the_ball_and_saves_one_equipped_ball()
    {
        OpenShop();
        ThePlayer.AddCoins(600, false);
        Pick(BallBrands.CLASSICA, 1);
        // USA costs 500, so 600 coins leave 100. It becomes the only EQUIPPED ball, and THUNDER
        // drops back to owned.
        Shop.SendMessage("Upgrade");
        Assert.Equal(100, ThePlayer.GetCurrentCoinAmount());
        Assert.True(Shop.myEquippedRoot.activeSelf && Item(1).myEquippedRoot.activeSelf && Item(0).myAvailableRoot.activeSelf);
        Assert.Single(Shop.myLevels.SelectMany(l => l.myLevels), b => b.myState == ShopLevelState.EQUIPPED);
        Assert.Equal(6.0, BallStates["CLASSICA_USA"]);
        Assert.Equal(5.0, BallStates["CLASSICA_THUNDER"]);
        Assert.Equal("Balls/classica_usa", ThePlayer.myCurrentBallMaterial);
        Assert.True(Shop.myBuyParticle.GetComponent<ParticleSystem>().isPlaying);

        // Re-equipping an owned ball costs nothing. The locked ball 3 refuses the upgrade, and the
        // coins are unchanged.
        Item(0).SendMessage("OnPress", false);
        Shop.SendMessage("Upgrade");
        Assert.Equal(6.0, BallStates["CLASSICA_THUNDER"]);
        Assert.Equal(5.0, BallStates["CLASSICA_USA"]);
        Item(3).SendMessage("OnPress", false);
        Shop.SendMessage("Upgrade");
        Assert.Equal(ShopLevelState.LOCKEDFIX, Shop.GetCurrentBallLevel().myState);
        Assert.Equal(100, ThePlayer.GetCurrentCoinAmount());
    }

    [Fact]
    public void Too_few_coins_shows_the_shortfall()
    {
        OpenShop();
        ThePlayer.AddCoins(100, false);
        List<PopUpScreen> popups = Requests();
        Pick(BallBrands.CLASSICA, 1);
        // With 100 coins against a 500 price, the popup reports 400 missing and the ball stays for
        // sale.
        Shop.SendMessage("Upgrade");
        Assert.Equal(new[] { PopUpScreen.PUS_NO_COINS }, popups);
        AD_NotEnoughCoins_Popup popup = (AD_NotEnoughCoins_Popup)Scene.Popups[PopUpScreen.PUS_NO_COINS];
        Until(() => popup.gameObject.activeSelf);
        Assert.Equal(400, popup.myMissingAmount);
        Assert.Equal(100, ThePlayer.GetCurrentCoinAmount());
        Assert.Equal(ShopLevelState.PURCHASE, Shop.GetCurrentBallLevel().myState);
    }

    [Fact]
    public void A_real_money_ball_asks_the_store_and_its_success_handler_equips_it()
    {
        OpenShop();
        List<object> items = Watch(PMMessageType.PM_IN_APP_PURCHASE_ITEM);
        List<object> success = Watch(PMMessageType.PM_IN_APP_PURCHASE_SUCCESS);
        Pick(BallBrands.CLASSICA, 4);
        Shop.SendMessage("Upgrade");
        // BRAZIL goes to the store as product ball_brazil. The dummy store fails the purchase, and
        // the ball stays for real money.
        Assert.Equal("ball_brazil", ((InAppData)Assert.Single(items)).myProductIdentifier);
        Until(() => Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent == "Failed");
        Assert.Equal(ShopLevelState.PURCHASE_REAL_MONEY, Shop.GetCurrentBallLevel().myState);

        ((InAppData)items[0]).myFunction();
        // Running the request's success handler is what equips the ball and posts the product ID
        // as a success.
        Assert.Equal(ShopLevelState.EQUIPPED, Shop.GetCurrentBallLevel().myState);
        Assert.Equal(new object[] { "ball_brazil" }, success);
    }

    [Fact]
    public void Watching_all_of_a_balls_videos_equips_it_one_request_at_a_time()
    {
        OpenShop();
        Pick(BallBrands.CLASSICA, 1);
        Transform watch = Shop.myVideoRoot.transform.Find("WatchVideo");
        // The second quick tap starts no second request: one ad runs and one video is counted.
        Tap(watch);
        Tap(watch);
        Until(() => Shop.myNrVideodLabel.text == "Watch 2");
        Assert.Equal(1, FyberPlugin.FyberSettings.adsStarted);
        Assert.Equal(1, NordeRen.UserPrefs.GetInt("CLASSICA_USAVideosWatched"));
        Tap(watch);
        Until(() => Shop.myNrVideodLabel.text == "Watch 1");
        Tap(watch);
        // The third watched video equips USA for free, leaving the coins at 0.
        Until(() => Shop.GetCurrentBallLevel().myState == ShopLevelState.EQUIPPED);
        Assert.Equal(6.0, BallStates["CLASSICA_USA"]);
        Assert.Equal(0, ThePlayer.GetCurrentCoinAmount());
    }

    [Fact]
    public void A_coin_video_leaves_the_ball_videos_alone()
    {
        OpenShop();
        Pick(BallBrands.CLASSICA, 1);
        Scene.CurrencyShop.SetActive(true);
        Transform coins = Scene.CurrencyShop.transform.Find("FreeCoinsVideo");
        // A coin video with the ball shop open must pay without throwing, and it is not counted
        // toward the selected ball's videos.
        string log = Logged(() => { Tap(coins); Until(() => ThePlayer.GetCurrentCoinAmount() == 15); });
        Assert.DoesNotContain("NullReferenceException", log);
        Tap(Shop.myVideoRoot.transform.Find("WatchVideo"));
        Until(() => Shop.myNrVideodLabel.text == "Watch 2");
        Tap(coins);
        Until(() => ThePlayer.GetCurrentCoinAmount() == 30);
        Assert.Equal(1, NordeRen.UserPrefs.GetInt("CLASSICA_USAVideosWatched"));
        Assert.Equal("Watch 2", Shop.myNrVideodLabel.text);
    }

    [Fact]
    public void No_video_to_show_tells_the_player()
    {
        OpenShop();
        List<PopUpScreen> popups = Requests();
        Pick(BallBrands.CLASSICA, 1);
        // Both an empty fill and a request error end in PUS_NO_VIDEO, with the video count still
        // at three.
        FyberPlugin.FyberSettings.noFill = true;
        Tap(Shop.myVideoRoot.transform.Find("WatchVideo"));
        Until(() => popups.Count == 1);
        FyberPlugin.FyberSettings.noFill = false;
        FyberPlugin.FyberSettings.requestError = "offline";
        Tap(Shop.myVideoRoot.transform.Find("WatchVideo"));
        Until(() => popups.Count == 2);
        Assert.All(popups, p => Assert.Equal(PopUpScreen.PUS_NO_VIDEO, p));
        Assert.Equal("Watch 3", Shop.myNrVideodLabel.text);
    }

    [Fact]
    public void Rank_unlocks_reward_balls_restore_marks_bought_and_reset_brings_the_defaults_back()
    {
        Start();
        NordeRen.UserPrefs.SetInt("PlayerRank", 5);
        // Ball 1 is forced to LOCKEDFIX before opening. At rank 5, opening adds GERMANY and
        // AVIAN_VOLLEY as owned, but not the forced USA.
        Shop.myLevels[(int)BallBrands.CLASSICA].myLevels[1].myState = ShopLevelState.LOCKEDFIX;
        Shop.gameObject.SetActive(true);
        Assert.Equal(5.0, BallStates["CLASSICA_GERMANY"]);
        Assert.False(BallStates.ContainsKey("CLASSICA_USA"));
        Assert.Equal(5.0, BallStates["AVIAN_VOLLEY"]);
        Assert.True(Item(3).myAvailableRoot.activeSelf);

        // Restoring BRAZIL adds it as owned, while THUNDER, already equipped, keeps 6.0.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_RESTORE_ITEM, "ball_brazil");
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_RESTORE_ITEM, "ball_thunder");
        Assert.Equal(5.0, BallStates["CLASSICA_BRAZIL"]);
        Assert.Equal(6.0, BallStates["CLASSICA_THUNDER"]);

        // Reset leaves only the default THUNDER and locks ball 3 again.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_RESET);
        Assert.Equal(new[] { "CLASSICA_THUNDER" }, BallStates.Keys.ToArray());
        Assert.Equal(ShopLevelState.LOCKEDFIX, Shop.myLevels[(int)BallBrands.CLASSICA].myLevels[3].myState);
    }
}
