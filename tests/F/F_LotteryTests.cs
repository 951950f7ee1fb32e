/*
 * Drives the lottery manager through bus messages, its server coroutines and saved prefs, then
 * checks ticket counts, the saved tier lists, labels and popups. Each test starts the game first.
 * Ticket lists are read and seeded with the base's Tickets and SaveTickets helpers under the keys
 * "Lottery_Spins" and "Lottery_Scratchers". A failing backend is faked by adding a missing route
 * to InitHandler.backendAdress and restoring it before a resume. Until steps frames until a
 * coroutine's result shows.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Spinner and scratcher tickets, the daily spin, prizes, the scratch card, the shop badge.
public class F_LotteryTests : F_Base
{
    [Fact]
    public void Tickets_from_the_backend_are_appended_saved_and_shown()
    {
        Start();
        // The two requests add up rather than replace: three tickets and then two leave five.
        Lottery.GetSpinsFromServerCoroutine(3);
        Until(() => Lottery.NrSpinsLeft() == 3);
        Lottery.GetSpinsFromServerCoroutine(2);
        Until(() => Lottery.NrSpinsLeft() == 5);
        List<int> saved = Tickets("Lottery_Spins");
        Assert.Equal(5, saved.Count);
        // Every tier the backend draws lies between 1 and 20.
        Assert.All(saved, t => Assert.InRange(t, 1, 20));
        Assert.Equal("5", Scene.Spinner.myNrSpinsLabel.text);
    }

    [Fact]
    public void A_failed_request_is_counted_and_paid_back_on_resume()
    {
        Start();
        // The real address is kept so that it can be put back before the resume, whose repeat
        // request must reach the backend.
        string backend = InitHandler.backendAdress;
        InitHandler.backendAdress = backend + "missing/";
        Lottery.GetScratchersFromServerCoroutine(2);
        // A failed request counts every ticket it asked for, so asking for two leaves the counter
        // at 2.
        Until(() => NordeRen.UserPrefs.GetInt("Lottery_Scratchers_Server_Fails") == 2);
        Assert.Equal("MiniGame", Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent);
        InitHandler.backendAdress = backend;
        // Resuming with pause false repeats the failed tickets and sets the counter back to 0.
        Lottery.SendMessage("OnApplicationPause", false);
        Until(() => Lottery.NrScratchersLeft() == 2);
        Assert.Equal(0, NordeRen.UserPrefs.GetInt("Lottery_Scratchers_Server_Fails"));
    }

    [Fact]
    public void A_request_that_replaces_a_pending_one_counts_the_pending_tickets_as_failed()
    {
        // Marks the daily spin as taken now, so that only the tickets asked for here are counted.
        NordeRen.UserPrefs.SetInt("DailySpinTimeStamp", CustomUtility.GetTimeStamp());
        NordeRen.UserPrefs.Save();
        Start();
        // A bought spinner pack starts a request for five spins, and the request just below
        // replaces it while it is still pending.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_SUCCESS, "spinner");
        Lottery.GetSpinsFromServerCoroutine(1);
        Until(() => Lottery.NrSpinsLeft() == 1);
        Assert.Equal(5, NordeRen.UserPrefs.GetInt("Lottery_Spins_Server_Fails"));
        Lottery.SendMessage("OnApplicationPause", false);
        // The resume pays back the five counted as failed: 1 + 5 = 6.
        Until(() => Lottery.NrSpinsLeft() == 6);
    }

    [Fact]
    public void A_bought_pack_brings_five_tickets_and_its_purchase_popup()
    {
        Start();
        // Popups are recorded from here on, so the purchase popup below is caught.
        List<PopUpScreen> popups = Requests();
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_SUCCESS, "scratchers");
        Until(() => Lottery.NrScratchersLeft() == 5);
        Assert.Equal(new[] { PopUpScreen.PUS_MINI_GAME_SCRATCHER_PURCHASE }, popups);
        // The handler is looked up under the spinner popup; the checks show it switching between
        // the scratcher and spinner objects by the pack bought.
        PurchasePopupHandler handler = Scene.Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_PURCHASE].GetComponent<PurchasePopupHandler>();
        Assert.True(handler.myScratcherObject.activeSelf && !handler.mySpinnerObject.activeSelf);
        Assert.Equal("MiniGame", Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_SUCCESS, "spinner");
        Until(() => Lottery.NrSpinsLeft() == 5);
        Assert.True(handler.mySpinnerObject.activeSelf && !handler.myScratcherObject.activeSelf);
    }

    [Fact]
    public void Loaded_prefs_reload_the_tickets()
    {
        Start();
        SaveTickets("Lottery_Spins", 4, 20);
        // Loading the prefs reloads the saved tickets at once: two tickets, and with tiers 4 and
        // 20 saved the next spin is 20.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOAD_USERPREFS);
        Assert.Equal(2, Lottery.NrSpinsLeft());
        Assert.Equal(20, Lottery.GetNextSpin());
    }

    /// <summary>
    /// Tier 21 lies past every prize and gives NR_TYPES.
    /// </summary>
    [Theory]
    [InlineData(15, LOTTERY_TICKET_TYPE.VIRTUAL_CURRENCY)]
    [InlineData(16, LOTTERY_TICKET_TYPE.SCRATCHER)]
    [InlineData(19, LOTTERY_TICKET_TYPE.FREE_SPIN)]
    [InlineData(20, LOTTERY_TICKET_TYPE.BALL)]
    [InlineData(21, LOTTERY_TICKET_TYPE.NR_TYPES)]
    public void Ticket_tiers_name_their_prize(int tier, LOTTERY_TICKET_TYPE type)
    {
        Start();
        Assert.Equal(type, Lottery.GetTicketType(tier));
    }

    [Fact]
    public void The_daily_spin_comes_once_a_day_on_the_welcome_screen()
    {
        Start();
        // Both records start before the flow moves, so the reminder popup and the notification
        // update are caught.
        List<object> notifications = Watch(PMMessageType.PM_UPDATE_NOTIFICATIONS);
        List<PopUpScreen> popups = Requests();
        PlayMakerFSM main = Flow(GUI_FlowFsm.FSM_MAIN);
        // Entering the welcome screen goes straight on to the spinner while the daily spin is due.
        main.SetState("WelcomeScreen");
        Assert.Equal("Spinner", main.ActiveStateName);
        Assert.Contains("GlobalToSpinnerFromStart", main.sentEvents);
        Assert.True(Scene.DailySpin.mySpinner.activeSelf);
        Assert.Equal(new[] { PopUpScreen.PUS_MINI_GAME_SPINNER_REMINDER }, popups);
        Until(() => Lottery.NrSpinsLeft() == 1);
        Assert.Single(notifications);

        // Going back and into the spinner again within five frames brings no second spin and no
        // second popup.
        main.SendEvent("Back");
        Assert.Equal("WelcomeScreen", main.ActiveStateName);
        main.SetState("Spinner");
        EngineHost.Run(5);
        Assert.Equal(1, Lottery.NrSpinsLeft());
        Assert.Single(popups);
    }

    [Fact]
    public void The_daily_spin_also_comes_on_resume_once_the_intro_is_done()
    {
        Start();
        FacebookStateMachine.myCheckOnApplicationPause = true;
        // The message goes to every component on the lottery's object.
        GameObject ads = Lottery.gameObject;
        ads.SendMessage("OnApplicationPause", false);
        Assert.DoesNotContain("GlobalToSpinner", Flow(GUI_FlowFsm.FSM_MAIN).sentEvents);
        // Only once the intro level is marked done does a resume send the flow to the spinner.
        NordeRen.UserPrefs.SetBool("StartIntroLevel", false);
        FacebookStateMachine.myCheckOnApplicationPause = true;
        ads.SendMessage("OnApplicationPause", false);
        Assert.Contains("GlobalToSpinner", Flow(GUI_FlowFsm.FSM_MAIN).sentEvents);
        Until(() => Lottery.NrSpinsLeft() == 1);
    }

    [Fact]
    public void Collecting_a_prize_pays_it_and_uses_its_ticket()
    {
        Start();
        // Seeds two lists, and PM_RESET makes the manager reload them.
        SaveTickets("Lottery_Spins", 3, 19, 20);
        SaveTickets("Lottery_Scratchers", 17);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_RESET);
        WinPopupHandler win = Scene.Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_WIN].GetComponent<WinPopupHandler>();
        List<object> hidden = Watch(PMMessageType.PM_GUI_HIDE_POP_UP);

        // A coin prize of 2000 is shown as "2 000", paid in coins, uses its tier-3 ticket (leaving
        // 19 and 20) and hides the win popup once.
        Collect(win, new LotteryPrize { Amount = 2000, TicketType = LOTTERY_TICKET_TYPE.COIN, LotteryType = LOTTERY_TYPE.WHEEL, Tier = 3 });
        Assert.Equal("2 000", win.myAmountLabel.text);
        Assert.Equal(2000, ThePlayer.GetCurrentCoinAmount());
        Assert.Equal(new[] { 19, 20 }, Tickets("Lottery_Spins"));
        Assert.Equal(new object[] { PopUpScreen.PUS_MINI_GAME_SPINNER_WIN }, hidden);

        // Using tier 19 leaves [20], and the one free spin adds a ticket, so two remain.
        Collect(win, new LotteryPrize { Amount = 1, TicketType = LOTTERY_TICKET_TYPE.FREE_SPIN, LotteryType = LOTTERY_TYPE.WHEEL, Tier = 19 });
        Until(() => Lottery.NrSpinsLeft() == 2);
        // A ball prize sets the saved state of AVIAN_LUCKY8 to 5.
        Collect(win, new LotteryPrize { Amount = 1, TicketType = LOTTERY_TICKET_TYPE.BALL, LotteryType = LOTTERY_TYPE.WHEEL, Tier = 20 });
        Assert.Equal(5.0, BallStates["AVIAN_LUCKY8"]);
        Collect(win, new LotteryPrize { Amount = 2, TicketType = LOTTERY_TICKET_TYPE.SCRATCHER, LotteryType = LOTTERY_TYPE.SCRATCHER, Tier = 17 });
        // The used ticket went and two new ones came (their tiers are drawn by the backend).
        Until(() => Lottery.NrScratchersLeft() == 2);
    }

    [Fact]
    public void A_free_spin_prize_brings_as_many_spins_as_it_shows()
    {
        // Stamps the daily spin as taken, so the count below holds only the prize's spins.
        NordeRen.UserPrefs.SetInt("DailySpinTimeStamp", CustomUtility.GetTimeStamp());
        NordeRen.UserPrefs.Save();
        Start();
        WinPopupHandler win = Scene.Popups[PopUpScreen.PUS_MINI_GAME_SPINNER_WIN].GetComponent<WinPopupHandler>();
        // No tier-19 ticket was saved here, yet the prize still brings both of its spins.
        Collect(win, new LotteryPrize { Amount = 2, TicketType = LOTTERY_TICKET_TYPE.FREE_SPIN, LotteryType = LOTTERY_TYPE.WHEEL, Tier = 19 });
        Assert.Equal("2", win.myAmountLabel.text);
        Until(() => Lottery.NrSpinsLeft() == 2);
    }

    /// <summary>
    /// Shows the win popup for a prize through the bus and taps its collect button, waiting for the
    /// popup to open and then to close; the lucky-ball object must be shown for ball prizes and
    /// only for them.
    /// </summary>
    static void Collect(WinPopupHandler win, LotteryPrize prize)
    {
        win.SetupWithPrize(prize);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_MINI_GAME_SPINNER_WIN);
        Until(() => win.gameObject.activeSelf);
        Assert.True((prize.TicketType == LOTTERY_TICKET_TYPE.BALL) == win.myLuckyBallObject.activeSelf);
        Tap(win.myCollectPrizeButton);
        Until(() => !win.gameObject.activeSelf);
    }

    [Fact]
    public void Scratching_clears_the_card_along_the_drag_and_a_popup_blocks_it()
    {
        Start();
        Scratcher_Painter card = Scene.ScratchCard;
        // The card only paints while its parent is active.
        card.transform.parent.gameObject.SetActive(true);
        // Presses at (4, 32) for one frame and drags to (60, 32) on the next while still held,
        // clearing a horizontal band across the card.
        Input.mousePosition = new Vector3(4f, 32f, 0f);
        Input.mouseButtonPressed = Input.mouseButtonHeld = true;
        EngineHost.Step();
        Input.mouseButtonPressed = false;
        Input.mousePosition = new Vector3(60f, 32f, 0f);
        EngineHost.Step();
        Input.mouseButtonHeld = false;
        Assert.InRange(card.GetPercentageAlpha(), 20, 60);
        Color[] pixels = card.myBaseTexture.GetPixels();
        // Pixels are indexed y * 64 + x: (32, 32) lies on the drag and is cleared, while (32, 2)
        // lies far below it and stays opaque.
        Assert.Equal(0f, pixels[32 * 64 + 32].a);
        Assert.Equal(1f, pixels[2 * 64 + 32].a);
        Assert.True(card.ScratcherPressed(new Vector2(10f, 10f)));
        // While another popup is shown, presses on the card are ignored.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_NO_COINS);
        Assert.False(card.ScratcherPressed(new Vector2(10f, 10f)));

        // Disabling the card restores its texture, and its cleared share goes back to 0.
        card.gameObject.SetActive(false);
        Assert.Equal(1f, card.myBaseTexture.GetPixels()[32 * 64 + 32].a);
        Assert.Equal(0, card.GetPercentageAlpha());
    }

    [Fact]
    public void The_scratcher_win_shows_its_prize_and_plays_again()
    {
        Start();
        bool again = false;
        Scene.ScratcherWin.transform.parent.gameObject.SetActive(true);
        // The callback only raises a flag, so the tap below can be checked.
        Scene.ScratcherWin.SetPlayAgainCallback(m => again = true);
        Scene.ScratcherWin.ActivateAndShowPrize(new LotteryPrize { Amount = 5000 });
        Assert.True(Scene.ScratcherWin.gameObject.activeSelf);
        Assert.Equal("5 000", Scene.ScratcherWin.myPrizeLabel.text);
        Tap(Scene.ScratcherWin.myPlayAgainButton);
        Assert.True(again);
    }

    /// <summary>
    /// The badge is hidden with no tickets; two spins and one scratcher are then saved and
    /// reloaded.
    /// </summary>
    [Fact]
    public void The_shop_badge_counts_tickets()
    {
        Start();
        Assert.False(Scene.ShopBadge.myObject.activeSelf);
        SaveTickets("Lottery_Spins", 3, 19);
        SaveTickets("Lottery_Scratchers", 17);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_RESET);
        // Turning the badge off and on again makes it count anew when enabled: 2 + 1 = 3.
        Scene.ShopBadge.gameObject.SetActive(false);
        Scene.ShopBadge.gameObject.SetActive(true);
        Assert.True(Scene.ShopBadge.myObject.activeSelf);
        Assert.Equal("3", Scene.ShopBadge.myLabel.text);
    }
}
