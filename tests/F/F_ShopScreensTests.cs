/*
 * Checks coin changes from the betting flow and the collect button, screen tracking, and the
 * pro-player page. Choosing a player fills the page's labels. A Watch button downloads the video
 * into Application.persistentDataPath under its Base64-encoded name plus ".mp4", Continue plays
 * it, and a later tap plays the cached file straight away. Page and Download find children by path
 * under the page and under the downloading popup.
 */
using System.Collections.Generic;
using System.IO;
using SeldeVik;
using UnityEngine;
using Xunit;

// The entry fee, the collect-coins button, the shop screens and the pro-player videos.
public class F_ShopScreensTests : F_Base
{
    [Fact]
    public void The_entry_fee_is_withdrawn_and_refunded_by_the_betting_flow()
    {
        // The player starts with no coins, so 100 less a fee of 30 leaves 70, and the refund
        // brings back 100.
        Start();
        ThePlayer.AddCoins(100, false);
        MatchData.myEntryFee = 30;
        Flow(GUI_FlowFsm.FSM_BETTING).SetState("WithdrawEntryFee");
        Assert.Equal(70, ThePlayer.GetCurrentCoinAmount());
        Flow(GUI_FlowFsm.FSM_BETTING).SetState("RefundEntryFee");
        Assert.Equal(100, ThePlayer.GetCurrentCoinAmount());
    }

    [Fact]
    public void The_collect_button_adds_its_coins()
    {
        Start();
        Scene.CurrencyShop.SetActive(true);
        Tap(Scene.CurrencyShop.transform.Find("CollectCoins"));
        // With no coins at the start, one tap gives exactly 25.
        Assert.Equal(25, ThePlayer.GetCurrentCoinAmount());
    }

    [Fact]
    public void The_shop_screens_are_tracked_when_shown()
    {
        Start();
        Scene.ShopSelection.SetActive(true);
        Assert.Equal(BratazoScreenTracker.TrackScreen.ShopSelection, BratazoScreenTracker.GetLastScreen());
        Scene.CurrencyShop.SetActive(true);
        Assert.Equal(BratazoScreenTracker.TrackScreen.CurrencyShop, BratazoScreenTracker.GetLastScreen());
        Shop.gameObject.SetActive(true);
        Assert.Equal(BratazoScreenTracker.TrackScreen.BallShop, BratazoScreenTracker.GetLastScreen());
    }

    static Transform Page(string name) { return Scene.ProPlayers.transform.Find(name); }
    static Transform Download(string path) { return Scene.Popups[PopUpScreen.PUS_DOWNLOADING_VIDEO].transform.Find("Contents/" + path); }

    [Fact]
    public void A_pro_players_video_downloads_once_then_plays_from_the_cache()
    {
        Start();
        Scene.ProPlayers.SetActive(true);
        Tap(Page("Player_Demarcus"));
        Assert.Equal("Demarcus", Page("Name").GetComponent<UILabel>().text);
        Assert.Equal(Language.Get("PLAYER_INFO_COLLEGE").Replace("_NAME_", "Kentucky"), Page("College").GetComponent<UILabel>().text);

        // The first Watch downloads the video; nothing plays until Continue is tapped.
        Tap(Page("Watch1"));
        Until(() => Download("Success").gameObject.activeSelf);
        Assert.True(Shown(PopUpScreen.PUS_DOWNLOADING_VIDEO));
        string cached = Path.Combine(Application.persistentDataPath, CustomUtility.Base64Encode("demarcus1.mp4") + ".mp4");
        Assert.True(new FileInfo(cached).Length > 0);
        Assert.Null(Handheld.lastMovie);
        Tap(Download("Success/Button_Continue"));
        Assert.Equal(cached, Handheld.lastMovie);
        Until(() => !Shown(PopUpScreen.PUS_DOWNLOADING_VIDEO));

        // Cleared so that the play below can only come from the second tap, which takes the file
        // from the cache without a download popup.
        Handheld.lastMovie = null;
        Tap(Page("Watch1"));
        Assert.Equal(cached, Handheld.lastMovie);
    }

    [Fact]
    public void A_failed_download_offers_to_try_again()
    {
        Start();
        Handheld.lastMovie = null;
        string backend = InitHandler.backendAdress;
        // The address is broken only while the player is chosen and is put back before Watch2, yet
        // the download still fails.
        InitHandler.backendAdress = backend + "missing/";
        Scene.ProPlayers.SetActive(true);
        Tap(Page("Player_Demarcus"));
        InitHandler.backendAdress = backend;
        Tap(Page("Watch2"));
        Until(() => Download("Failed").gameObject.activeSelf);
        Assert.False(Download("Success").gameObject.activeSelf);

        // Choosing the player again once the address is restored lets Try again succeed; the
        // Loading view shows at once.
        Page("Player_Demarcus").GetComponent<GUI_PM_NBA_Player_Button>().SendMessage("OnClick");
        Tap(Download("Failed/Button_TryAgain"));
        Assert.True(Download("Loading").gameObject.activeSelf);
        Until(() => Download("Success").gameObject.activeSelf);
    }

    [Fact]
    public void Buying_a_pro_players_video_asks_the_store_with_its_product()
    {
        Start();
        List<object> items = Watch(PMMessageType.PM_IN_APP_PURCHASE_ITEM);
        Scene.ProPlayers.SetActive(true);
        Tap(Page("Player_Demarcus"));
        Tap(Page("Buy3"));
        // Buy3 asks the store for the third video's product.
        Assert.Equal("video_demarcus3", ((InAppData)Assert.Single(items)).myProductIdentifier);
        Until(() => Flow(GUI_FlowFsm.FSM_INAPP_MANAGER).LastEvent == "Failed");
    }

    [Fact]
    public void The_pro_player_page_loads_its_textures_when_shown_and_drops_them_when_left()
    {
        Start();
        // The flow's states load the page's textures on Show, keep them while leaving, and drop
        // them once hidden.
        PlayMakerFSM flow = Scene.ProPlayers.GetComponent<PlayMakerFSM>();
        MeshRenderer preview = Page("Preview1").GetComponent<MeshRenderer>();
        flow.SetState("Show");
        Assert.Equal("demarcus_preview", preview.material.mainTexture.name);
        flow.SetState("Leave");
        Assert.NotNull(preview.material.mainTexture);
        flow.SetState("Hidden");
        Assert.Null(preview.material.mainTexture);
    }
}
