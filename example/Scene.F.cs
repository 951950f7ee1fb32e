// Area F: the shop, economy and ads of the first scene: the lottery, billing and ad managers, the
// minigame screens (awake at load, hidden at Start), the ball shop with its carousel and brand
// tabs, the shop screens and badge, the pro-player video page (a screen shown later), the popups
// of this area and the FSM states that hold this area's actions. Touches, clicks and flow events
// that NGUI and the scene's FSMs would send are sent by the host or the tests.
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SerializableData;
using UnityEngine;

public static partial class Scene
{
    public static BallShopManager BallShop;
    public static DailySpinCheck DailySpin;
    public static Scratcher_Painter ScratchCard;
    public static Scratcher_Win ScratcherWin;
    public static ShopNotification ShopBadge;
    public static GameObject CurrencyShop, ShopSelection, ProPlayers;

    static partial void AreaF()
    {
        // Game data of the start: balls unlocked by rank.
        RootSingleton.instance.CurrentPlayer.myBonusRewards.Add(new BonusReward { myRewardType = RewardType.RT_BALL, myBallBrand = BallBrands.AVIAN, myBall = Balls.AVIAN_VOLLEY, myLevel = 3 });
        RootSingleton.instance.CurrentPlayer.myBonusRewards.Add(new BonusReward { myRewardType = RewardType.RT_BALL, myBallBrand = BallBrands.CLASSICA, myBall = Balls.CLASSICA_GERMANY, myLevel = 5 });
        List<BallLevelList> catalogue = BallCatalogue();

        // Server-pref defaults (the start's ServerPrefsSetup list): the coin price of each ball.
        ServerPrefsSetup defaults = Init.GetComponent<ServerPrefsSetup>();
        ServerGroupData prices = new ServerGroupData { myName = "BallPrices", myList = new List<ServerPrefsSetupData>() };
        foreach (BallLevelList brand in catalogue)
            foreach (BallLevel ball in brand.myLevels)
                if (ball.myCoinCost > 0) prices.myList.Add(new ServerPrefsSetupData { myKey = ball.myBall.ToString(), myInt = ball.myCoinCost });
        defaults.myList.Add(prices);
        defaults.Init();

        GameObject adSpinner = Inactive("AdLoadingSpinner", null);
        adSpinner.tag = "AdLoadingSpinner";
        adSpinner.AddComponent<AdLoadingSpinnerScript>().mySpinner = Part("Spinner", adSpinner.transform);
        adSpinner.SetActive(true);
        adSpinner.GetComponent<AdLoadingSpinnerScript>().mySpinner.SetActive(false);

        GameObject managers = Inactive("ShopManagers", null);
        managers.AddComponent<LotteryManager>();
        managers.AddComponent<UnibillIAPManager>().myOverideSuccessScreenIDs = new List<string>();
        managers.AddComponent<AdsController>();
        FyberManager fyber = managers.AddComponent<FyberManager>();
        fyber.AppID_Android = "local-app";
        fyber.SecurityToken_Android = "local-token";
        managers.SetActive(true);

        GameObject spinner = Inactive("MiniGame_Spinner", null);
        spinner.AddComponent<MiniGame_Spinner>().myNrSpinsLabel = Part<UILabel>("NrSpins", spinner.transform);
        spinner.AddComponent<DeactivateOnStart>();
        spinner.SetActive(true);

        GameObject camera2D = Inactive("_Camera2D", null);
        camera2D.AddComponent<Camera>();
        camera2D.SetActive(true);
        GameObject scratchers = Inactive("MiniGame_Scratchers", null);
        scratchers.AddComponent<MiniGame_Scratchers>().myNrScratchersLabel = Part<UILabel>("NrScratchers", scratchers.transform);
        scratchers.AddComponent<DeactivateOnStart>();
        ScratchCard = Part<Scratcher_Painter>("ScratchCard", scratchers.transform);
        ScratchCard.myBaseTexture = new Texture2D(64, 64);
        BoxCollider card = Part<BoxCollider>("Card", ScratchCard.transform);
        card.size = new Vector3(64f, 64f, 1f);
        card.transform.position = new Vector3(32f, 32f, 0f);
        ScratchCard.myScratcherObject = card.gameObject;
        ScratcherWin = Part<Scratcher_Win>("ScratcherWin", scratchers.transform);
        ScratcherWin.myPrizeLabel = Part<UILabel>("Prize", ScratcherWin.transform);
        ScratcherWin.myPlayAgainButton = Part<GUI_Action_Button>("PlayAgain", ScratcherWin.transform);
        ScratcherWin.gameObject.SetActive(false);
        scratchers.SetActive(true);

        GameObject daily = Inactive("DailySpinCheck", null);
        DailySpin = daily.AddComponent<DailySpinCheck>();
        DailySpin.mySpinner = spinner;
        daily.SetActive(true);

        BuildBallShop(catalogue);

        GameObject shopButton = Inactive("ShopButton", null);
        ShopNotification badge = ShopBadge = shopButton.AddComponent<ShopNotification>();
        badge.myObject = Part("Badge", shopButton.transform);
        badge.myLabel = Part<UILabel>("Count", badge.myObject.transform);
        shopButton.SetActive(true);

        CurrencyShop = Inactive("CurrencyShop", null);
        CurrencyShop.AddComponent<Bratazo_AddCurrencyScreen>();
        Part<GUI_Button_VideoAd>("FreeCoinsVideo", CurrencyShop.transform);
        Part<GUI_Button_CollectCoin>("CollectCoins", CurrencyShop.transform);
        ShopSelection = Inactive("ShopSelection", null);
        ShopSelection.AddComponent<Screen_ShopSelection>();

        BuildProPlayers();
        BuildShopPopups();

        // States of the flows that hold this area's actions. The daily spin is checked when the
        // welcome screen is entered and leads to the spinner, whose state shows the reminder.
        PlayMakerFSM main = Flows[GUI_FlowFsm.FSM_MAIN];
        main.AddAction("WelcomeScreen", new SendMessageStep(daily, "CheckDailySpin"));
        main.AddTransition(null, "GlobalToSpinner", "Spinner");
        main.AddTransition(null, "GlobalToSpinnerFromStart", "Spinner");
        main.AddAction("Spinner", new GShowScreen(spinner, PMMessageType.NR_OF_MESSAGE_TYPES));
        main.AddAction("Spinner", new VDGUI_SpinnerReminder());
        main.AddTransition("Spinner", "Back", "WelcomeScreen");
        PlayMakerFSM betting = Flows[GUI_FlowFsm.FSM_BETTING];
        betting.AddAction("WithdrawEntryFee", new VDGUI_WithdrawEntryFee());
        betting.AddAction("RefundEntryFee", new VDGUI_WithdrawEntryFee { myWithdrawEntryFee = false });

        if (Assembly.GetEntryAssembly() == typeof(Scene).Assembly) FDemo();
    }

    // The host's part in the example: the player's taps and drags on a timer; what follows is logged.
    static void FDemo()
    {
        Player player = RootSingleton.instance.CurrentPlayer;
        PlayMakerFSM inApp = Flows[GUI_FlowFsm.FSM_INAPP_MANAGER];
        Postmaster.GetInstance().AddSubsriber(m => Debug.Log("Area F: popup requested " + (m.UserData is PopUpStruct p ? p.myScreen : m.UserData)), PMMessageType.PM_GUI_SHOW_POP_UP);
        EngineHost.After(2.5f, () =>
        {
            FTap(BallShop.myGymButtons[(int)BallBrands.CLASSICA]);
            BallShop.myActiveBalls.myObjects[1].SendMessage("OnPress", false);
            Debug.Log("Area F: shop " + BallShop.myActiveBalls.myObjects.Count + " balls, centred " + BallShop.myTitleLabel.text + " for " + BallShop.myCoinCostLabel.text
                + " / " + BallShop.myNrVideodLabel.text + ", equipped " + player.myCurrentBallMaterial + ", spins " + RootSingleton.instance.myLotteryManager.NrSpinsLeft() + ", main flow " + Flows[GUI_FlowFsm.FSM_MAIN].ActiveStateName);
            FTap(BallShop.myVideoRoot.transform.Find("WatchVideo"));
        });
        EngineHost.After(3.2f, () =>
        {
            Debug.Log("Area F: after a video " + BallShop.myNrVideodLabel.text + ", watched " + NordeRen.UserPrefs.GetInt("CLASSICA_USAVideosWatched", 0));
            BallShop.SendMessage("Upgrade");
            Debug.Log("Area F: bought " + BallShop.myTitleLabel.text + " for coins: " + BallShop.GetCurrentBallLevel().myState + ", equipped root " + BallShop.myEquippedRoot.activeSelf + ", coins " + player.GetCurrentCoinAmount());
            FTap(BallShop.myGymButtons[(int)BallBrands.GAZELLE]);
            Debug.Log("Area F: " + BallShop.myTitleLabel.text + " costs " + BallShop.myPriceLabel.text + ", in-app root " + BallShop.myInAppPurchaseRoot.activeSelf);
            BallShop.SendMessage("Upgrade");
        });
        EngineHost.After(4f, () =>
        {
            Debug.Log("Area F: purchase flow " + inApp.LastEvent + ", ball state " + BallShop.GetCurrentBallLevel().myState + ", coins " + player.GetCurrentCoinAmount());
            BallShop.gameObject.SetActive(false);
            CurrencyShop.SetActive(true);
            FTap(CurrencyShop.transform.Find("FreeCoinsVideo"));
            RootSingleton.instance.myLotteryManager.SendMessage("BuyScratchers");
        });
        EngineHost.After(5f, () =>
        {
            Debug.Log("Area F: after the free-coins video coins " + player.GetCurrentCoinAmount() + ", scratcher purchase " + inApp.LastEvent);
            FTap(CurrencyShop.transform.Find("CollectCoins"));
            MatchData.myEntryFee = 20;
            Flows[GUI_FlowFsm.FSM_BETTING].SetState("WithdrawEntryFee");
            Debug.Log("Area F: collected and paid the entry fee, coins " + player.GetCurrentCoinAmount());
            AdsController.ShowAd(AdPoints.AD_BACK_TO_MAP);
            RootSingleton.instance.myLotteryManager.SendMessage("OnApplicationPause", false);
        });
        EngineHost.After(6f, () =>
        {
            Debug.Log("Area F: interstitials " + string.Join(",", Chartboost.shownInterstitials) + ", back-to-map closes " + NordeRen.UserPrefs.GetInt("CurrentAdvertPopupCount", 0));
            WinPopupHandler win = Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_WIN].GetComponent<WinPopupHandler>();
            win.SetupWithPrize(new LotteryPrize { Amount = 2000, TicketType = LOTTERY_TICKET_TYPE.COIN, LotteryType = LOTTERY_TYPE.WHEEL, Tier = 3 });
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_MINI_GAME_SPINNER_WIN);
        });
        EngineHost.After(7f, () =>
        {
            WinPopupHandler win = Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_WIN].GetComponent<WinPopupHandler>();
            Debug.Log("Area F: prize shown '" + win.myAmountLabel.text + "' coins object " + win.myCoinObject.activeSelf);
            FTap(win.myCollectPrizeButton);
            Debug.Log("Area F: prize collected, coins " + player.GetCurrentCoinAmount());
            ProPlayers.SetActive(true);
            FTap(ProPlayers.transform.Find("Player_Demarcus"));
            FTap(ProPlayers.transform.Find("Watch1"));
            ProPlayers.GetComponent<PlayMakerFSM>().SetState("Show");
        });
        EngineHost.After(8.5f, () =>
        {
            Transform contents = Popups[PopUpScreen.PUS_DOWNLOADING_VIDEO].transform.Find("Contents");
            Debug.Log("Area F: pro player " + ProPlayers.transform.Find("Name").GetComponent<UILabel>().text + ", video downloaded " + contents.Find("Success").gameObject.activeSelf);
            FTap(contents.Find("Success/Button_Continue"));
            Debug.Log("Area F: playing " + System.IO.Path.GetFileName(Handheld.lastMovie) + ", shop badge " + ShopBadge.myLabel.text);
            // A drag across the carousel that leaves the fourth ball nearest the middle, then a
            // scratch across the card.
            CurrencyShop.SetActive(false);
            BallShop.gameObject.SetActive(true);
            FTap(BallShop.myGymButtons[(int)BallBrands.CLASSICA]);
            BallShop.transform.Find("DragArea").SendMessage("OnDrag", new Vector2(-40f, 0f));
            for (int i = 0; i < BallShop.myActiveBalls.myObjects.Count; i++)
                BallShop.myActiveBalls.myObjects[i].transform.position = new Vector3(100f * (i - 3) + 10f, 0f, 0f);
            BallShop.transform.Find("DragArea").SendMessage("OnPress", false);
            ScratchCard.transform.parent.gameObject.SetActive(true);
            Input.mousePosition = new Vector3(4f, 32f, 0f);
            Input.mouseButtonPressed = Input.mouseButtonHeld = true;
            EngineHost.Post(() => { Input.mouseButtonPressed = false; Input.mousePosition = new Vector3(60f, 32f, 0f); });
        });
        EngineHost.After(9.2f, () =>
        {
            Input.mouseButtonHeld = false;
            Debug.Log("Area F: snapped to " + BallShop.myTitleLabel.text + ", scratched " + ScratchCard.GetPercentageAlpha() + "% of the card");
        });
    }

    static void FTap(Component button) { button.gameObject.SendMessage("OnClick"); }

    // The catalogue, one list per brand in BallBrands order: the default ball equipped, balls for
    // coins or real money (each also for videos), reward balls locked, the lucky ball for the spinner.
    static List<BallLevelList> BallCatalogue()
    {
        var s = new Dictionary<Balls, ShopLevelState>
        {
            { Balls.APEX_PENTA, ShopLevelState.PURCHASE_REAL_MONEY }, { Balls.AVIAN_VOLLEY, ShopLevelState.LOCKEDFIX },
            { Balls.AVIAN_LUCKY8, ShopLevelState.LOCKED_SPINNER }, { Balls.CLASSICA_THUNDER, ShopLevelState.EQUIPPED },
            { Balls.CLASSICA_GERMANY, ShopLevelState.LOCKEDFIX }, { Balls.CLASSICA_BRAZIL, ShopLevelState.PURCHASE_REAL_MONEY },
            { Balls.CLASSICA_SAUDIARABIA, ShopLevelState.PURCHASE_REAL_MONEY }, { Balls.GAZELLE_HIPPIE, ShopLevelState.PURCHASE_REAL_MONEY },
            { Balls.OLYMP_ZIGGURAT, ShopLevelState.PURCHASE_REAL_MONEY },
        };
        var brands = new[]
        {
            new[] { Balls.APEX_LASER, Balls.APEX_PENTA },
            new[] { Balls.AVIAN_VOLLEY, Balls.AVIAN_LUCKY8 },
            new[] { Balls.CLASSICA_THUNDER, Balls.CLASSICA_USA, Balls.CLASSICA_UK, Balls.CLASSICA_GERMANY, Balls.CLASSICA_BRAZIL,
                    Balls.CLASSICA_FRANCE, Balls.CLASSICA_CHINA, Balls.CLASSICA_CANADA, Balls.CLASSICA_AUSTRALIA, Balls.CLASSICA_SAUDIARABIA },
            new[] { Balls.GAZELLE_HIPPIE, Balls.GAZELLE_WAR },
            new[] { Balls.OLYMP_NOUVEAU, Balls.OLYMP_ZIGGURAT },
            new[] { Balls.NBA_DEMARCUS_1, Balls.NBA_DEMARCUS_2, Balls.NBA_DEMARCUS_3, Balls.NBA_COREY_1, Balls.NBA_COREY_2,
                    Balls.NBA_COREY_3, Balls.NBA_IMAN_1, Balls.NBA_IMAN_2, Balls.NBA_IMAN_3 },
        };
        var catalogue = new List<BallLevelList>();
        for (int b = 0; b < brands.Length; b++)
        {
            var list = new BallLevelList { myName = ((BallBrands)b).ToString(), myLevels = new List<BallLevel>() };
            foreach (Balls ball in brands[b])
            {
                ShopLevelState state = s.ContainsKey(ball) ? s[ball] : b == (int)BallBrands.NBA ? ShopLevelState.PURCHASE_REAL_MONEY : ShopLevelState.PURCHASE;
                list.myLevels.Add(new BallLevel
                {
                    myName = ball.ToString(), myBall = ball, myBallMaterial = "Balls/" + ball.ToString().ToLower(), myState = state,
                    myCoinCost = state == ShopLevelState.PURCHASE ? 250 * (1 + list.myLevels.Count % 4) : 0,
                    myNrOfVideos = state == ShopLevelState.PURCHASE || state == ShopLevelState.PURCHASE_REAL_MONEY ? 3 : 0,
                });
            }
            catalogue.Add(list);
        }
        return catalogue;
    }

    static void BuildBallShop(List<BallLevelList> catalogue)
    {
        // The carousel item (a prefab: an inactive template the pool copies).
        GameObject item = Inactive("BallItem", null);
        CenterOnObject center = item.AddComponent<CenterOnObject>();
        center.myAvailableRoot = Part("Available", item.transform);
        center.myEquippedRoot = Part("Equipped", item.transform);
        center.myLockedRoot = Part("Locked", item.transform);
        center.myLockLabel = Part<UILabel>("LockLabel", center.myLockedRoot.transform);
        center.myRealMoneyRoot = Part("RealMoney", item.transform);
        center.myRenderer = item.AddComponent<MeshRenderer>();
        item.AddComponent<BoxCollider>();

        GameObject shop = Inactive("BallShop", null);
        BallShop = shop.AddComponent<BallShopManager>();
        BallShop.myLevels = catalogue;
        BallShop.myBallPrefab = item;
        BallShop.myDraggablePanel = Part<UIDraggablePanel>("BallPanel", shop.transform);
        BallShop.myGrid = Part<UIGrid>("BallGrid", BallShop.myDraggablePanel.transform);
        BallShop.myGridParent = BallShop.myGrid.transform;
        BallShop.myActiveBalls = Part<CenterOnClosestObject>("Carousel", shop.transform);
        BallShop.myActiveBalls.myObjects = new List<CenterOnObject>();
        Part<DraggableArea>("DragArea", shop.transform).myClosestObjManager = BallShop.myActiveBalls;
        BallShop.myTitleLabel = Part<UILabel>("Title", shop.transform);
        BallShop.myPurchaseRoot = Part("Purchase", shop.transform);
        BallShop.myCoinCostLabel = Part<UILabel>("CoinCost", BallShop.myPurchaseRoot.transform);
        BallShop.myInAppPurchaseRoot = Part("InAppPurchase", shop.transform);
        BallShop.myPriceLabel = Part<UILabel>("Price", BallShop.myInAppPurchaseRoot.transform);
        BallShop.myVideoRoot = Part("Video", shop.transform);
        BallShop.myNrVideodLabel = Part<UILabel>("NrVideos", BallShop.myVideoRoot.transform);
        Part<GUI_BallVideoRewardButton>("WatchVideo", BallShop.myVideoRoot.transform).myBallShop = BallShop;
        BallShop.myEquipRoot = Part("Equip", shop.transform);
        BallShop.myEquippedRoot = Part("Equipped", shop.transform);
        BallShop.mySpinnerRoot = Part("Spinner", shop.transform);
        BallShop.myBuyParticle = Part<ParticleSystem>("BuyParticle", shop.transform).gameObject;
        for (int b = 0; b < (int)BallBrands.NR_OF_BALL_BRANDS; b++)
        {
            GUI_BallShop_Button tab = Part<GUI_BallShop_Button>("Tab_" + (BallBrands)b, shop.transform);
            tab.myBallBrand = (BallBrands)b;
            tab.myBallShop = BallShop;
            BallShop.myGymButtons.Add(tab);
        }
        shop.SetActive(true);
    }

    // The pro-player page (a screen shown by the flow; inactive until then) and one player's button.
    // The page's own FSM loads the preview textures when shown and drops them when left.
    static void BuildProPlayers()
    {
        ProPlayers = Inactive("ProPlayers", null);
        NBAVideoScreenHandler page = ProPlayers.AddComponent<NBAVideoScreenHandler>();
        page.myPlayerNameLabel = Part<UILabel>("Name", ProPlayers.transform);
        page.myPlayerAgeLabel = Part<UILabel>("Age", ProPlayers.transform);
        page.myPlayerWeightLabel = Part<UILabel>("Weight", ProPlayers.transform);
        page.myPlayerHeightLabel = Part<UILabel>("Height", ProPlayers.transform);
        page.myPlayerExperienceLabel = Part<UILabel>("Experience", ProPlayers.transform);
        page.myPlayerCollegeLabel = Part<UILabel>("College", ProPlayers.transform);
        page.myVideoTitle1Label = Part<UILabel>("Title1", ProPlayers.transform);
        page.myVideoTitle2Label = Part<UILabel>("Title2", ProPlayers.transform);
        page.myVideoTitle3Label = Part<UILabel>("Title3", ProPlayers.transform);
        page.myProfileMesh = Part<MeshRenderer>("Profile", ProPlayers.transform);
        page.myWatchVideo1Button = Part<GUI_NBA_Watch_Video>("Watch1", ProPlayers.transform);
        page.myWatchVideo2Button = Part<GUI_NBA_Watch_Video>("Watch2", ProPlayers.transform);
        page.myWatchVideo3Button = Part<GUI_NBA_Watch_Video>("Watch3", ProPlayers.transform);
        page.myBuyVideo1Button = Part<GUI_PM_NBA_Buy_Video_Button>("Buy1", ProPlayers.transform);
        page.myBuyVideo2Button = Part<GUI_PM_NBA_Buy_Video_Button>("Buy2", ProPlayers.transform);
        page.myBuyVideo3Button = Part<GUI_PM_NBA_Buy_Video_Button>("Buy3", ProPlayers.transform);

        GUI_PM_NBA_Player_Button player = Part<GUI_PM_NBA_Player_Button>("Player_Demarcus", ProPlayers.transform);
        player.myPlayerName = "Demarcus";
        player.myPlayerAge = "24";
        player.myPlayerWeight = "270";
        player.myPlayerHeight = "6-11";
        player.myPlayerExperience = "4";
        player.myPlayerCollege = "Kentucky";
        player.myVideoTitle1 = "Post moves";
        player.myVideoTitle2 = "Free throws";
        player.myVideoTitle3 = "Rebounds";
        player.myVideoPreviewTextureName = "demarcus_preview";
        player.myVideo1ProductId = "video_demarcus1";
        player.myVideo2ProductId = "video_demarcus2";
        player.myVideo3ProductId = "video_demarcus3";
        player.myVideo1FileName = "demarcus1.mp4";
        player.myVideo2FileName = "demarcus2.mp4";
        player.myVideo3FileName = "demarcus3.mp4";
        player.myVideoScreenHandler = page;
        player.myProfileMesh = player.gameObject.AddComponent<MeshRenderer>();

        PlayMakerFSM flow = ProPlayers.AddComponent<PlayMakerFSM>();
        MeshRenderer[] previews = { Part<MeshRenderer>("Preview1", ProPlayers.transform), Part<MeshRenderer>("Preview2", ProPlayers.transform) };
        string[] names = { "demarcus_preview", "corey_preview" };
        flow.AddAction("Show", new NBALoadUnloadTextures { Load = new FsmBool { Value = true }, myDirectoryPath = "ProPlayers/", myTextureNames = names, myMeshRenderers = previews });
        flow.AddAction("Leave", new NBALoadUnloadTextures { Load = new FsmBool { Value = false }, myDirectoryPath = "ProPlayers/", myTextureNames = names, myMeshRenderers = previews });
    }

    static void BuildShopPopups()
    {
        Popups[PopUpScreen.PUS_NO_COINS] = AnimatedPopup<AD_NotEnoughCoins_Popup>("NoCoinsPopup", null);

        // One purchase popup stands at both purchase screens; its handler shows spinner or scratcher art.
        AD_Animation purchase = AnimatedPopup<AD_Animation>("MiniGamePurchasePopup", null);
        PurchasePopupHandler handler = purchase.gameObject.AddComponent<PurchasePopupHandler>();
        handler.mySpinnerObject = Part("SpinnerArt", purchase.transform);
        handler.myScratcherObject = Part("ScratcherArt", purchase.transform);
        handler.myAmountLabel = Part<UILabel>("Amount", purchase.transform).gameObject;
        Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_PURCHASE] = purchase;
        Popups[PopUpScreen.PUS_MINI_GAME_SCRATCHER_PURCHASE] = purchase;

        AD_Animation win = AnimatedPopup<AD_Animation>("MiniGameWinPopup", null);
        WinPopupHandler prize = win.gameObject.AddComponent<WinPopupHandler>();
        prize.myCoinObject = Part("Coins", win.transform);
        prize.myFreeSpinObject = Part("FreeSpin", win.transform);
        prize.myLuckyBallObject = Part("LuckyBall", win.transform);
        prize.myScratcherObject = Part("Scratcher", win.transform);
        prize.myCollectPrizeButton = Part<GUI_Action_Button>("Collect", win.transform);
        prize.myAmountLabel = Part<UILabel>("Amount", win.transform);
        prize.myFacebookShareButton = Part<GUI_FB_Share_Button>("Share", win.transform);
        Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_WIN] = win;

        AD_Animation download = AnimatedPopup<AD_Animation>("DownloadingVideoPopup", null);
        GameObject contents = Part("Contents", download.transform);
        Part<GUI_NBA_Try_Again_Button>("Button_TryAgain", Part("Failed", contents.transform).transform);
        Part<GUI_NBA_Continue_Button>("Button_Continue", Part("Success", contents.transform).transform);
        Part<UIScrollBar>("Progress", Part("Loading", contents.transform).transform);
        Popups[PopUpScreen.PUS_DOWNLOADING_VIDEO] = download;
    }

    // A child object, active itself (it wakes with its parent).
    static GameObject Part(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    static T Part<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }
}

// A step of a scene FSM like PlayMaker's SendMessage action: calls a method by name on an object.
public class SendMessageStep : FsmStateAction
{
    readonly GameObject myTarget;
    readonly string myMethod;

    public SendMessageStep(GameObject target, string method) { myTarget = target; myMethod = method; }

    public override void OnEnter()
    {
        myTarget.SendMessage(myMethod);
        Finish();
    }
}
