// Area F: the shop, economy and ads of the first scene: the lottery, billing and ad managers, the
// minigame screens (awake at load, hidden at Start), the ball shop with its carousel and brand
// tabs, the shop screens and badge, the pro-player video page (a screen shown later), the popups
// of this area and the FSM states that hold this area's actions.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SerializableData;
using UnityEngine;
using BallId = Balls;

public static partial class Scene
{
    /// <summary>
    /// Assigned once while AreaF runs and readable from any code afterwards, like the other public
    /// statics below; BallShop is set inside BuildBallShop rather than in AreaF itself.
    /// </summary>
    public static BallShopManager BallShop;
    public static DailySpinCheck DailySpin;
    public static Scratcher_Painter ScratchCard;
    public static Scratcher_Win ScratcherWin;
    public static ShopNotification ShopBadge;
    public static MiniGame_Spinner Spinner;
    /// <summary>
    /// CurrencyShop and ShopSelection are created inactive and are not activated here. ProPlayers
    /// is set in BuildProPlayers and also stays inactive.
    /// </summary>
    public static GameObject CurrencyShop, ShopSelection, ProPlayers;

    /// <summary>
    /// The order matters. The managers and minigame objects must exist before the FSM actions at
    /// the end, because those actions hold references to the spinner and daily-spin objects. The
    /// catalogue is built once at the top and handed to BuildBallShop, so the shop's list is a
    /// different instance from the one BallPrices builds.
    /// </summary>
    static partial void AreaF()
    {
        List<BallLevelList> catalogue = BallCatalogue();

        // Components are added while the object is inactive, so their fields are filled before the
        // object wakes at SetActive(true).
        GameObject adSpinner = Inactive("AdLoadingSpinner", null);
        adSpinner.tag = "AdLoadingSpinner";
        // The spinner child is made with Inactive rather than Part, so it stays hidden when its
        // parent is activated at the next line.
        adSpinner.AddComponent<AdLoadingSpinnerScript>().mySpinner = Inactive("Spinner", adSpinner.transform);
        adSpinner.SetActive(true);

        GameObject managers = Inactive("ShopManagers", null);
        managers.AddComponent<LotteryManager>();
        // The manager gets an empty success-screen list before it wakes.
        managers.AddComponent<UnibillIAPManager>().myOverideSuccessScreenIDs = new List<string>();
        managers.AddComponent<AdsController>();
        FyberManager fyber = managers.AddComponent<FyberManager>();
        fyber.AppID_Android = "local-app";
        fyber.SecurityToken_Android = "local-token";
        // Activation comes after every manager component is added and configured, so all of them
        // wake together with their fields set.
        managers.SetActive(true);

        GameObject spinner = Inactive("MiniGame_Spinner", null);
        Spinner = spinner.AddComponent<MiniGame_Spinner>();
        Spinner.myNrSpinsLabel = Part<UILabel>("NrSpins", spinner.transform);
        // The spinner screen wakes at load and is then hidden. The main flow's Spinner state shows
        // it again through GShowScreen and hides it on exit.
        spinner.AddComponent<DeactivateOnStart>();
        spinner.SetActive(true);

        GameObject camera2D = Inactive("_Camera2D", null);
        camera2D.AddComponent<Camera>();
        camera2D.SetActive(true);
        GameObject scratchers = Inactive("MiniGame_Scratchers", null);
        scratchers.AddComponent<MiniGame_Scratchers>().myNrScratchersLabel = Part<UILabel>("NrScratchers", scratchers.transform);
        scratchers.AddComponent<DeactivateOnStart>();
        ScratchCard = Part<Scratcher_Painter>("ScratchCard", scratchers.transform);
        // The base texture is 64 by 64, matching the card collider below.
        ScratchCard.myBaseTexture = new Texture2D(64, 64);
        BoxCollider card = Part<BoxCollider>("Card", ScratchCard.transform);
        card.size = new Vector3(64f, 64f, 1f);
        // With unit scale, a 64-unit box centred at (32, 32) spans 0 to 64 on both x and y, the
        // same extent as the 64-pixel texture.
        card.transform.position = new Vector3(32f, 32f, 0f);
        ScratchCard.myScratcherObject = card.gameObject;
        ScratcherWin = Part<Scratcher_Win>("ScratcherWin", scratchers.transform);
        ScratcherWin.myPrizeLabel = Part<UILabel>("Prize", ScratcherWin.transform);
        ScratcherWin.myPlayAgainButton = Part<GUI_Action_Button>("PlayAgain", ScratcherWin.transform);
        // Part children are active themselves, so the win panel must be switched off explicitly,
        // or it would appear when the scratchers object wakes.
        ScratcherWin.gameObject.SetActive(false);
        scratchers.SetActive(true);

        GameObject daily = Inactive("DailySpinCheck", null);
        DailySpin = daily.AddComponent<DailySpinCheck>();
        // The daily check gets the spinner screen's GameObject, not its MiniGame_Spinner
        // component.
        DailySpin.mySpinner = spinner;
        daily.SetActive(true);

        BuildBallShop(catalogue);

        GameObject shopButton = Inactive("ShopButton", null);
        // The same component is kept both as a local, for the wiring below, and in the static
        // ShopBadge.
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
        // On entering WelcomeScreen, SendMessageStep calls CheckDailySpin by name on the daily
        // object and then finishes at once.
        main.AddAction("WelcomeScreen", new SendMessageStep(daily, "CheckDailySpin"));
        // A null source state adds a transition from any state, so either of two events reaches
        // Spinner.
        main.AddTransition(null, "GlobalToSpinner", "Spinner");
        main.AddTransition(null, "GlobalToSpinnerFromStart", "Spinner");
        // NR_OF_MESSAGE_TYPES means no message: GShowScreen only sends one when the type differs
        // from that value. It still shows the screen on entry and hides it on exit.
        main.AddAction("Spinner", new GShowScreen(spinner, PMMessageType.NR_OF_MESSAGE_TYPES));
        main.AddAction("Spinner", new VDGUI_SpinnerReminder());
        main.AddTransition("Spinner", "Back", "WelcomeScreen");
        PlayMakerFSM betting = Flows[GUI_FlowFsm.FSM_BETTING];
        // The same action type serves both states. The refund state differs only by setting
        // myWithdrawEntryFee to false.
        betting.AddAction("WithdrawEntryFee", new VDGUI_WithdrawEntryFee());
        betting.AddAction("RefundEntryFee", new VDGUI_WithdrawEntryFee { myWithdrawEntryFee = false });
    }

    // Server-pref defaults (a group of the start's ServerPrefsSetup list): the coin price of each ball.
    static ServerGroupData BallPrices()
    {
        // Each entry maps a ball's enum name to its coin price, for example key APEX_LASER with
        // value 250.
        ServerGroupData prices = new ServerGroupData { myName = "BallPrices", myList = new List<ServerPrefsSetupData>() };
        // BallCatalogue is rebuilt here, so these prices follow the same formula as the shop's
        // catalogue.
        foreach (BallLevelList brand in BallCatalogue())
            foreach (BallLevel ball in brand.myLevels)
                if (ball.myCoinCost > 0) prices.myList.Add(new ServerPrefsSetupData { myKey = ball.myBall.ToString(), myInt = ball.myCoinCost });
        // Only balls with a positive coin cost are listed, which means only PURCHASE balls;
        // real-money, locked, equipped and spinner balls are left out.
        return prices;
    }

    // The catalogue, one list per brand in BallBrands order: the default ball equipped, balls for
    // coins or real money (each also for videos), reward balls locked, the lucky ball for the spinner.
    static List<BallLevelList> BallCatalogue()
    {
        // Per-ball states that override the defaults. A ball missing from this table falls back to
        // the rule at the state choice below.
        var s = new Dictionary<BallId, ShopLevelState>
        {
            { BallId.APEX_PENTA, ShopLevelState.PURCHASE_REAL_MONEY }, { BallId.AVIAN_VOLLEY, ShopLevelState.LOCKEDFIX },
            { BallId.AVIAN_LUCKY8, ShopLevelState.LOCKED_SPINNER }, { BallId.CLASSICA_THUNDER, ShopLevelState.EQUIPPED },
            { BallId.CLASSICA_GERMANY, ShopLevelState.LOCKEDFIX }, { BallId.CLASSICA_BRAZIL, ShopLevelState.PURCHASE_REAL_MONEY },
            { BallId.CLASSICA_SAUDIARABIA, ShopLevelState.PURCHASE_REAL_MONEY }, { BallId.GAZELLE_HIPPIE, ShopLevelState.PURCHASE_REAL_MONEY },
            { BallId.OLYMP_ZIGGURAT, ShopLevelState.PURCHASE_REAL_MONEY },
        };
        // The row index is cast to BallBrands both for the list name and for the NBA test, so the
        // row order must match the enum.
        var brands = new[]
        {
            new[] { BallId.APEX_LASER, BallId.APEX_PENTA },
            new[] { BallId.AVIAN_VOLLEY, BallId.AVIAN_LUCKY8 },
            new[] { BallId.CLASSICA_THUNDER, BallId.CLASSICA_USA, BallId.CLASSICA_UK, BallId.CLASSICA_GERMANY, BallId.CLASSICA_BRAZIL,
                    BallId.CLASSICA_FRANCE, BallId.CLASSICA_CHINA, BallId.CLASSICA_CANADA, BallId.CLASSICA_AUSTRALIA, BallId.CLASSICA_SAUDIARABIA },
            new[] { BallId.GAZELLE_HIPPIE, BallId.GAZELLE_WAR },
            new[] { BallId.OLYMP_NOUVEAU, BallId.OLYMP_ZIGGURAT },
            new[] { BallId.NBA_DEMARCUS_1, BallId.NBA_DEMARCUS_2, BallId.NBA_DEMARCUS_3, BallId.NBA_COREY_1, BallId.NBA_COREY_2,
                    BallId.NBA_COREY_3, BallId.NBA_IMAN_1, BallId.NBA_IMAN_2, BallId.NBA_IMAN_3 },
        };
        var catalogue = new List<BallLevelList>();
        for (int b = 0; b < brands.Length; b++)
        {
            // The list is named after the enum member at index b.
            var list = new BallLevelList { myName = ((BallBrands)b).ToString(), myLevels = new List<BallLevel>() };
            foreach (BallId ball in brands[b])
            {
                // The state comes from the override table first. Otherwise NBA balls get
                // PURCHASE_REAL_MONEY and every other ball gets PURCHASE. For example, NBA_COREY_1
                // becomes real money, while APEX_LASER becomes PURCHASE.
                ShopLevelState state = s.ContainsKey(ball) ? s[ball] : b == (int)BallBrands.NBA ? ShopLevelState.PURCHASE_REAL_MONEY : ShopLevelState.PURCHASE;
                // myLevels.Count is read before the Add, so it equals the ball's position in its
                // brand. In CLASSICA, USA (position 1) costs 250 × 2 = 500, UK (2) costs 750,
                // CANADA (7, and 7 % 4 = 3) costs 1000, and AUSTRALIA (8, and 8 % 4 = 0) costs
                // 250. The material path is the lower-cased name, for example Balls/apex_laser.
                list.myLevels.Add(new BallLevel
                {
                    myName = ball.ToString(), myBall = ball, myBallMaterial = "Balls/" + ball.ToString().ToLower(), myState = state,
                    myCoinCost = state == ShopLevelState.PURCHASE ? 250 * (1 + list.myLevels.Count % 4) : 0,
                    myNrOfVideos = state == ShopLevelState.PURCHASE || state == ShopLevelState.PURCHASE_REAL_MONEY ? 3 : 0,
                });
            }
            // Each brand adds exactly one list, in brand order, even if the brand has no
            // purchasable balls.
            catalogue.Add(list);
        }
        // The result is a fresh list on every call; nothing is cached between calls.
        return catalogue;
    }

    static void BuildBallShop(List<BallLevelList> catalogue)
    {
        // The carousel item (a prefab: an inactive template the pool copies).
        GameObject item = Inactive("BallItem", null);
        // One CenterOnObject holds a root for each visual state: available, equipped, locked and
        // real-money.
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
        // The manager keeps the very list passed in; nothing is copied here.
        BallShop.myLevels = catalogue;
        BallShop.myBallPrefab = item;
        BallShop.myDraggablePanel = Part<UIDraggablePanel>("BallPanel", shop.transform);
        BallShop.myGrid = Part<UIGrid>("BallGrid", BallShop.myDraggablePanel.transform);
        BallShop.myGridParent = BallShop.myGrid.transform;
        BallShop.myActiveBalls = Part<CenterOnClosestObject>("Carousel", shop.transform);
        // The carousel starts with an empty object list.
        BallShop.myActiveBalls.myObjects = new List<CenterOnObject>();
        // Drags on this area are routed to the carousel's closest-object centring.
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
        // There is one tab per brand, named from the enum, for example Tab_NBA. Each tab knows its
        // brand and the shop it drives.
        for (int b = 0; b < (int)BallBrands.NR_OF_BALL_BRANDS; b++)
        {
            GUI_BallShop_Button tab = Part<GUI_BallShop_Button>("Tab_" + (BallBrands)b, shop.transform);
            tab.myBallBrand = (BallBrands)b;
            tab.myBallShop = BallShop;
            BallShop.myGymButtons.Add(tab);
        }
        // A screen: hidden after its first frame until shown.
        shop.AddComponent<DeactivateOnStart>();
        // Activation happens last, so the manager wakes with every reference already filled.
        shop.SetActive(true);
    }

    // The pro-player page (a screen shown by the flow; inactive until then) and one player's button.
    // The page's own FSM loads the preview textures when shown and drops them when left.
    static void BuildProPlayers()
    {
        // The page is left inactive here and is only woken when the flow shows it.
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

        // Only one player button is built, and it is filled with literal profile, title, product
        // and file strings.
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
        // The button is tied back to the page, whose labels and buttons are filled above.
        player.myVideoScreenHandler = page;
        // The button gets its own MeshRenderer, separate from the page's Profile renderer.
        player.myProfileMesh = player.gameObject.AddComponent<MeshRenderer>();

        // This FSM belongs to the page itself, not to one of the global flows.
        PlayMakerFSM flow = ProPlayers.AddComponent<PlayMakerFSM>();
        MeshRenderer[] previews = { Part<MeshRenderer>("Preview1", ProPlayers.transform), Part<MeshRenderer>("Preview2", ProPlayers.transform) };
        string[] names = { "demarcus_preview", "corey_preview" };
        // The load and unload actions share the same name and renderer arrays. The two states
        // differ only in the Load flag, true on Show and false on Leave.
        flow.AddAction("Show", new NBALoadUnloadTextures { Load = new FsmBool { Value = true }, myDirectoryPath = "ProPlayers/", myTextureNames = names, myMeshRenderers = previews });
        flow.AddAction("Leave", new NBALoadUnloadTextures { Load = new FsmBool { Value = false }, myDirectoryPath = "ProPlayers/", myTextureNames = names, myMeshRenderers = previews });
    }

    static void BuildShopPopups()
    {
        // The no-coins popup is registered directly with its own component type.
        Popups[PopUpScreen.PUS_NO_COINS] = AnimatedPopup<AD_NotEnoughCoins_Popup>("NoCoinsPopup", null);

        // One purchase popup stands at both purchase screens; its handler shows spinner or scratcher art.
        AD_Animation purchase = AnimatedPopup<AD_Animation>("MiniGamePurchasePopup", null);
        // The handler decides at runtime which of the two art objects to show.
        PurchasePopupHandler handler = purchase.gameObject.AddComponent<PurchasePopupHandler>();
        handler.mySpinnerObject = Part("SpinnerArt", purchase.transform);
        handler.myScratcherObject = Part("ScratcherArt", purchase.transform);
        // myAmountLabel stores the label's GameObject, not the UILabel component.
        handler.myAmountLabel = Part<UILabel>("Amount", purchase.transform).gameObject;
        Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_PURCHASE] = purchase;
        // Both purchase keys map to the same popup instance, so showing either one opens this
        // single object.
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
        // The win popup is registered only under the spinner-win key.
        Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_WIN] = win;

        AD_Animation download = AnimatedPopup<AD_Animation>("DownloadingVideoPopup", null);
        GameObject contents = Part("Contents", download.transform);
        // The download popup has three content branches. Failed holds the try-again button,
        // Success holds continue, and Loading holds the progress bar.
        Part<GUI_NBA_Try_Again_Button>("Button_TryAgain", Part("Failed", contents.transform).transform);
        Part<GUI_NBA_Continue_Button>("Button_Continue", Part("Success", contents.transform).transform);
        Part<UIScrollBar>("Progress", Part("Loading", contents.transform).transform);
        Popups[PopUpScreen.PUS_DOWNLOADING_VIDEO] = download;
    }

    // A child object, active itself (it wakes with its parent).
    static GameObject Part(string name, Transform parent) { return Child(name, parent.gameObject); }

    /// <summary>
    /// Each call creates a new child, even when a name repeats. For example, "Equipped" under the
    /// ball item and "Equipped" under the shop are two separate objects.
    /// </summary>
    static T Part<T>(string name, Transform parent) where T : Component { return Part(name, parent).AddComponent<T>(); }
}

// A step of a scene FSM like PlayMaker's SendMessage action: calls a method by name on an object.
public class SendMessageStep : FsmStateAction
{
    /// <summary>
    /// The target object and method name are fixed at construction and cannot change afterwards.
    /// </summary>
    readonly GameObject myTarget;
    readonly string myMethod;

    public SendMessageStep(GameObject target, string method) { myTarget = target; myMethod = method; }

    public override void OnEnter()
    {
        // This is Unity's SendMessage with its default options, which require some component on
        // the target to have a method with this name.
        myTarget.SendMessage(myMethod);
        // Finish is called straight after the call, so the step completes in the same frame it is
        // entered.
        Finish();
    }
}
